/*
 * Computes the corner positions of a possibly rotated rectangle that is being resized by one of
 * its corner handles. It can lock the rectangle to a fixed width-to-height ratio, rebuild an
 * axis-aligned frame from a rotated diagonal, and clamp a dragged corner to a minimum size.
 * GetAspectRatio maps the preset ShapeAspect values to the ratio that GetAspectPoint takes, with 0
 * meaning no constraint. Corners travel as four ref Points named tl, tr, br and bl, turned about a
 * center with GraphicsHelper.RotatePoint.
 */
using System;
using System.Windows;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public static class MaskGraphicsHelper
    {
        /// <summary>
        /// 按比例拖动矩形的一个手柄
        /// </summary>
        /// <param name="handle">被拖动的手柄</param>
        /// <param name="aspect">比例, 相比拖动的矩形,高的比例 handle如果是tl/br,那么另一个手柄换做pb计算;如果是tr/pl,那么另一个价格通过高宽转换计算
        /// </param>
        /// <param name="tl">
        /// 变换之前该点是左上点,函数返回后按比例调整位置结果
        /// </param>
        /// <param name="tr">
        /// 变换之前该点是右上点,函数返回后按比例调整位置结果
        /// </param>
        /// <param name="br">
        /// 变换之前该点是右下点,函数返回后按比例调整位置结果
        /// </param>
        /// <param name="bl">
        /// 变换之前该点是左下点,函数返回后按比例调整位置结果
        /// </param>
        public static void GetAspectPoint(GraphHandleNumber handle, double aspect, double rotate,
            ref Point tl, ref Point tr, ref Point br, ref Point bl)
        {
            // A zero aspect leaves all four corners untouched.
            if (aspect == 0)
            {
                return;
            }
            double deltaWidth, deltaHeight;
            double addX = 0.0, addY = 0.0;

            Point op1, op2;
            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    // The corner opposite the dragged one (br here) is the anchor; op1 is where it
                    // lands when turned by -rotate about the old center.
                    deltaWidth = Math.Abs(br.X - tl.X);
                    deltaHeight = Math.Abs(br.Y - tl.Y);
                    op1 = GraphicsHelper.RotatePoint(br, -rotate,
                        new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2));

                    GraphicsHelper.GetAspectWidthHeight(aspect, ref deltaWidth, ref deltaHeight);
                    // The box is rebuilt axis-aligned from the anchor with the adjusted size,
                    // which moves its center.
                    tl = new Point(br.X - deltaWidth, br.Y - deltaHeight);
                    tr = new Point(br.X, tl.Y);
                    bl = new Point(tl.X, br.Y);

                    op2 = GraphicsHelper.RotatePoint(br, -rotate,
                        new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2));
                    // op2 is the anchor turned about the new center; their difference is the shift
                    // applied to every corner below. With rotate 0 both equal the anchor and the
                    // shift is zero.
                    addX = op1.X - op2.X;
                    addY = op1.Y - op2.Y;

                    break;
                case GraphHandleNumber.Graph_TopRight:
                    deltaWidth = Math.Abs(bl.X - tr.X);
                    deltaHeight = Math.Abs(bl.Y - tr.Y);
                    op1 = GraphicsHelper.RotatePoint(bl, -rotate,
                        new Point((tr.X + bl.X) / 2, (tr.Y + bl.Y) / 2));

                    GraphicsHelper.GetAspectWidthHeight(aspect, ref deltaWidth, ref deltaHeight);
                    // Same steps with bl as the anchor; the new corner lies to its right and above
                    // it.
                    tr = new Point(bl.X + deltaWidth, bl.Y - deltaHeight);
                    tl = new Point(bl.X, tr.Y);
                    br = new Point(tr.X, bl.Y);


                    op2 = GraphicsHelper.RotatePoint(bl, -rotate,
                        new Point((tr.X + bl.X) / 2, (tr.Y + bl.Y) / 2));
                    addX = op1.X - op2.X;
                    addY = op1.Y - op2.Y;
                    break;

                case GraphHandleNumber.Graph_BottomRight:
                    deltaWidth = Math.Abs(tl.X - br.X);
                    deltaHeight = Math.Abs(tl.Y - br.Y);
                    op1 = GraphicsHelper.RotatePoint(tl, -rotate,
                        new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2));

                    GraphicsHelper.GetAspectWidthHeight(aspect, ref deltaWidth, ref deltaHeight);
                    // tl is the anchor here; the new corner lies to its right and below it.
                    br = new Point(tl.X + deltaWidth, tl.Y + deltaHeight);
                    tr = new Point(br.X, tl.Y);
                    bl = new Point(tl.X, br.Y);

                    op2 = GraphicsHelper.RotatePoint(tl, -rotate,
                        new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2));
                    addX = op1.X - op2.X;
                    addY = op1.Y - op2.Y;
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    deltaWidth = Math.Abs(tr.X - bl.X);
                    deltaHeight = Math.Abs(tr.Y - bl.Y);
                    op1 = GraphicsHelper.RotatePoint(tr, -rotate,
                        new Point((tr.X + bl.X) / 2, (tr.Y + bl.Y) / 2));

                    GraphicsHelper.GetAspectWidthHeight(aspect, ref deltaWidth, ref deltaHeight);
                    // tr is the anchor here; the new corner lies to its left and below it.
                    bl = new Point(tr.X - deltaWidth, tr.Y + deltaHeight);
                    tl = new Point(bl.X, tr.Y);
                    br = new Point(tr.X, bl.Y);

                    op2 = GraphicsHelper.RotatePoint(tr, -rotate,
                        new Point((tr.X + bl.X) / 2, (tr.Y + bl.Y) / 2));
                    addX = op1.X - op2.X;
                    addY = op1.Y - op2.Y;
                    break;
            }


            // Turning by -rotate, shifting by (addX, addY), then turning back by rotate about the
            // shifted center amounts to moving all four corners by (addX, addY). A handle not
            // matched above keeps the shift at 0, so the points end where they started.
            Point center = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
            RotatePoints(-rotate, center, ref tl, ref tr, ref br, ref bl);
            tl.X += addX;
            tl.Y += addY;
            tr.X += addX;
            tr.Y += addY;
            br.X += addX;
            br.Y += addY;
            bl.X += addX;
            bl.Y += addY;
            center = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
            RotatePoints(rotate, center, ref tl, ref tr, ref br, ref bl);
        }


        /// <summary>
        /// 比较常用的一些固定比例
        /// </summary>
        /// <param name="shapeAspect"></param>
        /// <returns></returns>
        public static double GetAspectRatio(ShapeAspect shapeAspect)
        {
            // Aspect_Free (no fixed ratio) and any value not listed below both give 0, which GetAspectPoint treats
            // as no fixed ratio.
            double ratio = 0;
            if (shapeAspect == ShapeAspect.Aspect_Free)
            {
                return ratio;
            }


            // 16 : 9 是比较标准的屏幕比例
            if (shapeAspect == ShapeAspect.Aspect_16_9)
            {
                // 16:9 gives about 1.778; each reversed preset gives the reciprocal, so 9:16 gives
                // 0.5625.
                ratio = 16.0 / 9.0;
            }
            else if (shapeAspect == ShapeAspect.Aspect_9_16)
            {
                ratio = 9.0 / 16.0;
            }
            else if (shapeAspect == ShapeAspect.Aspect_4_3)
            {
                ratio = 4.0 / 3.0;
            }
            else if (shapeAspect == ShapeAspect.Aspect_3_4)
            {
                ratio = 3.0 / 4.0;
            }
            else if (shapeAspect == ShapeAspect.Aspect_1_1)
            {
                ratio = 1;
            }
            return ratio;
        }

        /// <summary>
        /// 缩放之前的控制矩形框,缩放之后的4个角
        /// </summary>
        /// <param name="handle"></param>
        /// <param name="rotate"></param>
        /// <param name="tl"></param>
        /// <param name="tr"></param>
        /// <param name="br"></param>
        /// <param name="bl"></param>
        public static void GetResizeRectFrame(GraphHandleNumber handle,
             double rotate, ref Point tl, ref Point tr, ref Point br, ref Point bl)
        {
            // For a corner handle, the two corners on that handle's diagonal are turned by rotate
            // about their midpoint and the other two are rebuilt so the frame is axis-aligned with
            // that diagonal; Graph_Middle and any other handle leave the points unchanged.
            Point center;
            switch (handle)
            {
                case GraphHandleNumber.Graph_Middle:
                    break;
                case GraphHandleNumber.Graph_TopLeft:
                    // Top-left and bottom-right drags both use the tl–br diagonal; the top-right
                    // and bottom-left cases use tr–bl.
                    center = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
                    tl = GraphicsHelper.RotatePoint(tl, rotate, center);
                    br = GraphicsHelper.RotatePoint(br, rotate, center);
                    tr = new Point(br.X, tl.Y);
                    bl = new Point(tl.X, br.Y);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    center = new Point((bl.X + tr.X) / 2, (bl.Y + tr.Y) / 2);
                    tr = GraphicsHelper.RotatePoint(tr, rotate, center);
                    bl = GraphicsHelper.RotatePoint(bl, rotate, center);
                    tl = new Point(bl.X, tr.Y);
                    br = new Point(tr.X, bl.Y);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    center = new Point((tl.X + br.X) / 2, (tl.Y + br.Y) / 2);
                    tl = GraphicsHelper.RotatePoint(tl, rotate, center);
                    br = GraphicsHelper.RotatePoint(br, rotate, center);
                    tr = new Point(br.X, tl.Y);
                    bl = new Point(tl.X, br.Y);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    center = new Point((bl.X + tr.X) / 2, (bl.Y + tr.Y) / 2);
                    tr = GraphicsHelper.RotatePoint(tr, rotate, center);
                    bl = GraphicsHelper.RotatePoint(bl, rotate, center);
                    tl = new Point(bl.X, tr.Y);
                    br = new Point(tr.X, bl.Y);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 将形状旋转一定角度
        /// </summary>
        /// <param name="rotate"></param>
        /// <param name="center"></param>
        /// <param name="tl"></param>
        /// <param name="tr"></param>
        /// <param name="br"></param>
        ///<param name="bl"></param>
        private static void RotatePoints(double rotate, Point center,
            ref Point tl, ref Point tr, ref Point br, ref Point bl)
        {
            // All four corners turn by the same angle about one shared center, so the shape keeps
            // its size.
            tl = GraphicsHelper.RotatePoint(tl, rotate,
                center);
            tr = GraphicsHelper.RotatePoint(tr, rotate,
                center);
            br = GraphicsHelper.RotatePoint(br, rotate,
                center);
            bl = GraphicsHelper.RotatePoint(bl, rotate,
                center);
        }

        /// <summary>
        /// 旋转以后的一个点再变换回去,求取shape在根据不同的手柄拖动到旋转之前的最小边
        /// </summary>
        /// <param name="p1">
        /// 一个点的坐标位置
        /// </param>
        /// <param name="p2">
        /// 另一个点的坐标位置，作为基准点
        /// </param>
        /// <param name="center">
        /// 缩放轴心
        /// </param>
        /// <param name="rotate">
        /// 缩放框倾斜角度
        /// </param>
        /// <param name="minW">
        /// UI 指定的缩放宽度最小边界
        /// </param>
        /// <param name="minH">
        /// UI 指定的缩放高度最小边界
        /// </param>
        /// <param name="handle">
        /// 拖动的哪个角
        /// </param>
        public static void GetLimitPoint(ref Point p1, Point p2, Point center, double rotate
            , double minW, double minH, GraphHandleNumber handle)
        {
            // Both points are turned by rotate about center so the limits apply along the
            // rectangle's own axes; only p1 is turned back and returned, since p2 is a copy.
            p1 = GraphicsHelper.RotatePoint(p1, rotate, center);
            p2 = GraphicsHelper.RotatePoint(p2, rotate, center);

            switch (handle)
            {
                case GraphHandleNumber.Graph_TopLeft:
                    // The dragged corner is pushed out to at least minW and minH from p2 on the
                    // side where the handle sits: p2.X 100, p1.X 95 and minW 10 give p1.X 90.
                    p1.X = ((p2.X - p1.X) >= minW) ? p1.X : (p2.X - minW);
                    p1.Y = ((p2.Y - p1.Y) >= minH) ? p1.Y : (p2.Y - minH);
                    break;
                case GraphHandleNumber.Graph_TopRight:
                    p1.X = ((p1.X - p2.X) >= minW) ? p1.X : (p2.X + minW);
                    p1.Y = ((p2.Y - p1.Y) >= minH) ? p1.Y : (p2.Y - minH);
                    break;
                case GraphHandleNumber.Graph_BottomRight:
                    p1.X = ((p1.X - p2.X) >= minW) ? p1.X : (p2.X + minW);
                    p1.Y = ((p1.Y - p2.Y) >= minH) ? p1.Y : (p2.Y + minH);
                    break;
                case GraphHandleNumber.Graph_BottomLeft:
                    p1.X = ((p2.X - p1.X) >= minW) ? p1.X : (p2.X - minW);
                    p1.Y = ((p1.Y - p2.Y) >= minH) ? p1.Y : (p2.Y + minH);
                    break;
                // Other handles get no clamp, so p1 is only turned one way and then back again.
                default:
                    break;
            }
            p1 = GraphicsHelper.RotatePoint(p1, -rotate, center);
        }
    }
}
