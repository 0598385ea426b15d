/*
 * Writes folder watcher trace lines to the AssetWatcher debug channel, prefixed "FolderWatcher: ".
 */
namespace Braveren.TaltaNia.AssetWatcherService
{
    class Dbg
    {
        internal static void FWTrace(string msg)
        {
            AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "FolderWatcher: " + msg + "\n");
        }
    }
}
