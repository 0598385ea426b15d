using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// How requested image data is to be shaped.
    /// </summary>
    [Flags]
    public enum CacheOptions
    {
        None = 0,
        NoImage = 1,
        PreserveAspectRatio = 2,
        SquareScale = 4,
    }
}
