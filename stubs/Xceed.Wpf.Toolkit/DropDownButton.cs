// Stand-in for the DropDownButton of the Xceed WPF toolkit, which no registry here serves.
// SMSWindow uses only its Content, Click and ContextMenu, which a plain Button already has.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DropDownButton : Button
    {
    }
}
