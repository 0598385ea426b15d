/*
 * Builds a five-point pentagon outline inside the shape's bounding box for GraphicsUnique, using
 * the same five tips as the star: left and right at 3/8 of the height, bottom corners at 1/5 and
 * 4/5 of the width, and the top at the middle.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsPentagon : GraphicsUnique
    {
        public GraphicsPentagon(double left, double top, double right,
        double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsPentagon(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale,
                 tlpt, trpt,
                 brpt, blpt)
        {
        }

        protected override void RefreshPointList()
        {
            Point topLeft = TransPoint(TLPt);
            Point topRight = TransPoint(TRPt);
            Point bottomRight = TransPoint(BRPt);
            Point bottomLeft = TransPoint(BLPt);

            double width = topRight.X - topLeft.X;
            double height = bottomLeft.Y - topLeft.Y;
            double left = topLeft.X;
            double top = topLeft.Y;
            // Example before TransPoint2, for a box at left 0, top 0, width 100, height 80: (0,
            // 30), (20, 80), (80, 80), (100, 30), (50, 0), in order around the outline.
            Point[] PentagonPointList = new Point[5];

            // 先计算五角形的各个顶点坐标，以点来计虑，与五角星有一点出入
            PentagonPointList[0] = TransPoint2(new Point((left) + 0, (top) + height * 3 / 8));
            PentagonPointList[1] = TransPoint2(new Point((left) + width / 5, (top) + height));
            PentagonPointList[2] = TransPoint2(new Point((left) + width * 4 / 5, (top) + height));
            PentagonPointList[3] = TransPoint2(new Point((left) + width, (top) + height * 3 / 8));
            PentagonPointList[4] = TransPoint2(new Point((left) + width / 2, (top) + 0));

            // Corners are computed in the TransPoint frame and each one passes through
            // TransPoint2; with no list, nothing is stored.
            if (_pointList == null) return;
            _pointList.Clear();
            foreach (Point point in PentagonPointList)
            {
                _pointList.Add(point);
            }
        }
    }
}
