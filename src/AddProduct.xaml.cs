/*
 * Code-behind for a device registration view with two flyout panels: a list of found IDs and an
 * entry form. Choosing an ID in the list stores it on the Next button, and the button passes it
 * into the form's ID spinner. Submitting the form checks the fields and then checks the ID and
 * serial against DeviceRepository. It then passes the new Device to DeviceRepository and switches
 * ModbusService to a posting operation, while a spinner replaces the add button; the static fields
 * expose that button and spinner to other code.
 */
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using MahApps.Metro.Controls;
using FontAwesome.WPF;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;

namespace Belsavia
{
    public partial class AddProduct : UserControl
    {

        /// <summary>
        /// Each constructor call overwrites these two statics, so they always refer to the controls
        /// of the most recently built AddProduct.
        /// </summary>
        public static Button btnAddProduct;
        public static ImageAwesome LoadAddProduct;

        /// <summary>
        /// An empty IdList skips the list panel and opens the form directly; otherwise the list
        /// opens and the form flyout keeps its markup state.
        /// </summary>
        public AddProduct(List<int> IdList)
        {
            InitializeComponent();
            ModbusService.setOperation("read_default");
            MainWindow.configFlyout.IsOpen = false;
     
            if (IdList.Count == 0)
            {
                FoundFlyout.IsOpen = false;
                AddProductFlyout.IsOpen = true;
            }
            else
            {
                FoundFlyout.IsOpen = true;
            }
            ListIds.ItemsSource = IdList;
            // Key input is limited to 8 characters and serial input to 10, which also bounds what
            // addNewDevice can send.
            txtKey.MaxLength = 8;
            txtSerial.MaxLength = 10;
            // Start with the button visible and the spinner hidden; addNewDevice swaps them once a
            // post is queued.
            SaveLoad.Visibility = Visibility.Hidden;
            btnAddDevice.Visibility = Visibility.Visible;
            btnAddProduct = btnAddDevice;
            LoadAddProduct = SaveLoad;
            
        }      
        /// <summary>
        /// Setting Handled to true drops the typed text, so typing "7" is accepted and typing "a"
        /// is swallowed.
        /// </summary>
        private void NumericOnly(object sender, TextCompositionEventArgs e)
        {
            e.Handled = IsTextNotNumeric(e.Text);
        }
        /// <summary>
        /// Returns true when the text contains any disallowed character, for example "12a" gives
        /// true and "123" gives false.
        /// </summary>
        private static bool IsTextNotNumeric(string str)
        {
            // An empty string has no match and returns false, so empty input is never rejected
            // here.
            Regex reg = new Regex("[^0-9]"); //regex that matches disallowed text
            return reg.IsMatch(str);
        }
        private void goToAddProduct(object sender, RoutedEventArgs e)
        {
            // The Tag is unboxed as int; a null Tag or a non-int Tag throws, and the catch falls
            // back to ID 1.
            try
            {
                int value = (int)((Button)sender).Tag;
                NumericUpDownId.Value = value;
            }
            catch (Exception)
            {
                NumericUpDownId.Value = 1;
            }

            FoundFlyout.IsOpen = false;
            AddProductFlyout.IsOpen = true;

            // Resets the Modbus operation to the default read, in case a previous operation was
            // still set.
            ModbusService.setOperation("read_default");
        }
        /// <summary>
        /// With IDs listed, show the list; with none and no stored devices, fall back to the config
        /// flyout; otherwise refresh the repository list.
        /// </summary>
        private void goToFoundList (object sender, RoutedEventArgs e)
        {
            if (ListIds.Items.Count > 0)
            {
                FoundFlyout.IsOpen = true;
                AddProductFlyout.IsOpen = false;
                MainWindow.configFlyout.IsOpen = false;
            }else
            {
                if(DeviceRepository.getDeviceList().Count == 0)
                {
                    this.FoundFlyout.IsOpen = false;
                    this.AddProductFlyout.IsOpen = false;
                    MainWindow.configFlyout.IsOpen = true;
                }
                else
                {
                    gotoList(sender, e);
                }
            }
            
            
        }
        private void gotoList(object sender, RoutedEventArgs e)
        {
            DeviceRepository.refreshList();
        }
        /// <summary>
        /// A deselection leaves AddedItems empty, so btnNext keeps the previously chosen ID.
        /// </summary>
        private void listItemOnClick(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var item = e.AddedItems[0];

                // Stored as a boxed int so that the (int) unbox in goToAddProduct succeeds.
                btnNext.Tag = Convert.ToInt32(item);
            }
        }

    

        

        private void addNewDevice (object sender, RoutedEventArgs e)
        {

            // Name, key and serial must all be non-empty; whitespace-only text passes this check.
            if (txtName.Text.Equals("")||txtKey.Text.Equals("")||txtSerial.Text.Equals(""))
            {

                MessageBox.Show("Wypełnij wszystkie pola", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);

            }
            else
            {
                // Convert.ToInt32 rounds the spinner value and turns a null value into 0; the ID
                // must not already belong to a device.
                if ((DeviceRepository.findProductById(Convert.ToInt32(NumericUpDownId.Value))) == null)
                {
                    Device nd = new Device();
                    nd.setId(Convert.ToInt32(NumericUpDownId.Value));
                    nd.setName(txtName.Text);
                    nd.setSerial(txtSerial.Text);
                    nd.setSkey(txtKey.Text);
                    DeviceRepository dr = new DeviceRepository();
                    // NewDevice is assigned before the serial check, so it holds the candidate
                    // even when the serial turns out to be taken.
                    DeviceRepository.NewDevice = nd;
                    if (!dr.findBySerial(nd.getSerial()))
                    {
                        // The operation name and the SendPost flag together hand the posting to
                        // ModbusService and DeviceRepository; this method does not post itself.
                        ModbusService.setOperation("POSTNewProdukt");
                        DeviceRepository.SendPost = true;

                        SaveLoad.Visibility = Visibility.Visible;
                        btnAddDevice.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        MessageBox.Show("W bazie istenieje już produkt o takim numerze seryjnym", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);

                    }

                }
                else
                {
                        MessageBox.Show("W bazie istenieje już produkt o takim numerze ID", "Informacja", MessageBoxButton.OK, MessageBoxImage.Information);

                }

            }
                
            
        }

        /// <summary>
        /// async void makes the call fire-and-forget, so callers cannot await the dialog or catch
        /// its exceptions; the dialog text says there is no Internet connection and asks the user
        /// to connect in order to add a device.
        /// </summary>
        public static async void dialogNoConnectionInternet()
        {
            await DialogManager.ShowMessageAsync(Application.Current.MainWindow as MetroWindow, "Brak połączenia z Internetem", "Połącz się z Internetem, aby dodać urządzenie", MessageDialogStyle.Affirmative, null);
        }
    }
}
