/*
 * Fills _pointList, inherited from GraphicsUnique, with the six corners of a hexagon that has
 * pointed left and right ends and flat top and bottom edges, sized to the shape's bounding box.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsHexagon: GraphicsUnique
    {
        public GraphicsHexagon(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsHexagon(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        /// <summary>
        /// Corners are stored in order: left middle, bottom quarter, bottom three-quarter, right
        /// middle, top three-quarter, top quarter, each after TransPoint2. Example for a 100 by 80
        /// box at (0, 0), before TransPoint2: (0, 40), (25, 80), (75, 80), (100, 40), (75, 0), (25,
        /// 0).
        /// </summary>
        protected override void RefreshPointList()
        {
            Point tempLT = TransPoint(TLPt);
            Point tempRT = TransPoint(TRPt);
            Point tempRB = TransPoint(BRPt);
            Point tempLB = TransPoint(BLPt);
            // Width and height come from the TransPoint-mapped corners, so the hexagon is laid out
            // in that mapped space.
            double tempWidth = tempRT.X - tempLT.X;
            double tempHeight = tempLB.Y - tempLT.Y;
            double temptempLLTempX = tempLT.X;
            double temptempLLTempY = tempLT.Y;
            Point[] pts = new Point[6];
            pts[0] = TransPoint2(new Point(temptempLLTempX, temptempLLTempY + tempHeight/2));
            pts[1] = TransPoint2(new Point(temptempLLTempX + tempWidth / 4, temptempLLTempY + tempHeight));
            pts[2] = TransPoint2(new Point(temptempLLTempX + tempWidth * 3 / 4, temptempLLTempY + tempHeight));
            pts[3] = TransPoint2(new Point(temptempLLTempX + tempWidth, temptempLLTempY + tempHeight/2));
            pts[4] = TransPoint2(new Point(temptempLLTempX + tempWidth * 3 / 4, temptempLLTempY));
            pts[5] = TransPoint2(new Point(temptempLLTempX + tempWidth / 4, temptempLLTempY));
            // Without a list, the computed corners are dropped.
            if (_pointList == null)
            {
                return;
            }
            _pointList.Clear();
            foreach (Point pt in pts)
            {
                _pointList.Add(pt);
            }
        }
    }
}
