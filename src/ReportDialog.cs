/*
 * Lets the user pick a start and end date and time for one device, checks the range, builds a PDF
 * report from the logged values and then shows the report list. The device travels from the
 * constructor to the click handler in the generate button's Tag, while the hosting dialog,
 * progress controller and details flyout sit in static fields shared across instances. The hour
 * and minute boxes are filtered on each keystroke by txtNumverValidator.
 */
namespace Belsavia {
    using FontAwesome.WPF;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Shapes;


    /// <summary>
    /// Logika interakcji dla klasy ReportDialog.xaml
    /// </summary>
    
   
    public partial class ReportDialog : System.Windows.Controls.UserControl
    {
        public static MahApps.Metro.Controls.Dialogs.CustomDialog CustomDialog;
        public static MahApps.Metro.Controls.Dialogs.ProgressDialogController GenreReportController;
        public static MahApps.Metro.Controls.Flyout DetailsFlayout;
        public static System.Windows.Controls.Button btn_genre;
        public static FontAwesome.WPF.ImageAwesome imgLoad;

        private ObservableCollection<ReportMenuItem> ListViewItemsCollections = new ObservableCollection<ReportMenuItem>();
        
        public ReportDialog(string serial, MahApps.Metro.Controls.Flyout details)
        {
            InitializeComponent();
            Device d = DeviceRepository.findBySN(serial);
            // btn_GenreReport_Click reads the device back from this one-element array in Tag.
            this.btn_GenreReport.Tag = new Device[] { d };
            this.DateTimeStartReport.SelectedDate = DateTime.Today.AddDays(-1);
            this.DateTimeEndReport.SelectedDate = DateTime.Today;

            // Defaults span yesterday 23:59 to today 23:00, a window of 23 hours 1 minute, which
            // passes the range checks.
            txtHourStart.Text = "23";
            txtMinuteStart.Text = "59";
            txtHourEnd.Text = "23";
            txtMinuteEnd.Text = "00";
        
            txtHourStart.PreviewTextInput += txtNumverValidator;
            txtHourStart.Tag = "HH";
            txtMinuteStart.PreviewTextInput += txtNumverValidator;
            txtMinuteStart.Tag = "MM";
            txtHourEnd.PreviewTextInput += txtNumverValidator;
            txtHourEnd.Tag = "HH";
            txtMinuteEnd.PreviewTextInput += txtNumverValidator;
            txtMinuteEnd.Tag = "MM";

            DetailsFlayout = details;
        }

        private async void btn_GenreReport_Click(object sender, RoutedEventArgs e)
        {
            Device tempDevice = ((Device[])((Button)sender).Tag)[0];

            String hourStart;
            String hourEnd;

            // An empty hour box falls back to "00"; empty minute boxes are not replaced, so they
            // leave a string ending in ":".
            if(txtHourStart.Text == "")
            {
                hourStart = "00";
            }
            else
            {
                hourStart = txtHourStart.Text;
            }


            if (txtHourEnd.Text == "")
            {
                hourEnd = "00";
            }
            else
            {
                hourEnd = txtHourEnd.Text;
            }

            string startDate = DateTimeStartReport.Text + " " + hourStart + ":" + txtMinuteStart.Text;
            string endDate = DateTimeEndReport.Text + " " + hourEnd + ":" + txtMinuteEnd.Text;
            DateTime date1, date2;

            // Both strings are parsed with the current culture; if either fails to parse, the
            // handler ends without any message.
            if (DateTime.TryParse(startDate, out date1) && DateTime.TryParse(endDate, out date2))
            {
                if (date1 < date2)
                {
                    double days = (date2 - date1).TotalDays;
                    
                    // Exactly 7 days is allowed: the 1st at 00:00 to the 8th at 00:00 gives 7.0
                    // and passes, one minute more fails.
                    if(days <= 7)
                    {
                        DbConnection _dbConnetion = new Belsavia.DbConnection();
                        List<Device> ListLogs = _dbConnetion.selectReportLogs(tempDevice.getId(), startDate, endDate);
                        Plik _file = new Plik();
                        DeviceRepository _deviceRepo = new DeviceRepository();

                        // startDate and endDate are parsed again here, giving the same values
                        // TryParse produced.
                        List<ReportContent> reportContent = _deviceRepo.listParams(Convert.ToDateTime(startDate), Convert.ToDateTime(endDate), ListLogs);

                        // The hide is not awaited, so the PDF is built while the dialog is
                        // closing.
                        MahApps.Metro.Controls.Dialogs.DialogManager.HideMetroDialogAsync(System.Windows.Application.Current.MainWindow as MetroWindow, ReportDialog.CustomDialog);
                        _file.genrePdf(tempDevice, reportContent, startDate, endDate);    

                        // Blocks the UI thread for 300 ms before the device is stored for
                        // ListReport, whose constructor reads it through getSingleDevice.
                        System.Threading.Thread.Sleep(300);
                        DeviceRepository.setSingleDevice(tempDevice);
                        List.dialogListReport(true);
                    }
                    else
                    {
                        await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, "Przedział czasu",
                                       "Przedzał czasu nie może przekraczać 7 dni");
                    }
                    
                }
                else
                {
                    await MahApps.Metro.Controls.Dialogs.DialogManager.ShowMessageAsync(System.Windows.Application.Current.MainWindow as MetroWindow, "Przedział czasu",
                                           "Nieprawidłowo wybrany przedział czasu. Wybierz ponownie");
                }
            }
             
        }

