using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// How a data target wants its data made.
    /// </summary>
    [Flags]
    public enum CacheItemCreationHints
    {
        None = 0,
        /// <summary>The target waits for the data, so it is made before the request returns.</summary>
        Instant = 1,
    }
}
