/*
 * Renders one type 3 controller as a tile with list and details views, reusing the List tile's
 * static helpers for labels, icons, status styles, alarms, min/max and dialogs. Instance methods
 * look the device up by id in DeviceRepository; updatedStatus refreshes the status, reading, icons
 * and alarm text, then writes the device back. Value and Formatter reach bindings through
 * PropertyChanged. Editing only queues the "read_edit_params" operation; the static dialogEdit
 * opens the setpoint dialog afterwards.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Tile of a type 3 controller, built with the helpers of the List tile.
    /// </summary>
    public partial class Ecb2030W : UserControl, INotifyPropertyChanged
    {
        private double _value;

        public Ecb2030W(int id)
        {
            InitializeComponent();
            this.DetailsFlyout.IsOpen = false;
            this.ListFlyout.IsOpen = true;
            // Bindings resolve against this control, so they can reach Value and Formatter.
            this.DataContext = this;
            Device device = DeviceRepository.findProductById(id);
            List.pokazNazwe(device, "ECB2030W: ", lblNameList, lblSerialList, lblNameDetail, lblSerialDetail);
            // A temp1 of 999 leaves Value unchanged, so the bound value stays at 0 on a new tile.
            if (device.getTemp1() != 999) { Value = device.getTemp1(); }

            // Each button gets its own one-element array holding this device; the click handlers
            // read element 0 back from the sender's Tag.
            btnRemoveDevice.Tag = new Device[1] { device };
            btndetails.Tag = new Device[1] { device };
            btnEdit.Tag = new Device[1] { device };
            btnRaport.Tag = new Device[1] { device };
            btnListRaport.Tag = new Device[1] { device };

            imgCompressorRelay.Source = List.obraz("cool", false);
            imgFan.Source = List.obraz("went", false);
            imgDoor1.Source = List.obraz("door", false);
            imgDoor2.Source = List.obraz("door", false);
            imgAlarm.Source = List.obraz("alarm", false);
        }

        public void updateDeviceRow(int id)
        {
            Device device = DeviceRepository.findProductById(id);
            List.pokazNazwe(device, "ECB2030W: ", lblNameList, lblSerialList, lblNameDetail, lblSerialDetail);
            if (device.getOnline())
            {
                // The cooling-mode on and off setpoints refresh only while online, so an offline
                // tile keeps the "-,-" that updatedStatus wrote. Example: 4 shows as "4.0°".
                lblNastawaUpValue.Content = String.Format("{0:0.0}", device.getOnTempCoolingMode()) + "°";
                lblNastawaDownValue.Content = String.Format("{0:0.0}", device.getOffTempCoolingMode()) + "°";
            }
            if (device.getTemp1() != 999) { Value = device.getTemp1(); }
            // Formatter appends " C" to the raw number, so 4.5 becomes "4.5 C"; it is assigned
            // here, so it stays null until the first updateDeviceRow.
            Formatter = value => value + " C";
        }

        public void productOffline()
        {
            lblMaxValueDetail.Content = "-";
            lblMinValueDetail.Content = "-";
            Value = 0;
        }

        public void updatedStatus(int id, double temp)
        {
            Device updatedDevice = DeviceRepository.findProductById(id);
            if (updatedDevice == null)
            {
                return;
            }
            bool online = updatedDevice.getOnline();
            if (!online)
            {
                List.ustawStyl("Offline", GridStatusList, GridStatusDetail, BorderStatusList, BorderStatusDetail, lblStstusList, lblStstusDetail);
                lblStstusList.Content = "Offline";
                lblStstusDetail.Content = "Offline";
                lblTempValue.Content = "-,-";
                lblNastawaUpValue.Content = "-,-";
                lblNastawaDownValue.Content = "-,-";
                lblAlarmy.Text = "";
            }
            else
            {
                // The tile is in alarm when the List check finds an alarm flag, the alarm relay or
                // the compressor alarm, or when either external alarm of this type equals 1. Alarm
                // changes only the style; the text still reads "Online".
                bool alarm = List.czyAlarm(updatedDevice) || updatedDevice.getNormalExternalAlarm() == 1 || updatedDevice.getEmergencyExternalAlarm() == 1;
                List.ustawStyl(alarm ? "Alarm" : "Online", GridStatusList, GridStatusDetail, BorderStatusList, BorderStatusDetail, lblStstusList, lblStstusDetail);
                lblStstusList.Content = "Online";
                lblStstusDetail.Content = "Online";
                // The temp argument is shown, not the stored temp1, and 990 or more counts as no
                // reading. Example: 3.46 gives "3.5°", and 999 gives "-,-".
                lblTempValue.Content = temp < 990 ? String.Format("{0:0.0}", temp) + "°" : "-,-";
                lblAlarmy.Text = List.opisAlarmow(updatedDevice);
            }
            lblTempValueDetail.Content = lblTempValue.Content;
            // Each icon is on only when the device is online and its flag equals 1, so going
            // offline turns all five off.
            imgCompressorRelay.Source = List.obraz("cool", online && updatedDevice.getCoolingOn() == 1);
            imgFan.Source = List.obraz("went", online && updatedDevice.getFan() == 1);
            imgDoor1.Source = List.obraz("door", online && updatedDevice.getDoorOpenAlarm1() == 1);
            imgDoor2.Source = List.obraz("door", online && updatedDevice.getDoorOpenAlarm2() == 1);
            imgAlarm.Source = List.obraz("alarm", online && updatedDevice.getAlarmRelay() == 1);
            if (online)
            {
                // checkAlarm runs only while online, and the device it returns replaces the one
                // written back below.
                updatedDevice = new AlarmRepository().checkAlarm(updatedDevice);
            }
            DeviceRepository.updateDeviceList(updatedDevice);
        }

        public void setTextStatus(string ListStatus)
        {
            if (ListStatus != "")
            {
                lblStstusList.Content = ListStatus;
                lblStstusDetail.Content = ListStatus;
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged("Value");
            }
        }

        public Func<double, string> Formatter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public static void dialogSuccessSave()
        {
            ListEK.dialogSuccessSave();
        }

        /// <summary>
        /// Opened by ConnectService once "read_edit_params" has read OverTempAlarm.
        /// </summary>
        public static async void dialogEdit()
        {
            var dialog = new CustomDialog();
            // The dialog is put in the static slot before it is shown, so
            // EditParam2030W.closeDialogSave can hide it; a later call overwrites the slot.
            dialog.Content = new EditParam2030W();
            EditParam2030W.setCustomDialog(dialog);
            await DialogManager.ShowMetroDialogAsync(Application.Current.MainWindow as MetroWindow, dialog);
        }

        /// <summary>
        /// The dialog opens after the background loop has read OverTempAlarm from the controller.
        /// </summary>
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            if (device.getOnline())
            {
                // The edit slot must be filled before the dialog is built, because the
                // EditParam2030W constructor reads its fields from it.
                DeviceRepository.setSingleEditDevice(device);
                ModbusService.setOperation("read_edit_params");
            }
            else
            {
                await List.pokazOffline(device);
            }
        }

        private void btndetails_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            this.ListFlyout.IsOpen = false;
            this.DetailsFlyout.IsOpen = true;
            // The minimum and maximum are reloaded from the last hour's logs each time the details
            // open.
            List.pokazMinMax(device.getId(), lblMaxValueDetail, lblMinValueDetail);
        }

        private void btnBackToList_click(object sender, RoutedEventArgs e)
        {
            this.ListFlyout.IsOpen = true;
            this.DetailsFlyout.IsOpen = false;
        }

        private void showDialogReport(object sender, RoutedEventArgs e)
        {
            List.dialogReport(((Device[])((Button)sender).Tag)[0], this.DetailsFlyout);
        }

        private void showListReport(object sender, RoutedEventArgs e)
        {
            // The device goes into the repository's single-device slot before the list report
            // dialog opens with false.
            DeviceRepository.setSingleDevice(((Device[])((Button)sender).Tag)[0]);
            ListEK.dialogListReport(false);
        }

        private void removeDevice(object sender, RoutedEventArgs e)
        {
            List.usunUrzadzenie(((Device[])((Button)sender).Tag)[0]);
        }
    }
}
