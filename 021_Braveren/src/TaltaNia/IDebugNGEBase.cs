using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// IVideEngine debugging service
    /// </summary>
    public interface IDebugNGEBase : IPublicInterface
    {
        /// <summary>
        /// Returns an array of VideoEngine NGE objects currently allocated that have not been finalized
        /// </summary>
        string[] GetUnfinalizedNativeObjects();

        /// <summary>
        /// Delegate to track changes to the number of currently outstanding native objects
        /// </summary>
        event EventHandler<NativeObjectCountChangedEventArgs> ObjectCountChanged;
    }
}
