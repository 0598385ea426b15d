using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// This class serves as the default container for the items of a MarkersListBoxControl.
    /// </summary>
    public class MarkersListBoxItem : ListBoxItem
    {
        #region OnPreviewGotKeyboardFocus

        /// <summary>
        /// Method OnPreviewGotKeyboardFocus is overridden so this list box ignores focus while selected.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnPreviewGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Marking the preview handled on a selected item cancels keyboard focus moving onto
            // it. An unselected item takes focus normally, so clicking it can still select it.
            if (IsSelected)
            {
                e.Handled = true;
            }

            base.OnPreviewGotKeyboardFocus(e);
        }

        #endregion

    }

    /// <summary>
    /// Method GetContainerForItemOverride is overridden so an instance of MarkersListBoxItem is returned when items
    /// are added to the control.
    /// </summary>
    public class MarkersListBoxControl : ListBox
    {
        /// <summary>
        /// Every generated container is a MarkersListBoxItem, so the focus rule above applies to
        /// every entry.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MarkersListBoxItem();
        }
    }
}
