/*
 * Shows the saved reports for the currently selected device in a list, opens a report file when
 * one is picked, and opens the reports folder in Explorer. The hosting dialog is held in a static
 * field shared by all instances, so setCustomDialog must run before closeDialog can hide it.
 */
namespace Belsavia {
    using FontAwesome.WPF;
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using Belsavia;
    using MahApps.Metro.Controls.Dialogs;
    public partial class ListReport : UserControl
    {
        public static MahApps.Metro.Controls.Dialogs.CustomDialog CustomDialog;

        public ListReport(bool isnewFile)
        {
            InitializeComponent();
    

            DeviceRepository repository = new DeviceRepository();
            // Reads the device from DeviceRepository.getSingleDevice, so that must be set before
            // construction; ReportDialog sets it just before opening this list.
            ListViewReport.ItemsSource = repository.fillListReport(DeviceRepository.getSingleDevice().getId(), isnewFile);
        }

        public void setCustomDialog(MahApps.Metro.Controls.Dialogs.CustomDialog customDialog)
        {
            ListReport.CustomDialog = customDialog;

        }

        private void closeDialog(object sender, RoutedEventArgs e)
        {
           
            MahApps.Metro.Controls.Dialogs.DialogManager.HideMetroDialogAsync(System.Windows.Application.Current.MainWindow as MetroWindow, ListReport.CustomDialog);
        }

        private void listItemOnClick(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                // Opens the selected item's path with its associated program; only the first added
                // item is used.
                Process.Start((e.AddedItems[0] as Belsavia.ReportMenuItem).GridViewColumnName_Path);
            }
        }

        public void openReportFolder(object sender, RoutedEventArgs e)
        {
            string myDoc = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            myDoc = myDoc + @"\Raporty";
            
            Process.Start("explorer", myDoc);
        }
    }
}
