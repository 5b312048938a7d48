/*
 * Dialog content for a type 3 controller's setpoints. It is filled from the device in
 * DeviceRepository's edit slot, so that slot must be set before construction. The static
 * CustomDialog is set through setCustomDialog before the dialog is shown, and it is what
 * closeDialogSave hides. Saving hands three fields to EditParam.zapisz.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Setpoints of a type 3 controller.
    /// </summary>
    public partial class EditParam2030W : UserControl
    {
        public static CustomDialog CustomDialog;

        public EditParam2030W()
        {
            InitializeComponent();
            Device device = DeviceRepository.getSingleEditDevice();
            txtOverTempAlarm.Text = device.getOverTempAlarm().ToString();
            txtOnTempCoolingMode.Text = device.getOnTempCoolingMode().ToString();
            txtOffTempCoolingMode.Text = device.getOffTempCoolingMode().ToString();
        }

        public static void setCustomDialog(CustomDialog customDialog)
        {
            CustomDialog = customDialog;
        }

        public static void closeDialogSave()
        {
            DialogManager.HideMetroDialogAsync(Application.Current.MainWindow as MetroWindow, CustomDialog);
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The order of these fields is the order written to the parameter file:
            // over-temperature alarm, cooling on, then cooling off.
            EditParam.zapisz(lblZapis, Przyciski, txtOverTempAlarm, txtOnTempCoolingMode, txtOffTempCoolingMode);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            closeDialogSave();
        }
    }
}
