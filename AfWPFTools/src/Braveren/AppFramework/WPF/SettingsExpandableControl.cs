using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An expander of a settings list.
    /// </summary>
    public class SettingsExpandableControl : Expander
    {
        public event EditTextChangedEventHandler EditTextChanged;
    }
}