        private void btn_CloseReportDialog_Click(object sender, RoutedEventArgs e)
        {
            MahApps.Metro.Controls.Dialogs.DialogManager.HideMetroDialogAsync(System.Windows.Application.Current.MainWindow as MetroWindow, ReportDialog.CustomDialog);
        }

        public static void setCustomDialog(MahApps.Metro.Controls.Dialogs.CustomDialog customDialog)
        {
            ReportDialog.CustomDialog = customDialog;
        }

        public static MahApps.Metro.Controls.Dialogs.CustomDialog getCustomDialog()
        {
            return ReportDialog.CustomDialog;
        }
        
        /// <summary>
        /// Shows a cancellable, indeterminate progress dialog and keeps its controller in the
        /// static GenreReportController.
        /// </summary>
        protected async Task updateDevice()
        {
            MetroWindow window = System.Windows.Application.Current.MainWindow as MetroWindow;

            var settings = new MetroDialogSettings();
            settings.NegativeButtonText = "Anuluj";
            ProgressDialogController controller = await MahApps.Metro.Controls.Dialogs.DialogManager.ShowProgressAsync(window, "Prosze czekać...", "Generowanie raportu...", true, settings);
            ReportDialog.GenreReportController = controller;
            GenreReportController.SetIndeterminate();
        }

        public void fillListReport()
        {
            string tempFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Raporty");

            if (Directory.Exists(tempFolderPath))
            {
                // Only .pdf files in Documents\Raporty are listed, in descending order of full
                // path; a missing folder adds nothing, and repeated calls add the same files again
                // since the collection is not cleared.
                foreach (String foundFile in Directory.GetFiles(tempFolderPath, "*.pdf").OrderByDescending(s => s)) 
                {
                    ListViewItemsCollections.Add(new ReportMenuItem
                    {
                        GridViewColumnName_ImageSource = "pack://application:,,,/Images/logo.png",
                        GridViewColumnName_Path = @foundFile,
                        GridViewColumnName_LabelContent = System.IO.Path.GetFileName(@foundFile)
                    });
                }
            }
        }

        /// <summary>
        /// Rejects input whose last character is not a digit, and values above 23 for hours or 59
        /// for minutes.
        /// </summary>
        private void txtNumverValidator(System.Object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
           

            // Rejection works by marking the event handled, which stops the text from reaching the
            // box.
            if (!Char.IsDigit(e.Text, e.Text.Length - 1))
            {
                e.Handled = true;
                return;
            }
            // The text as it will be: the input replaces the selection, at the caret.
            TextBox pole = (TextBox)sender;
            string newText = pole.Text.Remove(pole.SelectionStart, pole.SelectionLength).Insert(pole.SelectionStart, e.Text);
            int value = 0;
            // If the combined text does not parse, value stays 0 and passes both checks.
            Int32.TryParse(newText, out value);
            string type = (string)((TextBox)sender).Tag;

            // Example: with "2" in an HH box and the caret at the end, typing "5" gives "25",
            // above 23 and rejected, while typing "3" gives "23" and is kept. A Tag other than HH
            // or MM skips both range checks.
            if (type.Equals("HH") == true && value > 23)
            {
                e.Handled = true;
            }

            if (type.Equals("MM") == true && value > 59)
            {
                e.Handled = true;
            }


        }
    }
}
