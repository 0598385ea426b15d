/*
 * Draws a dashed outline over the clip preview for each split shape in a list the caller hands in,
 * such as polygons, lines, curves, ovals, hearts and moons. Each shape stores its points as
 * fractions of the preview content area, and ConvertPoint turns them into canvas positions on
 * every draw. The canvas reports its size and the preview size at draw time, so the outlines
 * follow any resize without extra state. Mouse input is not used by this item.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Display-only overlay item: it takes its shapes from ExternSplitGraphList and its sizes from
    /// the clip edit canvas passed to the constructor.
    /// </summary>
    class MontageTemplateExternSplitGraphItem : MontageTemplateClipEditItemBase
    {
        public MontageTemplateExternSplitGraphItem(IMontageTemplateClipEditCanvas clipEditCanvas)
        {
            m_clipEditCanvas = clipEditCanvas;
        }

        /// <summary>
        /// Stays null until the setter runs; Draw does nothing while it is null.
        /// </summary>
        List<SplitGraph> m_ExternSplitGraphList;
        public List<SplitGraph> ExternSplitGraphList
        {
            set
            {
                // The setter keeps the caller's list reference and makes no copy, so later changes
                // to that list show up on the next Draw.
                if (m_ExternSplitGraphList != value)
                {
                    m_ExternSplitGraphList = value;
                }
            }
        }

        /// <summary>
        /// Maps a fractional point to the canvas with the preview content rectangle centred in the
        /// canvas; for example, an 800x600 canvas with a 640x360 preview gives offsets 80 and 120,
        /// so (0.5, 0.5) becomes (400, 300).
        /// </summary>
        Point ConvertPoint(TGPoint pt)
        {
            double canvasWidth = 0;
            double canvasHeight = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);
            double previewContentWidth = 0;
            double previewContentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref previewContentWidth, ref previewContentHeight);
            double previewLeftOffset = (canvasWidth - previewContentWidth) / 2;
            double previewTopOffset = (canvasHeight - previewContentHeight) / 2;

            return new Point(previewLeftOffset + pt.X * previewContentWidth, previewTopOffset + pt.Y * previewContentHeight);
        }

        public override void Draw(DrawingContext dc)
        {
            if (dc == null || m_ExternSplitGraphList == null )
            {
                return;
            }

            // Only the preview width and height are used below, to scale oval radii; every other
            // point goes through ConvertPoint, which reads the sizes again itself.
            double canvasWidth = 0;
            double canvasHeight = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);
            double previewContentWidth = 0;
            double previewContentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref previewContentWidth, ref previewContentHeight);
            double previewLeftOffset = (canvasWidth - previewContentWidth) / 2;
            double previewTopOffset = (canvasHeight - previewContentHeight) / 2;

            // One white, two-unit dashed pen is shared by all shapes, and every DrawGeometry call
            // passes a null brush, so shapes are outlined and never filled.
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)), 2);
            pen.DashStyle = DashStyles.Dash;


            foreach (SplitGraph SplitGraphItem in m_ExternSplitGraphList)
            {
                if ((SplitGraphItem) is SplitGraphGeneralPolygon)
                {
                    SplitGraphGeneralPolygon PolygonItem = (SplitGraphItem) as SplitGraphGeneralPolygon;

                    List<Point> PointList = new List<Point>();
                    foreach (TGPoint pt in PolygonItem.PointList)
                    {
                        PointList.Add(ConvertPoint(pt));
                    }


                    // The first converted point starts a closed figure and the rest follow as one
                    // polyline, so the last point joins back to the first.
                    StreamGeometry StreamGeometry = new StreamGeometry();
                    using (StreamGeometryContext sgc = StreamGeometry.Open())
                    {
                        sgc.BeginFigure(PointList[0], true /* is filled */, true /* is closed */);
                        PointCollection Points = new PointCollection();
                        for (int i = 1; i < PointList.Count; ++i)
                        {
                            Points.Add(PointList[i]);
                        }
                        sgc.PolyLineTo(Points, true, true);
                    }

                    dc.DrawGeometry(null, pen, StreamGeometry);
                }
                else if ((SplitGraphItem) is SplitGraphLine)
                {
                    SplitGraphLine LineItem =  (SplitGraphItem) as SplitGraphLine;

                    dc.DrawLine(pen, ConvertPoint(LineItem.Point1), ConvertPoint(LineItem.Point2));
                }
                else if ((SplitGraphItem) is SplitGraphCurve)
                {
                    SplitGraphCurve CurveItem =  (SplitGraphItem) as SplitGraphCurve;

                    StreamGeometry StreamGeometry = new StreamGeometry();
                    using (StreamGeometryContext sgc = StreamGeometry.Open())
                    {
                        // The figure is left open: a quadratic curve runs from the first end point
                        // to the second, bent toward the control point.
                        sgc.BeginFigure(ConvertPoint(CurveItem.CurveEndPoint1), true, false);
                        sgc.QuadraticBezierTo(ConvertPoint(CurveItem.ControlPoint),ConvertPoint(CurveItem.CurveEndPoint2), true, true);
                    }
                    dc.DrawGeometry(null, pen, StreamGeometry);
                    // Each curve end is joined by a straight line to its own StraightLineEndPoint,
                    // so the outline is the curve plus two straight lines.
                    dc.DrawLine(pen, ConvertPoint(CurveItem.CurveEndPoint1), ConvertPoint(CurveItem.StraightLineEndPoint1));
                    dc.DrawLine(pen, ConvertPoint(CurveItem.CurveEndPoint2), ConvertPoint(CurveItem.StraightLineEndPoint2));                
                }
                else if ((SplitGraphItem) is SplitGraphOval)
                {
                    SplitGraphOval OvalItem =  (SplitGraphItem) as SplitGraphOval;

                    // Rotation is about the converted centre, so the ellipse turns in place; Pop
                    // must pair with PushTransform or the rotation would carry over to every later
                    // shape.
                    Point center = ConvertPoint(SplitGraphItem.CenterPoint); 
                    RotateTransform rotateTransform = new RotateTransform(SplitGraphItem.RotateAngle, center.X, center.Y); 
                    dc.PushTransform(rotateTransform); 

                    // Each radius is a fraction of the matching preview side, so with a 640x360
                    // preview a radius of 0.1 on both axes draws a 64 by 36 ellipse.
                    dc.DrawEllipse(null, pen, center, OvalItem.RadiusX * previewContentWidth, OvalItem.RadiusY * previewContentHeight);
                    dc.Pop();   
                }
                else if ((SplitGraphItem) is SplitGraphHeart || (SplitGraphItem) is SplitGraphMoon)
                {
                    // At most one of these casts is non-null; the heart is tried first and the
                    // moon covers the else branch.
                    SplitGraphHeart HeartItem = (SplitGraphItem) as SplitGraphHeart;
                    SplitGraphMoon MoonItem = (SplitGraphItem) as SplitGraphMoon;

                    Point startPt;
                    Point endPt;
                    Point controlPt1Start;
                    Point controlPt1End;
                    Point controlPt2Start;
                    Point controlPt2End;

                    if (HeartItem != null)
                    {
                        startPt = ConvertPoint(HeartItem.StartPoint);
                        endPt = ConvertPoint(HeartItem.EndPoint);
                        controlPt1Start = ConvertPoint(HeartItem.LeftControlPointUp);
                        controlPt1End = ConvertPoint(HeartItem.LeftControlPointBottom);
                        controlPt2Start = ConvertPoint(HeartItem.RightControlPointUp);
                        controlPt2End = ConvertPoint(HeartItem.RightControlPointBottom);
                    }
                    else
                    {
                        startPt = ConvertPoint(MoonItem.StartPoint);
                        endPt =  ConvertPoint(MoonItem.EndPoint);
                        controlPt1Start = ConvertPoint(MoonItem.ControlPoint1_Start);
                        controlPt1End = ConvertPoint(MoonItem.ControlPoint1_End);
                        controlPt2Start = ConvertPoint(MoonItem.ControlPoint2_Start);
                        controlPt2End = ConvertPoint(MoonItem.ControlPoint2_End);
                    }

                    // Two cubic Bezier figures share the same start and end points, one bent by
                    // the first pair of control points and one by the second, which together make
                    // the closed outline.
                    PathGeometry geometry = new PathGeometry();
                    PathFigure FigureLeft = new PathFigure();
                    FigureLeft.StartPoint = startPt;
                    BezierSegment curveLeft = new BezierSegment( 
                        controlPt1Start,
                        controlPt1End,
                        endPt,
                        true);
                    FigureLeft.Segments.Add(curveLeft);
                    geometry.Figures.Add(FigureLeft); 

                    PathFigure FigureRight = new PathFigure();
                    FigureRight.StartPoint = startPt;
                    BezierSegment curveRight = new BezierSegment( 
                        controlPt2Start,
                        controlPt2End,
                        endPt,
                        true);
                    FigureRight.Segments.Add(curveRight);
                    geometry.Figures.Add(FigureRight); 

                    dc.DrawGeometry(null, pen, geometry); 
                }

            }


        }

        public override void OnMouseDown(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        public override void OnMouseMove(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseEventArgs e)
        {
 
        }
        public override void OnMouseUp(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
       
        }
    }
}
