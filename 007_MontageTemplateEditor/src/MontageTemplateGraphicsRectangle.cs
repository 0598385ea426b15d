/*
 * A rectangle shape for the montage drawing canvas that also carries swivel and tilt angles. It
 * draws like the base rectangle and, when either angle is not zero, hands its corner points to the
 * shared 3D helper to draw the rotated shape as well.
 */
using System.Windows.Media;
using System.Windows;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows.Media.Media3D;


namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsRectangle : GraphicsRectangle, IMontageTemplateGraphicsThreeD
    {
        /// <summary>
        /// Builds the rectangle from its edges; the other constructor takes four corners and a
        /// rotation.
        /// </summary>
        public MontageTemplateGraphicsRectangle(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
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

        public MontageTemplateGraphicsRectangle(Point topleft, Point topright, Point bottomright, Point bottomleft, double width, double height, double lineWidth, Color objectColor, double actualScale, double rotate)
            : base(topleft, topright, bottomright, bottomleft, width, height, lineWidth, objectColor, actualScale, rotate)
        {
        }

        public override void Draw(DrawingContext drawingContext)
        {
            base.Draw(drawingContext);

            // A flat shape, with both angles at zero, draws only the base outline.
            if (SwivelAngle != 0 || TiltAngle != 0)
            {
                // The outline points are lifted into 3D at z = 0, then transformed using the
                // center, the planar rotation, both 3D angles and the canvas size.
                Point3D[] polylinePoint = new Point3D[_pointList.Count];
                for (int i = 0; i < _pointList.Count; i++)
                {
                    polylinePoint[i] = new Point3D(_pointList[i].X, _pointList[i].Y, 0);
                }

                MontageTemplateGraphicsThreeDUtil.ThreeDTransformAndDraw(polylinePoint, Center, RotateAngle, SwivelAngle, TiltAngle, canvasWidth, canvasHeight, drawingContext);
            }
        }

        public override GraphicsStyle GraphicsStyleValue
        {
            get { return GraphicsStyle.Rectangle; }
        }
    }
}
