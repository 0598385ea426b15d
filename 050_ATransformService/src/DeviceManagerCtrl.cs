using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public partial class DeviceManagerCtrl : IDeviceManagerControl
{
    /// <summary>
    /// The wrapper is built around the supplied native control; if construction throws, its memory
    /// is freed before rethrowing.
    /// </summary>
    /// <summary>
    /// The export module manager's control: the native wrapper creates the device manager itself.
    /// </summary>
    public unsafe DeviceManagerCtrl() : this(null)
    {
    }

    public unsafe DeviceManagerCtrl(exporter.IDeviceManagerCtrl* control)
    {
        CDeviceManagerControlWrp* memory = (CDeviceManagerControlWrp*)Module1.HeapAllocate(8);
        try
        {
            _deviceManager = memory != null ? memory->Construct(control) : null;
        }
        catch
        {
            Module1.delete(memory, 8);
            throw;
        }

        GC.KeepAlive(this);
    }

    private unsafe void DisposeManaged()
    {
        CDeviceManagerControlWrp* p = _deviceManager;
        if (p != null)
        {
            // Stops the native manager before freeing it; the pointer is then cleared so repeated
            // dispose does nothing.
            p->stop();
            Module1.delete(p, 8);
        }

        _deviceManager = null;
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Rescan()
    {
        bool value0;
        unsafe
        {
            // Any non-negative scan result counts as success.
            if (_deviceManager->Scan() < 0)
            {
                value0 = false;
            }
            else
            {
                value0 = true;
            }
        }

        GC.KeepAlive(this);
        return value0 != false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool NotifyDeviceChanged(NotifyReason eReason, string devicePath)
    {
        // The path is copied to unmanaged memory as a null-terminated UTF-16 string and freed
        // right after the native call.
        IntPtr tPointer = Marshal.StringToHGlobalUni(devicePath);
        int value0;
        unsafe
        {
            value0 = _deviceManager->NotifyDevice(eReason, (ushort*)tPointer.ToPointer());
        }

        Marshal.FreeHGlobal(tPointer);
        GC.KeepAlive(this);

        bool value1;
        if (value0 < 0)
        {
            value1 = false;
        }
        else
        {
            value1 = true;
        }

        return value1 != false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool NotifyMediaChanged(NotifyReason eReason, string devicePath)
    {
        // Same marshalling as the device notice; only the native entry point differs.
        IntPtr tPointer = Marshal.StringToHGlobalUni(devicePath);
        int value0;
        unsafe
        {
            value0 = _deviceManager->NotifyMedia(eReason, (ushort*)tPointer.ToPointer());
        }

        Marshal.FreeHGlobal(tPointer);
        GC.KeepAlive(this);

        bool value1;
        if (value0 < 0)
        {
            value1 = false;
        }
        else
        {
            value1 = true;
        }

        return value1 != false;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool freeManaged)
    {
        if (freeManaged)
        {
            DisposeManaged();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private unsafe CDeviceManagerControlWrp* _deviceManager;
}
