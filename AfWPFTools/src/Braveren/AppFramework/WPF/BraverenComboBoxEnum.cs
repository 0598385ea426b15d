using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A combo box whose items are enum values.
    /// </summary>
    public class BraverenComboBoxEnum : ComboBox
    {
    }
}
