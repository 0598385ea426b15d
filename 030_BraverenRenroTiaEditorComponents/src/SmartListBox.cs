using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Produces MyListBoxItem containers so items raise separate click and double-click events.
    /// </summary>
    public class SmartListBox : ListBox
    {
        protected override System.Windows.DependencyObject GetContainerForItemOverride()
        {
            return new MyListBoxItem();
        }
    }
}
