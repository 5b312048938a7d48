/*
 * Main window of a MahApps WPF tool that manages Modbus devices on a COM port. The constructor
 * builds the UI and copies several controls into static fields so that the static methods
 * ListIsEmpty and scanCom can reach them. It then raises the in-memory run counter, hands UI
 * elements to DeviceRepository, builds the device list and starts its async setup. If no device is
 * listed, it opens a configuration flyout. Buttons then start a COM scan under a progress dialog,
 * open settings or restart the program.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

namespace Belsavia
{
    /// <summary>
    /// Logika interakcji dla klasy MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {

        /// <summary>
        /// These static copies are set only in the constructor, so ListIsEmpty needs a constructed
        /// window first.
        /// </summary>
        public static GroupBox configGrupBox;
        public static Label LblInfoConfig;
        public static Button BtnConfig;
        public static Flyout configFlyout;

        /// <summary>
        /// Public static, so the scan's progress dialog stays reachable after scanCom returns.
        /// </summary>
        public static  ProgressDialogController controller;

        public static int NrRunApp;

        private DeviceRepository DeviceRepository = new DeviceRepository();
        CustomDialog _customDialog;
        public MainWindow()
        {
            try
            {
           
                this.InitializeComponent();

                // The flyout ends closed here, and showConfig reopens it only when the list is
                // empty.
                ConfigFlyout.IsOpen = true;
                configFlyout = ConfigFlyout;
                ConfigFlyout.IsOpen = false;

                configGrupBox = ConfigGrupBox;
                LblInfoConfig = lblInfoConfig;
                BtnConfig = btnConfig;

                DbConnection dbConnection = new DbConnection();
               
                // The stored count is read and then incremented, for example 4 becomes 5.
                // setNrRunApp only assigns the static field.
                NrRunApp = dbConnection.selectNrRunApp();

                NrRunApp = NrRunApp + 1;

                setNrRunApp(NrRunApp);

                
                this.DeviceRepository.connection();
                // The repository receives the wrap list, the load indicator and the stack panel
                // before createList and setup_async run.
                DeviceRepository.setWrapList(WrapList);
                DeviceRepository.setLoad(load);
                DeviceRepository.setStackPanel(stackPanel);
               
               
                // The returned count decides whether showConfig shows the flyout.
                int countDevice = this.DeviceRepository.createList();
               
               
                this.DeviceRepository.setup_async();
                WrapList.Visibility = Visibility.Hidden;

                string com = Modbus.getComName();
                
               
                
                showConfig(countDevice, com);
                
                // Any exception in this constructor goes to the message box below and is not
                // rethrown, so the steps after the failing one are skipped.
                object version = Belsavia.Properties.Resources.ResourceManager.GetObject("VersionApp", Belsavia.Properties.Resources.Culture);
                
                this.Title = "Belsavia Manager " + version.ToString();

            }
            catch (Exception err)
            {
                MessageBox.Show("wyjatek main: " + err.Message);

            }

        }
        /// <summary>
        /// Starts a new process named Belsavia through the shell from the current directory. If
        /// that fails, the method returns and this instance keeps running. Otherwise it exits with
        /// code 1.
        /// </summary>
        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.ProcessStartInfo Info = new System.Diagnostics.ProcessStartInfo();
            Info.UseShellExecute = true;
            Info.WorkingDirectory = Environment.CurrentDirectory;
            Info.FileName = "Belsavia";

            try
            {
                System.Diagnostics.Process.Start(Info);
            }
            catch
            {
                return;
            }
            Environment.Exit(1);

        }
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            DeviceRepository.settings_dialog(false); }

        /// <summary>
        /// This handler is attached to btnConfig only when the port is closed. It opens settings in
        /// the true mode and then closes the flyout.
        /// </summary>
        private void configSettings(object sender, RoutedEventArgs e)
        {
            DeviceRepository.settings_dialog(true);

            if (ConfigFlyout.IsOpen == true)
            {
                ConfigFlyout.IsOpen = false;
            }

           }

        /// <summary>
        /// Does nothing unless countDevice is 0. In that case the text depends on whether Modbus.sp
        /// is open: it asks the user to choose a port or to scan.
        /// </summary>
        public void showConfig(int countDevice, string com)
        {
            if (countDevice == 0)
            {
                ConfigFlyout.IsOpen = true;
                if (!Modbus.sp.IsOpen)
                {
                    ConfigGrupBox.Header = "Wyberz COM";
                    lblInfoConfig.Content = "Brak wybranego portu COM. Wybierz port COM, aby dodać urządzenie";
                    btnConfig.Content = "Configuracja COM";
                    btnConfig.Click += configSettings;
                    btnConfig.Tag = btnAddProdukt;
                }
                else
                {
                    ConfigGrupBox.Header = "Brak urządzeń";
                    lblInfoConfig.Content = "Wykonaj skanowanie COM w celu dodania nowego urządzenia";
                    btnConfig.Content = "Dodaj urządzenie";
                }

            }
        }

        /// <summary>
        /// A scan starts only when the port is already open. Otherwise the click does nothing.
        /// </summary>
        public async void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            if (Modbus.sp.IsOpen)
            {
               await scanCom();
            }


        }

        private void btnIgnoreProgressbar_Click(object sender, RoutedEventArgs e)
        {
             DialogManager.HideMetroDialogAsync(this, _customDialog);
           
        }
      

        public async void btnAddProdukt_Click(object sender, RoutedEventArgs e)
        {
           
            if (Modbus.sp.IsOpen)
            {
               await scanCom();
            }

        }

       

        public static async Task scanCom()
        {
            try
            {
                // Cleared first so that a failed dialog leaves no old controller behind.
                controller = null;

               MetroDialogSettings settings = new MetroDialogSettings();
                   
                // The scan operation is set before the dialog appears. The dialog is cancelable,
                // with a custom negative button text.
                ModbusService.setOperation("scan_com");


                 settings.NegativeButtonText = "Dalej";

                controller = await DialogManager.ShowProgressAsync(Application.Current.MainWindow as MahApps.Metro.Controls.MetroWindow, "Przygotowanie skanowania", "Skanowanie portu COM",
                    true, settings);


                // Set to indeterminate, since no progress value is ever given.
                controller.SetIndeterminate();

                
            }
            catch (Exception e)
            {
                // The scan did not start: polling goes on and the user is told why.
                ModbusService.setOperation("read_default");
                MessageBox.Show("Nie można rozpocząć skanowania: " + e.Message);
            }

        }
        /// <summary>
        /// Shows the same text as showConfig's open-port branch but hides the button.
        /// </summary>
        public static void ListIsEmpty()
        {
            
            configFlyout.IsOpen = true;
            configGrupBox.Header = "Brak urządzeń";
            LblInfoConfig.Content = "Wykonaj skanowanie COM w celu dodania nowego urządzenia";
            BtnConfig.Content = "Dodaj urządzenie";

            BtnConfig.Visibility = Visibility.Hidden;
        }

        public static void setNrRunApp(int nrRunApp)
        {
            NrRunApp = nrRunApp;
        }

        public static int getNrRunApp()
        {
            return NrRunApp;
        }

        private void goToWebSite(object sender, MouseButtonEventArgs e)
        {
            // Hands the URL to Process.Start to open the website.
            Process.Start("http://www.belsavia.example/");
        }
    }
}
