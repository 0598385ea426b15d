/*
 * Draws the rubber-band selection rectangle as a normalized Rect with a fixed line width of 1 and
 * no object colour of its own. Containment uses the same normalized Rect.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// 选中矩形
    /// </summary>
    public class GraphicsSelectionRectangle : GraphicsRectangleBase
    {
        /// <summary>
        /// 选中矩形
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        /// <param name="actualScale"></param>
        public GraphicsSelectionRectangle(double left, double top, double right, double bottom, double actualScale)
        {
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;
            graphicsLineWidth = 1;
            graphicsActualScale = actualScale;
        }

        public GraphicsSelectionRectangle()
            : this(0, 0, 100, 100, 1)
        {
        }
        /// <summary>
        /// 矩形对象绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (IsHide)
            {
                return;
            }

            // Draws a solid white outline first and a black dashed one over it, so the gaps
            // between dashes show white.
            drawingContext.DrawRectangle(
              null,
              new Pen(Brushes.White, ActualLineWidth), Rectangle);

            var dash = new DashStyle();
            // WPF measures dash lengths in multiples of the pen thickness, so this dash scales
            // with ActualLineWidth.
            dash.Dashes.Add(4);
            Pen pen = new Pen(Brushes.Black, ActualLineWidth);
            pen.DashStyle = dash;
            drawingContext.DrawRectangle(
            null,
            pen,
            Rectangle);
        }

        public override bool Contains(Point point)
        {
            // Because Rectangle is normalized, the test works whichever way the band was dragged.
            return Rectangle.Contains(point);
        }
    }
}
