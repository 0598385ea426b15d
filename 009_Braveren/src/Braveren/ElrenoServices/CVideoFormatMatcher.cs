namespace Braveren.ElrenoServices
{
  /// <summary>
  /// Completes a format of which only some values are known (for example a clip's pixel size).
  /// </summary>
  public class CVideoFormatMatcher : IVideoFormatMatcher
  {
    public CVideoFormatMatcher()
    {
    }

    // Pixel sizes whose pixels are not square: width, height, pixel aspect.
    private static readonly double[,] _nonSquarePixelSizes = new double[,]
    {
      { 720, 576, 16.0 / 15.0 },
      { 720, 480, 8.0 / 9.0 },
      { 1440, 1080, 4.0 / 3.0 },
      { 960, 720, 4.0 / 3.0 },
    };

    /// <summary>
    /// Fills an unknown pixel aspect from the standard format of the same pixel size; any other
    /// size has square pixels. False when the pixel size itself is not known.
    /// </summary>
    public bool DeduceVideoFormat(VideoFormat videoFormat, out VideoFormat deducedVideoFormat)
    {
      deducedVideoFormat = videoFormat;
      if (!videoFormat.PixelX.HasValue || !videoFormat.PixelY.HasValue)
        return false;

      if (!deducedVideoFormat.PixelAspect.HasValue)
      {
        for (int i = 0; i < _nonSquarePixelSizes.GetLength(0); ++i)
        {
          if (_nonSquarePixelSizes[i, 0] == videoFormat.PixelX.Value && _nonSquarePixelSizes[i, 1] == videoFormat.PixelY.Value)
            deducedVideoFormat.PixelAspect = _nonSquarePixelSizes[i, 2];
        }
      }
      if (!deducedVideoFormat.PixelAspect.HasValue)
        deducedVideoFormat.PixelAspect = 1.0;
      return true;
    }

    /// <summary>
    /// A still image has square pixels and no fields, unless the format says otherwise.
    /// </summary>
    public bool DeduceImageFormat(VideoFormat imageFormat, out VideoFormat deducedVideoFormat)
    {
      deducedVideoFormat = imageFormat;
      if (!imageFormat.PixelX.HasValue || !imageFormat.PixelY.HasValue)
        return false;

      if (!deducedVideoFormat.PixelAspect.HasValue)
        deducedVideoFormat.PixelAspect = 1.0;
      if (!deducedVideoFormat.InterlacedType.HasValue)
        deducedVideoFormat.InterlacedType = InterlacedType.Progressive;
      return true;
    }
  }
}
