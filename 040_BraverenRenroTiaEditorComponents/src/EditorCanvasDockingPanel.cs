using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Stacks EditorCanvasItem children vertically in one dock column and shares the column height
    /// between them. Any other child type makes the foreach casts throw.
    /// </summary>
    public class EditorCanvasDockingPanel : Panel
    {
        public EditorCanvasDockingPanel()
        {
            // Scrolling inside an item changes how much height it wants, so the column is
            // re-measured to redistribute height.
            AddHandler(ScrollViewer.ScrollChangedEvent,
                       new ScrollChangedEventHandler(OnScrollChanged));
        }

        protected void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            //Invaldidate the renderer so MeasureOverride's available size is recalculated for WPF
            InvalidateMeasure();
        }

        /// <summary>
        /// Two passes: first measure all items at full height, then divide what remains after
        /// fixed-content items among the rest.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            //Track the size each item actually needs so it can be passed back to WPF
            var neededSize = new Size(0, availableSize.Height);

            var totalContentHeight = 0.0;
            //Total height needed if an Item doesn't fit, it will need to scroll
            var totalItemHeight = 0.0;
            //Feed children all available space, expect for height, pass that to children as needed
            foreach (EditorCanvasItem item in InternalChildren)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    var itemAvailableSize = new Size(availableSize.Width, availableSize.Height);
                    item.Measure(itemAvailableSize);

                    if (item.ContentHeight > 0)
                    {
                        totalContentHeight += item.DesiredSize.Height;
                    }
                    else
                    {
                        // An item with UseAllAvailableHeight counts as wanting the whole column,
                        // so it takes a proportional share when space is short.
                        totalItemHeight += item.UseAllAvailableHeight ? neededSize.Height : item.DesiredSize.Height;
                    }

                    if (!double.IsInfinity(item.DesiredSize.Width))
                    {
                        neededSize.Width = Math.Max(neededSize.Width, item.DesiredSize.Width);
                    }
                }
            }

            //Second pass, calculate and pass those values back to children
            //Always reserve space for item with ContentMaxHeight, possibly request for all below
            var scrollSpace = Math.Max(0.0, availableSize.Height - totalContentHeight);
            foreach (EditorCanvasItem item in InternalChildren)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    //Max of this items preferred size or available rest of available height
                    var maxItemHeight =
                        item.UseAllAvailableHeight ? neededSize.Height : item.DesiredSize.Height;
                    var itemHeight = maxItemHeight;
                    if (item.ContentHeight <= 0)
                    {
                        var theMaxScrollPortion = scrollSpace;
                        // When demand exceeds the column, each item's cap is proportional: 600
                        // available, items wanting 600 and 300 of 900 total get caps of 400 and
                        // 200.
                        if (totalItemHeight > 0 && neededSize.Height < totalItemHeight)
                        {
                            theMaxScrollPortion *= (itemHeight / totalItemHeight);
                        }

                        // An item that fits leaves its height taken from scrollSpace, so later
                        // items see less room; a capped item does not subtract.
                        if (itemHeight > theMaxScrollPortion)
                        {
                            itemHeight = theMaxScrollPortion;
                        }
                        else
                        {
                            //Available height decreases for other items as well
                            scrollSpace -= itemHeight;
                        }

                        if (item.UseAllAvailableHeight)
                        {
                            // Margins are removed so Height plus margin equals the allotted share.
                            item.Height = itemHeight - (item.Margin.Top + item.Margin.Bottom);
                        }

                        var itemAvailableSize = new Size(availableSize.Width, itemHeight);
                        item.Measure(itemAvailableSize);

                        if (!double.IsInfinity(item.DesiredSize.Width))
                        {
                            neededSize.Width = Math.Max(neededSize.Width, item.DesiredSize.Width);
                        }
                    }
                }
            }

            return neededSize;
        }

        /// <summary>
        /// Items stack top to bottom at their measured heights in child order; collapsed or hidden
        /// items take no space.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var accumulatedHeaderHeight = 0.0;
            foreach (EditorCanvasItem item in InternalChildren)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    var itemHeight = item.DesiredSize.Height;
                    var arrangeRect = new Rect(new Point(0, accumulatedHeaderHeight),
                                               new Size(finalSize.Width, itemHeight));
                    item.Arrange(arrangeRect);
                    accumulatedHeaderHeight += itemHeight;
                }
            }

            return finalSize;
        }
    }
}
