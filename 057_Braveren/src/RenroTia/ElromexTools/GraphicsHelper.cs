/*
 * Provides stateless 2D geometry for editing shapes on a WPF canvas whose Y axis points down. It
 * covers line direction and slope, perpendicular handle offsets, point-in-polygon testing, cubic
 * Bézier sampling and smoothing, rotations, segment clipping against the canvas, and conversions
 * between canvas and box-relative coordinates. No state is shared, and results pass back through
 * return values and ref parameters. The longest chain finds a rotate handle. The outer
 * CalcRotatePoint tries candidate segments in a fixed order and hands each to its overload. That
 * overload uses TransPoint to map points into an unrotated frame, pushes the midpoint outward, and
 * maps it back. When no candidate fits, GetLineWithCanvasIntersection and Get_line_intersection
 * clip box edges to the visible canvas first.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Braveren.RenroTia.ElromexTools
{
    public static class GraphicsHelper
    {
        #region 功能函数
        
        /// <summary>
        /// 获取两个点之间直线斜率以及所在象限
        /// </summary>
        /// <param name="lstart"></param>
        /// <param name="lend"></param>
        public static LineInfo GetLineInfo(Point lstart, Point lend)
        {
            // Describes the line through lstart and lend as y = k*x + b plus a screen direction,
            // where a larger Y means DOWN. Vertical lines get k = NaN with b left at 0, and
            // horizontal lines get k = 0 and b = lstart.Y. If both points coincide, the else
            // branch is taken but no direction matches, so linedirection stays MAX and k and b
            // both come out as 0/0 = NaN.
            LineInfo line = new LineInfo();
            double dk = 0;
            double db = 0;
            LineDirection ld = LineDirection.MAX;
            //垂直线
            if (lend.X == lstart.X && lstart.Y < lend.Y)
            {
                dk = double.NaN;
                ld =LineDirection.DOWN;
            }
            else if (lend.X == lstart.X && lstart.Y > lend.Y)
            {
                dk = double.NaN;
                ld = LineDirection.UP;
            }
            //水平线
            else if (lend.Y == lstart.Y && lend.X > lstart.X)
            {
                dk = 0;
                db = lstart.Y;
                ld = LineDirection.RIGHT;
            }
            else if (lend.Y == lstart.Y && lend.X < lstart.X)
            {
                dk = 0;
                db = lstart.Y;
                ld = LineDirection.LEFT;
            }
            else
            {
                if (lend.Y < lstart.Y && lend.X < lstart.X)
                {
                    ld = LineDirection.LEFTUP;
                }
                else if (lend.Y < lstart.Y && lend.X > lstart.X)
                {
                    ld = LineDirection.RIGHTUP;
                }
                else if (lend.Y > lstart.Y && lend.X > lstart.X)
                {
                    ld = LineDirection.RIGHTDOWN;
                }
                else if (lend.Y > lstart.Y && lend.X < lstart.X)
                {
                    ld = LineDirection.LEFTDOWN;
                }
                // Example: lstart (1,1) and lend (3,5) give RIGHTDOWN, k = (5-1)/(3-1) = 2 and, on
                // the next line, b = (3*1 - 1*5)/(3-1) = -1, so y = 2x - 1 passes through both
                // points.
                dk = (lend.Y - lstart.Y) / (lend.X - lstart.X);

                // The intercept comes from the two-point form without using k; the divisor is
                // nonzero here unless both points coincide.
                db = (lend.X * lstart.Y - lstart.X * lend.Y) / (lend.X - lstart.X);
            }

            line.k = dk;
            line.b = db;
            line.linedirection = ld;

            return line;

        }


        /// <summary>
        /// 计算端点
        /// </summary>
        /// <param name="lineInfo"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static Point CalcHandPoint(LineInfo lineInfo, Point point)
        {
            // Returns the point 30 units from point, perpendicular to the line in lineInfo. For
            // the eight named directions the offset lands on the side obtained by turning the
            // travel vector (dx, dy) into (dy, -dx), which on a Y-down canvas is left of travel:
            // RIGHT moves up, DOWN moves right, LEFT moves down, UP moves left.
            double dk = lineInfo.k;
            double db = lineInfo.b;
            LineDirection ld = lineInfo.linedirection;

            double dk_ = 0;
            double k = 0;
            double k_ = 0;
            Point endPoint = new Point();

            // (k, k_) becomes the unit vector with the perpendicular slope dk_ = -1/dk, pointing
            // toward +X. Example: RIGHTDOWN with dk = 1 gives dk_ = -1, k ≈ 0.707 and k_ ≈ -0.707,
            // so the handle sits about (21.2, -21.2) from point. Horizontal and vertical
            // directions use fixed axis offsets and ignore k.
            if (dk != 0)
            {
                if (dk != double.NaN)
                {
                    dk_ = -1 / dk;
                }
                else
                {
                    dk_ = 0;
                }
                k = Math.Sqrt(1 / (1 + dk_ * dk_));
                k_ = k * dk_;
            }

            // MAX, produced for coincident input points, matches no case, so endPoint stays at (0,
            // 0) rather than near point.
            switch (ld)
            {
                case LineDirection.UP:
                    endPoint.X = point.X - 30;
                    endPoint.Y = point.Y;
                    break;
                case LineDirection.RIGHTUP:
                    // For diagonals that go up, the +X perpendicular would fall on the other side,
                    // so the vector is reversed; e.g. RIGHTUP with dk = -1 gives dk_ = 1 and an
                    // offset of about (-21.2, -21.2).
                    k = -k;
                    k_ = k * dk_;
                    endPoint.X = point.X + 30 * k;
                    endPoint.Y = point.Y + 30 * k_;
                    break;
                case LineDirection.RIGHT:
                    endPoint.X = point.X;
                    endPoint.Y = point.Y - 30;
                    break;
                case LineDirection.RIGHTDOWN:
                    endPoint.X = point.X + 30 * k;
                    endPoint.Y = point.Y + 30 * k_;
                    break;
                case LineDirection.DOWN:
                
                    endPoint.X = point.X + 30;
                    endPoint.Y = point.Y;
                    break;
                case LineDirection.LEFTDOWN:
         
                    endPoint.X = point.X + 30 * k;
                    endPoint.Y = point.Y + 30 * k_;
                    break;
                case LineDirection.LEFT:
                    endPoint.X = point.X;
                    endPoint.Y = point.Y + 30;
                    break;
                case LineDirection.LEFTUP:
                    k = -k;
                    k_ = k * dk_;
                    endPoint.X = point.X + 30 * k;
                    endPoint.Y = point.Y + 30 * k_;
                    break;
            }

            return endPoint;

        }

        /// <summary>
        /// 判断点是否在多边形内
        /// </summary>
        /// <param name="pointList"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        public static bool Containsfunc(List<Point> pointList, Point point)
        {
            // Even-odd ray casting counts the polygon edges crossed by a horizontal ray running
            // from point toward +X, and an odd count means inside. The polygon is the list in
            // order, closed implicitly from the last vertex back to the first.
            double x = point.X;
            double y = point.Y;
            bool inside = false;
            // A null list returns false; an empty list also returns false because the loop body
            // never runs.
            if (null == pointList)
            {
                return inside;
            }
            // j trails i by one vertex and starts at the last index, so the first edge tested is
            // the closing one.
            for (int i = 0, j = pointList.Count - 1; i < pointList.Count; j = i, i++)
            {
                double ix = pointList[i].X;
                double iy = pointList[i].Y;
                double jx = pointList[j].X;
                double jy = pointList[j].Y;
                //边界
                if (ix == x && iy == y || jx == x && jy == y)
                    return true;
                // Half-open test: an edge counts only when one end is strictly below y and the
                // other at or above it, so a shared vertex is counted once and horizontal edges
                // never reach the division. Example: square (0,0),(10,0),(10,10),(0,10) with point
                // (5,5): only the edges at x = 0 and x = 10 qualify, r = 10 lies right of 5, so
                // one crossing gives true.
                if (iy < y && jy >= y || iy >= y && jy < y)
                {
                    // r is the X where the edge crosses the line Y = y; a crossing exactly at x
                    // means the point is on the boundary.
                    double r = ix + (y - iy) * (jx - ix) / (jy - iy);
                    if (r == x)
                        return true;
                    if (r > x)
                        inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// 利用贝塞尔曲线生成闭合曲线上的点
        /// </summary>
        /// <param name="pointsegList"></param>
        public static void transBeziertoSeg(List<Point> _pointList, ref List<Point> pointsegList)
        {
            // Builds a closed outline from two cubic Bézier curves with shared ends. _pointList[0]
            // is the start, [1] the end, [2] and [3] the first curve's controls, and [4] and [5]
            // the second's, so at least six points are needed. A null output list leaves
            // everything untouched; otherwise the passed list is cleared and refilled.
            if (null == pointsegList)
            {
                return;
            }
            pointsegList.Clear();


            // The first curve is sampled from start to end in steps of 0.01.
            for (double a = 0; a <= 1; a += 0.01)
            {
                double valueX = _pointList[0].X * Math.Pow(1 - a, 3) + 3 * _pointList[2].X * a * Math.Pow(1 - a, 2) + 3 * _pointList[3].X * Math.Pow(a, 2) * (1 - a) + _pointList[1].X * Math.Pow(a, 3);
                double valueY = _pointList[0].Y * Math.Pow(1 - a, 3) + 3 * _pointList[2].Y * a * Math.Pow(1 - a, 2) + 3 * _pointList[3].Y * Math.Pow(a, 2) * (1 - a) + _pointList[1].Y * Math.Pow(a, 3);

                pointsegList.Add(new Point(valueX, valueY));
            }

            // The second curve is walked backwards from end to start, so the samples continue
            // around the outline instead of doubling back across it.
            for (double a = 1; a >= 0; a -= 0.01)
            {
                double valueX = _pointList[0].X * Math.Pow(1 - a, 3) + 3 * _pointList[4].X * a * Math.Pow(1 - a, 2) + 3 * _pointList[5].X * Math.Pow(a, 2) * (1 - a) + _pointList[1].X * Math.Pow(a, 3);
                double valueY = _pointList[0].Y * Math.Pow(1 - a, 3) + 3 * _pointList[4].Y * a * Math.Pow(1 - a, 2) + 3 * _pointList[5].Y * Math.Pow(a, 2) * (1 - a) + _pointList[1].Y * Math.Pow(a, 3);

                pointsegList.Add(new Point(valueX, valueY));
            }

        }
        /// <summary>
        /// 计算两点之间的长度
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static double CalcPointLength(Point p1, Point p2)
        {
            // Euclidean distance; e.g. (0,0) and (3,4) give 5.
            double l = Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));

            return l;
        }

        /// <summary>
        /// 根据三个点计算带控制点的贝塞尔曲线中的两个控制点
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p3"></param>
        /// <returns></returns>
        public static List<Point> CalcCubicBezierCtlPts(Point p1, Point p2, Point p3)
        {
            // Gives the incoming and outgoing control points at p2 for a smooth curve through p1,
            // p2 and p3. Both lie on a line through p2 parallel to the chord p3 - p1. Each offset
            // is the tension times that side's share of the total length, so the longer
            // neighbouring segment gets the longer handle.
            List<Point> lst = new List<Point>();
            double t = 0.5;    // Tension
            double d01 = CalcPointLength(p1, p2);
            double d12 = CalcPointLength(p2, p3);
            double dt01 = t * d01 / (d01 + d12);
            double dt12 = t * d12 / (d01 + d12);
            // Example: p1 (0,0), p2 (1,1) and p3 (2,0) have equal lengths, so dt01 = dt12 = 0.25;
            // with chord (2,0) the controls are (0.5,1) and (1.5,1), a flat tangent at the peak.
            // If all three points coincide, both lengths are zero and the 0/0 divisions yield NaN
            // coordinates.
            lst.Add(new Point(p2.X - dt01 * (p3.X - p1.X), p2.Y - dt01 * (p3.Y - p1.Y)));
            lst.Add(new Point(p2.X + dt12 * (p3.X - p1.X), p2.Y + dt12 * (p3.Y - p1.Y)));
            return lst;
        }
        /// <summary>
        /// 依据4个值计算贝塞尔曲线上面对应x或y t对应的值
        /// </summary>
        /// <param name="start"></param>
        /// <param name="control0"></param>
        /// <param name="control1"></param>
        /// <param name="end"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static double GetCubicBezierValue(double start, double control0, double control1, double end, double t)
        {
            // Bernstein form of a cubic: t = 0 returns start and t = 1 returns end, while t = 0.5
            // weights the four values 1/8, 3/8, 3/8 and 1/8.
            return Math.Pow(1 - t, 3) * start + 3 * t * Math.Pow(1 - t, 2) * control0 + 3 * Math.Pow(t, 2) * (1 - t) * control1 + Math.Pow(t, 3) * end;
        }
        public static Point GetCubicBezierPoint(Point startPoint,
            Point controlPoint0,
            Point controlPoint1,
            Point endPoint,
            double t)
        {
            // Evaluates the same curve parameter separately on each axis.
            return new Point()
            {
                X = GetCubicBezierValue(startPoint.X, controlPoint0.X, controlPoint1.X, endPoint.X, t),
                Y = GetCubicBezierValue(startPoint.Y, controlPoint0.Y, controlPoint1.Y, endPoint.Y, t)
            };
        }


        /// <summary>
        /// 计算旋点
        /// </summary>
        /// <param name="point"></param>
        /// <param name="dro">角度</param>
        /// <param name="ctpt">中心点</param>
        /// <returns></returns>
        public static Point RotatePoint(Point point, double dro, Point ctpt)
        {
            // Moves point so ctpt becomes the origin, applies the standard rotation matrix, then
            // moves it back. dro goes straight into Math.Cos and Math.Sin, so it is in radians. On
            // a Y-down canvas a positive angle turns clockwise on screen: (1,0) about (0,0) by π/2
            // becomes (0,1), directly below.
            Point p = new Point(point.X - ctpt.X, point.Y - ctpt.Y);
            Point p1 = new Point(p.X * Math.Cos(dro) - p.Y * Math.Sin(dro), p.X * Math.Sin(dro) + p.Y * Math.Cos(dro));
            return new Point(p1.X + ctpt.X, p1.Y + ctpt.Y);
        }
        /// <summary>
        /// 转换角度
        /// </summary>
        /// <param name="point"></param>
        /// <param name="angle">角度</param>
        /// <returns></returns>
        public static Point TransPoint(Point point, double angle)
        {
            // Rotates about the origin by -angle in radians, so TransPoint(p, a) equals
            // RotatePoint(p, -a, origin). TransPoint(TransPoint(p, -a), a) gives back p, which
            // CalcRotatePoint relies on. Example: (1,0) with angle π/2 becomes (0,-1).
            return new Point(point.X * Math.Cos(angle) + point.Y * Math.Sin(angle), -point.X * Math.Sin(angle) + point.Y * Math.Cos(angle));
        }

        /// <summary>
        /// 计算旋转角方框的旋转点  
        /// </summary>
        /// <param name="TLPt">左上角点</param>
        /// <param name="TRPt">右上角点</param>
        /// <param name="BRPt">右下角下</param>
        /// <param name="BLPt">左下角点</param>
        /// <param name="rotateAngle">人脸框角度</param>
        /// <param name="canvasW">画布宽度</param>
        /// <param name="canvasH">画布高度</param>
        /// <param name="RotatePt">返回的旋转点</param>
        /// <param name="RotateBasePt">返回的旋转点对应的基点</param>
        /// <param name="deviationAngle">旋转点箭头角度偏移量</param>
        /// <param name="dx">旋转箭头偏移量x方向</param>
        /// <param name="dy">旋转箭头偏移量y方向</param>
        public static void CalcRotatePoint(Point TLPt, Point TRPt, Point BRPt, Point BLPt, double rotateAngle, double canvasW, double canvasH,
            ref Point RotatePt, ref Point RotateBasePt, ref double deviationAngle, ref int dx, ref int dy)
        {
            //反向旋转到画布参考系，求表格与画布相交的线
            Point p = CalcRotatePoint(TLPt, TRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            // Every candidate handle is checked against this canvas rectangle, and the first one
            // inside wins. The order is the top, bottom, right and left edge midpoints, then the
            // TR, BR, BL and TL corners, each passed as a zero-length segment so its midpoint is
            // the corner itself.
            Rect rect = new Rect(0, 0, canvasW, canvasH);
            if (rect.Contains(p))
            {
                // Returning at once keeps the ref outputs written by this same call, so
                // RotateBasePt, deviationAngle, dx and dy match RotatePt.
                RotatePt = p;
                return;
            }

            p = CalcRotatePoint(BLPt, BRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            p = CalcRotatePoint(TRPt, BRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }

            p = CalcRotatePoint(TLPt, BLPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            p = CalcRotatePoint(TRPt, TRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            p = CalcRotatePoint(BRPt, BRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            p = CalcRotatePoint(BLPt, BLPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            p = CalcRotatePoint(TLPt, TLPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }
            // When no edge midpoint or corner fits, each box edge in turn is clipped to the canvas
            // border, and the midpoint of the piece between the two crossings is tried instead.
            List<Point> clippingPoints;
            Point[] OPoints = new Point[4] { TLPt, TRPt, BRPt, BLPt };
            int length = OPoints.Length;

            for (int i = 0; i < length; i++)
            {
                clippingPoints = GetLineWithCanvasIntersection(OPoints[i], OPoints[(i + 1) % length], canvasW, canvasH);
                // Only an edge crossing the border exactly twice yields a usable piece; any other
                // count skips that edge.
                if (clippingPoints.Count == 2)
                {
                    p = CalcRotatePoint(clippingPoints[0], clippingPoints[1], TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
                    if (rect.Contains(p))
                    {
                        RotatePt = p;
                        return;
                    }
                }
            }
            // If this last attempt also falls outside, the method ends with RotatePt unchanged,
            // while the other ref outputs hold what the final call wrote.
            p = CalcRotatePoint(TLPt, TRPt, TLPt, BRPt, rotateAngle, ref RotateBasePt, ref deviationAngle, ref dx, ref dy);
            if (rect.Contains(p))
            {
                RotatePt = p;
                return;
            }

        }

        /// <summary>
        /// 旋转坐标点求出方框旋转基点
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="TLPt"></param>
        /// <param name="BRPt"></param>
        /// <param name="rotateAngle"></param>
        /// <param name="RotateBasePt"></param>
        /// <param name="deviationAngle"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <returns></returns>
        public static Point CalcRotatePoint(Point p1, Point p2, Point TLPt, Point BRPt, double rotateAngle, ref Point RotateBasePt, ref double deviationAngle, ref int dx, ref int dy)
        {
            // Maps the box corners and segment p1-p2 into a frame turned by the opposite of
            // rotateAngle, where the box is expected to be axis-aligned so each side is recognised
            // by one coordinate. TransPoint(..., rotateAngle) later maps results back, so
            // rotateAngle is in radians.
            Point tTLPt = TransPoint(TLPt, -rotateAngle);
            Point tBRPt = TransPoint(BRPt, -rotateAngle);
            Point P1 = TransPoint(p1, -rotateAngle);
            Point P2 = TransPoint(p2, -rotateAngle);
            // The handle starts from the midpoint of p1-p2; RotateBasePt is that midpoint mapped
            // back to canvas space, on the box edge.
            Point mp = new Point((P1.X + P2.X) / 2, (P1.Y + P2.Y) / 2);
            RotateBasePt = TransPoint(mp, rotateAngle);
            dx = 0; dy = 0;
            // The midpoint is pushed 20 units outward from its side, and dx and dy record that
            // direction as -1, 0 or 1. Sides are tested top, right, bottom, left within
            // IsSameValue's tolerance, and only the first match applies, so a TR corner counts as
            // top. A midpoint on no side gets no offset and dx = dy = 0.
            if (IsSameValue(mp.Y, tTLPt.Y))
            {
                mp.Y = mp.Y - 20;
                dy = -1;
            }
            else if (IsSameValue(mp.X, tBRPt.X))
            {
                mp.X = mp.X + 20;
                dx = 1;
            }
            else if (IsSameValue(mp.Y, tBRPt.Y))
            {
                mp.Y = mp.Y + 20;
                dy = 1;
            }
            else if (IsSameValue(mp.X, tTLPt.X))
            {
                mp.X = mp.X - 20;
                dx = -1;
            }
            Point center = new Point();
            center.X = (tTLPt.X + tBRPt.X) / 2;
            center.Y = (tTLPt.Y + tBRPt.Y) / 2;
            // ps holds center minus handle with X and Y swapped, so the angle is 0 degrees above
            // center, -90 right, 90 left and -180 below, in the unrotated frame. Example: a top
            // handle gives ps = (d, 0) and acos(1) = 0, so the result is 0. A handle exactly on
            // the center makes it NaN.
            Point ps = new Point(center.Y - mp.Y, center.X - mp.X);
            deviationAngle = ((ps.Y > 0 ? 1 : -1) * Math.Acos(ps.X / Math.Sqrt(ps.X * ps.X + ps.Y * ps.Y)) / Math.PI) * 180;
            // The offset handle is mapped back into canvas space.
            mp = TransPoint(mp, rotateAngle);
            return mp;
        }
        /// <summary>
        /// 判断两点是否相同，精度为10的-8次方
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <returns></returns>
        public static bool IsSamePoint(Point p1, Point p2)
        {
            // Each axis must match within the tolerance on its own; there is no combined distance
            // test.
            return IsSameValue(p1.X, p2.X) && IsSameValue(p1.Y, p2.Y);
        }
        /// <summary>
        /// 判断两值是否相同，精度为10的-8次方
        /// </summary>
        /// <returns></returns>
        public static bool IsSameValue(double d1, double d2)
        {
            // Absolute tolerance with strict less-than: 1.0 and 1.0 + 5e-9 match, but 1.0 and 1.0
            // + 2e-8 do not.
            return Math.Abs(d1 - d2) < Math.Pow(10, -8);
        }

        /// <summary>
        /// 计算两点组成的直线与画布的交点
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="canvasW"></param>
        /// <param name="canvasH"></param>
        /// <returns></returns>
        public static List<Point> GetLineWithCanvasIntersection(Point p1, Point p2, double canvasW, double canvasH)
        {
            List<Point> pts = new List<Point>();
            Rect rt = new Rect(0, 0, canvasW, canvasH);
            // Canvas corners in clockwise screen order, so consecutive pairs form the top, right,
            // bottom and left sides.
            Point[] rPts = new Point[4]
            {rt.TopLeft ,rt.TopRight ,rt.BottomRight ,rt.BottomLeft };
            //计算直线是否与画布相交
            double x = 0, y = 0;
            int length = rPts.Length;
            // Each side is tested against the segment p1-p2 with both parameters bounded, so only
            // crossings within the segment count. The points come in side order rather than along
            // the segment. A crossing exactly at a canvas corner is reported by both sides that
            // meet there.
            for (int i = 0; i < length; i++)
            {
                if (Get_line_intersection(p1.X, p1.Y, p2.X, p2.Y, rPts[i % length].X, rPts[i % length].Y, rPts[(i + 1) % length].X, rPts[(i + 1) % length].Y, ref x, ref y))
                {
                    pts.Add(new Point(x, y));
                }
            }

            return pts;
        }
        /// <summary>
        /// 判断两直线是否相交，有交点返回ture，并返回交点
        /// </summary>
        /// <param name="p0_x"></param>
        /// <param name="p0_y"></param>
        /// <param name="p1_x"></param>
        /// <param name="p1_y"></param>
        /// <param name="p2_x"></param>
        /// <param name="p2_y"></param>
        /// <param name="p3_x"></param>
        /// <param name="p3_y"></param>
        /// <param name="i_x"></param>
        /// <param name="i_y"></param>
        /// <returns></returns>
        public static bool Get_line_intersection(double p0_x, double p0_y, double p1_x, double p1_y, double p2_x, double p2_y, double p3_x, double p3_y, ref double i_x, ref double i_y)
        {
            double s1_x, s1_y, s2_x, s2_y;
            // Segment one is p0 + t*s1 and segment two is p2 + s*s2, each for parameters 0 to 1;
            // the shared divisor is the 2D cross product of s1 and s2.
            s1_x = p1_x - p0_x; s1_y = p1_y - p0_y; s2_x = p3_x - p2_x; s2_y = p3_y - p2_y;
            double s, t;
            s = (-s1_y * (p0_x - p2_x) + s1_x * (p0_y - p2_y)) / (-s2_x * s1_y + s1_x * s2_y);
            t = (s2_x * (p0_y - p2_y) - s2_y * (p0_x - p2_x)) / (-s2_x * s1_y + s1_x * s2_y);

            // Both ends are inclusive, so segments touching at an endpoint count. For parallel
            // segments the divisor is zero and the parameter becomes infinite or NaN, which fails
            // these tests, so false is returned and i_x, i_y keep their old values. Example:
            // (0,0)-(2,2) against (0,2)-(2,0) gives divisor -8, s = t = 0.5 and point (1,1).
            if (s >= 0 && s <= 1 && t >= 0 && t <= 1)
            {
                i_x = p0_x + (t * s1_x);
                i_y = p0_y + (t * s1_y);
                return true;
            }

            return false;
        }


        /// <summary>
        /// 计算一个旋转矩形旋转后的点。
        /// </summary>
        /// <param name="rotate">旋转度数</param>
        /// <param name="topLeft">左上点</param>
        /// <param name="topRight">右上点</param>
        /// <param name="bottomRight">右下点</param>
        /// <param name="bottomLeft">左下点</param>
        public static void GetPointAfterRotation(double rotate, ref Point topLeft, ref Point topRight, ref Point bottomRight, ref Point bottomLeft)
        {
            // The pivot is the average of the four corners, which is the box center for a
            // rectangle.
            Point point_Center = new Point((topLeft.X + topRight.X + bottomLeft.X + bottomRight.X) / 4, (topLeft.Y + topRight.Y + bottomRight.Y + bottomLeft.Y) / 4);
            // rotate is in degrees and is converted to the radians RotatePoint expects. Each
            // corner is turned by -theta and written back through its ref parameter; e.g. rotate =
            // 180 puts each corner where the opposite one was.
            double theta = rotate / 180 * Math.PI;
            topLeft = RotatePoint(topLeft, -theta, point_Center);//计算旋转后的左上角
            topRight = RotatePoint(topRight, -theta, point_Center);//计算旋转后的右上角
            bottomRight = RotatePoint(bottomRight, -theta, point_Center);//计算旋转后的右下角
            bottomLeft = RotatePoint(bottomLeft, -theta, point_Center);//计算旋转后的左下角
        }
        /// <summary>
        /// 转换成btm的正则化坐标
        /// </summary>
        /// <param name="p"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="sizeX"></param>
        /// <param name="sizeY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point ConvertToPercentPoint(Point p, double posX, double posY, double sizeX, double sizeY, double width, double height)
        {
            //根据台标的位置、大小计算出台标实际在canvas宽高中的位置与大小
            //中心位置
            double capWidth = sizeX * width;//台标实际宽度
            double capHeight = sizeY * height;//台标实际高度（高度）
            // posX and posY place the box center as fractions of the canvas size away from the
            // canvas center, and sizeX, sizeY give its size as fractions; so posX = 0 centres the
            // box horizontally.
            double capX = posX * width + width / 2;//中心点位置X
            double capY = posY * height + height / 2;//中心点位置Y
            Point leftTopPoint = new Point(capX - (capWidth / 2), capY - (capHeight / 2));

            // The result is p relative to the box, with (0,0) at its top-left and (1,1) at its
            // bottom-right. Example: a 200 by 100 canvas with pos (0,0) and size (0.5,0.5) gives a
            // 100 by 50 box with top-left (50,25), so p = (100,50) becomes (0.5,0.5). A zero size
            // divides by zero.
            double dpercentX = (p.X - leftTopPoint.X) / capWidth;
            double dpercentY = (p.Y - leftTopPoint.Y) / capHeight;
            return new Point(dpercentX, dpercentY);
        }
        /// <summary>
        /// 转换成显示的坐标（canvas画布的坐标）
        /// </summary>
        /// <param name="p"></param>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="sizeX"></param>
        /// <param name="sizeY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Point ConvertToAxisPoint(Point p, double posX, double posY, double sizeX, double sizeY, double width, double height)
        {
            //根据台标的位置、大小计算出台标实际在canvas宽高中的位置与大小
            //中心位置
            double capWidth = sizeX * width;//台标实际宽度
            double capHeight = sizeY * height;//台标实际高度（高度）
            double capX = posX * width + width / 2;//中心点位置X
            double capY = posY * height + height / 2;//中心点位置Y
            Point leftTopPoint = new Point(capX - (capWidth / 2), capY - (capHeight / 2));
            Point rightBottomPoint = new Point(capX + (capWidth / 2), capY + (capHeight / 2));

            // Inverse of ConvertToPercentPoint for the same box parameters: the corner span equals
            // capWidth and capHeight, so (0.5,0.5) in that example maps back to (100,50).
            double dx = p.X * (rightBottomPoint.X - leftTopPoint.X) + leftTopPoint.X;
            double dy = p.Y * (rightBottomPoint.Y - leftTopPoint.Y) + leftTopPoint.Y;
            return new Point(dx, dy);
        }

        /// <summary>
        /// 得到旋转角度
        /// </summary>
        /// <param name="point"></param>
        /// <param name="center"></param>
        /// <param name="rotate"></param>
        /// <returns></returns>
        public static double GetGraphRotate(Point point, Point center, double rotate)
        {
            // Turns point's position around center into degrees from the sign of ps.X and the
            // arccosine of ps.Y over the length: 0 directly above center, -90 to its right, 90 to
            // its left and -180 below. If point equals center the arccosine gets NaN, no loop
            // below runs, and NaN is returned.
            Point ps = new Point(center.X - point.X, center.Y - point.Y);
            double tempRotate = ((ps.X > 0 ? 1 : -1) * Math.Acos(ps.Y / Math.Sqrt(ps.X * ps.X + ps.Y * ps.Y)) / Math.PI) * 180;
            // Only the change from the current rotate is kept, folded into -180 to 180, so the
            // result stays within half a turn of rotate and does not jump when the raw angle
            // wraps. Example: rotate = 170 and a raw angle of -170 give a change of -340, folded
            // to 20, so 190 is returned.
            double tempRotate1 = tempRotate - rotate;

            while (tempRotate1 > 180)//将实际旋转角度变化归一化到-180～180之间
                tempRotate1 = tempRotate1 - 360;
            while (tempRotate1 < -180)
                tempRotate1 = tempRotate1 + 360;

            tempRotate = rotate + tempRotate1;//得到归一化后的实际角度

            // The accumulated angle is kept within -720 to 720 by adding or subtracting 1440, then
            // rounded to whole degrees.
            while (tempRotate < -720)
                tempRotate = tempRotate + 720 + 720;
            while (tempRotate > 720)
                tempRotate = tempRotate - 720 - 720;

            rotate = Math.Round(tempRotate, 0);
            return rotate;
        }
        /// <summary>
        /// 通过拖动右下角点算出，该拖动点为画框的右下角的第几个角
        /// </summary>
        /// <param name="mouseDownPt"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static int GetDrawingHandleNumber(Point mouseDownPt, Point pt)
        {
            //有四种情况：
            int index = 3;
            // Numbers the quadrant of pt around mouseDownPt on a Y-down canvas: 1 up-left, 2
            // up-right, 3 down-right, 4 down-left. A tie on either axis matches nothing and keeps
            // 3; e.g. mouseDownPt (10,10) with pt (5,20) gives 4, and with pt (10,20) gives 3.
            if ((pt.X < mouseDownPt.X) && (pt.Y < mouseDownPt.Y))
            {
                index = 1;
            }
            else if ((pt.X > mouseDownPt.X) && (pt.Y < mouseDownPt.Y))
            {
                index = 2;
            }
            else if ((pt.X > mouseDownPt.X) && (pt.Y > mouseDownPt.Y))
            {
                index = 3;
            }
            else if ((pt.X < mouseDownPt.X) && (pt.Y > mouseDownPt.Y))
            {
                index = 4;
            }

            return index;
        }


        /// <summary>
        /// 根据宽高和横纵比计算最大的宽和高
        /// </summary>
        /// <param name="aspect"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static void GetAspectWidthHeight(double aspect, ref double width, ref double height)
        {
            // Fits the largest box with aspect = width / height inside the given width and height,
            // keeping whichever dimension limits it. Example: aspect 2 with width 1000 and height
            // 400 gives 800 by 400, while width 600 gives 600 by 300.
            double min = Math.Min(height * aspect, width);
            double other = min / aspect;
            width = min;
            height = other;
        }
        #endregion

    }
}
