using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Lets the user pick a colour.
    /// </summary>
    public class BraverenColorPicker : Control
    {
        public event RoutedEventHandler ApplyButtonClick;
    }
}
