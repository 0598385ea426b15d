namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook
{
    /// <summary>
    /// The event codes a WM_DEVICECHANGE message carries in its wParam.
    /// </summary>
    public enum DbtHookAction
    {
        DeviceArrival = 0x8000,
        DeviceQueryRemove = 0x8001,
        DeviceRemovePending = 0x8003,
        DeviceRemoveComplete = 0x8004,

        // A removal is reported to the detectors once it is complete.
        DeviceRemove = DeviceRemoveComplete,

        // The Win32 names of the same codes.
        DBT_DEVICEARRIVAL = DeviceArrival,
        DBT_DEVICEREMOVECOMPLETE = DeviceRemoveComplete
    }
}
