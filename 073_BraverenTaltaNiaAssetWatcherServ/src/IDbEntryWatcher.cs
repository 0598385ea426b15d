/*
 * An asset watcher that also refreshes record status and reloads entries.
 */
namespace Braveren.TaltaNia.AssetWatcherService
{
    public interface IDbEntryWatcher : IAssetWatcher
    {
        void UpdateDbRecordStatus();
        void ReloadDbEntry();
    }
}
