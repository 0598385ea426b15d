using System.Windows;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The frame of a picture-in-picture clip on the canvas: its centre, its shown size and the
    /// size of the whole source picture.
    /// </summary>
    public class PipRectParam
    {
        public Point CenterPoint;
        public double Width;
        public double Height;
        public double OrigionWidth;
        public double OrigionHeight;

        public PipRectParam()
        {
        }

        public PipRectParam(PipRectParam other)
        {
            CenterPoint = other.CenterPoint;
            Width = other.Width;
            Height = other.Height;
            OrigionWidth = other.OrigionWidth;
            OrigionHeight = other.OrigionHeight;
        }
    }
}
