/*
 * Dialog content for a type 1 controller's eight setpoints, read from DeviceRepository's edit slot
 * at construction. CustomDialog is the static slot that setCustomDialog fills and closeDialogSave
 * hides. Saving checks the alarm mode first, then hands all eight fields to EditParam.zapisz.
 */
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Setpoints of a type 1 controller.
    /// </summary>
    public partial class EditParamEK : UserControl
    {
        public static CustomDialog CustomDialog;

        public EditParamEK()
        {
            InitializeComponent();
            // The device must already be in the edit slot; each of its eight values is shown
            // through ToString.
            Device device = DeviceRepository.getSingleEditDevice();
            txtTempAlarmMode.Text = device.getTempAlarmMode().ToString();
            txtOverTempAlarm.Text = device.getOverTempAlarm().ToString();
            txtUpperLimitAlarmValue.Text = device.getUpperLimitAlarmValue().ToString();
            txtLowerLimitAlarmValue.Text = device.getLowerLimitAlarmValue().ToString();
            txtOnTempCoolingMode.Text = device.getOnTempCoolingMode().ToString();
            txtOffTempCoolingMode.Text = device.getOffTempCoolingMode().ToString();
            txtOnTempHeatingMode.Text = device.getOnTempHeatingMode().ToString();
            txtOffTempHeatingMode.Text = device.getOffTempHeatingMode().ToString();
        }

        public static void setCustomDialog(CustomDialog customDialog)
        {
            CustomDialog = customDialog;
        }

        public static void closeDialogSave()
        {
            DialogManager.HideMetroDialogAsync(Application.Current.MainWindow as MetroWindow, CustomDialog);
        }

        /// <summary>
        /// The alarm mode is read back as a whole number, so a fraction is refused there.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int tryb;
            // int.TryParse refuses "1.5" or "1.0", which the number check in zapisz alone would
            // accept; on refusal the error box shows and nothing is written.
            if (!int.TryParse(txtTempAlarmMode.Text, out tryb))
            {
                EditParam.bladWartosci();
                return;
            }
            // The order of these fields fixes their order in the "|"-joined parameter line,
            // starting with the alarm mode.
            EditParam.zapisz(lblZapis, Przyciski, txtTempAlarmMode, txtOverTempAlarm, txtUpperLimitAlarmValue, txtLowerLimitAlarmValue,
                txtOnTempCoolingMode, txtOffTempCoolingMode, txtOnTempHeatingMode, txtOffTempHeatingMode);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            closeDialogSave();
        }
    }
}
