/*
 * Controls a thumbnail creator: start with an interval in seconds, suspend, shut down.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public interface IDbThumbnailCreator : IPublicInterface
    {
        void Start(int updateIntervalSec);
        void Suspend();
        void ShutDown();
    }
}
