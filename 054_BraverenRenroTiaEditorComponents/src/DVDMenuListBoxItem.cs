/*
 * A list item whose right margin is set by its creator. It exposes the template's
 * PART_ThumbnailGrid for the list box's hit test and replaces the default input handling: a left
 * click always reselects and focuses, other mouse and key handlers do nothing, and a double click
 * is raised again as a bubbling routed event.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Controls;

using Braveren.AppFramework.WPF;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuListBoxItem : ListBoxItem
    {
        /// <summary>
        /// A separate bubbling event from Control.MouseDoubleClickEvent, raised by
        /// OnMouseDoubleClick below.
        /// </summary>
        public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DVDMenuListBoxItem));

        private Grid _thumbnailGrid = null;

        public DVDMenuListBoxItem(double ListBoxItemRightMargin)
        {
            this.Focusable = true;
            Margin = new Thickness(0, 0, ListBoxItemRightMargin, 0);
            Padding = new Thickness(0);
        }

        public Panel ThumbnailGrid { get { return _thumbnailGrid; } }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            object part = this.Template.FindName("PART_ThumbnailGrid", this);
            // Stays null when the part is missing or not a Grid, and the list box then selects
            // without a thumbnail bounds check.
            if (part is Grid)
            {
                _thumbnailGrid = part as Grid;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Clearing first means an item that is already selected raises Unselected and then
            // Selected again on each click.
            if (IsSelected)
                IsSelected = false;

            IsSelected = true;
            Focus();
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            //prevent item to be selected
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);

            this.RaiseEvent(new RoutedEventArgs(MouseDoubleClickEvent, this));
        }



        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
        }
    }
}
