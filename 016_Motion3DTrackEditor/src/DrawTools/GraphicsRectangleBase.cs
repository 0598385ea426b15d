/*
 * Stores a rectangle as four separate edge coordinates that may be inverted. It derives a
 * normalized Rect from them for drawing, containment and intersection. The four corner handles run
 * clockwise from the top left. MoveHandleTo turns a corner number into the eight-position
 * numbering used by ProportionZoom and OrdinaryZoom, then redraws. Normalize puts inverted edges
 * back in order, and Move shifts all four edges together.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace Motion3DTrackEditor.DrawTools
{
    /// <summary> 
    /// Summary description for GraphicsRectangleBase. 
    /// </summary>

    public abstract class GraphicsRectangleBase : GraphicsBase
    {
        #region  变量定义
        /// <summary>
        /// 矩形左侧坐标
        /// </summary>
        protected Double rectangleLeft;
        /// <summary>
        /// 矩形上侧坐标
        /// </summary>
        protected Double rectangleTop;
        /// <summary>
        /// 矩形右侧坐标
        /// </summary>
        protected Double rectangleRight;
        /// <summary>
        /// 矩形下侧坐标
        /// </summary>
        protected Double rectangleBottom;
        #endregion

        #region  属性定义
        /// <summary>
        /// 获取矩形Rect实际范围的标志
        /// </summary>
        public Rect Rectangle
        {
            get
            {
                // Orders each pair of edges without changing the stored values; for example left
                // 50, right 10, top 0, bottom 30 gives Rect(10, 0, 40, 30).
                double l, t, w, h;
                if (rectangleLeft <= rectangleRight)
                {
                    l = rectangleLeft;
                    w = rectangleRight - rectangleLeft;
                }
                else
                {
                    l = rectangleRight;
                    w = rectangleLeft - rectangleRight;
                }
                if (rectangleTop <= rectangleBottom)
                {
                    t = rectangleTop;
                    h = rectangleBottom - rectangleTop;
                }
                else
                {
                    t = rectangleBottom;
                    h = rectangleTop - rectangleBottom;
                }
                return new Rect(l, t, w, h);
            }
        }
        /// <summary>
        /// 获取或设置矩形左侧坐标
        /// </summary>
        public double Left
        {
            // The setters do no checking, so edges may be set out of order and stay that way until
            // Normalize runs.
            get { return rectangleLeft; }
            set { rectangleLeft = value; }
        }
        /// <summary>
        /// 获取或设置矩形上侧坐标
        /// </summary>
        public double Top
        {
            get { return rectangleTop; }
            set { rectangleTop = value; }
        }
        /// <summary>
        /// 获取或设置矩形右侧坐标
        /// </summary>
        public double Right
        {
            get { return rectangleRight; }
            set { rectangleRight = value; }
        }
        /// <summary>
        /// 获取或设置矩形下侧坐标
        /// </summary>
        public double Bottom
        {
            get { return rectangleBottom; }
            set { rectangleBottom = value; }
        }
        #endregion

        #region 虚拟方法
        /// <summary>
        ///绘制句柄
        /// </summary>
        public override int HandleCount
        {
            get { return 4; }//矩形只有左上、右上、右下、左下共4个句柄
        }
        /// <summary>
        /// 获取句柄坐标
        /// 序号约定为：1左上,  2右上, 3右下, 4左下
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Point GetHandle(int handleNumber)
        {
            // Any number outside 1 to 4 falls back to the top-left corner.
            double x = rectangleLeft, y = rectangleTop;
            switch (handleNumber)
            {
                case 1:
                    x = rectangleLeft;
                    y = rectangleTop;
                    break;
                case 2:
                    x = rectangleRight;
                    y = rectangleTop;
                    break;
                case 3:
                    x = rectangleRight;
                    y = rectangleBottom;
                    break;
                case 4:
                    x = rectangleLeft;
                    y = rectangleBottom;
                    break;
            }
            return new Point(x, y);
        }
        /// <summary>
        /// 命中测试
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public override int MakeHitTest(Point point)
        {
            // Handles are tested only while the rectangle is selected. An unselected rectangle
            // reports 0 for any point inside it and -1 elsewhere.
            if (IsSelected)//已选中则需要判断坐标是否在句柄范围内
            {
                for (int i = 1; i <= HandleCount; i++)
                {
                    if (GetHandleRectangle(i).Contains(point))
                        return i;
                }
            }
            if (Contains(point)) return 0;//矩形框内则返回0
            return -1;//未命中
        }
        /// <summary>
        /// 获取句柄光标
        /// </summary>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override Cursor GetHandleCursor(int handleNumber)
        {
            // The cases cover the eight-position numbering, not only the four corner handles. Any
            // other number gets the default cursor.
            switch (handleNumber)
            {
                case 1:
                    return Cursors.SizeNWSE;
                case 2:
                    return Cursors.SizeNS;
                case 3:
                    return Cursors.SizeNESW;
                case 4:
                    return Cursors.SizeWE;
                case 5:
                    return Cursors.SizeNWSE;
                case 6:
                    return Cursors.SizeNS;
                case 7:
                    return Cursors.SizeNESW;
                case 8:
                    return Cursors.SizeWE;
                default:
                    return HelperFunctions.DefaultCursor;
            }
        }

        /// <summary>
        /// 移动句柄
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        /// <returns></returns>
        public override GraphicsBase MoveHandleTo(Point point, ref int handleNumber)
        {
            // The zoom methods number eight handles clockwise from the top-left (corners odd, edge
            // centres even); the four corner handles 1 to 4 here are their 1, 3, 5 and 7.
            if (IsProportionZoom)//等比例缩放
                ProportionZoom(point, handleNumber * 2 - 1);
            else//普通移动
                OrdinaryZoom(point, handleNumber * 2 - 1);
            RefreshDrawing();
            return this;
        }
        public override void DrawingCanvasSizeChanged(Size canvas, bool isRefresh)
        { }
        #endregion
        /// <summary>
        /// 等比例缩放
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        protected void ProportionZoom(Point point, int handleNumber)
        {
            double w = rectangleRight - rectangleLeft;
            double h = rectangleBottom - rectangleTop;
            double proportion = w / h;

            double left = rectangleLeft;
            double top = rectangleTop;
            double right = rectangleRight;
            double bottom = rectangleBottom;
            switch (handleNumber)
            {
                case 1:
                    left = point.X;
                    w = right - left;
                    h = w / proportion;
                    top = bottom - h;
                    break;
                case 2:
                    top = point.Y;
                    h = bottom - top;
                    w = h * proportion;
                    left = right - w;

                    break;
                case 3:
                    top = point.Y;
                    h = bottom - top;
                    w = h * proportion;
                    right = left + w;
                    break;
                case 4:
                    right = point.X;
                    w = right - left;
                    h = w / proportion;
                    bottom = top + h;
                    break;
                case 5:
                    right = point.X;
                    w = right - left;
                    h = w / proportion;
                    bottom = top + h;
                    break;
                case 6:
                    bottom = point.Y;
                    h = bottom - top;
                    w = h * proportion;
                    right = left + w;
                    break;
                case 7:
                    left = point.X;
                    w = right - left;
                    h = w / proportion;
                    bottom = top + h;
                    break;
                case 8:
                    left = point.X;
                    w = right - left;
                    h = w / proportion;
                    top = bottom - h;
                    break;
            }
            // The new edges are kept only when both sides exceed 1 unit, so a drag that would
            // collapse the rectangle leaves it unchanged.
            if (Math.Abs(right - left) > 1 && Math.Abs(bottom - top) > 1)
            {
                rectangleLeft = left;
                rectangleTop = top;
                rectangleRight = right;
                rectangleBottom = bottom;
            }
        }
        /// <summary>
        /// 普通移动
        /// </summary>
        /// <param name="point"></param>
        /// <param name="handleNumber"></param>
        protected virtual void OrdinaryZoom(Point point, int handleNumber)
        {
            // Odd cases are corners and move two edges; even cases are edge centres and move one.
            // The order is 1 top-left, 2 top, 3 top-right, 4 right, 5 bottom-right, 6 bottom, 7
            // bottom-left and 8 left. Edges may cross, and Rectangle and Normalize reorder them.
            switch (handleNumber)
            {
                case 1:
                    rectangleLeft = point.X;
                    rectangleTop = point.Y;
                    break;
                case 2:
                    rectangleTop = point.Y;
                    break;
                case 3:
                    rectangleRight = point.X;
                    rectangleTop = point.Y;
                    break;
                case 4:
                    rectangleRight = point.X;
                    break;
                case 5:
                    rectangleRight = point.X;
                    rectangleBottom = point.Y;
                    break;
                case 6:
                    rectangleBottom = point.Y;
                    break;
                case 7:
                    rectangleLeft = point.X;
                    rectangleBottom = point.Y;
                    break;
                case 8:
                    rectangleLeft = point.X;
                    break;
            }
        }
        /// <summary>
        /// 判断是否与区域相交
        /// </summary>
        /// <param name="rectangle"></param>
        /// <returns></returns>
        public override bool IntersectsWith(Rect rectangle)
        {
            // Tests against the normalized Rect, so inverted edges still intersect correctly.
            return Rectangle.IntersectsWith(rectangle);
        }
        /// <summary>
        /// 移动
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        public override void Move(Double deltaX, Double deltaY)
        {
            // Shifts opposite edges by the same amount, so the size and any inversion are kept.
            rectangleLeft += deltaX;
            rectangleRight += deltaX;
            rectangleTop += deltaY;
            rectangleBottom += deltaY;
            RefreshDrawing();
        }
        /// <summary>
        /// 标准化
        /// </summary>
        public override void Normalize()
        {
            // Swaps inverted edges; for example left 50, right 10 becomes left 10, right 50, after
            // which handle 1 is the true top-left.
            if (rectangleLeft > rectangleRight)
            {
                double t = rectangleLeft;
                rectangleLeft = rectangleRight;
                rectangleRight = t;
            }
            if (rectangleTop > rectangleBottom)
            {
                double t = rectangleTop;
                rectangleTop = rectangleBottom;
                rectangleBottom = t;
            }
        }
    }
}
