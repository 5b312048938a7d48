// Stand-in for the FontAwesome.WPF icon control that Belsavia uses: it keeps the icon and spin
// settings and draws no glyph.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        None,
        ArrowLeft,
        Spinner
    }

    public class ImageAwesome : Control
    {
        public FontAwesomeIcon Icon { get; set; }
        public bool Spin { get; set; }
    }
}
