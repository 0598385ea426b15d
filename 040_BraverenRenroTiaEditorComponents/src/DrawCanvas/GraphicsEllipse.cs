/*
 * Draws and hit-tests an ellipse inscribed in the rotatable box kept by GraphicsRectangleBase.
 * Draw recomputes the center and radii from the box corners on every call, draws under a rotation
 * of -ParR about that center, then hands over to the base Draw. Contains rebuilds the radii the
 * same way but uses the center as last stored.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsEllipse : GraphicsRectangleBase
    {
        private double radiusX;
        private double radiusY;
        public double RadiusX
        {
            get
            {
                return radiusX;
            }
            set
            {
                if (radiusX != value)
                {
                    radiusX = value;
                }
            }
        }

        public double RadiusY
        {
            get
            {
                return radiusY;
            }
            set
            {
                if (radiusY != value)
                {
                    radiusY = value;
                }
            }
        }

        public GraphicsEllipse(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        /// <summary>
        /// Restores a saved ellipse from its center, rotation and four corners, skipping the
        /// left/top/right/bottom layout of the other constructor.
        /// </summary>
        public GraphicsEllipse(Point center, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
            : base(width, height, lineWidth, objectColor, actualScale)
        {
            this.ParR = rotate;
            this.center = center;
            SetPoint(tlpt, trpt, brpt, blpt);
        }

        public override void Draw(DrawingContext drawingContext)
        {
            if (drawingContext == null)
            {
                throw new ArgumentNullException("drawingContext");
            }
            CalcResize();
            // The center is the plain midpoint of TLPt and BRPt. The radii instead come from the
            // corners after TransPoint, as half their X and Y distances.
            center = new Point((TLPt.X + BRPt.X) / 2, (TLPt.Y + BRPt.Y) / 2);

            Point tempLT = TransPoint(TLPt);
            Point tempRB = TransPoint(BRPt);

            radiusX = Math.Abs(tempLT.X - tempRB.X) / 2;
            radiusY = Math.Abs(tempLT.Y - tempRB.Y) / 2;
            // The radii are computed even when nothing is drawn, so RadiusX and RadiusY always
            // reflect the last Draw call.
            if (IsSelected && IsDraw(TLPt, BRPt))
            {
                RotateTransform rotateTransform = new RotateTransform(-ParR, center.X, center.Y);
                drawingContext.PushTransform(rotateTransform);

                drawingContext.DrawEllipse(null, m_graphicsBorderPen, center, radiusX, radiusY);
                drawingContext.Pop();
                base.Draw(drawingContext);
            }
        }

        /// <summary>
        /// Moves the point into the ellipse's own frame (offset from center, then TransPoint) and
        /// checks x²/rx² + y²/ry² ≤ 1. Example: radii 50 and 25 with offset (30, 10) give 0.36 +
        /// 0.16 = 0.52, so the point is inside.
        /// </summary>
        public override bool Contains(Point point)
        {
            Point tempLT = TransPoint(TLPt);
            Point tempRB = TransPoint(BRPt);

            double radiusx = Math.Abs(tempLT.X - tempRB.X) / 2;
            double radiusy = Math.Abs(tempLT.Y - tempRB.Y) / 2;

            point.X = point.X - center.X;
            point.Y = point.Y - center.Y;
            point = TransPoint(point);
            if (Math.Pow(point.X, 2) / Math.Pow(radiusx, 2) + Math.Pow(point.Y, 2) / Math.Pow(radiusy, 2) <= 1)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only canvasW and canvasH are written here, not canvasWidth and canvasHeight.
        /// </summary>
        public void SetParam(Point center, double rotate, double width, double height, double lineWidth, 
            Color objectColor, double actualScale,
            Point tlpt, Point trpt, Point brpt, Point blpt)
        {
            this.graphicsLineWidth = lineWidth;
            this.graphicsObjectColor = objectColor;
            this.graphicsActualScale = actualScale;

            this.ParR = rotate;
            this.center = center;

            this.canvasW = width;
            this.canvasH = height;

            this.SetPoint(tlpt, trpt, brpt, blpt);
        }
    }
}
