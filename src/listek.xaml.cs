/*
 * Builds and refreshes the panel for one device, with a list view and a details view held in two
 * flyouts that show status styling, readings, setpoints, relay icons, a circular gauge and a
 * last-hour line chart. The constructor looks the device up by id in DeviceRepository, fills both
 * views, stores the device in each button's Tag as a one-element array, and loads the chart from
 * DbConnection.selectLastHourLogs. After that, callers push changes through updateDeviceRow,
 * updatedStatus, productOffline and setTextStatus. Button handlers read the device back from Tag
 * and open MahApps dialogs on the application's main window. Bindings resolve against the control
 * itself, and Value, AxisMin and AxisMax raise PropertyChanged when set.
 */
using System;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using MahApps.Metro.Controls;
using System.Windows.Controls;
using System.ComponentModel;
using System.Data.SqlServerCe;
using System.Windows.Media;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using System.Windows.Threading;
using LiveCharts.Wpf.Charts.Base;
using MahApps.Metro;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    public partial class ListEK : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Value; assigning through the property instead of this field is what
        /// notifies the bindings.
        /// </summary>
        private double _value;
        /// <summary>
        /// Static flyout references shared by every ListEK instance, so each assignment overwrites
        /// the last: listFlayout is set by each constructor and detailsFlayout by each details
        /// click.
        /// </summary>
        public static Flyout detailsFlayout;
        public static Flyout editFlayout;
        public static Flyout listFlayout;
        public static Flyout reportFlayout;
        /// <summary>
        /// Chart time-axis limits expressed in DateTime ticks, written only through SetAxisLimits.
        /// </summary>
        private double _axisMax;
        private double _axisMin;

        /// <summary>
        /// Sets up the panel for the device with the given id, opening the list flyout and closing
        /// the details flyout.
        /// </summary>
        public ListEK(int id)
        {
            InitializeComponent();
            // Applies the blue accent and light base theme to the whole application, not just this
            // control, and repeats on every construction.
            ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent("Blue"), ThemeManager.GetAppTheme("BaseLight"));
            DbConnection conn = new DbConnection();
            listFlayout = this.ListFlyout;
            this.DetailsFlyout.IsOpen = false;
            this.ListFlyout.IsOpen = true;
            // Makes the control its own binding source, so XAML paths such as Value, Values,
            // AxisMin and AxisMax resolve to the properties below.
            this.DataContext = this;
            Device device = DeviceRepository.findProductById(id);
            this.lblNameList.Content = "(" + device.getId() + ") EK3030E: " + device.getName();
            this.lblSerialList.Content = "S/N: " + device.getSerial();

            this.lblNameDetail.Content = "(" + device.getId() + ") EK3030E: " + device.getName();
            this.lblSerialDetail.Content = "S/N: " + device.getSerial();
            this.btnRemoveDevice.Tag = new Device[1] { device };

            // A reading of 999 is skipped, leaving Value at its previous value (0 on a new
            // instance).
            if (device.getTemp1() != 999) { Value = device.getTemp1(); };

            //définition boutons
            btndetails.Tag = new Device[1] { device };
            btnEdit.Tag = new Device[1] { device };
            btnRaport.Tag = new Device[1] { device };
            btnSwitchDefrost.Tag = new Device[1] { device };

            // The constructor charts the raw logs, while btndetails_Click first passes them
            // through ChartValueList.
            ChartValues<DateModel> devicesLogs = conn.selectLastHourLogs(device.getId());
            handleLinearChart(devicesLogs);

            // Min and max appear only when there are more than 4 points and both extremes are
            // below 990; for example five points from 2.0 to 4.74 give "4.7°" and "2.0°", while
            // four points or a 995 value show "-,-".
            if (devicesLogs.Count > 4)
            {
                double minTemp = devicesLogs.Min(x => x.Value);
                double maxTemp = devicesLogs.Max(x => x.Value);

                if (minTemp < 990 && maxTemp < 990)
                {
                    lblMaxValueDetail.Content = String.Format("{0:0.0}", maxTemp) + "°";
                    lblMinValueDetail.Content = String.Format("{0:0.0}", minTemp) + "°";
                }
                else
                {
                    lblMaxValueDetail.Content = "-,-";
                    lblMinValueDetail.Content = "-,-";
                }
            }
            else
            {
                lblMaxValueDetail.Content = "-,-";
                lblMinValueDetail.Content = "-,-";
            }

            btnListRaport.Tag = new Device[1] { device };

            // Starting icon images; updatedStatus later swaps each one between this image and its
            // variant.
            imgCompressorDelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/odszr_sz.png", UriKind.RelativeOrAbsolute));
            imgCompressorRelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/cool_sz.png", UriKind.RelativeOrAbsolute));
            imgFan.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/went_sz.png", UriKind.RelativeOrAbsolute));
            imgHeating.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/heat_sz.png", UriKind.RelativeOrAbsolute));
            imgAlarm.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/alarm_sz.png", UriKind.RelativeOrAbsolute));
            imgDoor.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/door_sz.png", UriKind.RelativeOrAbsolute));

        }

        /// <summary>
        /// Refreshes the name and serial labels in both views and, only while the device is online,
        /// its setpoints. Offline devices keep whatever setpoint labels were last written.
        /// </summary>
        public void updateDeviceRow(int id)
        {
            Device device = DeviceRepository.findProductById(id);
            this.lblNameList.Content = "(" + device.getId() + ") EK3030E: " + device.getName();
            this.lblSerialList.Content = "S/N: " + device.getSerial();

            this.lblNameDetail.Content = "(" + device.getId() + ") EK3030E: " + device.getName();
            this.lblSerialDetail.Content = "S/N: " + device.getSerial();
            if (device.getOnline())
            {
                // Heating mode 1 selects the heating on/off pair; any other mode value falls to
                // the cooling pair.
                if (device.getHeatingMode() == 1)
                {
                    lblNastawaUpValue.Content = String.Format("{0:0.0}", device.getOnTempHeatingMode()) + "°";
                    lblNastawaDownValue.Content = String.Format("{0:0.0}", device.getOffTempHeatingMode()) + "°";
                }
                else
                {
                    lblNastawaUpValue.Content = String.Format("{0:0.0}", device.getOnTempCoolingMode()) + "°";
                    lblNastawaDownValue.Content = String.Format("{0:0.0}", device.getOffTempCoolingMode()) + "°";
                }
                lblDefrostTempValue.Content = String.Format("{0:0.0}", device.getDefrostTemperature()) + "°";
            }

            // As in the constructor, a 999 reading leaves Value unchanged.
            if (device.getTemp1() != 999) { Value = device.getTemp1(); };

            // Formatter is assigned only here, so it stays null until the first call; it turns 5
            // into "5 C".
            Formatter = value => value + " C";
        }

        /// <summary>
        /// Clears only the min/max labels and zeroes Value; status colours and readings are handled
        /// by updatedStatus.
        /// </summary>
        public void productOffline()
        {
            lblMaxValueDetail.Content = "-";
            lblMinValueDetail.Content = "-";
            Value = 0;
        }


        /// <summary>
        /// Setting Value always raises PropertyChanged, even when the new value equals the old one.
        /// </summary>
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

        /// <summary>
        /// The null check keeps the raise from throwing when nothing has subscribed yet.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Switches to the details flyout and publishes it through the static detailsFlayout. It
        /// then reloads the last-hour logs, passes them through ChartValueList for the window from
        /// one hour ago to now, and redraws the chart.
        /// </summary>
        private void btndetails_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];

            this.ListFlyout.IsOpen = false;
            this.DetailsFlyout.IsOpen = true;
            detailsFlayout = this.DetailsFlyout;
            DbConnection conn = new DbConnection();
            ChartValues<DateModel> devicesLogs = conn.selectLastHourLogs(device.getId());

            DeviceRepository deviceRepo = new DeviceRepository();
            devicesLogs = deviceRepo.ChartValueList(DateTime.Now.AddHours(-1), DateTime.Now, devicesLogs);

            handleLinearChart(devicesLogs);
        }
        /// <summary>
        /// Restores the list flyout and closes the details flyout, the reverse of btndetails_Click.
        /// </summary>
        private void btnBackToList_click(object sender, RoutedEventArgs e)
        {
            this.ListFlyout.IsOpen = true;
            this.DetailsFlyout.IsOpen = false;
        }

        /// <summary>
        /// Editing is offered only for an online device. The device is registered with
        /// DeviceRepository.setSingleEditDevice before the edit dialog opens; otherwise a message
        /// dialog opens on the main window.
        /// </summary>
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            if(device.getOnline())
            {
                DeviceRepository.setSingleEditDevice(device);
                dialogEdit();
            }else
            {
                await DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, device.getName() + " status - Offline", "Konfiguracja urządzenia jest możliwa wyłącznie w trybie online", MessageDialogStyle.Affirmative, null);

            }
        }

        /// <summary>
        /// Registers the tagged device with DeviceRepository and opens the report list with
        /// isnewFile false.
        /// </summary>
        private void showListReport(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];

            DeviceRepository.setSingleDevice(device);
            ListEK.dialogListReport(false);
        }

        /// <summary>
        /// Reopens the details flyout without touching the list flyout's state.
        /// </summary>
        private void backFromReportList(object sender, RoutedEventArgs e)
        {
            this.DetailsFlyout.IsOpen = true;
        }

        /// <summary>
        /// Maps each DateModel to X = DateTime.Ticks and Y = Value. Charting.For registers that
        /// mapping globally for DateModel, not just for this chart. The list is assigned to Values,
        /// the axis labels and the 10-minute step are set, and the window is anchored at the
        /// current time.
        /// </summary>
        public void handleLinearChart(ChartValues<DateModel> list)
        {
            var mapper = Mappers.Xy<DateModel>()
                            .X(model => model.DateTime.Ticks)
                            .Y(model => model.Value);

            Charting.For<DateModel>(mapper);
            
            Values = list;
            // Turns an axis value in ticks back into a clock label, e.g. the ticks for 14:30:45
            // display as "14:30".
            DateTimeFormatter = value => new DateTime((long)value).ToString("HH:mm");
            AxisStep = TimeSpan.FromMinutes(10).Ticks;
            SetAxisLimits(DateTime.Now);
        }

        /// <summary>
        /// Plain auto-properties without change notification, unlike AxisMax and AxisMin below.
        /// </summary>
        public ChartValues<DateModel> Values { get; set; }
        public Func<double, string> DateTimeFormatter { get; set; }
        /// <summary>
        /// Ten minutes in ticks is 6,000,000,000, so a one-hour window shows about six steps.
        /// </summary>
        public double AxisStep { get; set; }
        public double AxisMax
        {
            get { return _axisMax; }
            set
            {
                _axisMax = value;
                OnPropertyChanged("AxisMax");
            }
        }
        public double AxisMin
        {
            get { return _axisMin; }
            set
            {
                _axisMin = value;
                OnPropertyChanged("AxisMin");
            }
        }

        /// <summary>
        /// Timer and R are read by RunDataOnClick and TimerOnTick; IsDataInjectionRunning records
        /// whether the timer was last started or stopped.
        /// </summary>
        public DispatcherTimer Timer { get; set; }
        public bool IsDataInjectionRunning { get; set; }
        public Random R { get; set; }

        /// <summary>
        /// Toggles the timer: the first click starts it, and the next click stops it and returns
        /// early.
        /// </summary>
        private void RunDataOnClick(object sender, RoutedEventArgs e)
        {
            if (IsDataInjectionRunning)
            {
                Timer.Stop();
                IsDataInjectionRunning = false;

                return;
            }

            Timer.Start();
            IsDataInjectionRunning = true;
        }

        /// <summary>
        /// Appends a point at the current time with a random whole value from 0 to 11 (Next
        /// excludes 12), moves the axis window, and then trims the oldest point. Because the trim
        /// follows the add, the count briefly reaches 31 before returning to 30.
        /// </summary>
        private void TimerOnTick(object sender, EventArgs eventArgs)
        {
            var now = DateTime.Now;

            Values.Add(new DateModel
            {
                DateTime = now,
                Value = R.Next(0, 12)
            });

            SetAxisLimits(now);

            //lets only use the last 30 values
            if (Values.Count > 30) Values.RemoveAt(0);
        }

        /// <summary>
        /// For now = 12:00 the axis runs from 11:00 to 12:01.
        /// </summary>
        private void SetAxisLimits(DateTime now)
        {
            AxisMax = now.Ticks + TimeSpan.FromMinutes(1).Ticks; // keep the axis one minute ahead
            AxisMin = now.Ticks - TimeSpan.FromMinutes(60).Ticks; // show the last hour
        }



        /// <summary>
        /// Opens the report dialog for the tagged device, identified by its serial rather than its
        /// id.
        /// </summary>
        private void showDialogReport(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];

            dialogReport(device.getSerial());
        }

        /// <summary>
        /// Hosts a ReportDialog inside a MahApps CustomDialog on the main window; the details
        /// flyout is passed in along with the serial.
        /// </summary>
        private async void dialogReport(string serial)
        {
            MetroWindow window = System.Windows.Application.Current.MainWindow as MetroWindow;

            // create metro dialog and set content
            var dialog = new CustomDialog();
            // ReportDialog also receives this panel's details flyout, and the dialog itself is
            // handed over through ReportDialog.setCustomDialog before it is shown.
            var dialogChart = new ReportDialog(serial, this.DetailsFlyout);
            dialog.Content = dialogChart;
            //aktualzowanie dialogu z zewnatrz
            ReportDialog.setCustomDialog(dialog);
            // show metro dialog
            await window.ShowMetroDialogAsync(dialog);
        }

        /// <summary>
        /// Static, so it can be called without a panel instance; it opens an EditParamEK inside a
        /// CustomDialog on the main window.
        /// </summary>
        public static async void dialogEdit()
        {
            var dialog = new CustomDialog();
            var dialogEdit = new EditParamEK();
            dialog.Content = dialogEdit;
            //aktualzowanie dialogu z zewnatrz
            EditParamEK.setCustomDialog(dialog);
            // show metro dialog
            await DialogManager.ShowMetroDialogAsync(System.Windows.Application.Current.MainWindow as MetroWindow, dialog);
            
        }

        /// <summary>
        /// Shows an affirmative-only message dialog on the main window; there is no result to read.
        /// </summary>
        public static async void dialogSuccessSave()
        {
            await DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, "Zakończono zapis parametrów", "Czy chcesz zakończyć proces konfiguracji", MessageDialogStyle.Affirmative, null);

        }

        /// <summary>
        /// Restyles both views from the stored device in one of three ways. A device lookup that
        /// returns null changes nothing. An offline device gets offline styles, "-,-" values and
        /// the starting icons. An online device with a reading other than 999 gets online or alarm
        /// styles, the temperature, gauge rotation and relay icons. An online device whose reading
        /// is 999 keeps its current look and only has its alarms checked.
        /// </summary>
        public void updatedStatus(int id, double temp)
        {
            Device updatedDevice = DeviceRepository.findProductById(id);
            AlarmRepository alarmRepo = new AlarmRepository();

            if (updatedDevice != null)
            {
                if (!updatedDevice.getOnline())
                {
                    this.GridStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundOffline");
                    this.GridStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundOffline");

                    this.BorderStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BorderOffline");
                    this.BorderStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BorderOffline");

                    this.lblStstusList.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextOffline");
                    this.lblStstusDetail.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextOffline");

                    this.lblStstusList.Content = "Offline";
                    this.lblStstusDetail.Content = "Offline";
                    
                    
                    lblTempValue.Content = "-,-";
                    lblTempValueDetail.Content = "-,-";
                    lblNastawaUpValue.Content = "-,-";
                    lblNastawaDownValue.Content = "-,-";
                    lblDefrostTempValue.Content = "-,-";
                    imgCompressorDelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/odszr_sz.png", UriKind.RelativeOrAbsolute));
                    imgCompressorRelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/cool_sz.png", UriKind.RelativeOrAbsolute));
                    imgFan.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/went_sz.png", UriKind.RelativeOrAbsolute));
                    imgHeating.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/heat_sz.png", UriKind.RelativeOrAbsolute));
                    imgAlarm.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/alarm_sz.png", UriKind.RelativeOrAbsolute));
                    imgDoor.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/door_sz.png", UriKind.RelativeOrAbsolute));
                    Console.WriteLine("produkt offline: " + updatedDevice.getId());
                }
                else
                {
                    // getOnline is already known to be true here, so only the 999 check decides
                    // this branch.
                    if (updatedDevice.getOnline() && temp != 999)
                    {
                        this.GridStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundOnline");
                        this.GridStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundOnline");

                        this.BorderStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BorderOnline");
                        this.BorderStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BorderOnline");

                        this.lblStstusList.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextOnline");
                        this.lblStstusDetail.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextOnline");

                        this.lblStstusList.Content = "Online";
                        this.lblStstusDetail.Content = "Online";
                        
                        
                        lblTempValue.Content = String.Format("{0:0.0}", temp) + "°";
                        lblTempValueDetail.Content = String.Format("{0:0.0}", temp) + "°";
                        rotateCircleChart(temp);
                        // Any one of the four alarm flags equal to 1 overrides the online styles
                        // just set, since the later style reference wins.
                        if (updatedDevice.Alarm.getAlarm1() == 1 || updatedDevice.Alarm.getAlarm2() == 1 || updatedDevice.getAlarmRelay() == 1 || updatedDevice.getCompressorAlarm() == 1)
                        {
                            lblTempValue.Content = String.Format("{0:0.0}", temp) + "°";
                            lblTempValueDetail.Content = String.Format("{0:0.0}", temp) + "°";
                            rotateCircleChart(temp);
                            this.GridStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundAlarm");
                            this.GridStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BackgroundAlarm");

                            this.BorderStatusList.SetResourceReference(FrameworkElement.StyleProperty, "BorderAlarm");
                            this.BorderStatusDetail.SetResourceReference(FrameworkElement.StyleProperty, "BorderAlarm");

                            this.lblStstusList.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextAlarm");
                            this.lblStstusDetail.SetResourceReference(FrameworkElement.StyleProperty, "ColorTextAlarm");
                        }
                        // The compressor relay flag drives the defrost button text and the
                        // device's OnDefrost flag, which changeDefrost reads to choose its prompt.
                        if (updatedDevice.getCompressorRelay() == 1)
                        {
                            imgCompressorDelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/odszr_cz.png", UriKind.RelativeOrAbsolute));
                            btnSwitchDefrost.Content = "Wyłącz";
                            updatedDevice.setOnDefrost(true);
                        }
                        else { imgCompressorDelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/odszr_sz.png", UriKind.RelativeOrAbsolute));
                            btnSwitchDefrost.Content = "Włącz";
                            updatedDevice.setOnDefrost(false);
                        }
                            

                        // The cooling icon lights only in mode 0 and the heating icon only in mode
                        // 1, so the two are never both lit.
                        if (updatedDevice.getCoolingOn() == 1 && updatedDevice.getHeatingMode() == 0)
                            imgCompressorRelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/cool_cz.png", UriKind.RelativeOrAbsolute));
                        else imgCompressorRelay.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/cool_sz.png", UriKind.RelativeOrAbsolute));

                        if (updatedDevice.getFan() == 1)
                            imgFan.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/went_cz.png", UriKind.RelativeOrAbsolute));
                        else imgFan.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/went_sz.png", UriKind.RelativeOrAbsolute));

                        if (updatedDevice.getHeatingOn() == 1 && updatedDevice.getHeatingMode() == 1)
                            imgHeating.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/heat_cz.png", UriKind.RelativeOrAbsolute));
                        else imgHeating.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/heat_sz.png", UriKind.RelativeOrAbsolute));

                        // Uses the same four alarm flags as the styling check above, listed in a
                        // different order.
                        if (updatedDevice.getAlarmRelay() == 1 || updatedDevice.Alarm.getAlarm1() == 1 || updatedDevice.Alarm.getAlarm2() == 1 || updatedDevice.getCompressorAlarm() == 1)
                            imgAlarm.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/alarm_cz.png", UriKind.RelativeOrAbsolute));
                        else imgAlarm.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/alarm_sz.png", UriKind.RelativeOrAbsolute));

                        if (updatedDevice.getDoorOpenAlarm() == 1)
                            imgDoor.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/door_cz.png", UriKind.RelativeOrAbsolute));
                        else imgDoor.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Images/door_sz.png", UriKind.RelativeOrAbsolute));

                    }
                    // The result of checkAlarm replaces updatedDevice, so the copy saved below is
                    // whatever that call returns.
                    updatedDevice = alarmRepo.checkAlarm(updatedDevice);
                }
                // Runs for online and offline devices alike, writing the device back to the shared
                // list.
                DeviceRepository.updateDeviceList(updatedDevice);

            }
        }

        /// <summary>
        /// An empty string leaves the labels unchanged; any other value, including null, is written
        /// to both status labels.
        /// </summary>
        public void setTextStatus(string ListStatus)
        {
            if (ListStatus != "")
            {
                lblStstusList.Content = ListStatus;
                lblStstusDetail.Content = ListStatus;
            }
        }

        /// <summary>
        /// Negative readings mirror the gauge horizontally, rotate it 180 degrees about (75, 90)
        /// and start it blue; zero and above reset it unrotated and red. A NaN reading fails both
        /// tests, so the gauge stays as it was.
        /// </summary>
        public void rotateCircleChart(double temp)
        {
            if (temp < 0) {
                ChartCircle.RenderTransform = new RotateTransform(180, 75, 90);
                ChartCircle.LayoutTransform = new ScaleTransform { ScaleX = -1 };
                ChartCircle.FromColor = Colors.Blue;

                detailCircleChart.RenderTransform = new RotateTransform(180, 75, 90);
                detailCircleChart.LayoutTransform = new ScaleTransform { ScaleX = -1 };
                detailCircleChart.FromColor = Colors.Blue;
            }

            if (temp >= 0)
            {
                ChartCircle.RenderTransform = new RotateTransform(0, 75, 90);
                ChartCircle.LayoutTransform = new ScaleTransform { ScaleX = 1 };
                ChartCircle.FromColor = Colors.Red;

                detailCircleChart.RenderTransform = new RotateTransform(0, 75, 90);
                detailCircleChart.LayoutTransform = new ScaleTransform { ScaleX = 1 };
                detailCircleChart.FromColor = Colors.Red;
            }
        }

        /// <summary>
        /// Static entry point, also called from showListReport; isnewFile is passed straight to the
        /// ListReport constructor.
        /// </summary>
        public static async void dialogListReport(bool isnewFile)
        {
            // create metro dialog and set content
            var dialog = new CustomDialog();
            var dialogReport = new ListReport(isnewFile);
            dialog.Content = dialogReport;

            // The dialog reference is handed to the ListReport before it is shown.
            dialogReport.setCustomDialog(dialog);
            await DialogManager.ShowMetroDialogAsync(System.Windows.Application.Current.MainWindow as MetroWindow, dialog);
        }

        /// <summary>
        /// After the user confirms in a two-button dialog, the device is deleted from the database.
        /// The repository list is then rebuilt with createList, the id is removed from it, and
        /// Notification.refreshList runs.
        /// </summary>
        private async void removeDevice(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            DbConnection db = new DbConnection();

            MessageDialogResult result = await DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, "Czy chcesz usunąć to urządzenie?", "Usuń urządzenie", MessageDialogStyle.AffirmativeAndNegative, null);

            // The result is compared by its enum name, so only the affirmative button triggers
            // removal.
            if (result.ToString().Equals("Affirmative"))
            {
                db.removeDevice(device.getId());
                DeviceRepository devRepo = new DeviceRepository();
                devRepo.createList();
                devRepo.removeDevice(device.getId());
                Notification.refreshList();
            }
            // This check runs even when the user cancels, and MainWindow.ListIsEmpty is called
            // whenever the list holds no devices.
            if (DeviceRepository.getDeviceList().Count == 0) MainWindow.ListIsEmpty();
        }

        /// <summary>
        /// Returns nullOutput if any argument is null, otherwise the normal format. For example
        /// ("{0}°", "-", null) gives "-", and ("{0}°", "-", 4.5) gives "4.5°".
        /// </summary>
        public static string StringFormatNull(string format, string nullOutput, params object[] args)
        {
            if (args.Any(o => o == null))
            {
                return nullOutput;
            }

            return string.Format(format, args);
        }

        /// <summary>
        /// The prompt text depends on the device's OnDefrost flag, which updatedStatus sets from
        /// the compressor relay. On confirmation, the device is registered with DeviceRepository
        /// and a "defrost" operation is passed to ModbusService, and the button takes the
        /// ButtonDerfostStyle style.
        /// </summary>
        private async void changeDefrost(object sender, RoutedEventArgs e)
        {
            Device device = ((Device[])((Button)sender).Tag)[0];
            String text = "";
            if (device.getOnDefrost()) text = "Czy chcesz wyłczyć odszranianie?";
            else text = "Czy chcesz włączyć odszranianie?";
            MessageDialogResult result = await DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, "Odszranianie", text, MessageDialogStyle.AffirmativeAndNegative, null);
            // Any answer other than the affirmative button leaves the device and the button
            // unchanged.
            if (result.ToString().Equals("Affirmative"))
            {
                DeviceRepository.setSingleDevice(device);

                ModbusService.setOperation("defrost");
                btnSwitchDefrost.SetResourceReference(FrameworkElement.StyleProperty, "ButtonDerfostStyle");
            }
        }
    }
}
