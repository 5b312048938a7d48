/*
 * Reads and writes a local SQL Server Compact database file, Belsavia.sdf in the application's
 * data directory, covering registered devices (table product), application settings (table
 * settings) and temperature log rows (table q1000_log). Every method works through one static
 * SqlCeConnection obtained from getDbConnection: it opens the connection, runs a single command,
 * then closes it. Calls must therefore not overlap, since each expects the shared connection to be
 * closed when it calls Open. Reads fill a DataTable through SqlCeDataAdapter and map each row by
 * column index into Device, Config, DateModel or string values, skipping columns that hold NULL.
 * Log rows are tagged with the run number from MainWindow.getNrRunApp; selectMsg filters on that
 * number, and selectNrRunApp returns the highest one stored.
 */
using LiveCharts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows;

namespace Belsavia
{
    /// <summary>
    /// The connection field is static, so every DbConnection instance shares the same
    /// SqlCeConnection and the same open or closed state.
    /// </summary>
    class DbConnection
    {
        /**
         * Database Entity
         */
        private static SqlCeConnection baza = new SqlCeConnection("Data Source=|DataDirectory|\\Belsavia.sdf");
        /// <summary>
        /// Returns the shared connection and only builds a new one if the field has been set to
        /// null, because the field is already initialized when the class loads.
        /// </summary>
        public static SqlCeConnection getDbConnection()
        {
            if (baza == null)
            {
                baza = new SqlCeConnection("Data Source=|DataDirectory|\\Belsavia.sdf");
            }
            return baza;
        }
        /**
         * Method return a list of registered devices.
         */
        public List<Device> selectDbDevices()
        {
            // The list is returned even when an error occurs, so a caller gets an empty or partial
            // list rather than an exception.
            List<Device> devices = new List<Device>();
            try
            {
                // The column order here fixes the indexes read below, so row[4] is alarm1up and
                // row[13] is skey; adding or reordering columns means updating both the SELECT and
                // every index.
                string selectString = "Select uid, crdate, name, serial, alarm1up, alarm1down, alarm2up, alarm2down, email, phone, smsinfo, smssend, Type, skey from product";
                baza = getDbConnection();
                baza.Open();
                SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
                SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
                DataTable productsTable = new DataTable("product");
                oda.Fill(productsTable);
                foreach (DataRow row in productsTable.Rows)
                {
                    try
                    {
                        Device device = new Device();
                        // The direct (int) cast unboxes and only succeeds if the column really
                        // holds an int; any other type throws, and the inner catch then skips this
                        // device.
                        device.Id = (int)row[0];
                        device.CrDate = Convert.ToDateTime(row[1]);
                        device.Name = row[2].ToString();
                        device.Serial = row[3].ToString();
                        // Nullable columns are tested by name and read by index, so the Device
                        // keeps its default value for each NULL column; rows written by
                        // insertDbDevice have NULL alarms, contact fields and smssend.
                        if (!row.IsNull("alarm1up")) device.Alarm1Up = Convert.ToDouble(row[4]);
                        if (!row.IsNull("alarm1down")) device.Alarm1Down = Convert.ToDouble(row[5]);
                        if (!row.IsNull("alarm2up")) device.Alarm2Up = Convert.ToDouble(row[6]);
                        if (!row.IsNull("alarm2down")) device.Alarm2Down = Convert.ToDouble(row[7]);
                        if (!row.IsNull("email")) device.Email = row[8].ToString();
                        if (!row.IsNull("phone")) device.Phone = row[9].ToString();
                        if (!row.IsNull("smsinfo")) device.SmsInfo = row[10].ToString();
                        if (!row.IsNull("smssend")) device.SmsSend = (int)row[11];
                        if (!row.IsNull("Type")) device.Typ = (int)row[12];
                        if (!row.IsNull("skey")) device.Skey = row[13].ToString();
                        devices.Add(device);
                    }
                    catch (Exception e)
                    {
                        // A failure on one row only drops that device and logs to the console; the
                        // loop continues with the next row.
                        Console.WriteLine("Wyjątek: " + e.Message);
                    }
                }
                baza.Close();
            }
            catch (Exception e)
            {
                // Errors outside the row loop, such as a failing Open or Fill, are shown in a
                // message box instead of being thrown to the caller.
                MessageBox.Show("selectDbDevices wyjatek: " + e.Message);
            }
            return devices;
        }
        /**
         * Method with parameters insert a new device to database
         */
        public void insertDbDevice(int uid, DateTime crdate, string name, string serial, int typ, string skey)
        {
            try
            {
                baza = getDbConnection();
                baza.Open();
                // Only six columns are supplied; alarm limits, email, phone and SMS fields are
                // left to whatever the table gives new rows, which the select methods read back as
                // NULL and skip.
                SqlCeCommand insertsql = new SqlCeCommand("INSERT INTO product (uid, crdate, name, serial, Type, skey) " +
                    "VALUES (@uid, @crdate, @name, @serial, @Type, @skey)", baza);
                insertsql.Parameters.Add("@uid", SqlDbType.Int).Value = uid;
                insertsql.Parameters.Add("@crdate", SqlDbType.DateTime).Value = crdate;
                insertsql.Parameters.Add("@name", SqlDbType.NVarChar).Value = name;
                insertsql.Parameters.Add("@serial", SqlDbType.NVarChar).Value = serial;
                insertsql.Parameters.Add("@Type", SqlDbType.Int).Value = typ;
                insertsql.Parameters.Add("@skey", SqlDbType.NVarChar).Value = skey;
                insertsql.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                // If any step above throws, the finally still closes the shared connection so the
                // next method can Open it; on success Close is simply called a second time.
                baza.Close();
            }
        }

