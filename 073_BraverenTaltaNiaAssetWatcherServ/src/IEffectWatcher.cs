/*
 * An asset watcher over effect records that can be held off for a given number of milliseconds,
 * reloaded or reset, and that reads and updates those records.
 */
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public interface IEffectWatcher : IAssetWatcher
    {
        void SuspendWatcherHoldoff(uint suspensionTimeInMilliseconds);
        void ReLoadEffects();
        void ResetEffects();

        IEnumerable<IDbObject> GetDbFxRecords();
        void UpdateDbFxRecord(DbRecord fxRecord);
        bool IsInitialUpdateCompleted { get; }
    }
}
