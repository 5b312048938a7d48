// Stand-in for the LiveCharts.Wpf gauge that Belsavia's tiles show: it holds the value, the label
// formatter and the start colour that the tiles set, and draws the formatted value as text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCharts.Wpf.Charts.Base
{
    public abstract class Chart : Control
    {
    }
}

namespace LiveCharts.Wpf
{
    public class Gauge : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Gauge), new PropertyMetadata(0d, changed));
        public static readonly DependencyProperty LabelFormatterProperty = DependencyProperty.Register("LabelFormatter", typeof(Func<double, string>), typeof(Gauge), new PropertyMetadata(null, changed));

        private readonly TextBlock text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };

        public Gauge()
        {
            Content = text;
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public Func<double, string> LabelFormatter
        {
            get { return (Func<double, string>)GetValue(LabelFormatterProperty); }
            set { SetValue(LabelFormatterProperty, value); }
        }

        public Color FromColor { get; set; }

        private static void changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Gauge gauge = (Gauge)d;
            gauge.text.Text = gauge.LabelFormatter == null ? gauge.Value.ToString() : gauge.LabelFormatter(gauge.Value);
        }
    }
}
