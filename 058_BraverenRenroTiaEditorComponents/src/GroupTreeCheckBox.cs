using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Handle focus on checkbox click. Otherwise it is not possible to control
    /// the tricky folder browser with the keyboard.
    /// </summary>
    public class GroupTreeCheckBox : GroupCheckBox
    {
        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            TreeViewItem parent = VisualTree.FindAssignableParent<TreeViewItem>(this);
            if (parent != null)
            {
                // Focus is moved to the tree item that owns the checkbox, so keyboard navigation
                // continues from that node instead of stopping on the checkbox.
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(parent), parent);
            }
        }
    }
}
