/*
 * Draws a path as straight segments through the keyframes of two parameters, with the first bag
 * giving x and the second giving y.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class PathGraphLine : PathGraphBase
    {
        public PathGraphLine(PathEditCanvas parent) : base(parent)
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

        public override void OnDrawCanvasSizeChanged(SizeChangedInfo sizeInfo)
        {
            RefreshDrawing();
        }

        private bool IsParameterValid(PathDependentParameterBag bag)
        {
            return bag != null && bag.Keyframes != null && bag.Keyframes.Count > 1;
        }
        public override void Draw(DrawingContext drawingContext)
        {
            // Nothing is drawn unless there are exactly two parameters, each with at least two
            // keyframes and the same count, and the canvas has a nonzero size.
            if (_bag.Bags == null || _bag.Bags.Count != 2 ||
                !IsParameterValid(_bag.Bags[0]) || !IsParameterValid(_bag.Bags[1]))
                return;
            if (_bag.Bags[0].Keyframes.Count != _bag.Bags[1].Keyframes.Count)
                return;
            if (_parentDrawingCanvas.ActualWidth == 0 || _parentDrawingCanvas.ActualHeight == 0)
                return;
            Pen pen = new Pen(_internalBrush, 1.0);
            PathFigure pthFig = new PathFigure();
            // A first keyframe with negative direction keeps that axis's sign, and any other
            // direction mirrors it. Values are divided by 100 before DataPointToScreenPoint, so a
            // value of 50 reaches the content edge.
            double midX = _bag.Bags[0].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            double midY = _bag.Bags[1].Keyframes[0].Direction == KeyframeDirection.negative ? 1.0 : -1.0;
            Point pt = DataPointToScreenPoint(new Point(
                midX * _bag.Bags[0].Keyframes[0].Value.Value / 100,
                midY * _bag.Bags[1].Keyframes[0].Value.Value / 100));
            pthFig.StartPoint = pt;
            for (int i = 0; i < _bag.Bags[0].Keyframes.Count - 1; i++)
            {
                // Each keyframe after the first adds a line from the previous point. Anchors are
                // not used here.
                pt = DataPointToScreenPoint(new Point(
                    midX * _bag.Bags[0].Keyframes[i + 1].Value.Value / 100,
                    midY * _bag.Bags[1].Keyframes[i + 1].Value.Value / 100));
                LineSegment lineSegment = new LineSegment(pt, true);
                pthFig.Segments.Add(lineSegment);
            }
            // Stroked with a pen of thickness 1 and no fill.
            Geometry pathGeom = new PathGeometry(new PathFigure[] { pthFig });
            drawingContext.DrawGeometry(null, pen, pathGeom);
        }
    }
}
