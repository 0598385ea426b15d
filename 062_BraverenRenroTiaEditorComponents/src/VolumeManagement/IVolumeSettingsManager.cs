/*
 * Hooks that receive the VolumeManager on startup and on shutdown.
 */
namespace Braveren.RenroTia.EditorComponents.Import.VolumeManagement
{
    public interface IVolumeSettingsManager
    {
        void OnStartup(VolumeManager volumeManager);
        void OnShutdown(VolumeManager volumeManager);
    }
}
