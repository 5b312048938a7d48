/*
 * xUnit tests for a device-report repository and the file helper it uses: building per-minute
 * report rows from device logs, writing PDFs from HTML lines, placing and listing reports under
 * Documents, and reading back a saved settings file. Several tests point the process-wide HOME
 * variable at a fresh temporary folder, so the code under test resolves Documents there. One test
 * also swaps the working directory for the duration of a single call and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Belsavia.Tests
{
    public class RaportTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own repository.
        /// </summary>
        private readonly DeviceRepository repository = new DeviceRepository();

        /// <summary>
        /// Builds one log entry with a timestamp, two temperatures, the D1 flag and an alarm
        /// number.
        /// </summary>
        private static Device log(DateTime date, double t1, double t2, int d1, int alarm)
        {
            Device device = new Device();
            device.setDate(date);
            device.setTemp1(t1);
            device.setTemp2(t2);
            device.setD1(d1);
            device.setAlarmReport(alarm);
            return device;
        }

        /// <summary>
        /// On Linux the Personal folder is $HOME/Documents, when it exists.
        /// </summary>
        private static string noweDokumenty()
        {
            // A new temporary home per call means each test starts with an empty Documents folder.
            string home = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("HOME", home);
            return Directory.CreateDirectory(Path.Combine(home, "Documents")).FullName;
        }

        [Fact]
        public void wiersze_raportu_co_minute_z_kodami_alarmow()
        {
            DateTime start = new DateTime(2026, 3, 1, 10, 0, 0);
            List<Device> logs = new List<Device>
            {
                log(start.AddMinutes(1), 4.5, 3, 1, 2),
                log(start.AddMinutes(3), 5, 6, 0, 14),
                log(start.AddMinutes(4), 999, 998, 0, 0)
            };

            // From 10:00 to 10:04 the expected rows run 10:01 through 10:04, one per minute; the
            // start minute itself gets no row.
            List<ReportContent> rows = repository.listParams(start, start.AddMinutes(4), logs);

            // 10:02 has no log, so every column of that row is expected to be "-".
            Assert.Equal(new[] { "2026-03-01 10:01", "2026-03-01 10:02", "2026-03-01 10:03", "2026-03-01 10:04" }, rows.Select(r => r.Date));
            // ToString() follows the current culture, so the expected text uses the same decimal
            // separator as the code under test.
            Assert.Equal(new[] { (4.5).ToString(), "-", "ern", "-" }, rows.Select(r => r.T1));
            Assert.Equal(new[] { "3", "-", "6", "-" }, rows.Select(r => r.T2));
            Assert.Equal(new[] { "*", "-", "-", "-" }, rows.Select(r => r.D1));
            // Alarm 2 is expected as E5 and alarm 14 as E1; the 999/998 entry gives an empty alarm
            // cell.
            Assert.Equal(new[] { "E5", "-", "E1", "" }, rows.Select(r => r.Alarm));
            // Only the two rows carrying codes are counted, not the "-" or empty ones.
            Assert.Equal(2, repository.getCountAlarms(rows));
        }

        [Fact]
        public void genre_pdf_zapisuje_plik_pdf()
        {
            string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "raport.pdf");
            new Plik().genre_pdf(new[] { "<html><body><table>", "<tr><td>2026-03-01 10:01</td><td>4,5</td></tr>", "</table></body></html>" }, path);
            // PDF files begin with the ASCII bytes "%PDF", which is the only check made here.
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(path), 0, 4));
        }

        [Fact]
        public void raport_pdf_w_dokumentach_przy_innym_katalogu_roboczym()
        {
            string dokumenty = noweDokumenty();
            // genrePdf reads Modules\*.html beside the program; on Linux "Modules\" is one folder name.
            string moduly = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "Modules\\")).FullName;
            // Copies the built templates into that literally named folder so the lookup finds
            // them.
            foreach (string szablon in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Modules")))
            {
                File.Copy(szablon, Path.Combine(moduly, Path.GetFileName(szablon)), true);
            }
            Device device = new Device();
            device.setId(1);
            device.setName("Chłodnia");
            DateTime start = new DateTime(2026, 3, 1, 10, 0, 0);
            List<ReportContent> rows = repository.listParams(start, start.AddMinutes(2), new List<Device> { log(start.AddMinutes(1), 4.5, 3, 1, 2) });

            string katalog = Environment.CurrentDirectory;
            // Moving the working directory checks that the report location does not depend on it.
            Environment.CurrentDirectory = Directory.CreateTempSubdirectory().FullName;
            try
            {
                new Plik().genrePdf(device, rows, start.ToString("g"), start.AddMinutes(2).ToString("g"));
            }
            finally
            {
                // Restored in finally so a failure cannot leave later tests in the temporary
                // directory.
                Environment.CurrentDirectory = katalog;
            }
            // The report goes to Documents\Raporty\<name>_<id>_<time>.pdf: on Linux one file name in Documents.
            string raport = Assert.Single(Directory.GetFiles(dokumenty).Where(f => Path.GetFileName(f).StartsWith("Raporty\\Chłodnia_1_")));
            Assert.StartsWith("%PDF", Encoding.ASCII.GetString(File.ReadAllBytes(raport), 0, 4));
        }

        [Fact]
        public void lista_raportow_urzadzenia_po_calym_id()
        {
            string dokumenty = noweDokumenty();
            Directory.CreateDirectory(Path.Combine(dokumenty, "Raporty"));
            foreach (string name in new[] { "Chłodnia_1_2026 03 01 10 00 00.pdf", "Chłodnia_1_2026 03 02 10 00 00.pdf", "Mroźnia_1_12_2026 03 01 10 00 00.pdf" })
            {
                File.WriteAllText(Path.Combine(dokumenty, "Raporty", name), "");
            }

            // Expected newest first, and Mroźnia_1_12 must not match id 1 even though its name
            // contains "_1_".
            Assert.Equal(new[] { "Chłodnia_1_2026 03 02 10 00 00.pdf", "Chłodnia_1_2026 03 01 10 00 00.pdf" }, repository.fillListReport(1, false).Select(r => r.GridViewColumnName_LabelContent));
            Assert.Equal(new[] { "Mroźnia_1_12_2026 03 01 10 00 00.pdf" }, repository.fillListReport(12, false).Select(r => r.GridViewColumnName_LabelContent));
        }

        [Fact]
        public void plik_nastaw_czytany_jak_w_save_param()
        {
            string dokumenty = noweDokumenty();
            Plik plik = new Plik();
            // Writes the id and two temperatures joined by "|", using the current culture for the
            // decimals.
            plik.saveFileParametrs(string.Join("|", 2, (-4.5).ToString(), (10.5).ToString()));

            string[] editLines = plik.parseEditFile(plik.readFile(dokumenty + "\\Belsavia\\Save_Param.txt"));
            // Values come back in the order they were joined and parse with the same culture.
            Assert.Equal(2, Convert.ToInt32(editLines[0]));
            Assert.Equal(-4.5, Convert.ToDouble(editLines[1]));
            Assert.Equal(10.5, Convert.ToDouble(editLines[2]));
        }
    }
}
