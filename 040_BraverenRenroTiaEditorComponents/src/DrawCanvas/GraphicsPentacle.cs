/*
 * Builds a ten-point, five-pointed star outline inside the shape's bounding box and stores it in
 * _pointList for GraphicsUnique. Outer tips go to even indices and inner vertices, where
 * neighbouring star edges cross, go to odd indices, so the list alternates tip and inner corner
 * around the star.
 */
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsPentacle : GraphicsUnique
    {
        public GraphicsPentacle(double left, double top, double right,
        double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public GraphicsPentacle(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(pl, rotate, width, height, lineWidth, objectColor, actualScale,
                 tlpt, trpt,
                 brpt, blpt)
        {
        }

        protected override void RefreshPointList()
        {
            // 计算五角星五个顶点坐标，然后对每个顶点做直线段，求得直线的斜率和截距，然后间隔求相邻直线交点，得到五角星内部顶点

            Point topLeft = TransPoint(TLPt);
            Point topRight = TransPoint(TRPt);
            Point bottomRight = TransPoint(BRPt);
            Point bottomLeft = TransPoint(BLPt);

            double[] pentacleSlope = new double[5];
            double[] pentacleIntercept = new double[5];
            double[] pentacleDenominator = new double[5];

            double width = topRight.X - topLeft.X;
            double height = bottomLeft.Y - topLeft.Y;
            double left = topLeft.X;
            double top = topLeft.Y;

            // Example before TransPoint2, for a box at left 0, top 0, width 100, height 80: tips
            // at (0, 30), (20, 80), (80, 80), (100, 30) and (50, 0) fill indices 0, 2, 4, 6 and 8.
            Point[] pentaclePointList = new Point[10];

            // 先计算五角星的各个顶点坐标
            pentaclePointList[0] = TransPoint2(new Point((left) + 0, (top) + height * 3 / 8));
            pentaclePointList[2] = TransPoint2(new Point((left) + width / 5, (top) + height));
            pentaclePointList[4] = TransPoint2(new Point((left) + width * 4 / 5, (top) + height));
            pentaclePointList[6] = TransPoint2(new Point((left) + width, (top) + height * 3 / 8));
            pentaclePointList[8] = TransPoint2(new Point((left) + width / 2, (top) + 0));

            //计算五个外星顶点连接成的直线段的斜率和截距
            for (int i = 0; i < 5; i++)
            {
                // Edge i joins tips 2i + 4 and 2i (mod 10), skipping one tip each time: 4-0, 6-2,
                // 8-4, 0-6, 2-8; the tips have already passed through TransPoint2, so crossings
                // are found in final coordinates.
                int p1 = (2 * i + 4) % 10;
                int p2 = (2 * i + 0) % 10;

                // Slope and intercept are kept as numerators over a shared denominator, so an edge
                // whose two tips share an X, as can happen after rotation, stays finite.
                pentacleSlope[i] = (pentaclePointList[p1].Y - pentaclePointList[p2].Y);
                pentacleIntercept[i] = (pentaclePointList[p1].X * pentaclePointList[p2].Y - pentaclePointList[p2].X * pentaclePointList[p1].Y);
                pentacleDenominator[i] = (pentaclePointList[p1].X - pentaclePointList[p2].X);
            }

            // 计算相邻直线段的交点，即五角星的內星顶点
            for (int i = 0; i < 5; i++)
            {
                Point cp = new Point();
                int p = (i + 1) % 5;
                // Edges i and i + 1 each satisfy slope·x − denominator·y = −intercept, and
                // Cramer's rule on that pair gives det and the crossing; it is stored at 2i + 3,
                // between the two tips it lies between, e.g. edges 4-0 and 6-2 meet at index 3,
                // between tips 2 and 4.
                double det = pentacleSlope[i] * pentacleDenominator[p] - pentacleSlope[p] * pentacleDenominator[i];
                cp.X = (pentacleDenominator[i] * pentacleIntercept[p] - pentacleDenominator[p] * pentacleIntercept[i]) / det;
                cp.Y = (pentacleSlope[i] * pentacleIntercept[p] - pentacleSlope[p] * pentacleIntercept[i]) / det;
                pentaclePointList[(2 * i + 3) % 10] = cp;
            }

            if (_pointList == null) return;
            _pointList.Clear();
            foreach (Point point in pentaclePointList)
            {
                _pointList.Add(point);
            }
        }
    }
}
