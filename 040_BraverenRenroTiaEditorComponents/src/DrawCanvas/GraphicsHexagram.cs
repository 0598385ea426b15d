/*
 * Fills _pointList with the twelve corners of a six-pointed star fitted to the shape's bounding
 * box. The six tips take the even indices. The six inner corners take the odd indices and come
 * from intersecting the triangles' edges, so the list alternates tip and inner corner around the
 * star.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsHexagram : GraphicsUnique
    {
        public GraphicsHexagram(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsHexagram(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        protected override void RefreshPointList()
        {
            Point tempLT = TransPoint(TLPt);
            Point tempRT = TransPoint(TRPt);
            Point tempRB = TransPoint(BRPt);
            Point tempLB = TransPoint(BLPt);

            double[] kp = new double[6];
            double[] bp = new double[6];
            double[] cp = new double[6];
            const double DEG30INRAD = (Math.PI / 180) * 30;
            // sin 30° / 2 = 0.25, so the side tips sit a quarter and three quarters of the way
            // down the box.
            double x = Math.Sin(DEG30INRAD) / 2;
            Point[] finalPoint = new Point[12];

            // Tips 0, 4 and 8 form one triangle, and tips 2, 6 and 10 form the other.
            finalPoint[0] = TransPoint2(new Point(tempLT.X, tempLT.Y + (tempLB.Y - tempLT.Y) * x));
            finalPoint[2] = TransPoint2(new Point(tempLT.X, tempLT.Y + (tempLB.Y - tempLT.Y) * (1 - x)));
            finalPoint[4] = TransPoint2(new Point(tempLT.X + (tempRT.X - tempLT.X) / 2, tempRB.Y));
            finalPoint[6] = TransPoint2(new Point(tempRT.X, tempLT.Y + (tempLB.Y - tempLT.Y) * (1 - x)));
            finalPoint[8] = TransPoint2(new Point(tempRT.X, tempLT.Y + (tempLB.Y - tempLT.Y) * x));
            finalPoint[10] = TransPoint2(new Point(tempLT.X + (tempRT.X - tempLT.X) / 2, tempLT.Y));
          
            // Line i joins tip 2i to tip 2i+4, the two tips of one triangle, stored as k*x + b*y =
            // c. This form also holds for a vertical pair.
            for (int i = 0; i < 6; i++)
            {
                int ii = (2*i+4)%12;
                int iii = 2 * i;
                kp[i] = finalPoint[ii].Y - finalPoint[iii].Y;
                bp[i] = finalPoint[iii].X - finalPoint[ii].X;
                cp[i] = kp[i] * finalPoint[iii].X + bp[i] * finalPoint[iii].Y;
            }
            // Each inner corner is where edge i crosses edge i + 1, found by Cramer's rule and
            // stored between their tips at index 2i + 3. Example with untransformed tips for a 100
            // by 100 box: edge 0 from (0, 25) to (50, 100) and edge 1 from (0, 75) to (100, 75)
            // give det -7500 and the corner (33.33, 75) at index 3.
            for (int i = 0; i < 6; i++)
            {
                Point pt = new Point();
                int iii = (i + 1) % 6;
                double det = kp[i] * bp[iii] - kp[iii] * bp[i];
                pt.X = (bp[iii] * cp[i] - bp[i] * cp[iii]) / det;
                pt.Y = (kp[i] * cp[iii] - kp[iii] * cp[i]) / det;
                // The intersections use tips already passed through TransPoint2, so the inner
                // corners are stored without a further TransPoint2.
                finalPoint[(2*i+3)%12] = pt;
            }

            if(_pointList == null)
            {
                return;
            }
            _pointList.Clear();
            foreach (Point pt in finalPoint)
            {
               _pointList.Add(pt);
            }
        }
    }
}
