using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A button that opens its context menu below itself.
    /// </summary>
    public class DropDownMenuButton : Button
    {
        /// <summary>
        /// The menu the button opens: its context menu.
        /// </summary>
        public ContextMenu DropDownMenu
        {
            get { return ContextMenu; }
            set { ContextMenu = value; }
        }
        protected override void OnClick()
        {
            base.OnClick();
            if (ContextMenu != null)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
            }
        }
    }
}
