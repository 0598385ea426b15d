/*
 * Builds the outline of a four-pointed star as eight points inside the shape's frame, for the
 * GraphicsUnique base to draw. Both constructors pass their arguments to the base unchanged; only
 * RefreshPointList differs, placing points at the middles of the edges alternating with inner
 * corners.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    /// <summary>
    /// Four-pointed star: its points touch the middles of the frame's edges and its inner corners
    /// lie three eighths of the way in from the frame's edges.
    /// </summary>
    public class GraphicsStar : GraphicsUnique
    {
        public GraphicsStar(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsStar(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        protected override void RefreshPointList()
        {
            Point topLeft = TransPoint(TLPt);
            Point bottomRight = TransPoint(BRPt);
            double left = topLeft.X;
            double top = topLeft.Y;
            double width = bottomRight.X - topLeft.X;
            double height = bottomRight.Y - topLeft.Y;

            // Points run clockwise from the top tip, alternating tip and inner corner. Example:
            // with left 0, top 0, width 80 and height 40, the top tip is (40, 0), the next inner
            // corner (50, 15) and the right tip (80, 20), before TransPoint2.
            Point[] pts = new Point[8];
            pts[0] = TransPoint2(new Point(left + width / 2, top));
            pts[1] = TransPoint2(new Point(left + width * 5 / 8, top + height * 3 / 8));
            pts[2] = TransPoint2(new Point(left + width, top + height / 2));
            pts[3] = TransPoint2(new Point(left + width * 5 / 8, top + height * 5 / 8));
            pts[4] = TransPoint2(new Point(left + width / 2, top + height));
            pts[5] = TransPoint2(new Point(left + width * 3 / 8, top + height * 5 / 8));
            pts[6] = TransPoint2(new Point(left, top + height / 2));
            pts[7] = TransPoint2(new Point(left + width * 3 / 8, top + height * 3 / 8));

            // Without a list nothing is stored; otherwise Clear and then AddRange refill the
            // existing list instance rather than replacing it.
            if (_pointList == null)
                return;
            _pointList.Clear();
            _pointList.AddRange(pts);
        }
    }
}
