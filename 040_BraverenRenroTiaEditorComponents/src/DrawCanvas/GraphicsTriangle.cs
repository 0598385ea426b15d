/*
 * Computes a triangle's three outline points from the shape's four corner points. Both
 * constructors pass every argument unchanged to GraphicsUnique. RefreshPointList reads the corners
 * TLPt, TRPt, BRPt and BLPt through TransPoint, builds the outline, and puts it in the inherited
 * _pointList.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Triangle with its tip at the middle of the top edge and its base on the bottom edge of the
    /// corner frame.
    /// </summary>
    public class GraphicsTriangle : GraphicsUnique
    {
        public GraphicsTriangle(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsTriangle(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        protected override void RefreshPointList()
        {
            Point topLeft = TransPoint(TLPt);
            Point topRight = TransPoint(TRPt);
            Point bottomRight = TransPoint(BRPt);
            Point bottomLeft = TransPoint(BLPt);

            Point[] pts = new Point[3];
            // The tip's x is halfway between the transformed top corners and its y is the
            // top-left's y. For example, top-left (10,20) and top-right (50,20) give a tip at
            // (30,20).
            pts[0] = TransPoint2(new Point((topLeft.X + topRight.X) / 2, topLeft.Y));
            pts[1] = TransPoint2(bottomRight);
            pts[2] = TransPoint2(bottomLeft);

            // With no list there is nothing to update, so the three computed points are dropped.
            if (_pointList == null)
                return;
            // Clearing and refilling keeps the same list object, so every holder of the list sees
            // the new points.
            _pointList.Clear();
            _pointList.AddRange(pts);
        }
    }
}
