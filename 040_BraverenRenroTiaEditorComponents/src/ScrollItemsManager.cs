/*
 * Tracks elements that implement IScrollItem together with the nearest ScrollViewer above them in
 * the visual tree. Whenever that viewer scrolls, it sends the element the visible rectangle.
 * Register walks up the visual parents to find the viewer, attaches a single static ScrollChanged
 * handler to it and keeps the pair in a static list that all callers share; Unregister drops the
 * pair. On each ScrollChanged, every item tied to the sending viewer gets SetViewport.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class ScrollItemsManager_Item
    {
        public FrameworkElement Element;
        public ScrollViewer Scroll;
    }

    public class ScrollItemsManager
    {
        /// <summary>
        /// The list holds a reference to each element until Unregister is called for it.
        /// </summary>
        private static List<ScrollItemsManager_Item> _regItems = new List<ScrollItemsManager_Item>();
        public static void Register(FrameworkElement element)
        {
            if (element == null)
                return;

            if (!(element is IScrollItem))
                // Not supported
                return;

            var item = _regItems.FirstOrDefault(i => i.Element == element);
            // A new element is kept only if a ScrollViewer ancestor was found. If Register is
            // called before the element is in the visual tree, nothing is recorded and the call
            // must be repeated later.
            if (item == null)
            {
                item = new ScrollItemsManager_Item() { Element = element };
                InstallScrollHandlers(ref item);
                if (item.Scroll != null)
                {
                    _regItems.Add(item);
                }
            }
            else
            {
                // For an element already registered, this only pushes the current viewport again.
                if (item.Scroll != null)
                {
                    SetViewport(item);
                }
            }
        }

        public static void Unregister(FrameworkElement element)
        {
            if (element == null)
                return;

            var item = _regItems.FirstOrDefault(i => i.Element == element);
            if (item != null)
            {
                _regItems.Remove(item);
            }
        }

        private static void InstallScrollHandlers(ref ScrollItemsManager_Item item)
        {
            // Check if it's inside a scrollviewer
            DependencyObject p = item.Element;
            // The walk stops at the first ScrollViewer, so with nested viewers the innermost one
            // wins.
            while (p != null)
            {
                p = VisualTreeHelper.GetParent(p);
                if (p != null)
                {
                    var scroll = p as ScrollViewer;
                    if (scroll != null)
                    {
                        item.Scroll = scroll;
                        InstallScrollHandler(ref item);
                        return;
                    }
                }
            }
        }

        private static void InstallScrollHandler(ref ScrollItemsManager_Item item)
        {
            // Removing before adding keeps one subscription per viewer, even when several items
            // share it, because the handler is the same static method.
            item.Scroll.ScrollChanged -= ScrollViewer_ScrollChanged;
            item.Scroll.ScrollChanged += ScrollViewer_ScrollChanged;
            // The first push is skipped while the viewer has no laid-out size.
            if (item.Scroll.ViewportWidth > 0.0
                && item.Scroll.ViewportHeight > 0.0)
                SetViewport(item);
        }

        private static void SetViewport(ScrollItemsManager_Item item)
        {
            var scrollItem = (item.Element as IScrollItem);
            if (scrollItem == null)
                return;

            Point pt = new Point();
            if (item.Scroll != null)
            {
                try
                {
                    // Maps the viewer's top-left corner into the element's coordinates; an element
                    // 40 px below that corner gives pt = (0, -40).
                    pt = item.Scroll.TransformToVisual(item.Element).Transform(new Point(0, 0));
                }
                catch (InvalidOperationException)
                {
                    // Element is not rendered.
                    return;
                }
            }
            // With offsets (100, 50) and a 300×200 viewport, this sends Rect(100, 50, 300, 200).
            scrollItem.SetViewport(new Rect(item.Scroll.HorizontalOffset, item.Scroll.VerticalOffset,
                                        item.Scroll.ViewportWidth, item.Scroll.ViewportHeight),
                                        pt);
        }

        private static void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scroll = sender as ScrollViewer;
            // Any item whose viewer is the sender is updated, so elements that share a viewer all
            // refresh together.
            foreach (var item in _regItems)
            {
                if (item.Scroll == scroll)
                {
                    SetViewport(item);
                }
            }
        }
    }
}
