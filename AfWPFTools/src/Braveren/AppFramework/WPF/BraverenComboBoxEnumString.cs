using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A combo box of the values of an enum.
    /// </summary>
    public class BraverenComboBoxEnumString : ComboBox
    {

    }
}
