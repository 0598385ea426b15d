/*
 * Provides a tree item that turns clicks and focus into the routed drag-request and selection
 * events used by the drag and selection machinery. It returns its own type as the child container,
 * so every nested level behaves the same way.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    class TagTreeViewItem : GroupTreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TagTreeViewItem();
        }

        /// <summary>
        /// The base handler runs first. The drag request carries the original mouse arguments, and
        /// then selection is raised at the click point relative to this item.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragManager.RequestBeginDragEventArgs args = new DragManager.RequestBeginDragEventArgs(DragManager.RequestBeginDragEvent);
            args.MouseDownEventArgs = e;
            RaiseEvent(args);

            SelectionAdorner.SelectEventArgs selectArgs = new SelectionAdorner.SelectEventArgs(SelectionAdorner.SelectEvent);
            selectArgs.MousePosition = e.GetPosition(this);
            RaiseEvent(selectArgs);
        }

        /// <summary>
        /// Handles focus only when Source equals OriginalSource, so focus that was re-sourced on
        /// its way up skips both the base handling and the selection. The selection point is the
        /// item's centre: for example, a 200×20 item gives (100, 10).
        /// </summary>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (e.Source == e.OriginalSource)
            {
                base.OnGotFocus(e);
                SelectionAdorner.SelectEventArgs args = new SelectionAdorner.SelectEventArgs(SelectionAdorner.SelectEvent);
                args.MousePosition = TranslatePoint(new Point(ActualWidth / 2, ActualHeight / 2), this);
                RaiseEvent(args);
            }
        }
    }
}
