/*
 * Adapts the shared straight line for the montage template editor; it has no swivel or tilt
 * preview and only fixes the reported drawing style to Open.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public class MontageTemplateGraphicsLine : GraphicsLine
    {
        public MontageTemplateGraphicsLine(Point start, Point end, double width, double height, double lineWidth, Color objectColor, double actualScale) : base(start, end, width, height, lineWidth, objectColor, actualScale)
        {
        }

        /// <summary>
        /// Returns Open no matter what the endpoints are.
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
