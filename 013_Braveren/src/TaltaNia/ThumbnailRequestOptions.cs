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
    Cache = 1 << 13,
    // What an editor asks of the image: post effects applied, the target video format, the
    // item mask pasted in, the exact frame, the whole frame, the full size, an error image
    // when none can be made, a hint that the source is a still, high quality, a normalized
    // waveform sample range, and rendering by the remote renderer.
    ApplyPostEffects = 1 << 14,
    GetImageFromTargetVideoFormat = 1 << 15,
    PasteItemMask = 1 << 16,
    Exact = 1 << 17,
    FullFrame = 1 << 18,
    FullSize = 1 << 19,
    RequestErrorImage = 1 << 20,
    StillImageHint = 1 << 21,
    ThumbnailRequestQualityHigh = 1 << 22,
    tohSampleRangeNormalize = 1 << 23,
    remote = 1 << 24,
    exact = Exact,
    FullResolution = FullSize,
    UseMaximumSize = FullSize,
    hq = ThumbnailRequestQualityHigh
  }
}
