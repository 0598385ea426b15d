/*
 * Lets the user draw a vector mask polygon on a MaskDrawingCanvas one vertex at a time.
 * OnMouseMove updates the selected MaskGraphVector's MousePoint, snapping it to horizontal or
 * vertical while Shift is held, and switches the cursor when the pointer is over the first vertex.
 * OnMouseDown then uses that stored MousePoint instead of the raw click position. A click either
 * starts a new vector graph, adds a vertex that crosses no earlier edge, or closes the shape.
 * Closing replaces the vector graph with a MaskGraphMultiPolygon built from its points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    //矢量的Mask图形的画图工具
    class MaskDrawToolVector : DrawToolBase
    {
        /// <summary>
        /// A left click acts in one of three ways. With no incomplete MaskGraphVector selected, it
        /// creates one at the click position. Otherwise it closes the shape when the pointer is on
        /// the first vertex, or it appends MousePoint when that point causes no crossing.
        /// </summary>
        public override void OnMouseDown(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {
            if (DrawCanvas == null) return;
            if (e.ChangedButton != MouseButton.Left) return;
            MaskDrawingCanvas maskDrawCanvas = DrawCanvas as MaskDrawingCanvas;
            Point p = Mouse.GetPosition(maskDrawCanvas);
            IOperatorPropertyHelper opHelper = PublicInterface.Get<IOperatorPropertyHelper>();
            GraphBase selectGraph = maskDrawCanvas.GetSelectGraph();
            if (selectGraph != null && selectGraph is MaskGraphVector)
            {
                MaskGraphVector maskGraphVector = selectGraph as MaskGraphVector;
                if (!maskGraphVector.IsCompleteGraph)
                {
                    bool isMovetoFirstPoint = false;
                    // The hit test reads MousePoint, which was set by the last OnMouseMove and may
                    // be Shift-snapped, rather than the raw click position p.
                    bool isExist = IsMoveToExistingPoint(maskGraphVector, maskGraphVector.MousePoint, ref isMovetoFirstPoint);
                    if (isExist)
                    {   //     遍历是否命中该单元，如果在单元矩形范围内说明该点已经存在,则绘制终止，形成闭环。
                        // Closing needs at least three vertices. A click on any other existing
                        // vertex, or on the first vertex of a two-point path, adds nothing and
                        // falls through to the return below.
                        if (isMovetoFirstPoint && maskGraphVector.ActualVectorPointList.Count > 2)
                        {
                            IOperatorProperty operatorData = opHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_MultiPolygon);
                            operatorData = maskDrawCanvas.AsyncSubPropName(operatorData, true);
                            operatorData = maskDrawCanvas.SetIsMotionTrackEnable(operatorData, false);
                            MaskGraphMultiPolygon maskGraphMultiPolygon = new MaskGraphMultiPolygon(maskDrawCanvas, operatorData, maskDrawCanvas.EffectPosition, maskDrawCanvas.EffectDuraiont, true);
                            maskGraphMultiPolygon.IsDrawRectOnPoint = true;
                            //    新建的MaskGraphMultiPolygon 类型修改为复杂矢量多边形
                            maskGraphMultiPolygon.OrignalGraphType = (int)MultiPolygonGraphType.Vector;
                            // The vertex list is copied into the polygon before the vector graph
                            // is removed. The new polygon is then added and selected at index
                            // GraphCount - 1.
                            maskGraphMultiPolygon.AddGraphics(maskGraphVector.ActualVectorPointList);
                            maskDrawCanvas.RemoveGraphics(maskGraphVector);
                            maskDrawCanvas.AddGraph(maskGraphMultiPolygon);
                            maskDrawCanvas.SelectGraph(maskDrawCanvas.GraphCount - 1);
                            maskDrawCanvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorTool_Cursor"]).Cursor;
                            maskDrawCanvas.SetUpdateCurGroupPositionIsExpended();
                            return;
                        }
                    }
                    else
                    {
                        // Clicks that would make the new edge cross an earlier edge are ignored
                        // without any message.
                        if (this.CanPointBeAdded(maskGraphVector.MousePoint, maskGraphVector))
                        {
                            p = new Point(maskGraphVector.MousePoint.X, maskGraphVector.MousePoint.Y);
                            maskGraphVector.AddPoint(p);
                        }
                    }
                    // A return here keeps an ongoing path from also starting a new graph further
                    // down.
                    return;
                }
            }
            // This is reached when nothing is selected, when the selection is not a vector graph,
            // or when the selected vector is already complete.
            MaskGraphVector graph = new MaskGraphVector(maskDrawCanvas, p.X, p.Y, opHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Vector), maskDrawCanvas.EffectPosition, maskDrawCanvas.EffectDuraiont);
            maskDrawCanvas.AddGraph(graph);
            maskDrawCanvas.SelectGraph(maskDrawCanvas.GraphCount - 1);
        }
        /// <summary>
        /// The cursor shows the closing shape only while the pointer is over the first vertex of an
        /// incomplete path with more than two points. Unlike OnMouseDown, this method has no null
        /// guard on the canvas.
        /// </summary>
        public override void OnMouseMove(DrawingCanvasBase DrawCanvas, MouseEventArgs e)
        {
            MaskDrawingCanvas maskDrawCanvas = DrawCanvas as MaskDrawingCanvas;
            Point p = Mouse.GetPosition(DrawCanvas);
            GraphBase selectGraph = maskDrawCanvas.GetSelectGraph();
            if (selectGraph != null && selectGraph is MaskGraphVector)
            {
                MaskGraphVector maskGraphVector = selectGraph as MaskGraphVector;
                bool isMovetoFirstPoint = false;
                // The hit test uses MousePoint from the previous move, because it runs before
                // MousePoint is updated below.
                bool isExist = IsMoveToExistingPoint(maskGraphVector, maskGraphVector.MousePoint, ref isMovetoFirstPoint);
                if (isExist)
                {
                    if (isMovetoFirstPoint && maskGraphVector.ActualVectorPointList.Count > 2 && !maskGraphVector.IsCompleteGraph)
                    {   //    多边形顶点数必须大于2够成闭环，修改box的图片为闭环形状。
                        DrawCanvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorToolCloseShape_Cursor"]).Cursor;
                    }
                    else
                    {
                        DrawCanvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorTool_Cursor"]).Cursor;
                    }
                }
                else
                {
                    DrawCanvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorTool_Cursor"]).Cursor;
                }

                // Snapping works from the angle between the last vertex and the pointer. With the
                // last vertex at (0,0), a pointer at (10,30) gives about 71.6 degrees, which is
                // vertical, so MousePoint becomes (0,30). A pointer at (30,10) gives about 18.4
                // degrees, so MousePoint becomes (30,0).
                if (IsShiftKeyDown())
                {
                    Point ptLastVectorPoint = maskGraphVector.ActualVectorPointList[maskGraphVector.ActualVectorPointList.Count - 1];
                    double dAngle = Math.Atan2(p.Y - ptLastVectorPoint.Y, p.X - ptLastVectorPoint.X);
                    double degree = dAngle * (180 / Math.PI);
                    // The bounds are exclusive, so exactly 45, 135, -45 or -135 degrees snap
                    // horizontally.
                    if ((degree > 45 && degree < 135) || (degree > -135 && degree < -45))
                    {   //    垂直方向
                        maskGraphVector.MousePoint = new Point(ptLastVectorPoint.X, p.Y);
                    }
                    else
                    {   //    水平方向
                        maskGraphVector.MousePoint = new Point(p.X, ptLastVectorPoint.Y);
                    }
                }
                else
                {
                    maskGraphVector.MousePoint = p;
                }
                maskGraphVector.RefreshDrawing();
            }
        }
        /// <summary>
        /// All drawing happens on mouse down and mouse move, so releasing the button does nothing.
        /// </summary>
        public override void OnMouseUp(DrawingCanvasBase DrawCanvas, MouseButtonEventArgs e)
        {

        }
        public override void SetCursor(DrawingCanvasBase DrawCanvas)
        {
            if (DrawCanvas == null) return;
            DrawCanvas.Cursor = ((CursorHelper)Application.Current.Resources["Skin_MaskVectorTool_Cursor"]).Cursor;
        }
        //    判断shift键是否被按下
        private bool IsShiftKeyDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }
        /// <summary>
        /// Each existing edge i to i+1 is tested against the candidate edge from the last vertex to
        /// point. Any proper crossing rejects the point.
        /// </summary>
        private bool CanPointBeAdded(Point point, MaskGraphVector vector)
        {
            bool isIntersected = false;

            List<Point> list = vector.ActualVectorPointList;
            for (int i = 0; i < list.Count; i++)
            {
                if (i + 1 < list.Count)
                {
                    //    计算lineSegment_curPtToCurrPossblePt和lineSegment_point_start是否相交 
                    //    判断 两线段是否已经有重合，以防ding点落在同一条线段上导致无法会和一次。解决方法如下：如果某点落在该线段上，则忽略该点。
                    double x1 = list[i].X;
                    double x2 = list[i + 1].X;
                    double x3 = list[list.Count - 1].X;
                    double x4 = point.X;
                    double y1 = list[i].Y;
                    double y2 = list[i + 1].Y;
                    double y3 = list[list.Count - 1].Y;
                    double y4 = point.Y;
                    // The edge that ends at the last vertex shares an endpoint with the candidate
                    // edge. This branch never sets the flag to true, so that edge never blocks the
                    // point.
                    if (list[i + 1] == list[list.Count - 1])
                    {   //如果是相邻的两条线段，则检查当前点与后面相邻点的斜率是否相等
                        if ((y1 - y2) / (x1 - x2) != (y4 - y3) / (x4 - x3))
                        {
                            isIntersected = false;
                        }
                    }
                    else
                    {   //不是相邻线段则检查线段相交处是否在两个线段内
                        // d is the cross product of the two edge directions, and zero means the
                        // edges are parallel. Example: edge (0,0)-(10,0), last vertex (5,5),
                        // candidate (5,-5). This gives d = -100 and r = s = 0.5, so the point is
                        // rejected.
                        double d = (x2 - x1) * (y4 - y3) - (y2 - y1) * (x4 - x3);
                        if (d != 0)
                        {
                            double r = ((y1 - y3) * (x4 - x3) - (x1 - x3) * (y4 - y3)) / d;
                            double s = ((y1 - y3) * (x2 - x1) - (x1 - x3) * (y2 - y1)) / d;
                            // r is the position along the existing edge and s the position along
                            // the candidate edge. The bounds are inclusive, so touching an edge
                            // endpoint also counts, and the first crossing ends the search.
                            if (r >= 0 && r <= 1 && s >= 0 && s <= 1)
                            {   //当前点无法增加，该条线段的一个点落在了另一条线段上。
                                isIntersected = true;
                                break;
                            }
                        }
                    }
                }
            }

            return !isIntersected;
        }
        //    判断当前鼠标是否移动到已有顶点上
        private bool IsMoveToExistingPoint(MaskGraphVector vector, Point p, ref bool isMoveToFirstPoint)
        {
            // Vertices are checked in list order, and the first hit returns, so where hit boxes
            // overlap the lower index wins.
            for (int i = 0; i < vector.ActualVectorPointList.Count; i++)
            {
                Point pt = new Point(vector.ActualVectorPointList[i].X, vector.ActualVectorPointList[i].Y);
                // The hit box is 5 by 5 and centred on the vertex. For a vertex at (100,100) it
                // covers 97.5 to 102.5 on both axes, edges included.
                Rect boundRect = new Rect(pt.X - 2.5, pt.Y - 2.5, 5, 5);
                if (boundRect.Contains(p))
                {
                    // The flag is only ever set to true here, so callers must start it as false.
                    if (i == 0)
                    {
                        isMoveToFirstPoint = true;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
