/*
 * Projects a flat outline as if it were swivelled and tilted in 3D, then draws it as a dotted
 * closed polyline. Each point is scaled from canvas pixels into a virtual view centred on
 * centerPoint. The shape's rotation is undone, then swivel and tilt are applied, and the rotation
 * is restored. The point is pushed 100 units from a camera and projected back to pixels,
 * overwriting the input array in place.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsThreeDUtil
    {
        public static void ThreeDTransformAndDraw(Point3D[] point3DArray, Point centerPoint, double rotateAngle, double swivelAngle, double tiltAngle, double canvasWidth, double canvasHeight, DrawingContext drawingContext)
        {
            // A camera with a 40° vertical field of view (twice tan 20°) at distance 100 sees a
            // plane about 72.8 units high. Its width follows the canvas aspect ratio, so one view
            // unit spans the same number of pixels on both axes.
            double aspectRatio = canvasWidth / canvasHeight;

            double viewAngle = Math.Tan(20 * Math.PI / 180) * 2;

            double viewWidth = 100 * viewAngle * aspectRatio;

            double viewHeight = 100 * viewAngle;

            // Centre in view units; every rotation below pivots about this point.
            double preX = centerPoint.X / canvasWidth * viewWidth;
            double preY = centerPoint.Y / canvasHeight * viewHeight;

            // Degrees to radians. rotateAngle is negated, so the first turn (by −rotateAngle)
            // applies +RotateAngle and the last turn removes it again. Swivel and tilt are
            // therefore applied in the shape's own frame.
            rotateAngle = -rotateAngle / 180 * Math.PI;
            swivelAngle = swivelAngle / 180 * Math.PI;
            tiltAngle = tiltAngle / 180 * Math.PI;
            for (int i = 0; i < point3DArray.Length; i++)
            {
                double preC = point3DArray[i].X / canvasWidth * viewWidth;
                double preD =point3DArray[i].Y / canvasHeight * viewHeight;

                double preZ = 0;
                double preXandC = preC - preX;
                double preYandD = preD - preY;
                double tempZ = 0;

                double tempX = preXandC * Math.Cos(-rotateAngle) - preYandD * Math.Sin(-rotateAngle);
                double tempY = preXandC * Math.Sin(-rotateAngle) + preYandD * Math.Cos(-rotateAngle);
                tempZ = preZ;
                preXandC = tempX;
                preYandD = tempY;
                preZ = tempZ;

                // Swivel turns about the vertical axis, mixing x with depth; tilt then turns about
                // the horizontal axis, mixing y with depth.
                double tempXAndC = preXandC * Math.Cos(swivelAngle) - preZ * Math.Sin(swivelAngle);
                double tempYAndD = preYandD;
                double tempZAndZ = preXandC * Math.Sin(swivelAngle) + preZ * Math.Cos(swivelAngle);

                preXandC = tempXAndC;
                preYandD = tempYAndD * Math.Cos(tiltAngle) - tempZAndZ * Math.Sin(tiltAngle);
                preZ = tempYAndD * Math.Sin(tiltAngle) + tempZAndZ * Math.Cos(tiltAngle);

                tempX = preXandC * Math.Cos(rotateAngle) - preYandD * Math.Sin(rotateAngle);
                tempY = preXandC * Math.Sin(rotateAngle) + preYandD * Math.Cos(rotateAngle);
                tempZ = preZ;
                preXandC = tempX;
                preYandD = tempY;
                preZ = tempZ;

                // The camera sits 100 units away, so flat points end at z = −100. With both angles
                // zero, x becomes −x / −100 × 100 = x, and each point returns to its own position.
                preZ = preZ - 100;

                preXandC = -1 * preXandC / preZ * 100 + preX;
                preYandD = -1 * preYandD / preZ * 100 + preY;
                // canvasWidth / viewWidth equals canvasHeight / viewHeight, so this single factor
                // converts both axes back to pixels.
                double totalAspectRatio = canvasWidth / viewWidth;
             
                point3DArray[i] = new Point3D(preXandC * totalAspectRatio, preYandD * totalAspectRatio, 0);
            }

            // Starting from the last point closes the outline: each step draws a segment from the
            // previous point, giving N segments for N points. The array needs at least one point.
            Point3D point = point3DArray[point3DArray.Length - 1];

            foreach (Point3D point3D in point3DArray)
            {
                Pen pen = GetThreeDPen();
                drawingContext.DrawLine(pen, new Point(point.X, point.Y), new Point(point3D.X, point3D.Y));
                point = point3D;
            }
        }

        /// <summary>
        /// Builds a new opaque green, 2-unit-wide, dotted pen on each call, so every segment gets
        /// its own pen.
        /// </summary>
        public static Pen GetThreeDPen()
        {
            Pen pen = new Pen(new SolidColorBrush(Color.FromArgb(255, 0, 255, 0)), 2);
            pen.DashStyle = DashStyles.Dot;
            return pen;
        }
    }
}
