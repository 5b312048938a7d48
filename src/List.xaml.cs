/*
 * Renders one type 2 controller as a tile with list and details views. It also hosts the static
 * helpers that the Ecb2030W tile reuses: name and serial labels, icon pictures, status styles,
 * alarm checks and texts, last-hour min/max, and the report, offline and removal dialogs. Instance
 * methods look the device up by id in DeviceRepository; updatedStatus refreshes labels and icons
 * from it and writes it back. Value and Formatter reach bindings through PropertyChanged. Edit
 * opens the setpoint dialog at once, using the repository's edit slot.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using LiveCharts;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Tile of a type 2 controller. Its static helpers serve the Ecb2030W tile too.
    /// </summary>
    public partial class List : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field of Value. It stays 0 until a reading other than 999 is set, and
        /// productOffline resets it to 0.
        /// </summary>
        private double _value;

        public List(int id)
        {
            InitializeComponent();
            this.DetailsFlyout.IsOpen = false;
            this.ListFlyout.IsOpen = true;
            // The gauges bind Value and Formatter against this control.
            this.DataContext = this;
            Device device = DeviceRepository.findProductById(id);
            pokazNazwe(device, "", lblNameList, lblSerialList, lblNameDetail, lblSerialDetail);
            // Only 999 is skipped here; any other reading goes straight into Value.
            if (device.getTemp1() != 999) { Value = device.getTemp1(); }

            // Every button Tag holds a one-element Device array, as on ListEK.
            btnRemoveDevice.Tag = new Device[1] { device };
            btndetails.Tag = new Device[1] { device };
            btnEdit.Tag = new Device[1] { device };
            btnRaport.Tag = new Device[1] { device };
            btnListRaport.Tag = new Device[1] { device };

            // All five icons start on their off picture until the first updatedStatus.
            imgCompressorDelay.Source = obraz("odszr", false);
            imgCompressorRelay.Source = obraz("cool", false);
            imgFan.Source = obraz("went", false);
            imgDoor.Source = obraz("door", false);
            imgAlarm.Source = obraz("alarm", false);
        }

        public void updateDeviceRow(int id)
        {
            Device device = DeviceRepository.findProductById(id);
            pokazNazwe(device, "", lblNameList, lblSerialList, lblNameDetail, lblSerialDetail);
            if (device.getOnline())
            {
                // The setpoint and hysteresis refresh only while online, with one decimal, so 4
                // shows as "4.0°"; while offline the labels keep what updatedStatus wrote.
                lblSettingTempValue.Content = String.Format("{0:0.0}", device.getSettingTemp()) + "°";
                lblHysteresisValue.Content = String.Format("{0:0.0}", device.getHysteresis()) + "°";
            }
            if (device.getTemp1() != 999) { Value = device.getTemp1(); }
            // The formatter appends " C", so 3.2 is shown as "3.2 C".
            Formatter = value => value + " C";
        }

        public void productOffline()
        {
            // Both extremes show "-" until pokazMinMax runs again on the next details click.
            lblMaxValueDetail.Content = "-";
            lblMinValueDetail.Content = "-";
            Value = 0;
        }

        /// <summary>
        /// Offline resets the labels and icons; online shows the reading, the relays and the
        /// alarms, then runs checkAlarm. The device is written back either way.
        /// </summary>
        public void updatedStatus(int id, double temp)
        {
            Device updatedDevice = DeviceRepository.findProductById(id);
            // An id that the repository no longer holds ends the update before any label changes.
            if (updatedDevice == null)
            {
                return;
            }
            bool online = updatedDevice.getOnline();
            if (!online)
            {
                ustawStyl("Offline", GridStatusList, GridStatusDetail, BorderStatusList, BorderStatusDetail, lblStstusList, lblStstusDetail);
                lblStstusList.Content = "Offline";
                lblStstusDetail.Content = "Offline";
                lblTempValue.Content = "-,-";
                lblSettingTempValue.Content = "-,-";
                lblHysteresisValue.Content = "-,-";
                // The light label keeps its prefix and shows "-" while offline.
                lblLight.Content = "Światło: -";
                lblAlarmy.Text = "";
            }
            else
            {
                // Alarm only swaps the style set; the status text stays "Online".
                ustawStyl(czyAlarm(updatedDevice) ? "Alarm" : "Online", GridStatusList, GridStatusDetail, BorderStatusList, BorderStatusDetail, lblStstusList, lblStstusDetail);
                lblStstusList.Content = "Online";
                lblStstusDetail.Content = "Online";
                // Probe faults replace the reading with 999 or 998.
                lblTempValue.Content = temp < 990 ? String.Format("{0:0.0}", temp) + "°" : "-,-";
                // A light relay value of 1 reads as on, and any other value as off.
                lblLight.Content = updatedDevice.getColdRoomLightRelay() == 1 ? "Światło: wł." : "Światło: wył.";
                lblAlarmy.Text = opisAlarmow(updatedDevice);
            }
            lblTempValueDetail.Content = lblTempValue.Content;
            // An icon lights only when online and its flag equals 1, so offline forces every icon
            // to its off picture.
            imgCompressorDelay.Source = obraz("odszr", online && updatedDevice.getCompressorDelay() == 1);
            imgCompressorRelay.Source = obraz("cool", online && updatedDevice.getCompressorRelay() == 1);
            imgFan.Source = obraz("went", online && updatedDevice.getFan() == 1);
            imgDoor.Source = obraz("door", online && updatedDevice.getDoorOpenAlarm1() == 1);
            imgAlarm.Source = obraz("alarm", online && updatedDevice.getAlarmRelay() == 1);
            if (online)
            {
                // The device returned by checkAlarm is the one written back.
                updatedDevice = new AlarmRepository().checkAlarm(updatedDevice);
            }
            DeviceRepository.updateDeviceList(updatedDevice);
        }

        /// <summary>
        /// An empty string leaves both labels unchanged.
        /// </summary>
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
                // Every assignment raises the change, even when the value is unchanged.
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Maps a gauge value to its label text; it stays null until updateDeviceRow sets it.
        /// </summary>
        public Func<double, string> Formatter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Both static dialog helpers pass straight through to ListEK.
        /// </summary>
        public static void dialogListReport(bool isnewFile)
        {
            ListEK.dialogListReport(isnewFile);
        }

        public static void dialogSuccessSave()
        {
            ListEK.dialogSuccessSave();
        }

        public static async void dialogEdit()
        {
            var dialog = new CustomDialog();
            dialog.Content = new EditParam();
            // The dialog goes into EditParam's static slot before showing, so
            // EditParam.closeDialogSave can hide it.
            EditParam.setCustomDialog(dialog);
            await DialogManager.ShowMetroDialogAsync(Application.Current.MainWindow as MetroWindow, dialog);
        }

        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            if (device.getOnline())
            {
                // The edit slot is filled first because the EditParam constructor reads its values
                // from it.
                DeviceRepository.setSingleEditDevice(device);
                dialogEdit();
            }
            else
            {
                // Offline devices get the offline notice instead, and no dialog is built.
                await pokazOffline(device);
            }
        }

        private void btndetails_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            this.ListFlyout.IsOpen = false;
            this.DetailsFlyout.IsOpen = true;
            // The extremes are reloaded from the last hour's logs each time the details open.
            pokazMinMax(device.getId(), lblMaxValueDetail, lblMinValueDetail);
        }

        private void btnBackToList_click(object sender, RoutedEventArgs e)
        {
            this.ListFlyout.IsOpen = true;
            this.DetailsFlyout.IsOpen = false;
        }

        private void showDialogReport(object sender, RoutedEventArgs e)
        {
            dialogReport(((Device[])((Button)sender).Tag)[0], this.DetailsFlyout);
        }

        private void showListReport(object sender, RoutedEventArgs e)
        {
            // The single-device slot is set before the list report opens, and false is passed on
            // as isnewFile.
            DeviceRepository.setSingleDevice(((Device[])((Button)sender).Tag)[0]);
            ListEK.dialogListReport(false);
        }

        private void removeDevice(object sender, RoutedEventArgs e)
        {
            usunUrzadzenie(((Device[])((Button)sender).Tag)[0]);
        }

        internal static void pokazNazwe(Device device, string model, Label nazwa, Label serial, Label nazwaDetail, Label serialDetail)
        {
            // Example: id 7, model "ECB2030W: " and name "Room A" give "(7) ECB2030W: Room A". The
            // List tile passes an empty model, which gives "(7) Room A".
            nazwa.Content = "(" + device.getId() + ") " + model + device.getName();
            serial.Content = "S/N: " + device.getSerial();
            // The details labels copy the list labels, so both views agree after each call.
            nazwaDetail.Content = nazwa.Content;
            serialDetail.Content = serial.Content;
        }

        /// <summary>
        /// The icon's _cz picture when it is on, its _sz picture otherwise.
        /// </summary>
        internal static BitmapImage obraz(string nazwa, bool wlaczony)
        {
            // Example: ("door", true) loads door_cz.png from the application's Images resources,
            // and ("door", false) loads door_sz.png.
            return new BitmapImage(new Uri(@"pack://application:,,,/Images/" + nazwa + (wlaczony ? "_cz" : "_sz") + ".png", UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Applies the Background, Border and ColorText style of the status ("Online", "Offline"
        /// or "Alarm") to the status grid, border and label of the list and of the details.
        /// </summary>
        internal static void ustawStyl(string stan, Grid grid, Grid gridDetail, Border border, Border borderDetail, Label label, Label labelDetail)
        {
            // Example: stan "Alarm" looks up the keys BackgroundAlarm, BorderAlarm and
            // ColorTextAlarm. Because these are resource references, the styles follow later
            // changes to those resources.
            grid.SetResourceReference(FrameworkElement.StyleProperty, "Background" + stan);
            gridDetail.SetResourceReference(FrameworkElement.StyleProperty, "Background" + stan);
            border.SetResourceReference(FrameworkElement.StyleProperty, "Border" + stan);
            borderDetail.SetResourceReference(FrameworkElement.StyleProperty, "Border" + stan);
            label.SetResourceReference(FrameworkElement.StyleProperty, "ColorText" + stan);
            labelDetail.SetResourceReference(FrameworkElement.StyleProperty, "ColorText" + stan);
        }

        internal static bool czyAlarm(Device device)
        {
            // True when either of the first two alarm flags, the alarm relay or the compressor
            // alarm equals 1; Ecb2030W adds its external alarms on top.
            return device.Alarm.getAlarm1() == 1 || device.Alarm.getAlarm2() == 1 || device.getAlarmRelay() == 1 || device.getCompressorAlarm() == 1;
        }

        /// <summary>
        /// The probe faults, alarms and open doors that the controller reports, one per line.
        /// </summary>
        internal static string opisAlarmow(Device device)
        {
            // The twelve descriptions pair by index with the twelve flags below, so both arrays
            // must keep the same order and length.
            string[] opisy = { "Zwarcie czujnika P1", "Przerwa czujnika P1", "Zwarcie czujnika P2", "Przerwa czujnika P2", "Alarm 1", "Alarm 2", "Alarm 3", "Alarm 4", "Alarm 5", "Alarm 6", "Drzwi 1 otwarte", "Drzwi 2 otwarte" };
            int[] flagi = { device.getCompactP1(), device.getDisconnectedP1(), device.getCompactP2(), device.getDisconnectedP2(), device.Alarm.getAlarm1(), device.Alarm.getAlarm2(), device.Alarm.getAlarm3(), device.Alarm.getAlarm4(), device.Alarm.getAlarm5(), device.Alarm.getAlarm6(), device.getDoorOpenAlarm1(), device.getDoorOpenAlarm2() };
            // Example: only P1 disconnected and door 1 open give "Przerwa czujnika P1" and "Drzwi
            // 1 otwarte" on two lines; with no flag set the result is an empty string.
            return String.Join(Environment.NewLine, opisy.Where((opis, i) => flagi[i] == 1));
        }

        /// <summary>
        /// The last hour's highest and lowest reading, as on ListEK: "-,-" with fewer than five
        /// readings or when a reading of 990 or more is among them.
        /// </summary>
        internal static void pokazMinMax(int id, Label max, Label min)
        {
            ChartValues<DateModel> devicesLogs = new DbConnection().selectLastHourLogs(id);
            max.Content = "-,-";
            min.Content = "-,-";
            // Example: the five readings 2.0, 2.4, 3.1, 2.8 and 2.2 show a max of "3.1°" and a min
            // of "2.0°". If one of them is 998 instead, both labels stay "-,-".
            if (devicesLogs.Count > 4)
            {
                double minTemp = devicesLogs.Min(x => x.Value);
                double maxTemp = devicesLogs.Max(x => x.Value);
                if (minTemp < 990 && maxTemp < 990)
                {
                    max.Content = String.Format("{0:0.0}", maxTemp) + "°";
                    min.Content = String.Format("{0:0.0}", minTemp) + "°";
                }
            }
        }

        /// <summary>
        /// The report dialog gets the device serial and this tile's details flyout, and it is put
        /// in ReportDialog's static slot before showing.
        /// </summary>
        internal static async void dialogReport(Device device, Flyout details)
        {
            var dialog = new CustomDialog();
            dialog.Content = new ReportDialog(device.getSerial(), details);
            ReportDialog.setCustomDialog(dialog);
            await DialogManager.ShowMetroDialogAsync(Application.Current.MainWindow as MetroWindow, dialog);
        }

        internal static async System.Threading.Tasks.Task pokazOffline(Device device)
        {
            // Only an OK button is offered, and the awaited task finishes when the message closes.
            await DialogManager.ShowMessageAsync(Application.Current.MainWindow as MetroWindow, device.getName() + " status - Offline", "Konfiguracja urządzenia jest możliwa wyłącznie w trybie online", MessageDialogStyle.Affirmative, null);
        }

        /// <summary>
        /// Asks, then removes the device from the database and the list, as ListEK does.
        /// </summary>
        internal static async void usunUrzadzenie(Device device)
        {
            MessageDialogResult result = await DialogManager.ShowMessageAsync(Application.Current.MainWindow as MetroWindow, "Czy chcesz usunąć to urządzenie?", "Usuń urządzenie", MessageDialogStyle.AffirmativeAndNegative, null);
            if (result == MessageDialogResult.Affirmative)
            {
                // The database row is removed first. Then a fresh repository builds its list and
                // drops the id, and the notification list is refreshed.
                new DbConnection().removeDevice(device.getId());
                DeviceRepository devRepo = new DeviceRepository();
                devRepo.createList();
                devRepo.removeDevice(device.getId());
                Notification.refreshList();
            }
            // This runs whether or not removal was confirmed, and it switches the main window to
            // its empty state once no device is left.
            if (DeviceRepository.getDeviceList().Count == 0) MainWindow.ListIsEmpty();
        }
    }
}
