using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Produces MyListBoxItem containers so items raise separate click and double-click events.
    /// </summary>
    public class SmartListBox : ListBox
    {
        /// <summary>
        /// Resource key of the style the list's item containers are based on: the standard list
        /// item style of the theme.
        /// </summary>
        public static readonly object FixedListBoxItemStyle = typeof(ListBoxItem);

        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new MyListBoxItem();
        }
    }
}
