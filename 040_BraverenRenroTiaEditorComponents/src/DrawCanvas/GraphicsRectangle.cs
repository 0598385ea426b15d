/*
 * Rectangle shape for GraphicsUnique whose outline is just its four corner points.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.ElromexTools;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Util.DrawCanvas
{
    public class GraphicsRectangle : GraphicsUnique
    {
        public GraphicsRectangle(double left, double top, double right, 
            double bottom, double width, double height,double lineWidth, Color objectColor, double actualScale)
            : base(left, top, right, bottom,width,height,lineWidth,objectColor,actualScale)
        {
        }

        /// <summary>
        /// Starts from an empty point list and the given rotation, with the four corners already
        /// known.
        /// </summary>
        public GraphicsRectangle(Point topleft, Point topright, Point bottomright, Point bottomleft,
             double width, double height, double lineWidth, Color objectColor, double actualScale, double rotate)
            : base(new List<Point>(), rotate, width, height, lineWidth, objectColor, actualScale,
                topleft, topright, bottomright, bottomleft)
        {
        }

        protected override void RefreshPointList()
        {
            // Copies TLPt, TRPt, BRPt and BLPt in order around the outline, without TransPoint or
            // TransPoint2, so the stored corners are used as they are.
            _pointList.Clear();
            _pointList.Add(TLPt);
            _pointList.Add(TRPt);
            _pointList.Add(BRPt);
            _pointList.Add(BLPt);
        }

    }
}