        /**
         * Method update id of the device
         */
        public void updateID(string newId, int uid)
        {
            try
            {
                baza = getDbConnection();
                baza.Open();
                // Every product row whose uid equals the old value gets the new uid; no row is
                // changed if none matches.
                SqlCeCommand updatesql = new SqlCeCommand("Update product SET uid = @newId Where (uid = " + uid + ")", baza);
                updatesql.Parameters.Add("@newId", SqlDbType.Int).Value = newId;
                updatesql.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                baza.Close();
            }
        }
        /**
         *  Method insert setting of serial port configuration
         */
        public void insertCOMDbSettings(string com, string skey, int post)
        {
            try
            {
                // Uses the shared field directly without calling getDbConnection, relying on it
                // already holding a connection from the static initializer or an earlier call.
                baza.Open();
                // Inserts a new settings row holding only the port, key and post values; other
                // settings columns are left unset.
                SqlCeCommand insertsql = new SqlCeCommand("INSERT INTO settings (com, skey, post) " +
                    "VALUES (@com, @skey, @post)", baza);
                insertsql.Parameters.Add("@com", SqlDbType.NVarChar).Value = com;
                insertsql.Parameters.Add("@skey", SqlDbType.NVarChar).Value = skey;
                insertsql.Parameters.Add("@post", SqlDbType.Int).Value = post;
                insertsql.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                baza.Close();
            }
        }
        /**
         *  Method insert configuration settings 
         */
        public void insertDbSettings(string com, string email, string phone, string smsinfo,
            int smssend, string license, string emailhost, string emailuser, string emailpass,
            string emailtype, int port, int post, int ismail, string skey)
        {
            try
            {
                baza.Open();
                // Each call adds a row rather than replacing one, while selectDbSettings keeps
                // only the last row it reads, so repeated inserts leave older rows unused.
                SqlCeCommand insertsql = new SqlCeCommand("INSERT INTO settings (com, email, phone, smsinfo, " +
                    "smssend, license, emailhost, emailuser, emailpass, emailtype, port, post, ismail, skey) " +
                    "VALUES (@com, @email, @phone, @smsinfo, @smssend, @license, @emailhost, @emailuser, @emailpass, " +
                    "@emailtype, @port, @post, @ismail, @skey)", baza);
                insertsql.Parameters.Add("@com", SqlDbType.NVarChar).Value = com;
                insertsql.Parameters.Add("@email", SqlDbType.NVarChar).Value = email;
                insertsql.Parameters.Add("@phone", SqlDbType.NVarChar).Value = phone;
                insertsql.Parameters.Add("@smsinfo", SqlDbType.NVarChar).Value = smsinfo;
                insertsql.Parameters.Add("@smssend", SqlDbType.Int).Value = smssend;
                insertsql.Parameters.Add("@license", SqlDbType.NVarChar).Value = license;
                insertsql.Parameters.Add("@emailhost", SqlDbType.NVarChar).Value = emailhost;
                insertsql.Parameters.Add("@emailuser", SqlDbType.NVarChar).Value = emailuser;
                insertsql.Parameters.Add("@emailpass", SqlDbType.NVarChar).Value = emailpass;
                insertsql.Parameters.Add("@emailtype", SqlDbType.NVarChar).Value = emailtype;
                insertsql.Parameters.Add("@port", SqlDbType.Int).Value = port;
                insertsql.Parameters.Add("@post", SqlDbType.Int).Value = post;
                insertsql.Parameters.Add("@ismail", SqlDbType.Int).Value = ismail;
                insertsql.Parameters.Add("@skey", SqlDbType.NVarChar).Value = skey;
                insertsql.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                baza.Close();
            }
        }
        /**
         *  This method select settings
         */
        public Config selectDbSettings()
        {
            // A default Config is returned when the table is empty or the query fails.
            Config config = new Config();
            try
            {
                baza = getDbConnection();
                baza.Open();
                string selectString = "Select com, email, phone, smsinfo, smssend, license, emailhost, emailuser, emailpass, emailtype, port, post, ismail, skey from settings";
                SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
                SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
                DataTable productsTable = new DataTable("settings");
                oda.Fill(productsTable);
                foreach (DataRow row in productsTable.Rows)
                {
                    try
                    {
                        // A fresh Config is made for every row, so with several settings rows only
                        // the values of the last row survive.
                        config = new Config();
                        // Indexes follow the SELECT order above, row[0] being com and row[13]
                        // being skey.
                        if (!row.IsNull("com")) config.setCOM(row[0].ToString());
                        if (!row.IsNull("email")) config.setEmail(row[1].ToString());
                        if (!row.IsNull("phone")) config.setPhone(row[2].ToString());
                        if (!row.IsNull("smsinfo")) config.setSmsInfo(row[3].ToString());
                        if (!row.IsNull("smssend")) config.setSmsSend((int)row[4]);
                        if (!row.IsNull("license")) config.setLicense(row[5].ToString());
                        if (!row.IsNull("emailhost")) config.setEmailHost(row[6].ToString());
                        if (!row.IsNull("emailuser")) config.setEmailUser(row[7].ToString());
                        if (!row.IsNull("emailpass")) config.setEmailPass(row[8].ToString());
                        if (!row.IsNull("emailtype")) config.setEmailType(row[9].ToString());
                        if (!row.IsNull("port")) config.setPort((int)row[10]);
                        if (!row.IsNull("post")) config.setPost((int)row[11]);
                        if (!row.IsNull("ismail")) config.setisMail((int)row[12]);
                        if (!row.IsNull("skey")) config.setSkey(row[13].ToString());
                    }
                    catch (Exception e)
                    {
                        // A failing row is reported in a message box, and the Config built for it
                        // so far, possibly only partly filled, stays as the result unless a later
                        // row replaces it.
                        MessageBox.Show("selectDbSettings petla Wyjątek: " + e.Message);
                    }
                }
                baza.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("selectDbSettings wyjatek: " + e.Message);
            }
            return config;
        }
        /**
         *  This method select license
         */
        public Config selectLicenseDbSettings()
        {
            Config config = new Config();
            try
            {
                baza = getDbConnection();
                baza.Open();
                string selectString = "Select license from settings";
                SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
                SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
                DataTable productsTable = new DataTable("settings");
                oda.Fill(productsTable);
                foreach (DataRow row in productsTable.Rows)
                {
                    try
                    {
                        // As in selectDbSettings, the last row wins; a NULL license leaves the
                        // default license in the new Config.
                        config = new Config();
                        if (!row.IsNull("license")) config.setLicense(row[0].ToString());
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("selectLicenseDbSettings petla Wyjątek: " + e.Message);
                    }
                }
                baza.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show("selectLicenseDbSettings wyjatek: " + e.Message);
            }
            return config;
        }
        /**
         *  Method update configuration settings 
         */
        public void updateSettings(Config config)
        {
            try
            {
                baza = getDbConnection();
                baza.Open();
                // The statement changes every settings row whose com differs from the fixed
                // literal in the WHERE clause, so all such rows receive the same values.
                SqlCeCommand insertsql = new SqlCeCommand("Update settings SET com = @com, email = @email, " +
                    "phone = @phone, smsinfo = @smsinfo, smssend = @smssend, license = @license, emailhost = @emailhost, " +
                    "emailuser = @emailuser, emailpass = @emailpass, emailtype = @emailtype, port = @port, post = @post " +
                    "WHERE com!='4364364565'", baza);
                // ismail and skey are not part of this update and keep their stored values.
                insertsql.Parameters.Add("@com", SqlDbType.NVarChar).Value = config.getCOM();
                insertsql.Parameters.Add("@email", SqlDbType.NVarChar).Value = config.getEmail();
                insertsql.Parameters.Add("@phone", SqlDbType.NVarChar).Value = config.getPhone();
                insertsql.Parameters.Add("@smsinfo", SqlDbType.NVarChar).Value = config.getSmsInfo();
                insertsql.Parameters.Add("@smssend", SqlDbType.Int).Value = config.getSmsSend();
                insertsql.Parameters.Add("@license", SqlDbType.NVarChar).Value = config.getLicense();
                insertsql.Parameters.Add("@emailhost", SqlDbType.NVarChar).Value = config.getEmailHost();
                insertsql.Parameters.Add("@emailuser", SqlDbType.NVarChar).Value = config.getEmailUser();
                insertsql.Parameters.Add("@emailpass", SqlDbType.NVarChar).Value = config.getEmailPass();
                insertsql.Parameters.Add("@emailtype", SqlDbType.NVarChar).Value = config.getEmailType();
                insertsql.Parameters.Add("@port", SqlDbType.Int).Value = config.getPort();
                insertsql.Parameters.Add("@post", SqlDbType.Int).Value = config.getPost();
                insertsql.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                baza.Close();
            }
        }
        /**
         * Method insert to database log with data 
         */
        public void insertDbq1000_log(int uid, DateTime crdate, DateTime date, double t1, double t2, string serial, int d1,
            int defrosting, int compressor, int fan, int alarm, int light)
        {
            try
            {
                // The run number ties each log row to the current application run; selectMsg later
                // fetches alarms only for rows carrying this number.
                int nrRunApp = MainWindow.getNrRunApp(); //for allocationg logs to app run time
                baza = getDbConnection();
                baza.Open();
                // All thirteen columns are written, so a log row never depends on table defaults.
                SqlCeCommand insertsql = new SqlCeCommand("INSERT INTO q1000_log (uid, crdate, date, t1, t2, serial, d1, " +
                    "defrosting, compressor, fan, alarm, light, nrRunApp) " +
                    "VALUES (@uid, @crdate, @date, @t1, @t2, @serial, @d1, @defrosting, @compressor, @fan, @alarm, @light, @nrRunApp)", baza);
                insertsql.Parameters.Add("@uid", SqlDbType.Int).Value = uid;
                insertsql.Parameters.Add("@crdate", SqlDbType.DateTime, 20).Value = crdate; //date of programm run
                insertsql.Parameters.Add("@date", SqlDbType.DateTime, 20).Value = date; //device date
                insertsql.Parameters.Add("@t1", SqlDbType.Float).Value = t1;
                insertsql.Parameters.Add("@t2", SqlDbType.Float).Value = t2;
                insertsql.Parameters.Add("@serial", SqlDbType.NVarChar).Value = serial;
                insertsql.Parameters.Add("@d1", SqlDbType.Int).Value = d1;
                insertsql.Parameters.Add("@defrosting", SqlDbType.Int).Value = defrosting;
                insertsql.Parameters.Add("@compressor", SqlDbType.Int).Value = compressor;
                insertsql.Parameters.Add("@fan", SqlDbType.Int).Value = fan;
                insertsql.Parameters.Add("@alarm", SqlDbType.Int).Value = alarm;
                insertsql.Parameters.Add("@light", SqlDbType.Int).Value = light;
                insertsql.Parameters.Add("@nrRunApp", SqlDbType.Int).Value = nrRunApp;
                insertsql.ExecuteNonQuery();
                Console.WriteLine("dodano log z temperaturami do bazy danych");
                baza.Close();
            }
            finally
            {
                // Closes the shared connection again even if Execute or parameter setup throws, so
                // the next database call can reopen it.
                baza.Close();
            }
        }
        /**
         * Method select logs since last hour
         */
        public ChartValues<DateModel> selectLastHourLogs(int id)
        {
            // Open is not inside a try block here, so failures when opening or querying propagate
            // to the caller.
            ChartValues<DateModel> logs = new ChartValues<DateModel>();
            baza = getDbConnection();
            baza.Open();
            DateTime lastHour = DateTime.Now;
            // The cutoff is one hour before the current local time; for example, at 14:30 only
            // rows dated after 13:30 are returned.
            lastHour = lastHour.AddHours(-1);
            // The date comparison is strict, so a row stamped exactly at the cutoff is excluded.
            string selectString = "Select date, t1 from q1000_log WHERE uid =" + id + " and (date > @lastHour)";
            SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
            odbcmd.Parameters.Add("@lastHour", SqlDbType.DateTime, 20).Value = lastHour.ToString();
            SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
            DataTable productsTable = new DataTable("product");
            oda.Fill(productsTable);
            foreach (DataRow row in productsTable.Rows)
            {
                try
                {
                    // A NULL t1 or date makes Convert throw; the catch then skips that row, so the
                    // chart gets no point for it.
                    double t1 = Convert.ToDouble(row[1]);
                    //GLUCHA DLUGACHNA COBY NIE BYLO POKAZYWANE W RAPORCIE
                    if (t1 > 990) t1 = Double.NaN;
                    // Each point pairs the device date with the possibly replaced temperature in
                    // the order the query returns the rows.
                    logs.Add(new DateModel()
                    {
                        DateTime = Convert.ToDateTime(row[0]),
                        Value = t1
                    });
                }
                catch (Exception e)
                {
                    Console.WriteLine("Wyjątek: " + e.Message);
                }
            }
            baza.Close();
            return logs;
        }
        /**
         * Method select logs with specified period time
         */
        public List<Device> selectReportLogs(int id, String start, String end)
        {
            List<Device> devices = new List<Device>();
            baza = getDbConnection();
            // The connection is opened before the try block, so an Open failure propagates, while
            // any later failure is still followed by Close in the finally.
            baza.Open();
            try
            {
                // The range excludes start and includes end: a row dated exactly at start is
                // skipped and one dated exactly at end is kept.
                string selectString = "Select date, t1, t2, serial, d1, defrosting, compressor, fan, alarm from q1000_log WHERE (date > @start) AND (date <= @end) AND (uid = " + id + ")";
   
                SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
                odbcmd.Parameters.Add("@start", SqlDbType.DateTime, 20).Value = start;
                odbcmd.Parameters.Add("@end", SqlDbType.DateTime, 20).Value = end;
                SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
                DataTable productsTable = new DataTable("q1000_log");
                oda.Fill(productsTable);
                foreach (DataRow row in productsTable.Rows)
                {
                    try
                    {
                        Device device = new Device();
                        // date and t1 are read without a NULL check, so a row with NULL in either
                        // throws and is skipped by the catch below; the other columns are
                        // optional.
                        device.setDate(Convert.ToDateTime(row[0]));
                        device.setTemp1(Convert.ToDouble(row[1]));
                        if (!row.IsNull("t2")) device.setTemp2(Convert.ToDouble(row[2]));
                        if (!row.IsNull("serial")) device.setSerial(row[3].ToString());
                        if (!row.IsNull("d1")) device.setD1((int)row[4]);
                        if (!row.IsNull("defrosting")) device.setDefrosting((int)row[5]);
                        if (!row.IsNull("compressor")) device.setCompressor((int)row[6]);
                        if (!row.IsNull("fan")) device.setFan((int)row[7]);
                        // The alarm column fills the report-specific alarm field through
                        // setAlarmReport, not the alarm limit properties used for registered
                        // devices.
                        if (!row.IsNull("alarm")) device.setAlarmReport((int)row[8]);
                        devices.Add(device);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Wyjątek: " + e.Message);
                    }
                }
            }
            finally
            {
                baza.Close();
            }
            return devices;
        }

