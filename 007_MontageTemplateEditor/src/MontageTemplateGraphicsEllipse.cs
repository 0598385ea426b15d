/*
 * Draws an ellipse that can also show a perspective preview. The base class draws the flat
 * ellipse. When swivel or tilt is nonzero, Draw samples 200 points around the rotated ellipse from
 * Center, RadiusX, RadiusY and RotateAngle instead of reading a point list. It passes those points
 * to MontageTemplateGraphicsThreeDUtil, which projects them and joins them with a dotted pen.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsEllipse : GraphicsEllipse, IMontageTemplateGraphicsThreeD
    {
        public MontageTemplateGraphicsEllipse(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public MontageTemplateGraphicsEllipse(Point center, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt) : base(center, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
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
                // 200 samples form the closed polygon. The utility joins the last point back to
                // the first, so no repeated end point is added.
                Point3D[] point3DArray = new Point3D[200];

                // Negated rotation in radians. For example, RotateAngle 90 gives −π/2, so the
                // local point (RadiusX, 0) maps to (Center.X, Center.Y − RadiusX).
                double angle = -RotateAngle * Math.PI / 180;
                for (int i = 0; i < 200; i++)
                {
                    // Parametric angle advancing 2π/200 per sample; the two radii stretch the unit
                    // circle into the ellipse before it is rotated.
                    double angle2 = i * 2 * Math.PI / 200;
                    double x = RadiusX * Math.Cos(angle2);
                    double y = RadiusY * Math.Sin(angle2);
                    Point3D point;
                    // Point3D is a struct, so the copy is filled in and then written back into the
                    // array.
                    point = point3DArray[i];
                    point.X = x * Math.Cos(angle) - y * Math.Sin(angle) + Center.X;
                    point.Y = x * Math.Sin(angle) + y * Math.Cos(angle) + Center.Y;
                    point.Z = 0;
                    point3DArray[i] = point;
                }

                MontageTemplateGraphicsThreeDUtil.ThreeDTransformAndDraw(point3DArray, Center, RotateAngle, SwivelAngle, TiltAngle, canvasWidth, canvasHeight, drawingContext);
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
