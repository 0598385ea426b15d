namespace Braveren.AppFramework
{
    /// <summary>
    /// Describes the pixels a thumbnail generator hands to its target.
    /// </summary>
    public class ThumbnailBufferDescription
    {
        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public int BitsPerPixel { get; set; }

        public int Stride { get; set; }

        public int BufferSize { get; set; }

        /// <summary>The size of the picture the thumbnail was made from.</summary>
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }

        public float OriginalAspect { get; set; }
    }
}
