/*
 * Holds one alignment guide line as its start point, end point and the brush type to draw it with,
 * all set together by the constructor.
 */
using System.Windows;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    public struct AlignLineInfo
    {
        public Point StartPoint;
        public Point EndPoint;
        public AlignLineBrushType BrushType;
        public AlignLineInfo(Point startPoint, Point endPoint, AlignLineBrushType brushType)
        {
            this.StartPoint = startPoint;
            this.EndPoint = endPoint;
            this.BrushType = brushType;
        }
    }
}
