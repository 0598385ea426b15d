using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A combo box whose items are checked.
    /// </summary>
    public class CheckableComboBox : ComboBox
    {

    }
}
