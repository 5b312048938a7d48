using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Setpoints of a type 2 controller. Its static zapisz serves the other two setpoint dialogs.
    /// </summary>
    public partial class EditParam : UserControl
    {
        public static CustomDialog CustomDialog;

        public EditParam()
        {
            InitializeComponent();
            Device device = DeviceRepository.getSingleEditDevice();
            txtSettingTemp.Text = device.getSettingTemp().ToString();
            txtHysteresis.Text = device.getHysteresis().ToString();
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
            zapisz(lblZapis, Przyciski, txtSettingTemp, txtHysteresis);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            closeDialogSave();
        }

        /// <summary>
        /// Writes the fields, joined by "|", to the file that ConnectService's "save_param" reads
        /// back in the same order, and starts that operation. A field that is not a number is
        /// refused and nothing is saved.
        /// </summary>
        internal static void zapisz(Label lblZapis, Panel przyciski, params TextBox[] pola)
        {
            double wartosc;
            if (pola.Any(pole => !double.TryParse(pole.Text, out wartosc)))
            {
                bladWartosci();
                return;
            }
            new Plik().saveFileParametrs(string.Join("|", pola.Select(pole => pole.Text.Trim())));
            ModbusService.setOperation("save_param");
            przyciski.IsEnabled = false;
            lblZapis.Visibility = Visibility.Visible;
        }

        internal static void bladWartosci()
        {
            MessageBox.Show("Wprowadź poprawną wartość liczbową", "Błędna wartość", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
