/*
 * Runs the program's endless background polling loop on a BackgroundWorker thread and turns its
 * progress reports into screen updates. run_background first sends the program's version to a
 * remote server once. It then loops forever, choosing each pass by the shared operation string in
 * ModbusService: scan bus addresses, write edited parameters, start a defrost, register a new
 * product, read an edit parameter, or the default round that reads, logs and posts every listed
 * device. Each result goes to updateView through ReportProgress with a code from 1 to 6, and that
 * code fixes the type carried in UserState. updateView, shaped as the worker's ProgressChanged
 * handler, refreshes rows and dialogs and usually sets the operation back to read_default. Both
 * sides share DeviceRepository's static state and the static OpenDialogNoConnection flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;

namespace Belsavia
{
    /// <summary>
    /// Holds no instance data. Both handlers work only through static members of DeviceRepository,
    /// ModbusService and MainWindow, so any instance can serve as the worker's DoWork and
    /// ProgressChanged target.
    /// </summary>
    internal class ConnectService
    {
        /// <summary>
        /// WinINet's InternetGetConnectedState returns true when the system reports a network
        /// connection, and it fills the out parameter with flags. It reflects only the local
        /// connection state, not whether a given server answers.
        /// </summary>
        [DllImport("wininet.dll")]
        extern static bool InternetGetConnectedState(out int Description, int ReservedValue);
        /// <summary>
        /// Stays false until the first progress report of any kind reaches updateView. That report
        /// hides the loading element and shows the device list once. Being private, it is set only
        /// in this class, and nothing here sets it back to false.
        /// </summary>
        private static bool NextLoopRun;
        /// <summary>
        /// The worker sets this before reporting code 4 with value 4 when a product registration
        /// finds no connection. updateView shows the no-connection dialog only while it is true and
        /// then clears it.
        /// </summary>
        public static bool OpenDialogNoConnection = false;
        #region BackgroundWorker

        /// <summary>
        /// DoWork handler: sender must be the BackgroundWorker, because of the cast. Every result
        /// travels through ReportProgress, so the worker needs WorkerReportsProgress enabled or the
        /// first report throws. The outer catch covers the startup steps, such as the version
        /// query. Exceptions inside a polling pass are caught per pass, so the method does not
        /// return while the loop runs.
        /// </summary>
        public void run_background(object sender, DoWorkEventArgs e)
        {
            Console.WriteLine("run_background");
            BackgroundWorker worker = (BackgroundWorker)sender;
            // dp is used only at the end of save_param, to reconnect after the port is closed.
            DeviceRepository dp = new DeviceRepository();
            // A first snapshot of the devices. The read_default pass reloads it each round, so
            // edits elsewhere show up on the next round.
            List<Device> list = DeviceRepository.getDeviceList();
            // Start time of the current scan. It is reset on every scan_com pass and drives the
            // 5-second grace period before a cancel is honoured.
            DateTime dataStartScan = DateTime.Now;
            try
            {
                // The version check runs once per worker start, and only when a connection is
                // reported. Without a connection the loop starts without asking.
                if (IsConnectedToInternet())
                {
                    object currentVersion = Properties.Resources.ResourceManager.GetObject("VersionApp", Properties.Resources.Culture);
                    // The body of the request is the UTF-8 text of the VersionApp resource. If
                    // that resource is missing, ToString throws and the outer catch ends the
                    // worker before polling starts.
                    byte[] data = Encoding.UTF8.GetBytes(currentVersion.ToString());
                    string response = Post.HTTP_POST("http://vendor.example/software_manager.txt", data);
                    Console.WriteLine("Wysłano zapytanie o nową wersje oprogramowania. Odpowiedź: " + response);
                    // Code 6 carries the raw response string. updateView expects the newest
                    // version on its first line and a changelog on its second.
                    worker.ReportProgress(6, response);
                }
                else { Console.WriteLine("Brak dostępu do internetu"); }


                // The try belongs to the loop body, so each iteration is one guarded pass. A break
                // inside the switch leaves only the switch, and a continue starts the next pass,
                // so every branch ends in another pass and nothing leaves the loop.
                while (true) try
                {
                    // With no Modbus connection the pass does nothing, and the next pass starts
                    // straight away.
                    if (DeviceRepository.getModbus() != null)
                    {
                        // A fresh ModbusService and DbConnection are made for every pass. No state
                        // is kept in them between passes.
                        ModbusService ms = new ModbusService();
                        DbConnection dbConnection = new DbConnection();
                        // The operation string is shared with the UI side and with updateView,
                        // which set it to request work or to return to read_default.
                        string operation = ModbusService.getOperation();
                        switch (operation)
                        {
                            // Polls bus addresses 1 to 254 with scanPort(address, 42, 1) and
                            // collects each result string in order. Progress goes out as code 2
                            // with the int address, and the final result as code 2 with the
                            // List<string>.
                            case "scan_com":
                                {
                                    try
                                    {
                                        dataStartScan = DateTime.Now;
                                        List<string> devices = new List<string>();
                                        Modbus myModbus = DeviceRepository.getModbus();
                                        int i = 1;
                                        // Without a progress dialog controller nothing is scanned.
                                        // The operation stays scan_com, so the next pass checks
                                        // again.
                                        if (MainWindow.controller != null)
                                        {
                                            // A dialog already canceled before scanning starts
                                            // sends the loop back to default polling without
                                            // touching the bus.
                                            if (MainWindow.controller.IsCanceled)
                                            {
                                                ModbusService.setOperation("read_default");
                                                continue;
                                            }
                                            // i advances only after scanPort returns. A
                                            // TimeoutException leaves i unchanged, so the same
                                            // address is asked again on the next iteration.
                                            while (i < 255)
                                            {
                                                string ids = "0";
                                                try
                                                {
                                                    // Each result is kept as returned, including error
                                                    // markers. updateView later drops entries equal to
                                                    // "error_modbus" and those already known.
                                                    ids = myModbus.scanPort((byte)i, 42, 1);
                                                    devices.Add(ids);
                                                    Console.WriteLine("scan_com " + i + " znalezione id: " + ids);

                                                    // Address 254 is the last one, so it sends the whole
                                                    // list instead of a number, and updateView treats
                                                    // that as the end of the scan. For example, address
                                                    // 127 is sent as an int and shown as 127*100/255 =
                                                    // 49 %.
                                                    if (i == 254)
                                                    {
                                                        worker.ReportProgress(2, devices);
                                                    }
                                                    else
                                                    {
                                                        worker.ReportProgress(2, i);
                                                    }
                                                    i++;
                                                    if (MainWindow.controller != null)
                                                    {
                                                        TimeSpan timeSpan = DateTime.Now - dataStartScan;
                                                        double diffSec = timeSpan.TotalSeconds;
                                                        Console.WriteLine("diffSec " + diffSec);
                                                        // A cancel is honoured only once at least 5 seconds
                                                        // have passed since the scan started. The partial
                                                        // list is then sent as if the scan had finished, and
                                                        // the worker sleeps 5 s while updateView handles it
                                                        // and resets the operation.
                                                        if (diffSec >= 5 && MainWindow.controller.IsCanceled)
                                                        {
                                                            worker.ReportProgress(2, devices);
                                                            Thread.Sleep(5000);
                                                            break;
                                                        }
                                                    }
                                                }
                                                catch (TimeoutException g)
                                                {
                                                    MessageBox.Show("TimeoutException scan com: " + g.Message);
                                                }
                                            }
                                        }
                                        // After the scan the operation is left as it is.
                                        // updateView's code 2 list handler is what sets
                                        // read_default.
                                        continue;
                                    }
                                    catch (Exception j)
                                    {
                                        // Any other failure is shown and the pass restarts. The
                                        // operation is not changed here, so an unchanged scan_com
                                        // is tried again.
                                        MessageBox.Show("background scan com: " + j.Message);
                                        continue;
                                    }
                                }
                            // Writes the edited settings of the single edit device over Modbus.
                            // Values come from Save_Param.txt in a Belsavia folder under the
                            // user's Personal folder, split by parseEditFile, and the field order
                            // depends on the device type. After each write the save counter rises
                            // and a code 3 report goes out. updateView reacts only at the last
                            // step: 6 for type 1, 2 for type 2, 3 for type 3.
                            case "save_param":
                                // The edit device must be set before this operation is chosen. A
                                // null here throws, and the pass catch returns the loop to
                                // read_default.
                                Device editDeviceEK = DeviceRepository.getSingleEditDevice();
                                if (editDeviceEK.getTyp() == 1)
                                {
                                    var plik = new Plik();
                                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                    filePath += "\\Belsavia\\Save_Param.txt";
                                    var lines = plik.readFile(filePath);
                                    var editLines = plik.parseEditFile(lines);
                                    editDeviceEK.setTempAlarmMode(Convert.ToInt32(editLines[0]));
                                    editDeviceEK.setOverTempAlarm(Convert.ToDouble(editLines[1]));
                                    editDeviceEK.setUpperLimitAlarmValue(Convert.ToDouble(editLines[2]));
                                    editDeviceEK.setLowerLimitAlarmValue(Convert.ToDouble(editLines[3]));
                                    editDeviceEK.setOnTempCoolingMode(Convert.ToDouble(editLines[4]));
                                    editDeviceEK.setOffTempCoolingMode(Convert.ToDouble(editLines[5]));
                                    editDeviceEK.setOnTempHeatingMode(Convert.ToDouble(editLines[6]));
                                    editDeviceEK.setOffTempHeatingMode(Convert.ToDouble(editLines[7]));
                                    Console.WriteLine("BG getOnTempCoolingMode: " + editDeviceEK.getOnTempCoolingMode());
                                    Console.WriteLine("BG getOffTempCoolingMode: " + editDeviceEK.getOffTempCoolingMode());
                                    Console.WriteLine("BG getOnTempHeatingMode: " + editDeviceEK.getOnTempHeatingMode());
                                    Console.WriteLine("BG getOffTempHeatingMode: " + editDeviceEK.getOffTempHeatingMode());
                                    Console.WriteLine("BG TempAlarmMode: " + editDeviceEK.getTempAlarmMode());
                                    Console.WriteLine("BG getOverTempAlarm: " + editDeviceEK.getOverTempAlarm());
                                    Console.WriteLine("BG getUpperLimitAlarmValue: " + editDeviceEK.getUpperLimitAlarmValue());
                                    Console.WriteLine("BG getLowerLimitAlarmValue: " + editDeviceEK.getLowerLimitAlarmValue());
                                    Thread.Sleep(800);
                                    // All eight values are stored on the object, but only one pair
                                    // of thresholds goes to the device: heating when heating mode
                                    // is 1, cooling otherwise. Both paths leave the counter at 2,
                                    // so the shared steps that follow are numbered 3 to 6.
                                    if (editDeviceEK.getHeatingMode() == 1)
                                    {
                                        ms.setOnTempHeatingMode(editDeviceEK);
                                        Thread.Sleep(200);
                                        editDeviceEK.setProgressSave(1);
                                        worker.ReportProgress(3, editDeviceEK);
                                        ms.setOffTempHeatingMode(editDeviceEK);
                                        editDeviceEK.setProgressSave(2);
                                        worker.ReportProgress(3, editDeviceEK);
                                    }
                                    else
                                    {
                                        ms.setOnTempCoolingMode(editDeviceEK);
                                        editDeviceEK.setProgressSave(1);
                                        worker.ReportProgress(3, editDeviceEK);
                                        ms.setOffTempCoolingMode(editDeviceEK);
                                        editDeviceEK.setProgressSave(2);
                                        worker.ReportProgress(3, editDeviceEK);
                                    }
                                    ms.setTempAlarmMode(editDeviceEK);
                                    editDeviceEK.setProgressSave(3);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setOverTempAlarm(editDeviceEK);
                                    editDeviceEK.setProgressSave(4);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setUpperLimitAlarm(editDeviceEK);
                                    editDeviceEK.setProgressSave(5);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setLowerLimitAlarm(editDeviceEK);
                                    editDeviceEK.setProgressSave(6);
                                    // The repository copy is updated before the final report, so
                                    // it holds the new values when updateView closes the dialog.
                                    DeviceRepository.updateDeviceList(editDeviceEK);
                                    worker.ReportProgress(3, editDeviceEK);
                                }
                                // Type 2 reads two lines, setting temperature then hysteresis, and
                                // finishes with the counter at 2.
                                if (editDeviceEK.getTyp() == 2)
                                {
                                    var plik = new Plik();
                                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                    filePath += "\\Belsavia\\Save_Param.txt";
                                    var lines = plik.readFile(filePath);
                                    var editLines = plik.parseEditFile(lines);
                                    editDeviceEK.setSettingTemp(Convert.ToDouble(editLines[0]));
                                    editDeviceEK.setHysteresis(Convert.ToDouble(editLines[1]));
                                    Console.WriteLine("BG SettingTemp: " + editDeviceEK.getSettingTemp());
                                    Console.WriteLine("BG Hysteresis: " + editDeviceEK.getHysteresis());
                                    ms.setSettingTemp(editDeviceEK);
                                    editDeviceEK.setProgressSave(1);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setHysteresis(editDeviceEK);
                                    editDeviceEK.setProgressSave(2);
                                    DeviceRepository.updateDeviceList(editDeviceEK);
                                    worker.ReportProgress(3, editDeviceEK);
                                }
                                // Type 3 reads three lines, over-temperature alarm then cooling on
                                // then cooling off, and finishes with the counter at 3.
                                if (editDeviceEK.getTyp() == 3)
                                {
                                    var plik = new Plik();
                                    string filePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                                    filePath += "\\Belsavia\\Save_Param.txt";
                                    var lines = plik.readFile(filePath);
                                    var editLines = plik.parseEditFile(lines);
                                    editDeviceEK.setOverTempAlarm(Convert.ToDouble(editLines[0]));
                                    editDeviceEK.setOnTempCoolingMode(Convert.ToDouble(editLines[1]));
                                    editDeviceEK.setOffTempCoolingMode(Convert.ToDouble(editLines[2]));
                                    Console.WriteLine("BG OverTempAlarm: " + editDeviceEK.getOverTempAlarm());
                                    Console.WriteLine("BG OnTempCoolingMode: " + editDeviceEK.getOnTempCoolingMode());
                                    Console.WriteLine("BG OffTempCoolingMode: " + editDeviceEK.getOffTempCoolingMode());
                                    ms.setOverTempAlarm(editDeviceEK);
                                    editDeviceEK.setProgressSave(1);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setOnTempCoolingMode(editDeviceEK);
                                    editDeviceEK.setProgressSave(2);
                                    worker.ReportProgress(3, editDeviceEK);
                                    ms.setOffTempCoolingMode(editDeviceEK);
                                    editDeviceEK.setProgressSave(3);
                                    worker.ReportProgress(3, editDeviceEK);
                                }
                                // For every type the repository copy is refreshed and the Modbus
                                // port is closed and cleared. After a 1 s pause, dp.connection()
                                // is called. The operation stays save_param until the final code 3
                                // report makes updateView set read_default. A type outside 1 to 3
                                // sends no such report.
                                DeviceRepository.updateDeviceList(editDeviceEK);
                                DeviceRepository.mb.zamknijCOM();
                                DeviceRepository.mb = null;
                                Thread.Sleep(1000);
                                dp.connection();
                                break;
                            // A one-shot command: it defrosts the single selected device, returns
                            // to default polling and clears the selection.
                            case "defrost":
                                var defrostDevice = DeviceRepository.getSingleDevice();
                                ms.setDefrostEK(defrostDevice);
                                ModbusService.setOperation("read_default");
                                DeviceRepository.setSingleDevice(null);
                                continue;
                            // Registers DeviceRepository.NewDevice with the server, and only while
                            // SendPost is true. SendPost is cleared after the request, so later
                            // passes in this operation do nothing until updateView's code 4
                            // handler resets the operation. Result codes: 0 saved, 1 error key
                            // matched, 2 no key matched, 3 unsupported device or insert failure, 4
                            // no connection.
                            case "POSTNewProdukt":
                                Console.WriteLine("SendPost: " + DeviceRepository.SendPost.ToString());
                                if (DeviceRepository.SendPost)
                                {
                                    if (IsConnectedToInternet())
                                    {
                                        Device addsingleDev = DeviceRepository.NewDevice;
                                        // The device is replaced by the result of checkDevice
                                        // before check_new_produkt builds the request text.
                                        addsingleDev = ms.checkDevice(addsingleDev);
                                        Post postclass = new Post();
                                        var check_new_produkt = postclass.check_new_produkt(addsingleDev);
                                        Console.WriteLine("check_new_product: " + check_new_produkt);
                                        // The request body is parked in
                                        // DeviceRepository.dataBytePost for the call and set to
                                        // null right after it.
                                        DeviceRepository.dataBytePost = Encoding.UTF8.GetBytes(check_new_produkt);
                                        var response_new_produkt = Post.HTTP_POST("http://monitor.example/index.php?eID=my_ebase&tx_webtemp_webtemp[action]=mobile&tx_webtemp_webtemp[controller]=Ebase&belsavia=1", DeviceRepository.dataBytePost);

                                        Console.WriteLine("Odpowiedź z POST: " + response_new_produkt);
                                        KeyGenerator keyg = new KeyGenerator();
                                        string[] newProdData = DeviceRepository.NewProdData;
                                        // The expected answer is the get_skey value of
                                        // NewProdData[2], a fixed marker text and NewProdData[0].
                                        // The server's response must equal it exactly as a string.
                                        String local_skey = keyg.get_skey(newProdData[2] + "OK_SALT_PLACEHOLDER" + newProdData[0]);
                                        DeviceRepository.dataBytePost = null;
                                        DeviceRepository.SendPost = false;

                                        if (local_skey.Equals(response_new_produkt))
                                        {
                                            Console.WriteLine("klucz jest ok");
                                            try
                                            {
                                                // The device is checked again before saving. A type
                                                // of 0 counts as unsupported and is reported as code
                                                // 3 without a database row.
                                                addsingleDev = ms.checkDevice(addsingleDev);
                                                if (addsingleDev.getTyp() != 0)
                                                {
                                                    // The stored row holds id, the current time, name,
                                                    // serial, type and the device's own key.
                                                    dbConnection.insertDbDevice(addsingleDev.getId(), DateTime.Now, addsingleDev.getName(), addsingleDev.getSerial(), addsingleDev.getTyp(), addsingleDev.getSkey());
                                                    worker.ReportProgress(4, 0);
                                                }
                                                else worker.ReportProgress(4, 3);
                                            }
                                            catch (Exception)
                                            {
                                                // Any failure while checking or inserting is
                                                // reported the same way as an unsupported device.
                                                worker.ReportProgress(4, 3);
                                            }
                                        }
                                        else
                                        {
                                            // A second key, built with a different marker text,
                                            // marks a rejected key. Any other response, including
                                            // an empty one, gives code 2.
                                            String local_err_skey = keyg.get_skey(newProdData[2] + "ERROR_SALT_PLACEHOLDER" + newProdData[0]);
                                            if (local_err_skey.Equals(response_new_produkt))
                                            {
                                                Console.WriteLine("klucz jest błędny");
                                                worker.ReportProgress(4, 1);
                                            }
                                            else
                                            {
                                                Console.WriteLine("klucz nie pasuje");
                                                worker.ReportProgress(4, 2);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The flag is set before the report so that updateView's
                                        // code 4 handler sees it and shows the dialog.
                                        OpenDialogNoConnection = true;
                                        worker.ReportProgress(4, 4);
                                    }
                                }
                                continue;
                            // Only type 3 devices are handled. The over-temperature alarm is read,
                            // the counter is set to 1, and a code 5 report opens the edit dialog.
                            // For other types the operation is not changed, so the pass repeats.
                            case "read_edit_params":
                                Device singleDev = null;
                                singleDev = DeviceRepository.getSingleEditDevice();
                                if(singleDev.getTyp() == 3)
                                {
                                    singleDev.setOverTempAlarm(ms.getOverTempAlarm(singleDev));
                                    singleDev.setProgressSave(1);
                                    DeviceRepository.setSingleEditDevice(singleDev);
                                    worker.ReportProgress(5, singleDev);
                                    ModbusService.setOperation("read_default");
                                }
                                continue;
                            // The main polling round over every stored device. The operation is
                            // checked before and after each device read, so a request from the UI,
                            // such as save_param, cuts the round short between devices.
                            case "read_default":
                                list = DeviceRepository.getDeviceList();
                                Console.WriteLine("read_default");
                                // With no devices, code 1 is reported with 0 and the loop waits 5
                                // s. The foreach below then has nothing to do.
                                if (list.Count == 0)
                                {
                                    worker.ReportProgress(1, 0);
                                    Thread.Sleep(5000);
                                }
                                foreach (var dev in list)
                                {
                                    if (!ModbusService.getOperation().Equals("read_default"))
                                        break;
                                    ms.checkDevice(dev);
                                    worker.ReportProgress(1, dev);
                                    if (!ModbusService.getOperation().Equals("read_default"))
                                        break;
                                    // A device with a pending alarm triggers an immediate post of
                                    // the whole list with the settings key. The flag is then
                                    // cleared, so each alarm is posted once.
                                    if (dev.getAlarmPost())
                                    {
                                        Post postclass = new Post();
                                        Config configeb = dbConnection.selectDbSettings();
                                        string jsonStr = postclass.convertToJson(list, configeb.getSkey());
                                        Console.WriteLine(jsonStr);
                                        byte[] data = Encoding.UTF8.GetBytes(jsonStr);
                                        string response = Post.HTTP_POST("http://monitor.example/?eID=my_ebase&tx_webtemp_webtemp[action]=log&tx_webtemp_webtemp[controller]=Ebase", data);
                                        Console.WriteLine("Wysłano jako wystąpienie alarmu!!! Odpowiedź: " + response);
                                        dev.setAlarmPost(false);
                                    }
                                    // After three or more failed reads the device is marked
                                    // offline with status 1. The counter is held at 3.
                                    if (dev.getErrorStep() >= 3)
                                    {
                                        dev.setOnline(false);
                                        dev.setStatus(1); //Alarmowanie gdy produkt nie connectuje
                                        dev.setErrorStep(3);
                                    }
                                    // Logs each device about once a minute, measured from its
                                    // DateSave. Between 60 and 120 s late, DateSave moves exactly
                                    // one minute to keep a fixed grid. Later than that, it jumps
                                    // to now. Example: DateSave 10:00:00 and now 10:01:30 give 90
                                    // s and a row stamped 10:01:00. Now 10:05:00 gives 300 s and a
                                    // row stamped 10:05:00.
                                    TimeSpan timeSpan = DateTime.Now - dev.getDateSave();
                                    double diffSec = timeSpan.TotalSeconds;
                                    if (diffSec >= 60)
                                    {
                                        if (diffSec < 120)
                                        {
                                            var odszranianie = " odszranianie off ";
                                            if (dev.getCompressorDelay() == 1)
                                            {
                                                odszranianie = " odszranianie =====> ON ";
                                            }
                                            var agregat = " agregat off ";
                                            if (dev.getCompressorRelay() == 1)
                                            {
                                                agregat = " agregat =====> ON ";
                                            }

                                            var wentylator = " wentylator off";
                                            if (dev.getFan() == 1)
                                            {
                                                wentylator = " wentylator =====> ON ";
                                            }
                                            // The status line names the device and shows three
                                            // on/off flags: compressor delay, compressor relay and
                                            // fan. nadpiszPlik writes it to a file.
                                            var dzialanie = "Czas: " + DateTime.Now.ToLongTimeString() + " Urządzenie " + dev.getName()
                                                + odszranianie + agregat + wentylator;
                                            var plik = new Plik();
                                            plik.nadpiszPlik(dzialanie);
                                            // The status is taken from the repository record with
                                            // the same serial. findBySN must find one, or the pass
                                            // throws before logging.
                                            Device dd = DeviceRepository.findBySN(dev.getSerial());
                                            dev.setStatus(dd.getStatus());
                                            dev.setDateSave(dev.getDateSave().AddMinutes(1));
                                            dbConnection.insertDbq1000_log(dev.getId(), dev.getCrDate(), dev.getDateSave(), dev.getTemp1(), dev.getTemp2(), dev.getSerial(), dev.getD1(), dev.getDefrosting(), dev.getCompressor(), dev.getFan(), dev.getStatus(), dev.getLight());
                                            // The auxiliary values are read only on these logging
                                            // passes, so they refresh about once a minute per
                                            // device.
                                            dev.setAuxD1(ms.getAuxD1(dev));
                                            dev.setAuxD2(ms.getAuxD2(dev));
                                        }
                                        else
                                        {
                                            var odszranianie = " odszranianie off ";
                                            if (dev.getCompressorDelay() == 1)
                                            {
                                                odszranianie = " odszranianie =====> ON ";
                                            }
                                            var agregat = " agregat off ";
                                            if (dev.getCompressorRelay() == 1)
                                            {
                                                agregat = " agregat =====> ON ";
                                            }

                                            var wentylator = " wentylator off";
                                            if (dev.getFan() == 1)
                                            {
                                                wentylator = " wentylator =====> ON ";
                                            }
                                            var dzialanie = "Czas: " + DateTime.Now.ToLongTimeString() + " Urządzenie " + dev.getName()
                                                + odszranianie + agregat + wentylator;
                                            var plik = new Plik();
                                            plik.nadpiszPlik(dzialanie);
                                            Device dd = DeviceRepository.findBySN(dev.getSerial());
                                            dev.setStatus(dd.getStatus());
                                            dev.setDateSave(DateTime.Now);
                                            dbConnection.insertDbq1000_log(dev.getId(), dev.getCrDate(), dev.getDateSave(), dev.getTemp1(), dev.getTemp2(), dev.getSerial(), dev.getD1(), dev.getDefrosting(), dev.getCompressor(), dev.getFan(), dev.getStatus(), dev.getLight());
                                            dev.setAuxD1(ms.getAuxD1(dev));
                                            dev.setAuxD2(ms.getAuxD2(dev));
                                        }

                                    }
                                    // The repository copy is written both before and after the
                                    // code 1 report, so the row refresh and later reads see the
                                    // same object state.
                                    DeviceRepository.updateDeviceList(dev);
                                    worker.ReportProgress(1, dev);
                                    DeviceRepository.updateDeviceList(dev);
                                    // One posting timer serves the whole list. It is kept on the
                                    // first device's DatePost and checked after every device, with
                                    // the same 60 s to 120 s grid rule as logging.
                                    TimeSpan diffPost = DateTime.Now - list.First().getDatePost();
                                    var postTime = diffPost.TotalSeconds;
                                    if (postTime >= 60)
                                    {//minuta
                                        Config configeb = dbConnection.selectDbSettings();
                                        // Posting happens only when the settings enable it and at
                                        // least one device is online.
                                        if (configeb.getPost() == 1)
                                        {
                                            bool anyOnline = false;
                                            foreach (Device one in list)
                                            {
                                                if (one.getOnline()) { anyOnline = true; }
                                            }
                                            if (anyOnline)
                                            {
                                                // When the timer is between 60 and 120 s, the JSON
                                                // carries the settings key and DatePost moves one
                                                // minute forward. Later than that, the JSON gets
                                                // null in place of the key and DatePost resets to
                                                // now.
                                                if (postTime < 120)
                                                {
                                                    Post postclass = new Post();
                                                    string jsonStr = postclass.convertToJson(list, configeb.getSkey());
                                                    Console.WriteLine(jsonStr);
                                                    byte[] data = Encoding.UTF8.GetBytes(jsonStr);
                                                    string response = Post.HTTP_POST("http://monitor.example/?eID=my_ebase&tx_webtemp_webtemp[action]=log&tx_webtemp_webtemp[controller]=Ebase", data);
                                                    Console.WriteLine("ResponseEbase: " + response);
                                                    list.First().setDatePost(list.First().getDatePost().AddMinutes(1));
                                                }
                                                else
                                                {
                                                    Post postclass = new Post();
                                                    string jsonStr = postclass.convertToJson(list, null);
                                                    Console.WriteLine(jsonStr);
                                                    byte[] data = Encoding.UTF8.GetBytes(jsonStr);
                                                    string response = Post.HTTP_POST("http://monitor.example/?eID=my_ebase&tx_webtemp_webtemp[action]=log&tx_webtemp_webtemp[controller]=Ebase", data);
                                                    Console.WriteLine("ResponseEbase: " + response);
                                                    list.First().setDatePost(DateTime.Now);
                                                }
                                            }
                                            else { Console.WriteLine("Wszystkie produkty są offline "); }
                                        }
                                    }
                                }
                                // A 1.5 s pause between rounds. Requests from the UI are picked up
                                // at the start of the next pass.
                                Thread.Sleep(1500);
                                break;
                        }
                    }
                }
                catch (Exception exe)
                {
                    // A failed pass, such as a bad parameter file or a database error, ends only
                    // its operation: polling goes on with the next pass.
                    Console.WriteLine("petla backgroundowa: " + exe.Message);
                    ModbusService.setOperation("read_default");
                }
            }
            catch (Exception exe)
            {
                MessageBox.Show("petla backgroundowa: " + exe.Message);
            }
        }

        /// <summary>
        /// ProgressChanged handler that dispatches on the code in ProgressPercentage. Code 1 is a
        /// device reading, 2 scan progress or result, 3 save progress, 4 registration result, 5 an
        /// edit parameter read, and 6 the version response. Any exception is shown in a message box
        /// and the report is dropped.
        /// </summary>
        public void updateView(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                var i = e.ProgressPercentage;
                // The first report of any code hides the loading element and shows the device
                // list. This happens only once.
                if (!NextLoopRun)
                {
                    DeviceRepository.getLoad().Height = 0;
                    DeviceRepository.getWrapList().Visibility = Visibility.Visible;
                    NextLoopRun = true;
                }

                switch (i)
                {
                    // A device report refreshes the row control that matches its type: ListRowEK
                    // for 1, ListRow for 2, List2030 for 3. A row is refreshed only while it is
                    // still in the stack panel and the device is online. An offline device gets
                    // productOffline. The status is updated whenever the row exists. The
                    // empty-list report carries an int and skips all this.
                    case 1:
                        if (DeviceRepository.getDeviceList().Count != 0)
                        {
                            if (e.UserState != null && e.UserState.GetType() == typeof(Device))
                            {
                                Device listRow = (Device)e.UserState;
                                if (listRow != null)
                                {
                                    if (listRow.getTyp() == 1)
                                    {
                                        if (listRow.ListRowEK != null && DeviceRepository.getStackPanel().Children.IndexOf(listRow.ListRowEK) >= 0 && listRow.getOnline())
                                        {
                                            listRow.ListRowEK.updateDeviceRow(listRow.getId());
                                        }
                                        else if(!listRow.getOnline() && listRow.ListRowEK != null)
                                        {
                                            listRow.ListRowEK.productOffline();
                                        }
                                        listRow.ListRowEK?.updatedStatus(listRow.getId(), listRow.getTemp1());
                                    }
                                    if (listRow.getTyp() == 2)
                                    {
                                        if (listRow.ListRow != null && DeviceRepository.getStackPanel().Children.IndexOf(listRow.ListRow) >= 0 && listRow.getOnline())
                                        {
                                            listRow.ListRow.updateDeviceRow(listRow.getId());
                                        }
                                        else if (!listRow.getOnline() && listRow.ListRow != null)
                                        {
                                            listRow.ListRow.productOffline();
                                        }
                                        listRow.ListRow?.updatedStatus(listRow.getId(), listRow.getTemp1());
                                    }
                                    if (listRow.getTyp() == 3)
                                    {
                                        if (listRow.List2030 != null && DeviceRepository.getStackPanel().Children.IndexOf(listRow.List2030) >= 0 && listRow.getOnline())
                                        {
                                            listRow.List2030.updateDeviceRow(listRow.getId());
                                        }
                                        else if (!listRow.getOnline() && listRow.List2030 != null)
                                        {
                                            listRow.List2030.productOffline();
                                        }
                                        listRow.List2030?.updatedStatus(listRow.getId(), listRow.getTemp1());
                                    }
                                }
                            }
                        }
                        // Every code 1 report closes the shared progress dialog when it is open or
                        // was not canceled.
                        try
                        {
                            if (MainWindow.controller != null)
                            {
                                if (MainWindow.controller.IsOpen || !MainWindow.controller.IsCanceled)
                                {
                                    MainWindow.controller.CloseAsync();
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Console.WriteLine("Wyjatek MainWindow.controller "+ex.Message);
                            ModbusService.setOperation("read_default");
                        }
                        break;
                    // An int is an address being scanned and becomes a percentage of 255. For
                    // example, 200 gives 200*100/255 = 78 %.
                    case 2:
                        try
                        {
                            var scannedId = 0;
                            if (e.UserState.GetType() == typeof(int))
                            {
                                scannedId = (int)e.UserState;
                            }
                            var percent = (scannedId * 100) / 255;
                            if (MainWindow.controller != null)
                            {
                                MainWindow.controller.SetMessage("Postęp skanowania: " + percent + " %");
                            }
                            // A list ends the scan. Entries equal to "error_modbus" and ids
                            // already in the device list are dropped, and the rest become distinct
                            // ints. For example, ["5","error_modbus","7","5"] with device 7 known
                            // gives [5]. A non-numeric entry throws in Convert.ToInt32, so the
                            // catch resets the operation without showing AddProduct.
                            if (e.UserState.GetType() == typeof(List<string>))
                            {
                                
                                var deviceList = DeviceRepository.getDeviceList();
                                List<int> filteredIds = new List<int>();
                                try
                                {
                                    if (e.UserState.GetType() == typeof(List<string>))
                                    {
                                        var allId = ((List<string>)e.UserState);
                                        if (allId != null)
                                        {
                                            var filteredList = allId.Where(dev => dev != "error_modbus").ToList();
                                            foreach (var id in filteredList)
                                            {
                                                if (!deviceList.Exists(a => a.getId().ToString() == id))
                                                {
                                                    filteredIds.Add(Convert.ToInt32(id));
                                                    Console.WriteLine("dodane " + id);
                                                }
                                            }
                                        }
                                    }
                                    filteredIds = filteredIds.Distinct().ToList();
                                    AddProduct renderAddProduct = new AddProduct(filteredIds);
                                    // The AddProduct view with the new ids replaces every row in
                                    // the stack panel.
                                    DeviceRepository.getStackPanel().Children.Clear();
                                    DeviceRepository.getStackPanel().Children.Add(renderAddProduct);
                                    if (MainWindow.controller.IsOpen)
                                    {
                                        MainWindow.controller.CloseAsync();
                                    }
                                    ModbusService.setOperation("read_default");
                                }
                                catch(Exception)
                                {
                                    ModbusService.setOperation("read_default");
                                }
                                
                            }
                        }
                        catch (Exception g)
                        {
                            Console.WriteLine("------------> wyjatek " + g.Message);
                        }
                        break;
                    // Intermediate save steps change nothing on screen. Only the last step for
                    // each type closes the save dialog, returns the worker to read_default and
                    // shows success: 6 for type 1, 2 for type 2, 3 for type 3, matching
                    // save_param's counters.
                    case 3:
                        if (e.UserState.GetType() == typeof(Device))
                        {
                            var editDevice = (Device)e.UserState;
                            if(editDevice.getTyp() == 1 && editDevice.getProgressSave() == 6)
                            {
                                EditParamEK.closeDialogSave();
                                ModbusService.setOperation("read_default");
                                ListEK.dialogSuccessSave();
                            }
                            if (editDevice.getTyp() == 2 && editDevice.getProgressSave() == 2)
                            {
                                EditParam.closeDialogSave();
                                ModbusService.setOperation("read_default");
                                List.dialogSuccessSave();
                            }
                            if (editDevice.getTyp() == 3 && editDevice.getProgressSave() == 3)
                            {
                                EditParam2030W.closeDialogSave();
                                ModbusService.setOperation("read_default");
                                Ecb2030W.dialogSuccessSave();
                            }
                        }
                        break;
                    // Each registration result hides the loader and brings back the add button.
                    // Code 0 rebuilds the device list and refreshes notifications. Codes 1 and 2
                    // show key errors, and 3 reports an unsupported device and refreshes the list.
                    // Code 4 shows the no-connection dialog only while the flag is set. Every int
                    // report returns the worker to read_default, which ends POSTNewProdukt.
                    case 4:
                        if (e.UserState.GetType() == typeof(int))
                        {
                            if ((int)e.UserState == 0)
                            {
                                AddProduct.LoadAddProduct.Visibility = Visibility.Hidden;
                                AddProduct.btnAddProduct.Visibility = Visibility.Visible;
                                DeviceRepository dr = new DeviceRepository();
                                dr.createList();
                                Notification.refreshList();
                            }
                            if ((int)e.UserState == 1)
                            {
                                AddProduct.LoadAddProduct.Visibility = Visibility.Hidden;
                                AddProduct.btnAddProduct.Visibility = Visibility.Visible;
                                MessageBox.Show("Klucz jest nieprawidłowy. Wprowadź poprawny klucz", "Błąd klucza", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                            if ((int)e.UserState == 2)
                            {
                                AddProduct.LoadAddProduct.Visibility = Visibility.Hidden;
                                AddProduct.btnAddProduct.Visibility = Visibility.Visible;
                                MessageBox.Show("Klucz nie istnieje. Wprowadź poprawny klucz", "Błąd klucza", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }
                            if ((int)e.UserState == 3)
                            {
                                AddProduct.LoadAddProduct.Visibility = Visibility.Hidden;
                                AddProduct.btnAddProduct.Visibility = Visibility.Visible;
                                MessageBox.Show("Upewnij się, że dodawane urządzenie jest obsługiwane przez to oprogramowanie. Więcej informacji na vendor.example", "Nieznane urządzenie", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                DeviceRepository.refreshList();
                            }
                            if((int)e.UserState == 4 && OpenDialogNoConnection)
                            {
                                AddProduct.LoadAddProduct.Visibility = Visibility.Hidden;
                                AddProduct.btnAddProduct.Visibility = Visibility.Visible;
                                AddProduct.dialogNoConnectionInternet();
                                OpenDialogNoConnection = false;
                            }
                            ModbusService.setOperation("read_default");
                        }
                        break;
                    // Only a type 3 device with the counter at 1, as set by read_edit_params,
                    // opens the edit dialog and returns the worker to default polling.
                    case 5:
                        if (e.UserState.GetType() == typeof(Device))
                        {
                            var editDevice = (Device)e.UserState;
                            if (editDevice.getTyp() == 3 && editDevice.getProgressSave() == 1)
                            {
                                Ecb2030W.dialogEdit();
                                ModbusService.setOperation("read_default");
                            }
                        }
                        break;
                    // The response is split on CRLF or LF and needs at least two lines: the server
                    // version, then a changelog. Any textual difference from the local VersionApp
                    // string shows the dialog, with no newer-or-older check. For example, "1.2" on
                    // the server against "1.3" locally still shows it.
                    case 6:
                        Console.WriteLine("nowa wersja oprogramownaia");
                        if (e.UserState.GetType() == typeof(string))
                        {
                            string[] allResponse = e.UserState.ToString().Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                            if(allResponse.Length > 1)
                            {
                                var getCloudVersion = allResponse[0];
                                string getChangelog = allResponse[1];
                                object currentVersion = Properties.Resources.ResourceManager.GetObject("VersionApp", Properties.Resources.Culture);
                                if (!getCloudVersion.Equals(currentVersion.ToString()))
                                {
                                    var mainWindow = Application.Current.MainWindow as MetroWindow;
                                    var versionDialog = new CustomDialog();
                                    // This Version takes the two strings and is the dialog's
                                    // content. setCustomDialog gives it the dialog it sits in.
                                    Version versionRow = new Version(getCloudVersion, getChangelog);
                                    versionDialog.Content = versionRow;
                                    Version.setCustomDialog(versionDialog);
                                    // The dialog is shown without awaiting, so the handler returns
                                    // while it is still open.
                                    mainWindow.ShowMetroDialogAsync(versionDialog);
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception l)
            {
                MessageBox.Show("updateview wyjatek: " + l.Message);
            }
        }

        #endregion BackgroundWorker

        /// <summary>
        /// Returns only the connected flag from InternetGetConnectedState and discards the
        /// description flags.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }
    }
}
