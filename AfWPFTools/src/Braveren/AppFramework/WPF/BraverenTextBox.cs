using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's text box.
    /// </summary>
    public class BraverenTextBox : TextBox
    {

    }
}
