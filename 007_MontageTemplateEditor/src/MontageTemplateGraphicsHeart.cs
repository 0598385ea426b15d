/*
 * Draws a heart that can also show a perspective preview. After the base draws the flat heart, a
 * nonzero swivel or tilt makes Draw rebuild the outline as two cubic Bézier curves. Both curves
 * run between _pointList[0] and _pointList[1]; one uses control points 2 and 3, the other 4 and 5.
 * The sampled outline goes to MontageTemplateGraphicsThreeDUtil, which draws it as a dotted
 * projection over the flat shape.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.RenroTia.ElromexTools;

namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsHeart : GraphicsHeart, IMontageTemplateGraphicsThreeD
    {
        public MontageTemplateGraphicsHeart(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public MontageTemplateGraphicsHeart(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt) : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        public double SwivelAngle
        {
            get;
            set;
        }

        public double TiltAngle
        {
            get;
            set;
        }

        public override void Draw(DrawingContext drawingContext)
        {
            base.Draw(drawingContext);

            if (SwivelAngle != 0 || TiltAngle != 0)
            {
                Point3D[] point3DArray = new Point3D[_pointList.Count];
                for (int i = 0; i < _pointList.Count; i++)
                {
                    point3DArray[i] = new Point3D(_pointList[i].X, _pointList[i].Y, 0);
                }

                List<Point3D> curvePointList = new List<Point3D>();
                // 101 samples, from t = 0 to t = 1, trace the first side from point 0 to point 1.
                // _pointList must hold at least six points.
                for (int i = 0; i <= 100; i++)
                {
                    double t = i * 1.0 / 100;
                    Point point = GraphicsHelper.GetCubicBezierPoint(_pointList[0], _pointList[2], _pointList[3], _pointList[1], t);
                    curvePointList.Add(new Point3D(point.X, point.Y, 0));
                }

                // The second side is walked backwards from t = 1 to t = 0. The list therefore
                // continues from point 1 back to point 0, giving one loop of 202 points instead of
                // two strokes that cross back.
                for (int i = 100; i >= 0; i--)
                {
                    double t = i * 1.0 / 100;
                    Point point = GraphicsHelper.GetCubicBezierPoint(_pointList[0], _pointList[4], _pointList[5], _pointList[1], t);
                    curvePointList.Add(new Point3D(point.X, point.Y, 0));
                }

                // The sampled curve, not the raw vertex array, is what gets projected, so the
                // preview follows the rounded outline.
                MontageTemplateGraphicsThreeDUtil.ThreeDTransformAndDraw(curvePointList.ToArray(), Center, RotateAngle, SwivelAngle, TiltAngle, canvasWidth, canvasHeight, drawingContext);
            }
        }

        public override GraphicsStyle GraphicsStyleValue
        {
            get
            {
                return GraphicsStyle.Open;
            }
        }
    }
}