        /**
         * Method update device name
         */
        public void updateDevicename(string name, int uid)
        {
            try
            {
                baza = getDbConnection();
                baza.Open();
                SqlCeCommand sqlsc = new SqlCeCommand("Update product SET name = @name Where (uid = " + uid + ")", baza);
                // A null name is written as DBNull, so the column is cleared instead of the
                // command failing on a missing parameter value.
                sqlsc.Parameters.Add("@name", SqlDbType.NVarChar).Value = (object)name ?? DBNull.Value;
                sqlsc.ExecuteNonQuery();
                baza.Close();
            }
            finally
            {
                baza.Close();
            }
        }
        /**
         * Method remove device from database
         */
        public void removeDevice(int id)
        {
            // There is no exception handling here, so any failure while opening or deleting goes
            // straight to the caller.
            baza = getDbConnection();
            baza.Open();
            // Removes every product row with this uid; log rows for the device in q1000_log are
            // not touched.
            SqlCeCommand sqlsc = new SqlCeCommand("DELETE FROM product Where (uid = " + id + ")", baza);
            sqlsc.ExecuteNonQuery();
            baza.Close();
        }

        /**
         * seek last app run
         */
        public int selectNrRunApp()
        {
            // Stays 0 when there are no log rows, which makes 0 the answer before anything has
            // been logged.
            int nrRunApp = 0;
            baza = getDbConnection();
            baza.Open();
            // MAX returns exactly one row, holding NULL when the table is empty; for stored run
            // numbers 1, 2 and 5 the result is 5.
            string selectString = "SELECT MAX(nrRunApp) FROM q1000_log";
            SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
            SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
            DataTable productsTable = new DataTable("q1000_log");
            oda.Fill(productsTable);
            foreach (DataRow row in productsTable.Rows)
            {
                // A NULL value converts to an empty string through ToString, so the empty-table
                // case is skipped and 0 is kept.
                if (row[0].ToString() != "")
                    nrRunApp = (int)row[0];
            }
            baza.Close();
            return nrRunApp;
        }
        /**
         * Method reload list of alarm
         */
        public List<Device> selectMsg()
        {
            // Only rows logged during the current run, as numbered by MainWindow, are considered.
            int nrRunApp = MainWindow.getNrRunApp();
            List<Device> devices = new List<Device>();
            baza = getDbConnection();
            baza.Open();
            // Rows whose alarm column is 0 are excluded, so the list holds only log entries that
            // recorded an alarm.
            string selectString = "Select date, t1, t2, serial, d1, defrosting, compressor, fan, alarm, uid from q1000_log WHERE nrRunApp = " + nrRunApp + " AND alarm != 0";
            SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
            SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
            DataTable productsTable = new DataTable("q1000_log");
            oda.Fill(productsTable);
            Console.WriteLine("selectMsg: " + productsTable.Rows.Count);
            foreach (DataRow row in productsTable.Rows)
            {
                try
                {
                    Device device = new Device();
                    device.setDate(Convert.ToDateTime(row[0]));
                    device.setTemp1(Convert.ToDouble(row[1]));
                    if (!row.IsNull("t2")) device.setTemp2(Convert.ToDouble(row[2]));
                    if (!row.IsNull("serial")) device.setSerial(row[3].ToString());
                    if (!row.IsNull("d1")) device.setD1((int)row[4]);
                    if (!row.IsNull("defrosting")) device.setDefrosting((int)row[5]);
                    if (!row.IsNull("compressor")) device.setCompressor((int)row[6]);
                    if (!row.IsNull("fan")) device.setFan((int)row[7]);
                    if (!row.IsNull("alarm")) device.setAlarmReport((int)row[8]);
                    // uid is read here so each alarm entry can be matched back to the device that
                    // logged it.
                    if (!row.IsNull("uid")) device.setId((int)row[9]);
                    // TimeLogs is computed from the date already set on this Device through
                    // DeviceRepository.UnixSystemTimeSec, so setDate must run first.
                    device.setTimeLogs(DeviceRepository.UnixSystemTimeSec(device.getDate()));
                    devices.Add(device);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Wyjątek: " + e.Message);
                }
            }
            baza.Close();
            return devices;
        }

