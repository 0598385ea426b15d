using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// How a DelayLoadedImage asks for its image; None, 0, is the plain load.
    /// </summary>
    [Flags]
    public enum DelayImageLoadOptions
    {
        None = 0,
    }
}
