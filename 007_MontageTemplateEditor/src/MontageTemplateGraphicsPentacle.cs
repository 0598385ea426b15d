/*
 * Draws a pentacle that can also show a perspective preview. The base class draws the flat figure.
 * When swivel or tilt is nonzero, Draw copies the outline vertices into 3D at depth zero and hands
 * them, with Center and RotateAngle, to MontageTemplateGraphicsThreeDUtil, which draws the
 * projected outline dotted.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsPentacle : GraphicsPentacle, IMontageTemplateGraphicsThreeD
    {
        public MontageTemplateGraphicsPentacle(double left, double top, double right, double bottom, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(left, top, right, bottom, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public MontageTemplateGraphicsPentacle(List<Point> pl, double rotate, double width, double height, double lineWidth, Color objectColor, double actualScale, Point tlpt, Point trpt, Point brpt, Point blpt) : base(pl, rotate, width, height, lineWidth, objectColor, actualScale, tlpt, trpt, brpt, blpt)
        {
        }

        /// <summary>
        /// Degrees; read only by Draw, where a nonzero value, together with TiltAngle, turns on the
        /// overlay.
        /// </summary>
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

            // With both angles zero the projection would change nothing, so nothing extra is
            // drawn.
            if (SwivelAngle != 0 || TiltAngle != 0)
            {
                // The vertices are connected in list order, with the last joined back to the
                // first, so the projected figure follows the same path as _pointList.
                Point3D[] point3DArray = new Point3D[_pointList.Count];
                for (int i = 0; i < _pointList.Count; i++)
                {
                    point3DArray[i] = new Point3D(_pointList[i].X, _pointList[i].Y, 0);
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
