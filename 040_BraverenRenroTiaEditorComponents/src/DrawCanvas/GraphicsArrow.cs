/*
 * Turns a shape's four corner points into the seven outline points of a block arrow pointing
 * right. Each corner is first mapped with TransPoint, each derived point is then mapped with
 * TransPoint2, and the results replace the contents of _pointList.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsArrow : GraphicsUnique
    {
        #region Constructor
        public GraphicsArrow(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        /// <summary>
        /// Builds the arrow from an existing point list, a rotation and the four corner points,
        /// passing all of them unchanged to GraphicsUnique.
        /// </summary>
        public GraphicsArrow(List<Point> pl, double rotate, double width, double height,
                             double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }
        #endregion
        #region Methods
        protected override void RefreshPointList()
        {
            // Create a transformed copy of the points

            Point[] pts = new Point[7];
            Point newTLPt = this.TransPoint(this.TLPt);
            Point newTRPt = this.TransPoint(this.TRPt);
            Point newBRPt = this.TransPoint(this.BRPt);
            Point newBLPt = this.TransPoint(this.BLPt);

            // For mapped corners TL(0,0), TR(100,0), BR(100,80) and BL(0,80), the raw points are
            // (0,20), (0,60), (50,60), (50,80), (100,40), (50,0) and (50,20). That gives a shaft
            // over the left half and a head with its tip at mid-height.
            pts[0] = this.TransPoint2(new Point(newTLPt.X, newTLPt.Y + (newBLPt.Y - newTLPt.Y) / 4));
            pts[1] = this.TransPoint2(new Point(newTLPt.X, newTLPt.Y + (newBLPt.Y - newTLPt.Y) * 3 / 4));
            pts[2] = this.TransPoint2(new Point(newTLPt.X + (newTRPt.X - newTLPt.X) / 2, newTLPt.Y + (newBLPt.Y - newTLPt.Y) * 3 / 4));
            pts[3] = this.TransPoint2(new Point(newTLPt.X + (newTRPt.X - newTLPt.X) / 2, newBRPt.Y));
            pts[4] = this.TransPoint2(new Point(newTRPt.X, newTRPt.Y + (newBRPt.Y - newTRPt.Y) / 2));
            pts[5] = this.TransPoint2(new Point(newTLPt.X + (newTRPt.X - newTLPt.X) / 2, newTLPt.Y));
            pts[6] = this.TransPoint2(new Point(newTLPt.X + (newTRPt.X - newTLPt.X) / 2, newTLPt.Y + (newBLPt.Y - newTLPt.Y) / 4));

            // All points are computed first and are dropped when there is no list to receive them.
            if (this._pointList == null)
                return;
            this._pointList.Clear();
            foreach (Point p in pts)
            {
                this._pointList.Add(p);
            }
        }

        #endregion
    }
}