        /**
         * Method select a device with specified ID
         */
        public List<Device> findDeviceByIdFromDb(int id)
        {
            List<Device> devices = new List<Device>();
            baza = getDbConnection();
            baza.Open();
            // Unlike selectDbDevices, Type and skey are not selected, so the returned Device keeps
            // its defaults for Typ and Skey.
            string selectString = "Select uid, crdate, name, serial, alarm1up, alarm1down, alarm2up, alarm2down, email, phone, smsinfo, smssend from product WHERE uid = " + id;
            SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
            SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
            DataTable productsTable = new DataTable("product");
            oda.Fill(productsTable);
            // The list is empty when no product has this uid and holds one entry per matching row
            // otherwise.
            foreach (DataRow row in productsTable.Rows)
            {
                try
                {
                    Device device = new Device();
                    device.Id = (int)row[0];
                    device.CrDate = Convert.ToDateTime(row[1]);
                    device.Name = row[2].ToString();
                    device.Serial = row[3].ToString();
                    if (!row.IsNull("alarm1up")) device.Alarm1Up = Convert.ToDouble(row[4]);
                    if (!row.IsNull("alarm1down")) device.Alarm1Down = Convert.ToDouble(row[5]);
                    if (!row.IsNull("alarm2up")) device.Alarm2Up = Convert.ToDouble(row[6]);
                    if (!row.IsNull("alarm2down")) device.Alarm2Down = Convert.ToDouble(row[7]);
                    if (!row.IsNull("email")) device.Email = row[8].ToString();
                    if (!row.IsNull("phone")) device.Phone = row[9].ToString();
                    if (!row.IsNull("smsinfo")) device.SmsInfo = row[10].ToString();
                    if (!row.IsNull("smssend")) device.SmsSend = (int)row[11];
                    devices.Add(device);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Wyjątek: " + e.Message);
                }
            }
            baza.Close();
            return devices;
        }
        /**
         * This Method select all logs
         */
        public List<String> selectAllLogs(int id)
        {
            List<String> logs = new List<String>();
            baza = getDbConnection();
            baza.Open();
            // Selects every log row for the device, with no date limit.
            string selectString = "Select date, t1 from q1000_log WHERE (uid = " + id + ")";
            SqlCeCommand odbcmd = new SqlCeCommand(selectString, baza);
            SqlCeDataAdapter oda = new SqlCeDataAdapter(odbcmd);
            DataTable productsTable = new DataTable("q1000_log");
            oda.Fill(productsTable);
            foreach (DataRow row in productsTable.Rows)
            {
                try
                {
                    // Each entry is the date text, then " Temp: ", then the t1 text, both
                    // formatted with ToString.
                    logs.Add(row[0].ToString() + " Temp: " + row[1].ToString());
                }
                catch (Exception e)
                {
                    Console.WriteLine("Wyjątek: " + e.Message);
                }
            }
            baza.Close();
            // The lines are handed to Plik one at a time, in query order, only after the
            // connection has been closed.
            Plik p = new Plik();
            foreach (string data in logs)
            {
                // Every entry is passed to nadpiszPlikLogi with the same name dbLogs, one call per
                // log line.
                p.nadpiszPlikLogi(@"dbLogs", data);
            }
            return logs;
        }
    }
}
