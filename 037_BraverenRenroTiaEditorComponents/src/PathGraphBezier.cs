/*
 * Draws a path as cubic Bezier segments from two parameters, with the first bag giving x and the
 * second giving y. Draw strokes the curve first and then the control handles, so the handles lie
 * over the curve. Both passes check the same preconditions, and when these fail nothing is drawn.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class PathGraphBezier : PathGraphBase
    {
        public PathGraphBezier(PathEditCanvas parent) : base(parent)
        {
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            return null;
        }

        public override BraverenDrawHitResultStruct MakeHitTest(Point point)
        {
            return new BraverenDrawHitResultStruct();
        }

        /// <summary>
        /// A parameter needs at least two keyframes to form one segment.
        /// </summary>
        private bool IsParameterValid(PathDependentParameterBag bag)
        {
            return bag != null && bag.Keyframes != null && bag.Keyframes.Count > 1;
        }

        private void DrawCurve(DrawingContext drawingContext)
        {
            // Drawing needs exactly two parameters with equal keyframe counts and a canvas of
            // nonzero size.
            if (_bag.Bags == null || _bag.Bags.Count != 2 ||
                !IsParameterValid(_bag.Bags[0]) || !IsParameterValid(_bag.Bags[1]))
                return;
            if (_bag.Bags[0].Keyframes.Count != _bag.Bags[1].Keyframes.Count)
                return;
            if (_parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
                return;
            Pen pen = new Pen(_internalBrush, 1.0);
            PathFigure pthFig = new PathFigure();
            // Each axis takes its sign from its first keyframe: a negative direction keeps the
            // value's sign and any other direction flips it. Values are divided by 100. With
            // ContentWidth 200 in a 300-wide canvas, a value of 25 with any other direction gives
            // x -0.25, which is drawn at 100.
            double midX = _bag.Bags[0].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            double midY = _bag.Bags[1].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            Point pt = DataPointToScreenPoint(new Point(
                midX * _bag.Bags[0].Keyframes[0].Value.Value / 100,
                midY * _bag.Bags[1].Keyframes[0].Value.Value / 100));
            // The figure starts at the first keyframe, and each segment continues from the end of
            // the previous segment.
            pthFig.StartPoint = pt;
            for (int i = 0; i < _bag.Bags[0].Keyframes.Count - 1; i ++)
            {
                // A segment from keyframe i to keyframe i+1 is added only when both parameters'
                // keyframe i has exactly two anchors. Anchor 0 is the first control point and
                // anchor 1 is the second.
                if (_bag.Bags[0].Keyframes[i].Anchors != null && _bag.Bags[0].Keyframes[i].Anchors.Count == 2 &&
                    _bag.Bags[1].Keyframes[i].Anchors != null && _bag.Bags[1].Keyframes[i].Anchors.Count == 2)
                {
                    Point pathBezierStart = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i].Anchors[0].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i].Anchors[0].Value.Value / 100));
                    Point pathBezierPoint1 = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i].Anchors[1].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i].Anchors[1].Value.Value / 100));
                    pt = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i + 1].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i + 1].Value.Value / 100));
                    BezierSegment segment = new BezierSegment(
                        pathBezierStart, pathBezierPoint1, pt, true);
                    pthFig.Segments.Add(segment);
                }
            }
            // The geometry is only stroked, with a pen of thickness 1 in the graph's brush and no
            // fill.
            Geometry dmGeom = new PathGeometry(new PathFigure[] { pthFig });
            drawingContext.DrawGeometry(null, pen, dmGeom);
        }

        /// <summary>
        /// For each segment with two anchors, draws a line from keyframe i to its first anchor and
        /// a line from its second anchor to keyframe i+1, with a dot of radius 3 on each anchor.
        /// </summary>
        private void DrawControlPoint(DrawingContext drawingContext)
        {
            if (_bag.Bags == null || _bag.Bags.Count != 2 ||
                !IsParameterValid(_bag.Bags[0]) || !IsParameterValid(_bag.Bags[1]))
                return;
            if (_bag.Bags[0].Keyframes.Count != _bag.Bags[1].Keyframes.Count)
                return;
            if (_parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
                return;
            double midX = _bag.Bags[0].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            double midY = _bag.Bags[1].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            Pen pen = new Pen(_internalBrush, 1.0);
            for (int i = 0; i < _bag.Bags[0].Keyframes.Count - 1; i++)
            {
                if (_bag.Bags[0].Keyframes[i].Anchors != null && _bag.Bags[0].Keyframes[i].Anchors.Count == 2 &&
                    _bag.Bags[1].Keyframes[i].Anchors != null && _bag.Bags[1].Keyframes[i].Anchors.Count == 2)
                {
                    Point pt0 = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i].Value.Value / 100));
                    Point pt1 = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i].Anchors[0].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i].Anchors[0].Value.Value / 100));
                    Point pt2 = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i].Anchors[1].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i].Anchors[1].Value.Value / 100));
                    Point pt3 = DataPointToScreenPoint(new Point(
                        midX * _bag.Bags[0].Keyframes[i + 1].Value.Value / 100,
                        midY * _bag.Bags[1].Keyframes[i + 1].Value.Value / 100));
                    drawingContext.DrawLine(pen, pt0, pt1);
                    drawingContext.DrawLine(pen, pt2, pt3);
                    drawingContext.DrawEllipse(_internalBrush, pen, pt1, 3, 3);
                    drawingContext.DrawEllipse(_internalBrush, pen, pt2, 3, 3);
                }
            }
        }

        public override void Draw(DrawingContext drawingContext)
        {
            DrawCurve(drawingContext);
            DrawControlPoint(drawingContext);
        }
    }
}
