using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A text box that shows an information text.
    /// </summary>
    public class BraverenInfoTextBox : TextBox
    {

    }
}
