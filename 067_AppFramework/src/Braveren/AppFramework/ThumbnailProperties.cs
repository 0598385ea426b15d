namespace Braveren.AppFramework
{
    /// <summary>
    /// What a thumbnail is requested with from the thumbnail cache: its size, the position in the
    /// source and the marked range it is taken from.
    /// </summary>
    public class ThumbnailProperties
    {
        public ThumbnailProperties(int width, int height, bool keepAspect, double? markIn, double? markOut, bool squarePixels)
        {
            Width = width;
            Height = height;
            KeepAspect = keepAspect;
            MarkIn = markIn;
            MarkOut = markOut;
            SquarePixels = squarePixels;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool KeepAspect { get; private set; }

        public double? MarkIn { get; private set; }

        public double? MarkOut { get; private set; }

        public bool SquarePixels { get; private set; }

        /// <summary>Seconds into the source; null takes the source's own thumbnail position.</summary>
        public double? Position { get; set; }
    }
}
