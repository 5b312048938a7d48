/*
 * Keeps one static device list, the Modbus link and the WPF panels the app shares, and builds the
 * device rows shown in the main stack panel. createList reloads devices from the database and
 * makes one row control per device type, while refreshList re-adds the rows already built.
 * listParams and ChartValueList walk a per-minute time array from getTimeArray and look up each
 * minute in stored samples to fill report rows and chart points. The rest lists saved PDF reports
 * for a device, opens the settings dialog and builds the notification list from database messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System.Collections.ObjectModel;
using LiveCharts;
using LiveCharts.Wpf;

namespace Belsavia
{
    class DeviceRepository
    {
        /// <summary>
        /// All fields are static, so every DeviceRepository instance and every static caller share
        /// one device list, one Modbus object and the same panel references.
        /// </summary>
        public static Modbus mb;
        private static List<Device> DeviceList;
        private static bool EditChange = false;
        public static bool SendPost = false;
        public static byte[] dataBytePost = null;
        public static string[] NewProdData = new string[3];
        private static StackPanel StackPanel;
        private static StackPanel EditStackPanel;
        private static Grid WrapList;
        private static Grid Load;
        private static Device SingleEditDevice;
        private static Device SingleDevice;

        public static Device NewDevice;

        public static void setSingleEditDevice(Device SingleEditdevice)
        {
            SingleEditDevice = SingleEditdevice;
        }

        public static Device getSingleEditDevice()
        {
            return SingleEditDevice;
        }

        public static void setSingleDevice(Device Singledevice)
        {
            SingleDevice = Singledevice;
        }

        public static Device getSingleDevice()
        {
            return SingleDevice;
        }

        public static void setEditChange(Boolean editChange)
        {
            EditChange = editChange;
        }

        public static Boolean getEditChange()
        {
            return EditChange;
        }

        /// <summary>
        /// Builds the Modbus object on first use with fixed 9600 baud, 8 data bits, no parity and
        /// one stop bit; later calls return the same object.
        /// </summary>
        public static Modbus getModbus()
        {
            if (mb == null)
            {
                // mb is assigned before the port is opened, so if opening throws, the object is
                // still kept and later calls return it without trying to open again.
                mb = new Modbus();
                int BaudRate = 9600;
                Parity parity = Parity.None;
                int DataBits = 8;
                StopBits stopBits = StopBits.One;
                try
                {
                    DbConnection db = new DbConnection();
                    Config configSettings = db.selectDbSettings();
                    if (configSettings == null)
                    {
                        configSettings = new Config();
                    }
                    // When no COM port is configured, the Modbus object is created but never
                    // opened.
                    if (configSettings.getCOM() != null)
                    {
                        mb.Otworz(configSettings.getCOM(), BaudRate, DataBits, parity, stopBits);
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("getModbus : " + e.Message);
                }
            }
            return mb;
        }

        public static void setDeviceList(List<Device> list)
        {
            DeviceList = list;
        }
        /// <summary>
        /// Creates an empty list when none has been set, so callers of this getter never get null.
        /// </summary>
        public static List<Device> getDeviceList()
        {
            if (DeviceList == null)
            {
                DeviceList = new List<Device>();
            }
            return DeviceList;
        }

        public static void setStackPanel(StackPanel stackPanel)
        {
            StackPanel = stackPanel;
        }

        public static StackPanel getStackPanel()
        {
            return StackPanel;
        }

        public static void setEditStackPanel(StackPanel editStackPanel)
        {
            EditStackPanel = editStackPanel;
        }

        public static StackPanel getEditStackPanel()
        {
            return EditStackPanel;
        }

        public static void setWrapList(Grid wrapList)
        {
            WrapList = wrapList;
        }

        public static Grid getWrapList()
        {
            return WrapList;
        }

        public static void setLoad(Grid load)
        {
            Load = load;
        }

        public static Grid getLoad()
        {
            return Load;
        }

        /// <summary>
        /// Reads the field directly rather than through getDeviceList, so the list must have been
        /// set or loaded first; returns the first match or null.
        /// </summary>
        public static Device findProductById(int id)
        {
            return DeviceList.Find(x => x.Id == id);
        }

        public static Device findBySN(string serialNamber)
        {
            return DeviceList.Find(x => x.getSerial() == serialNamber);
        }

        public bool findBySerial(string serial)
        {
            bool returnvalue = false;
            if (DeviceList.Find(x => x.getSerial() == serial) == null)
            {
                returnvalue = false;
            }
            else
            {
                returnvalue = true;
            }
            return returnvalue;
        }


        public static void updateDeviceList(Device produkt)
        {
            // The entry with the same id is replaced in a new list, so a loop over the old list
            // goes on undisturbed.
            setDeviceList(DeviceList.Select(s => s.Id == produkt.getId() ? produkt : s).ToList());
        }
        public static void addToDeviceList(Device device)
        {
              DeviceList.Add(device);
        }

        public void connection()
        {
            mb = getModbus();
        }
        public void setup_async()
        {
            // DoWork runs ConnectService.run_background on a pool thread, and ProgressChanged
            // calls updateView with each progress report.
            var bworker = new BackgroundWorker();
            ConnectService conn = new ConnectService();
            bworker.DoWork += conn.run_background;
            bworker.ProgressChanged += conn.updateView;
            // Without this flag, calling ReportProgress from the worker throws, so updateView
            // would never run.
            bworker.WorkerReportsProgress = true;
            bworker.RunWorkerAsync();
            Console.WriteLine("starttttttttttttttttttttt");
        }

        public void confirmDeviceList()
        {
            // Replaces the list with fresh Device objects from the database, so row controls
            // attached to the previous objects are no longer reachable through the list.
            DbConnection db = new DbConnection();
            DeviceList = null;
            DeviceList = db.selectDbDevices();



        }

        public void removeDevice(int id)
        {
            DeviceList.RemoveAll(x => x.Id == id);

        }

        public int createList()
        {
            // Clears the panel, reloads devices, then adds one row control per device by type: 1
            // gets ListEK, 2 gets List and 3 gets Ecb2030W. Other types get no row.
            getStackPanel().Children.Clear();
            confirmDeviceList();
            foreach (var device in DeviceList)
            {
                Console.WriteLine("urządzenie: " + device.Name);
                if (device.getTyp() == 1)
                {
                    device.ListRowEK = new ListEK(device.Id);
                    getStackPanel().Children.Add(device.ListRowEK);
                }
                if (device.getTyp() == 2)
                {
                    device.ListRow = new Belsavia.List(device.Id);
                    getStackPanel().Children.Add(device.ListRow);
                }

                if (device.getTyp() == 3)
                {
                    device.List2030 = new Ecb2030W(device.Id);
                    getStackPanel().Children.Add(device.List2030);
                }
                updateDeviceList(device);
            }
            // The Notification control goes last, after all device rows, and the config flyout
            // closes only when at least one device exists.
            if (DeviceList.Count > 0)
            {
                Notification notf = new Notification();
                getStackPanel().Children.Add(notf);
                MainWindow.configFlyout.IsOpen = false;
            }

            Console.WriteLine("wielkosc tablicy: " + DeviceList.Count);
            // Returns the count of devices loaded, including those of a type that got no row.
            return DeviceList.Count;
        }

        public static void refreshList()
        {

            // Reuses the row controls already built rather than creating new ones.
            getStackPanel().Children.Clear();
            // A device whose row fields are all null adds nothing; one with more than one row set
            // adds each in the order List, ListEK, Ecb2030W.
            foreach (Device device in DeviceList)
            {
                Console.WriteLine("urządzenie: " + device.Name);
                if (device.ListRow != null)
                {
                    getStackPanel().Children.Add(device.ListRow);
                                      
                }
                if (device.ListRowEK != null)
                {
                    getStackPanel().Children.Add(device.ListRowEK);

                }
                if (device.List2030 != null)
                {
                    getStackPanel().Children.Add(device.List2030);
                }
                
                
            }
            if (DeviceList.Count > 0)
            {
                Notification notf = new Notification();
                getStackPanel().Children.Add(notf);
                MainWindow.configFlyout.IsOpen = false;
            }
            else
            {
                // With no devices, the config flyout is left open instead of a notification row
                // being added.
                MainWindow.configFlyout.IsOpen = true;
            }

            Console.WriteLine("wielkosc tablicy: " + DeviceList.Count);
        }

        //Unix time
        public long UnixSystemTimeMin(DateTime czasSystemowy)
        {
            // Whole minutes since 1970-01-01, truncated. The input's Kind is ignored, so local
            // and UTC times are treated alike.
            TimeSpan t = czasSystemowy - new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)t.TotalMinutes;
        }
        //Różnica czasu w minutach
        public long getUnixMinutes(DateTime Start, DateTime End)
        {
            // Returns Start minus End in whole minutes, truncated toward zero, so it is positive
            // only when Start is later; getTimeArray passes (end, start) for this reason.
            TimeSpan t = Start - End;
            return (long)t.TotalMinutes;
        }

        public static long UnixSystemTimeSec(DateTime czasSystemowy)
        {
            // Whole seconds since 1970-01-01, truncated, with the same Kind handling as
            // UnixSystemTimeMin.
            TimeSpan t = czasSystemowy - new DateTime(1970, 1, 1, 0, 0, 0);
            return (long)t.TotalSeconds;
        }
        //Szukanie w liście 
        public string[] searchInList(List<Device> list, string data)
        {
            // Slots are T1, T2, D1 marker and alarm code. If no sample falls in the minute, all
            // four stay null, and listParams uses that to spot empty minutes.
            string[] lstReport = new string[4];


            // Matches on the minute text, so seconds are ignored. When several samples share a
            // minute, each one overwrites the slots and the last match wins.
            foreach (var kolekcja in list.Where(kolekcja => kolekcja.getDate().ToString("yyyy-MM-dd HH:mm") == data))
            {
                // NaN or a reading above 990 becomes "-"; otherwise the value's default ToString
                // text is kept.
                if (!double.IsNaN(kolekcja.getTemp1()))
                {
                    if (kolekcja.getTemp1() > 990d)
                    {
                        lstReport[0] = "-";
                    }
                    else
                    {
                        lstReport[0] = kolekcja.getTemp1().ToString();
                    }
                }
                else
                {
                    lstReport[0] = "-";
                }

                if (!double.IsNaN(kolekcja.getTemp2()))
                {
                    if (kolekcja.getTemp2() > 990d)
                    {
                        lstReport[1] = "-";
                    }
                    else
                    {
                        lstReport[1] = kolekcja.getTemp2().ToString();
                    }
                }
                else
                {
                    lstReport[1] = "-";
                }

                // D1 is shown only as a marker: "-" when zero, "*" for any other value.
                if (kolekcja.getD1() == 0)
                {
                    lstReport[2] = "-";
                }
                else
                {
                    lstReport[2] = "*";

                }


                // Maps the alarm number to an E-code. Code 0 gives an empty string, and codes with
                // no case leave the slot unchanged: null on the first match, or the earlier
                // sample's code.
                switch (kolekcja.getAlarmReport())
                {
                    case 0:
                        lstReport[3] = ""; //"Brak alarm";
                        break;
                    case 2: // gora T1
                        lstReport[3] = "E5";
                        break;
                    case 3://dol T1
                        lstReport[3] = "E6";
                        break;
                    case 4://gora T2
                        lstReport[3] = "E8";
                        break;
                    case 5://dol T2
                        lstReport[3] = "E9";
                        break;
                    case 6: //Di1 on
                        lstReport[3] = "E10";
                        break;
                    case 7://Di 2 off
                        lstReport[3] = "E11";
                        break;
                    case 12://Msg E4
                        lstReport[3] = "E4";
                        // Codes 12 and 13 replace the T2 text with "ern", and 14 and 15 replace
                        // T1, overriding the value written above.
                        lstReport[1] = "ern";
                        break;
                    case 13://Msg E3
                        lstReport[3] = "E3";
                        lstReport[1] = "ern";
                        break;
                    case 14://Msg E1
                        lstReport[3] = "E1";
                        lstReport[0] = "ern";
                        break;
                    case 15://Msg E2
                        lstReport[3] = "E2";
                        lstReport[0] = "ern";
                        break;
                    case 16://Bl baterii
                        lstReport[3] = "E7";
                        break;
                    case 19://Bl pamięci 2030
                        lstReport[3] = "E12";
                        break;
                    case 20://resetrtc 2030
                        lstReport[3] = "E13";
                        break;
                    case 21://oscylator 2030
                        lstReport[3] = "E14";
                        break;
                    case 22://bledy pamieci 2030 
                        lstReport[3] = "E15";
                        break;

                }

            }

            return lstReport;
        }


        public double searchInListChart(ChartValues<DateModel> list, string data)
        {


            // Returns the value of the last sample in the given minute, or NaN when there is none
            // or when that sample holds exactly 999.0.
            double value = double.NaN;
            foreach (var kolekcja in list.Where(kolekcja => kolekcja.DateTime.ToString("yyyy-MM-dd HH:mm") == data))
            {
                if (kolekcja.Value == 999.0)
                {
                    value = double.NaN;
                }
                else
                {
                    value = kolekcja.Value;
                }
               
            }

            return value;
        }
        public int getCountAlarms(List<ReportContent> list)
        {
            int iloscAlarmow = 0;

            // Counts the rows that carry an alarm code: listParams writes the E-codes into Alarm.
            foreach (var kolekcja in list.Where(kolekcja => kolekcja.Alarm != null && kolekcja.Alarm.StartsWith("E")))
            {
                iloscAlarmow++;
            }

            return iloscAlarmow;
        }
        //Tablica czasowa dla raportu
        public string[]getTimeArray(DateTime start, DateTime end)
        {
            // Builds one "yyyy-MM-dd HH:mm" entry per whole minute after start, up to end. For
            // example, start 10:00:00 and end 10:03:00 give 3 entries: 10:01, 10:02 and 10:03;
            // start itself is not included.
            long Iloscminut = getUnixMinutes(end, start);

            Console.WriteLine("IloscMinut unixtime - getTimeArray "+Iloscminut);

            // end must not be before start: a negative minute count cannot size the array. A span
            // under one minute gives an empty array.
            string[] arrayTime = new string[Iloscminut];

            for (int i = 0; i < arrayTime.Length; i++)
            {
                arrayTime[i] = start.AddMinutes(1).ToString("yyyy-MM-dd HH:mm");
                start = start.AddMinutes(1);

            }
            Console.WriteLine("arrayTime unixtime " + arrayTime.Length);

            return arrayTime;

        }
        //Wypełnienie raportu
        public List<ReportContent> listParams(DateTime start, DateTime end, List<Device> list)
        {

            // Produces exactly one ReportContent per minute from getTimeArray, so the row count
            // equals the minute span even where no data exists.
            List<ReportContent> attributeList = new List<ReportContent>();

            string[] arrayTime = getTimeArray(start, end);
            string[] resaultSearch = null;
            for (int i = 0; i < arrayTime.Length; i++)
            {

                resaultSearch = searchInList(list, arrayTime[i]);
                // A null T1 slot means searchInList found no sample for that minute, and that row
                // gets "-" in every column.
                if (resaultSearch[0] != null)
                {
                    string value1 = "-";
                    string value2 = "-";
                    // Readings above 990 have already become "-" in searchInList; these checks
                    // turn the exact texts "999" and "998" into "-" as well.
                    if(!resaultSearch[0].Equals("999")&& !resaultSearch[0].Equals("998"))
                    {
                        value1 = resaultSearch[0];
                    }

                    if (!resaultSearch[1].Equals("999") && !resaultSearch[1].Equals("998"))
                    {
                        value2 = resaultSearch[1];
                    }
                    // Alarm here can be an E-code, an empty string for code 0, or null for an
                    // unmapped code. getCountAlarms counts only the E-codes.
                    attributeList.Add(new ReportContent { Date = arrayTime[i], T1 = value1, T2 = value2, D1 = resaultSearch[2], Alarm = resaultSearch[3] });
                }
                else
                {
                    attributeList.Add(new ReportContent { Date = arrayTime[i], T1 = "-", T2 = "-", D1 = "-", Alarm = "-" });

                }

            }
            return attributeList;

        }

        public void buildReportList()
        {

            string[] FileArray = Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Raporty"));
        }

        //Wypełnienie wykresu
        public ChartValues<DateModel> ChartValueList(DateTime start, DateTime end, ChartValues<DateModel> list)
        {
            // Returns one point per minute of the range, with NaN where searchInListChart found no
            // usable value.
            ChartValues<DateModel> attributeList = new ChartValues<DateModel>();

            string[] arrayTime = getTimeArray(start, end);
            double resaultSearch= double.NaN;
            for (int i = 0; i < arrayTime.Length; i++)
            {

                resaultSearch = searchInListChart(list, arrayTime[i]);

                // The minute text is parsed back with the current culture's rules to get the
                // point's DateTime.
                attributeList.Add(new DateModel { DateTime = Convert.ToDateTime(arrayTime[i]), Value = resaultSearch });



            }
            return attributeList;

        }
        public ObservableCollection<ReportMenuItem> fillListReport(int id, bool isnewFile)
        {
          
            // Returns an empty collection when the Raporty folder under the user's documents
            // folder does not exist.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Raporty");

            ObservableCollection<ReportMenuItem> somelist = new ObservableCollection<ReportMenuItem>();
            if (Directory.Exists(path))
            {
                // Files are sorted by full path in descending string order. Among a device's
                // reports, the name that sorts last comes first.
                var files = from f in Directory.GetFiles(path , "*.pdf")
                            orderby f descending
                            select f;
                int i = 0;
                foreach (string file in files)
                {
                    // Names are <name>_<id>_<time>.pdf and a name may hold "_" too, so the id is
                    // the part between the last two underscores.
                    string nazwaPliku = Path.GetFileNameWithoutExtension(file);
                    int indexB = nazwaPliku.LastIndexOf("_");
                    int indexA = indexB > 0 ? nazwaPliku.LastIndexOf("_", indexB - 1) : -1;
                    
                    if (indexA >= 0)
                    {
                        if (nazwaPliku.Substring(indexA + 1, indexB - indexA - 1).Equals(id.ToString()))
                        {
                            string imagePath = "pack://application:,,,/Images/logo.png";

                            // Only the first matching file gets the new-file icon, and only when
                            // isnewFile is set; all others use the logo.
                            if(i==0 & isnewFile)
                            {
                                imagePath = "pack://application:,,,/Images/newfile.png";
                            }


                            // Each item holds the icon, the full path and the file name with
                            // extension for display.
                            somelist.Add(new ReportMenuItem { GridViewColumnName_ImageSource = imagePath, GridViewColumnName_Path = file, GridViewColumnName_LabelContent = Path.GetFileName(file) });

                            i++; 
                        }

                        
                    }


                }
            }
            return somelist;


        }

        public async void settings_dialog(bool scanCom)
        {
            // Wraps a Settings view in a MahApps CustomDialog and shows it on the main window,
            // which must be a MetroWindow.
            CustomDialog customDialog = new CustomDialog();



            Settings settings = new Settings(scanCom);
            settings.btnIgnoreSettings.Click += new RoutedEventHandler(btnIgnoreSettings_Click);
            // The dialog is stored in the button's Tag so the click handler can find which dialog
            // to hide.
            settings.btnIgnoreSettings.Tag = customDialog;

            customDialog.Content = settings;

            // Settings keeps the dialog statically, so code inside Settings can reach the dialog
            // that hosts it.
            Settings.setCustomDialog(customDialog);


            await DialogManager.ShowMetroDialogAsync(Application.Current.MainWindow as MetroWindow, customDialog);





        }

        private void btnIgnoreSettings_Click(object sender, RoutedEventArgs e)
        {
            // Reads the dialog back from the Tag set in settings_dialog and starts hiding it
            // without awaiting the result.
            var btn = sender as Button;
            var customDialog = btn.Tag as CustomDialog;
            DialogManager.HideMetroDialogAsync(Application.Current.MainWindow as MetroWindow, customDialog);
        }

        public ObservableCollection <NotificationRow> createMessageList()
        {

            // Loads message records from the database as Device objects and has
            // NotificationRow.createList turn them into rows.
            NotificationRow nr = new NotificationRow();
            DbConnection db = new DbConnection();
            List<Device> devMsgList = db.selectMsg();
            List<NotificationRow> list = nr.createList(devMsgList);
            ObservableCollection<NotificationRow> somelist = new ObservableCollection<NotificationRow>();
            foreach (NotificationRow _notificationRow in list)
            {
                // Copies only Time, Name and Message into new rows, so any other property set by
                // createList is not carried into the returned collection.
                somelist.Add(new NotificationRow { Time = _notificationRow.Time, Name = _notificationRow.Name, Message = _notificationRow.Message });

            }
            
            return somelist;
        }

    }

}
