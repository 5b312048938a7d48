// Stand-in for the MahApps.Metro controls that Belsavia uses: plain WPF controls with the same
// names and members, without the library's looks.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }

    public enum Position
    {
        Left,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// A panel that IsOpen shows or hides.
    /// </summary>
    public class Flyout : ContentControl
    {
        public Flyout()
        {
            Visibility = Visibility.Collapsed;
        }

        public bool IsOpen
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Position Position { get; set; }
        public bool IsModal { get; set; }
        public Visibility CloseButtonVisibility { get; set; }
        public Visibility TitleVisibility { get; set; }
    }

    /// <summary>
    /// Holds the flyouts on top of each other.
    /// </summary>
    public class FlyoutsControl : Grid
    {
    }

    /// <summary>
    /// A text box that holds a number between Minimum and Maximum.
    /// </summary>
    public class NumericUpDown : TextBox
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; } = double.MaxValue;

        public double? Value
        {
            get
            {
                double value;
                if (!double.TryParse(Text, out value))
                {
                    return null;
                }
                return System.Math.Min(Maximum, System.Math.Max(Minimum, value));
            }
            set { Text = value.HasValue ? value.Value.ToString() : ""; }
        }
    }
}

namespace MahApps.Metro
{
    public class Accent
    {
        public string Name { get; set; }
    }

    public class AppTheme
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Themes are not drawn by this stand-in: the calls are accepted and change nothing.
    /// </summary>
    public static class ThemeManager
    {
        public static Accent GetAccent(string name)
        {
            return new Accent { Name = name };
        }

        public static AppTheme GetAppTheme(string name)
        {
            return new AppTheme { Name = name };
        }

        public static void ChangeAppStyle(Application app, Accent accent, AppTheme theme)
        {
        }
    }
}
