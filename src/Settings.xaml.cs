/*
 * Lets the user pick a serial port, toggle the CheckPost flag and enter the txtSkey value, loading
 * the stored values through DbConnection when built and writing them back on save. The constructor
 * fills the port list and copies the stored Config into the controls. Saving builds a new Config,
 * inserts or updates it, then closes and reopens the Modbus serial port under the chosen name. It
 * then hides the dialog held in the static CustomDialog field. When the control was built with
 * scanCom set, it asks for a restart and exits.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;

namespace Belsavia
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : UserControl
    {
        /// <summary>
        /// Shared by every instance; setCustomDialog must assign it before a save, because the save
        /// handler hides this dialog.
        /// </summary>
        public static CustomDialog CustomDialog;
        public Settings(bool scanCom)
        {
            InitializeComponent();

            // The list is filled first so the "Select port" placeholder exists when it is selected
            // on the next line.
            RefreshPorts();
            ListCom.SelectedItem = "Select port";

            DbConnection conn = new DbConnection();
            Config config = conn.selectDbSettings();
            // The flag is kept in the save button's Tag and cast back to bool in its click
            // handler.
            btbSaveSettings.Tag = scanCom;
            txtSkey.Text = config.getSkey();
            // A stored Post value other than 1 or 0 leaves the checkbox in its XAML default state.
            if (config.getPost() == 1)
            {
                CheckPost.IsChecked = true;
            }
            if (config.getPost() == 0)
            {
                CheckPost.IsChecked = false;
            }


            // With no stored port, the placeholder chosen above stays selected.
            if (config.getCOM() != null)
            {
                ListCom.SelectedItem = config.getCOM();
            }
        }

        public void RefreshPorts()
        {
            // Clearing drops the current selection, and the placeholder is re-added so it is
            // always at index 0.
            ListCom.Items.Clear();
            ListCom.Items.Add("Select port");
            foreach (string each in System.IO.Ports.SerialPort.GetPortNames())
            {
                ListCom.Items.Add(each);
            }
        }

        /// <summary>
        /// Rebuilding on each open lists ports that appeared after the control was built.
        /// </summary>
        private void OnDropDownOpened(object sender, EventArgs e)
        {
            RefreshPorts();
        }

        private async void btbSaveSettings_Click(object sender, RoutedEventArgs e)
        {
            bool scanCom = (bool)((Button)sender).Tag;
            Config newConfig = new Config();

            // With nothing selected (opening the list clears the selection) or the "Select port"
            // placeholder at index 0, the saved port is kept.
            if (ListCom.SelectedIndex > 0)
            {
                newConfig.setCOM(ListCom.SelectedValue.ToString());
            }
            else
            {
                // Re-reads the stored port from the database, so leaving the placeholder selected
                // keeps the previous setting.
                newConfig.setCOM(new DbConnection().selectDbSettings().getCOM());
            }
            if (CheckPost.IsChecked == true)
            {
                newConfig.setPost(1);
            }
            else
            {
                newConfig.setPost(0);
            }
            
            try
            {
                newConfig.setSkey(txtSkey.Text);
                DbConnection conn = new DbConnection();
                // A null license result takes the insert path with the three values; otherwise the
                // whole Config is updated.
                if (conn.selectLicenseDbSettings().getLicense() == null)
                {
                    conn.insertCOMDbSettings(newConfig.getCOM(), newConfig.getSkey(), newConfig.getPost());
                }
                else
                {
                    conn.updateSettings(newConfig);
                }
                Modbus modb = new Modbus();
                modb.zamknijCOM();
                // Blocks the UI thread for 200 ms between closing the port and reopening it.
                System.Threading.Thread.Sleep(200);
                try
                {
                    modb.changePortName(newConfig.getCOM());
                    Modbus.sp.Open();
                }
                catch (Exception)
                { }
                await DialogManager.HideMetroDialogAsync((Application.Current.MainWindow as MetroWindow), CustomDialog);
                if (scanCom)
                {
                    var result = await DialogManager.ShowMessageAsync((Application.Current.MainWindow as MetroWindow), "Aktualizacja portu COM", "Do poprawnego ustawienia portu COM wymagany jest restart aplikacji. Aplikacja zostanie zamknięta, uruchom ją ponownie");
                    // Only the affirmative answer exits, with code 1; any other answer leaves the
                    // application running.
                    if (result.ToString().Equals("Affirmative"))
                    {

                        System.Environment.Exit(1);
                    }
                }

            }
            catch (Exception exception)
            {
                MessageBox.Show("wyjatek: " + exception.Message);
            }
        }

        public static void setCustomDialog(CustomDialog customDialog)
        {
            CustomDialog = customDialog;
        }

        private void CheckPost_Checked(object sender, RoutedEventArgs e)
        {
            // The key box is editable only while the checkbox is checked.
            if (CheckPost.IsChecked == true)
            {
                txtSkey.IsEnabled = true;
            }
            if (CheckPost.IsChecked == false)
            {
                txtSkey.IsEnabled = false;
            }
        }
    }
}
