/*
 * Checks DbConnection's device, settings and log queries by writing rows and reading them back,
 * through DbConnection or through the two private helpers, which run raw SQL on a connection from
 * DbConnection.getDbConnection and close it again. xUnit builds a new instance for each test, so
 * the constructor gives each test its own DataDirectory and so its own database file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using Xunit;

namespace Belsavia.Tests
{
    /// <summary>
    /// Each test starts on a new database, created from the shipped Belsavia.sql.
    /// </summary>
    public class DbConnectionTests
    {
        private readonly DbConnection db = new DbConnection();

        public DbConnectionTests()
        {
            // AppDomain data is shared by the whole process and read on every Open, which is why
            // the assembly turns off parallel test runs.
            AppDomain.CurrentDomain.SetData("DataDirectory", Directory.CreateTempSubdirectory().FullName);
        }

        [Fact]
        public void urzadzenie_dodane_przemianowane_i_usuniete()
        {
            db.insertDbDevice(12, new DateTime(2026, 3, 1, 10, 0, 0), "Chłodnia", "1234567", 2, "ab12cd34");
            Device device = Assert.Single(db.findDeviceByIdFromDb(12));
            Assert.Equal(12, device.getId());
            Assert.Equal("Chłodnia", device.getName());
            Assert.Equal("1234567", device.getSerial());
            // The date is stored as text with seven fractional digits, which keep every tick, so
            // it reads back equal.
            Assert.Equal(new DateTime(2026, 3, 1, 10, 0, 0), device.getCrDate());

            db.updateDevicename("Mroźnia", 12);
            Assert.Equal("Mroźnia", db.findDeviceByIdFromDb(12)[0].getName());

            db.removeDevice(12);
            Assert.Empty(db.findDeviceByIdFromDb(12));
        }

        [Fact]
        public void ustawienia_zapisane_i_zmienione()
        {
            db.insertCOMDbSettings("COM3", "klucz", 1);
            Config config = new Config();
            config.setCOM("COM4");
            config.setPost(0);
            db.updateSettings(config);

            DataTable table = zapytanie("Select com, skey, post from settings");
            DataRow row = Assert.Single(table.Rows.Cast<DataRow>());
            Assert.Equal("COM4", row[0]);
            // The key was not set on the new Config, yet it survives, so updateSettings leaves
            // skey as it was while com and post change.
            Assert.Equal("klucz", row[1]);
            Assert.Equal(0, (int)row[2]);
        }

        [Fact]
        public void licznik_uruchomien_to_najwyzszy_numer_w_logach()
        {
            Assert.Equal(0, db.selectNrRunApp());
            // An empty log gives 0; the rows are then written out of order (3, 5, 4), so the
            // result must be the highest number, not the last one written.
            wstawLog(1, DateTime.Now, 4.5, 0, 3);
            wstawLog(1, DateTime.Now, 4.5, 0, 5);
            wstawLog(1, DateTime.Now, 4.5, 0, 4);
            Assert.Equal(5, db.selectNrRunApp());
        }

        [Fact]
        public void logi_ostatniej_godziny_bez_odczytow_ponad_990()
        {
            DateTime teraz = DateTime.Now;
            wstawLog(1, teraz.AddMinutes(-90), 5.0, 0, 1);
            wstawLog(1, teraz.AddMinutes(-30), 4.5, 0, 1);
            wstawLog(1, teraz.AddMinutes(-10), 999, 0, 1);
            wstawLog(2, teraz.AddMinutes(-5), 1.0, 0, 1);

            // The 90-minute row is outside the hour and the uid 2 row belongs to another device,
            // while the 999 reading stays as a point with value NaN; two points remain, in time
            // order: 4.5, then NaN.
            List<DateModel> logs = db.selectLastHourLogs(1).ToList();
            Assert.Equal(2, logs.Count);
            Assert.Equal(4.5, logs[0].Value);
            Assert.True(double.IsNaN(logs[1].Value));
        }

        [Fact]
        public void logi_raportu_po_poczatku_do_konca_wlacznie()
        {
            DateTime start = new DateTime(2026, 3, 1, 10, 0, 0);
            for (int i = 0; i <= 61; i++)
            {
                wstawLog(1, start.AddMinutes(i), i, i % 2, 1);
            }
            wstawLog(2, start.AddMinutes(5), 100, 0, 1);

            // Minutes 0 to 61 hold value i and alarm i % 2; asking from minute 0 to minute 60
            // gives values 1 to 60, so the start is excluded and the end included. The "g" bounds
            // drop seconds, harmless here since both fall on whole minutes.
            List<Device> rows = db.selectReportLogs(1, start.ToString("g"), start.AddMinutes(60).ToString("g"));
            Assert.Equal(Enumerable.Range(1, 60).Select(i => (double)i), rows.Select(r => r.getTemp1()));
            Assert.Equal(start.AddMinutes(1), rows[0].getDate());
            Assert.Equal(1, rows[0].getAlarmReport());

            // Text that is no date makes the call throw FormatException rather than return an
            // empty list.
            Assert.Throws<FormatException>(() => db.selectReportLogs(1, "wczoraj", "dzisiaj"));
            // Device 2's single row at minute 5 lies inside the same range.
            Assert.Single(db.selectReportLogs(2, start.ToString("g"), start.AddMinutes(60).ToString("g")));
        }

        private DataTable zapytanie(string sql)
        {
            SqlCeConnection baza = DbConnection.getDbConnection();
            baza.Open();
            DataTable table = new DataTable();
            new SqlCeDataAdapter(new SqlCeCommand(sql, baza)).Fill(table);
            baza.Close();
            return table;
        }

        /// <summary>
        /// Writes a log row as DbConnection.insertDbq1000_log does.
        /// </summary>
        private static void wstawLog(int uid, DateTime date, double t1, int alarm, int nrRunApp)
        {
            SqlCeConnection baza = DbConnection.getDbConnection();
            baza.Open();
            // crdate and date get the same time, and every column other than uid, the times, t1,
            // alarm and nrRunApp gets a fixed value.
            SqlCeCommand insertsql = new SqlCeCommand("INSERT INTO q1000_log (uid, crdate, date, t1, t2, serial, d1, " +
                "defrosting, compressor, fan, alarm, light, nrRunApp) " +
                "VALUES (@uid, @crdate, @date, @t1, @t2, @serial, @d1, @defrosting, @compressor, @fan, @alarm, @light, @nrRunApp)", baza);
            insertsql.Parameters.Add("@uid", SqlDbType.Int).Value = uid;
            insertsql.Parameters.Add("@crdate", SqlDbType.DateTime, 20).Value = date;
            insertsql.Parameters.Add("@date", SqlDbType.DateTime, 20).Value = date;
            insertsql.Parameters.Add("@t1", SqlDbType.Float).Value = t1;
            insertsql.Parameters.Add("@t2", SqlDbType.Float).Value = 999d;
            insertsql.Parameters.Add("@serial", SqlDbType.NVarChar).Value = "1234567";
            insertsql.Parameters.Add("@d1", SqlDbType.Int).Value = 0;
            insertsql.Parameters.Add("@defrosting", SqlDbType.Int).Value = 0;
            insertsql.Parameters.Add("@compressor", SqlDbType.Int).Value = 0;
            insertsql.Parameters.Add("@fan", SqlDbType.Int).Value = 0;
            insertsql.Parameters.Add("@alarm", SqlDbType.Int).Value = alarm;
            insertsql.Parameters.Add("@light", SqlDbType.Int).Value = 0;
            insertsql.Parameters.Add("@nrRunApp", SqlDbType.Int).Value = nrRunApp;
            insertsql.ExecuteNonQuery();
            baza.Close();
        }
    }
}
