/*
 * Arranges canvas children at their Canvas offsets but keeps each child inside the canvas bounds.
 * Left takes priority over Right and Top over Bottom. A child with neither offset on an axis goes
 * to 0.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class FloatingItemsCanvasControl : Canvas
    {
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                if (child != null)
                {
                    var x = 0.0;
                    var y = 0.0;

                    var left = GetLeft(child);
                    if (!double.IsNaN(left))
                    {
                        x = left;
                    }
                    else
                    {
                        var right = GetRight(child);
                        if (!double.IsNaN(right))
                        {
                            // With no Left, the child is placed from the right edge. For example,
                            // width 800, child 200 and Right 50 give x = 550.
                            x = finalSize.Width - child.DesiredSize.Width - right;
                        }
                    }

                    var top = GetTop(child);
                    if (!double.IsNaN(top))
                    {
                        y = top;
                    }
                    else
                    {
                        var bottom = GetBottom(child);
                        if (!double.IsNaN(bottom))
                        {
                            y = finalSize.Height - child.DesiredSize.Height - bottom;
                        }
                    }

                    var size = child.DesiredSize;

                    // Clamping keeps the child fully visible. For example, width 800, child 200
                    // and Left 700 give x = 600, and a negative Left gives 0.
                    if (finalSize.Width >= child.DesiredSize.Width)
                    {
                        if (x > finalSize.Width - child.DesiredSize.Width)
                        {
                            x = finalSize.Width - child.DesiredSize.Width;
                        }

                        if (x < 0)
                        {
                            x = 0;
                        }
                    }
                    else
                    {
                        // A child larger than the canvas is pinned to 0 and overflows on the far
                        // side.
                        x = 0;
                    }

                    if (finalSize.Height >= child.DesiredSize.Height)
                    {
                        if (y > finalSize.Height - child.DesiredSize.Height)
                        {
                            y = finalSize.Height - child.DesiredSize.Height;
                        }

                        if (y < 0)
                        {
                            y = 0;
                        }
                    }
                    else
                    {
                        y = 0;
                    }

                    // Each child is arranged at its desired size; the canvas does not stretch or
                    // shrink it.
                    child.Arrange(new Rect(new Point(x, y), size));
                }
            }

            return finalSize;
        }
    }
}
