using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Fallback when a record check fails: reloads the settings file and tries again.
    /// </summary>
    public interface IRecordConfigHelper: IPublicInterface
    {
        /// <summary>
        /// CheckDbRecord failed and try to update record after reaing ini file again.
        /// </summary>
        bool UpdateRecord(DbFxRecord record);
    }
}
