/*
 * One entry in the report lists: an image URI, the file name shown, and the full path that
 * ListReport opens when the entry is selected.
 */
namespace Belsavia {
    using MahApps.Metro.Controls;
    using MahApps.Metro.Controls.Dialogs;
    using System.Runtime.InteropServices.ComTypes;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using Belsavia;
    using MahApps.Metro.Controls.Dialogs;
    class ReportMenuItem
    {
        public string GridViewColumnName_ImageSource { get; set; }
        public string GridViewColumnName_LabelContent { get; set; }
        public string GridViewColumnName_Path { get; set; }
    }
}
