/*
 * Handles the program's text files and its PDF report. Log entries are appended by reading the
 * whole file, splitting it into entries with parsuj and writing every entry back with
 * saveFileAppend, while createFile starts or overwrites a file with one entry. genrePdf fills HTML
 * templates from the Modules folder with device and log data and splits the rows into fixed-height
 * blocks. genre_pdf then joins the pieces and converts them to a PDF with Pechkin under
 * Documents\Raporty. The static PathEditparam is shared by all instances and set by
 * saveFileParametrs.
 */
using System;
using System.IO;
using System.Windows;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Text;

namespace Belsavia
{
    class Plik
    {
        /// <summary>
        /// Empty until saveFileParametrs runs while Save_Param.txt already exists; it then holds
        /// that file's full path.
        /// </summary>
        public static string PathEditparam = "";       
        /// <summary>
        /// This appends one entry to this run's log file, Documents\Belsavia\RunApp_&lt;n&gt;.txt.
        /// To do that it reads the whole file, splits it, adds dane and rewrites the file, so each
        /// call costs time in line with the file size.
        /// </summary>
        public void nadpiszPlik(string dane)
        {               
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path += "\\Belsavia";
            if (!Directory.Exists(path))
            { Directory.CreateDirectory(path); }
            path += "\\RunApp_" + MainWindow.getNrRunApp() + ".txt";
            if (!File.Exists(path))
            { createFile(path, dane); }
            else
            {
                string file = readFile(path);
                string[] dataInFile = parsuj(file);
                // An existing empty file parses to one empty string, so the rewritten file then
                // starts with a blank line before dane.
                int count = dataInFile.Length + 1;
                string[] tab = new string[count];
                for (int i = 0; i < dataInFile.Length; i++) { tab[i] = dataInFile[i]; }
                tab[count - 1] = dane;
                saveFileAppend(path, tab);
            }
        }

        /// <summary>
        /// This does the same as nadpiszPlik but writes to Documents\&lt;nazwa&gt;.txt. The
        /// Belsavia folder is not created here.
        /// </summary>
        public void nadpiszPlikLogi(string nazwa, string dane)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path = path + "\\" + nazwa + ".txt";
            if (!File.Exists(path))
            { createFile(path, dane);}
            else
            {
                string file = readFile(path);
                string[] dataInFile = parsuj(file);
                int count = dataInFile.Length + 1;
                string[] tab = new string[count];
                for (int i = 0; i < dataInFile.Length; i++) { tab[i] = dataInFile[i]; }
                tab[count - 1] = dane;
                saveFileAppend(path, tab);
            }            
        }

        public String readFile(String path)
        {            
            // FileMode.Open throws FileNotFoundException when the file is missing. The log writers
            // check File.Exists first; genrePdf's template reads do not.
            FileStream fs = new FileStream(path, FileMode.Open);
            String text = new StreamReader(fs).ReadToEnd();
            fs.Close();
            return text;
        }
        public String[] parsuj(String data)
        {
            // Trim drops outer whitespace, then each carriage return together with the whitespace
            // around it is one separator. "a\r\n\r\nb\r\n" trims to "a\r\n\r\nb" and splits into
            // "a" and "b", because blank lines are absorbed into the separator. Whitespace inside
            // an entry next to a line break is lost as well.
            return new Regex("\\s*\\r\\s*").Split(data.Trim());
        }

        public String[] parseEditFile(String data)
        {
           // The pipe is escaped, so the split is on the literal character: "a||b" gives "a", ""
           // and "b".
           return Regex.Split(data, "\\|");
        }

        public void saveFileAppend(String path, String[] data) {
            try
            {             
                // StreamWriter(path) truncates the file, so afterwards it holds exactly these
                // entries, one per line. Only IOException is caught; other errors, such as denied
                // access, reach the caller.
                using (StreamWriter outputFile = new StreamWriter(path))
                {
                    for (int i = 0; i < data.Length; i++)
                    {                    
                        outputFile.WriteLine(data[i]);
                    }
                }
            }
            catch (IOException e) {
                MessageBox.Show("Wystąpił wyjątek: " + e.Message, "Błąd");
            }
        }

        public void createFile(String path, String data)
        {
            try
            {
                // Overwrites any existing file. An IOException is ignored, so a failed write
                // leaves no trace.
                using (StreamWriter outputFile = new StreamWriter(path))
                {
                    outputFile.WriteLine(data);
                }
            }
            catch (IOException){  }
        }

