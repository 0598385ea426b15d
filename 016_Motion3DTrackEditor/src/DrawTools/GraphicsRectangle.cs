/*
 * Draws a rectangle outline in the object colour and line width, then lets the base class draw its
 * part. Handles, moving, resizing and intersection come from GraphicsRectangleBase.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary>
    /// Summary description for GraphicsRectangle .
    /// </summary>

    public class GraphicsRectangle : GraphicsRectangleBase
    {
        #region 构造函数

        /// <summary>
        /// 生成一个矩形对象的一个新实例，已知矩形对象的左边，上边，右边，下边，线宽，物体颜色，实际放大率
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="right"></param>
        /// <param name="bottom"></param>
        /// <param name="lineWidth"></param>
        /// <param name="objectColor"></param>
        /// <param name="actualScale"></param>
        public GraphicsRectangle(double left, double top, double right, double bottom,
            double lineWidth, Color objectColor,
            double actualScale)
        {
            rectangleLeft = left;
            rectangleTop = top;
            rectangleRight = right;
            rectangleBottom = bottom;
            graphicsLineWidth = lineWidth;
            graphicsObjectColor = objectColor;
            graphicsActualScale = actualScale;
            isOriginal = true;
            isLine = false;
        }

        /// <summary>
        /// The default is a 100 by 100 square at the origin with a one-unit black outline at scale
        /// 1.
        /// </summary>
        public GraphicsRectangle()
            : this(0, 0, 100, 100, 1, Colors.Black, 1)
        {
        }

        #endregion

        #region 绘制方法
        /// <summary>
        /// 矩形对象绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        public override void Draw(DrawingContext drawingContext)
        {
            if (!IsHide)
            {
                if (drawingContext == null)
                {
                    throw new ArgumentNullException("drawingContext");
                }

                // Rectangle is normalized, so a left edge dragged past the right edge still draws
                // with a positive size.
                drawingContext.DrawRectangle(null, new Pen(new SolidColorBrush(ObjectColor), ActualLineWidth),
                        Rectangle);

                base.Draw(drawingContext);
            }
        }
        #endregion

        #region 其他操作方法
        public override bool Contains(Point point)
        {
            // Uses the normalized Rect, so hits still work while the stored edges are inverted.
            // WPF's Rect.Contains counts points on the border as inside.
            return Rectangle.Contains(point);
        }

        #endregion

    }
}
