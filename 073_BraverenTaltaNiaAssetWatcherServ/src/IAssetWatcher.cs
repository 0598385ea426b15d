using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Lifecycle in the order the docs describe: Connect, then Start, then Stop; Remove also stops
    /// and disconnects.
    /// </summary>
    public interface IAssetWatcher
    {
        /// <summary>
        /// An event provided to receive notifications from an Asset Watcher.
        /// This can be used to display information to the UI layer for feedback to users.
        /// </summary>
        event EventHandler<AssetWatcherActivityEventArgs> Activity;

        /// <summary>
        /// Connects the asset watcher to the Asset Library database.
        /// </summary>
        /// <param name="dbAccess">The Asset Library's IAssetWatchDBAccess interface, which is used to get data base access.</param>
        void Connect(IAssetWatcherDBAccess dbAccess);

        /// <summary>
        /// Starts the asset watcher.
        /// </summary>
        /// <param name="startupMode">An AssetWatcherStartupMode value indicating how the watcher should perform its initial monitoring.</param>
        void Start(AssetWatcherStartupMode startupMode);

        /// <summary>
        /// Stops the asset watcher.
        /// </summary>
        void Stop();

        /// <summary>
        /// Shutsdown the asset watcher.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Removes the asset watcher, after first stopping and disconnecting it from the database.
        /// </summary>
        void Remove();

        /// <summary>
        /// Gets/Sets the name of the asset watcher.
        /// </summary>
        string Name { get; set;}
    }
}