        public string getPathTo(string name) {
            // Resolves against the current working directory, while genrePdf's templates resolve
            // against the application base directory; the two can differ.
            return System.IO.Path.Combine(Environment.CurrentDirectory, @"Data\", name);
        }

        public string replace_in_file(string file,string word,string value)
        {
            return file.Replace(word, value);
        }

        public void genrePdf(Device device, List<ReportContent> LogList,string start,string end) {
            DeviceRepository device_repository = new DeviceRepository();
            // This count fills the $alarm_count placeholder of the header template.
            int alarms = device_repository.getCountAlarms(LogList);

            string pathTop = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Modules\", "top.html");
            string top = readFile(pathTop);
            top = replace_in_file(top, "$data_create", Convert.ToString(DateTime.Now));
            top = replace_in_file(top, "$Logo", "tutaj bedzie logo");
            top = replace_in_file(top, "$nazwa", device.getName());
            top = replace_in_file(top, "$count_date", LogList.Count.ToString());
            top = replace_in_file(top, "$start", start);
            top = replace_in_file(top, "$stop", end);
            top = replace_in_file(top, "$alarm_count", alarms.ToString());

            string pathRow = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Modules\", "log_row.html");
            string log_row = readFile(pathRow);
            // Count + 2 slots: the header at 0, rows at 1 to Count, and the footer last. An empty
            // LogList yields only a header and a footer.
            string[] LogListHtml = new string[LogList.Count+2];
            int l = 0;
            // Slot 0 holds the header, so LogList[i] goes to slot i + 1.
            for (int i = 0; i < LogList.Count ; i++)
            {
                string tmp_string  = replace_in_file(log_row, "$data",  LogList[i].Date);
                tmp_string = replace_in_file(tmp_string, "$temp1", LogList[i].T1);
                tmp_string = replace_in_file(tmp_string, "$temp2", LogList[i].T2);
                tmp_string = replace_in_file(tmp_string, "$d1", LogList[i].D1);
                tmp_string = replace_in_file(tmp_string, "$alarm",  LogList[i].Alarm);
                // Rows are grouped into 1180px-high blocks by closing the table and div and
                // opening new ones. The first break follows row index 37, giving 38 rows. l counts
                // from i = 38 and reaches 38 at i = 76, so the second block holds 39 rows (38 to
                // 76). l then restarts at 1, the next break follows i = 114, and each later block
                // holds 38 rows.
                if (i == 37) { tmp_string += "</table></div><div style=\"height: 1180px \"><table style=\"margin - bottom:0px; margin-top:0px;\" border=\"1px\" cellpadding=\"5\" cellspacing=\"0\" width=\"800px\">"; }
                if (i > 37)  { if (l == 38) {
                        tmp_string += "</table></div><div style=\"height: 1180px\" style=\"background: blue; \"><table style=\"margin - bottom:0px; margin-top:0px; \" border=\"1px\" cellpadding=\"5\" cellspacing=\"0\" width=\"800px\">";
                        l = 0;
                    }
                    l++;
                }

                LogListHtml[i + 1] = tmp_string;
            }

            string pathLegend = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Modules\", "legend.html");
            string legend = readFile(pathLegend);
            string footer = "</body></html>";

            string pathTopRow = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Modules\", "top_log_row.html");
            string top_log_row = readFile(pathTopRow);
            LogListHtml[0] = top + legend + top_log_row;
            LogListHtml[LogListHtml.Length - 1] = footer;

            string pathDirReport = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Raporty");
            // The timestamp contains spaces but no characters that are illegal in file names. In the
            // device name each character illegal in file names becomes "_".
            string name_raport = string.Join("_", device.getName().Split(Path.GetInvalidFileNameChars())) + "_" + device.getId() + "_" + DateTime.Now.ToString("yyyy MM dd HH mm ss");
            // Both branches write the same PDF; the directory is created first when it is missing.
            if (Directory.Exists(pathDirReport))
            {
                genre_pdf(LogListHtml, pathDirReport + "\\" + name_raport + ".pdf");             
            }

            else {
                Directory.CreateDirectory(pathDirReport);
                genre_pdf(LogListHtml, pathDirReport + "\\" + name_raport+  ".pdf");
            }
           
        }

        public void genre_pdf(string[] html,string path) {
           
            // Starting from null works because string concatenation treats null as empty.
            string sum = null;
            foreach (string s in html)
            {
                sum += s;
            }
            // Zoom and background settings apply to the whole joined HTML. The converter returns
            // the PDF as bytes, and WriteAllBytes replaces any file already at path.
            Pechkin.ObjectConfig objectConfig = new Pechkin.ObjectConfig()
                .SetLoadImages(true)
                .SetZoomFactor(1.5)
                .SetPrintBackground(true)
                .SetScreenMediaType(true)
                .SetCreateExternalLinks(true);
            var converter = Pechkin.Factory.Create(new Pechkin.GlobalConfig());
            byte[] result = converter.Convert(objectConfig, sum);
            File.WriteAllBytes(path, result);
            Console.WriteLine("Zakończono generowanie raportu pdf");
        }

        public void saveFileParametrs(string dane)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            path += "\\Belsavia";
            if (!Directory.Exists(path))
            { Directory.CreateDirectory(path); }
            // createFile runs on both branches, so the file always holds only dane. PathEditparam
            // is set only when the file already existed, so the first save leaves it unchanged.
            path += "\\Save_Param.txt";
            if (!File.Exists(path))
            { createFile(path, dane); }
            else
            {
                createFile(path, dane);
                PathEditparam = path;
            }
        }

    }
}
