using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A list box item that takes no part in the selection: pressing it does not select it, so it
    /// can serve as a drag source or target beside the selectable items.
    /// </summary>
    public class BraverenPassiveListBoxItem : ListBoxItem
    {
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
        }
    }
}
