/*
 * Declares reasons for device notifications and a disposable contract to rescan and report changes
 * by device path.
 */
namespace Braveren.TaltaNia
{
    using System;

    public enum NotifyReason
    {
        None = 0,
        Mounted,
        Removed,
        Changed,
        Destroy
    }

    public interface IDeviceManagerControl : IDisposable
    {
        bool Rescan();

        bool NotifyDeviceChanged(NotifyReason eReason, string DevicePath);

        bool NotifyMediaChanged(NotifyReason eReason, string szDevicePath);
    }
}
