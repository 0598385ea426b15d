using System;

namespace Braveren.TaltaNia
{
  /// <summary>
  /// Combinable flags; None, 0, requests a plain thumbnail with no option set.
  /// </summary>
  [Flags]
  public enum ThumbnailRequestOptions
  {
    None = 0,
    Asynchronous = 1 << 0,
    NoCaching = 1 << 1,
    NoMemCaching = 1 << 2,
    HighPriority = 1 << 3,
    GetCachedOnly = 1 << 4,
    TransientFile = 1 << 5,
    TransientFileOnly = 1 << 6,
    // Hands on the samples that are ready so far instead of waiting for the whole range.
    REQUEST_PARTIAL = 1 << 7,
    SquarePixels = 1 << 8,
    SquareScalePixels = 1 << 9,
    ExtendedIcon = 1 << 10,
    NoAspectCorrection = 1 << 11,
    NoAspectCorrectionIncreasingHeight = 1 << 12,
    Cache = 1 << 13
  }
}
