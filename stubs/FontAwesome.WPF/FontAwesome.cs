// Stand-in for the FontAwesome.WPF package (not served): the icon element the main window places, under
// the package's XAML namespace. It draws as plain text.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.fontawesome.io/icons/", "FontAwesome.WPF")]

namespace FontAwesome.WPF
{
    public class FontAwesome : TextBlock
    {
    }
}
