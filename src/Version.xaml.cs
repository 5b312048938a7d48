/*
 * Shows a version string and offers a download, opening Url through the shell. Both buttons hide
 * the dialog in the static CustomDialog field, which setCustomDialog must assign first.
 */
using FontAwesome.WPF;
using MahApps.Metro.Controls;
using MahApps.Metro.Controls.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Belsavia
{
    /// <summary>
    /// Interaction logic for Version.xaml
    /// </summary>
    public partial class Version : UserControl
    {
        public static CustomDialog CustomDialog;
        public string NrVersion;
        public string Url;
        public Version(string version, string url)
        {
            NrVersion = version;
            Url = url;
            InitializeComponent();
            lblinfo2.Content = version;
        }
        public static void setCustomDialog(CustomDialog customDialog)
        {
            CustomDialog = customDialog;
        }

        public static CustomDialog getCustomDialog()
        {
            return CustomDialog;
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(Url);
            // The hide call is not awaited, so the handler returns before the dialog has closed.
            DialogManager.HideMetroDialogAsync(Application.Current.MainWindow as MetroWindow, CustomDialog);
        }

        private void btn_CloseReportDialog_Click(object sender, RoutedEventArgs e)
        {
            DialogManager.HideMetroDialogAsync(Application.Current.MainWindow as MetroWindow, CustomDialog);
        }
    }
}
