/*
 * Adapts the shared curve graphic for the montage template editor. Both constructors pass every
 * argument unchanged to the base curve, and the only added behaviour is reporting the open drawing
 * style.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    class MonatageTemplateGraphicsCurve : GraphicsCurve
    {
        public MonatageTemplateGraphicsCurve(Point start, Point end, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(start, end, width, height, lineWidth, objectColor, actualScale)
        {
        }

        public MonatageTemplateGraphicsCurve(Point start, Point end, Point ctlPoint, Point tanStartPts, Point tanEndPts, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(start, end, ctlPoint, tanStartPts, tanEndPts, width, height, lineWidth, objectColor, actualScale)
        {
        }

        /// <summary>
        /// Returns Open no matter what the points are, so every curve built here reports the same
        /// style.
        /// </summary>
        public override GraphicsStyle GraphicsStyleValue
        {
            get
            {
                return GraphicsStyle.Open;
            }
        }
    }
}
