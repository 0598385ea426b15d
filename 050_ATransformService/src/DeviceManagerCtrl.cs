/*
 * Wraps a native device manager control and turns its status codes into booleans. Construction
 * wraps either a given native control or null, freeing the block if construction throws. Rescan
 * and the two notification methods each make one native call and report success when the result is
 * not negative. Disposal stops the native wrapper and frees it.
 */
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
        // The block size used here is the same one passed to delete in the catch block and in
        // DisposeManaged.
        CDeviceManagerControlWrp* memory = (CDeviceManagerControlWrp*)Module1.HeapAllocate(8);
        try
        {
            // A null allocation leaves _deviceManager null; the default constructor passes a null
            // control into Construct.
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
            // stop() runs before the memory is freed; the pointer is then cleared so repeated
            // disposal does nothing.
            p->stop();
            Module1.delete(p, 8);
        }

        _deviceManager = null;
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Rescan()
    {
        bool succeeded;
        unsafe
        {
            // Only negative codes count as failure, so positive informational results such as 1
            // still return true.
            if (_deviceManager->Scan() < 0)
            {
                succeeded = false;
            }
            else
            {
                succeeded = true;
            }
        }

        GC.KeepAlive(this);
        return succeeded != false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool NotifyDeviceChanged(NotifyReason eReason, string devicePath)
    {
        // The path is copied to unmanaged UTF-16 memory for the native call. A null path gives a
        // zero pointer.
        IntPtr tPointer = Marshal.StringToHGlobalUni(devicePath);
        int hr;
        unsafe
        {
            hr = _deviceManager->NotifyDevice(eReason, (ushort*)tPointer.ToPointer());
        }

        // The copy is freed right after the native call returns, so the native side must not keep
        // the pointer.
        Marshal.FreeHGlobal(tPointer);
        GC.KeepAlive(this);

        bool succeeded;
        // Example: hr of 0 or 1 gives true, and any negative hr gives false.
        if (hr < 0)
        {
            succeeded = false;
        }
        else
        {
            succeeded = true;
        }

        return succeeded != false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool NotifyMediaChanged(NotifyReason eReason, string devicePath)
    {
        IntPtr tPointer = Marshal.StringToHGlobalUni(devicePath);
        int hr;
        unsafe
        {
            hr = _deviceManager->NotifyMedia(eReason, (ushort*)tPointer.ToPointer());
        }

        Marshal.FreeHGlobal(tPointer);
        GC.KeepAlive(this);

        bool succeeded;
        if (hr < 0)
        {
            succeeded = false;
        }
        else
        {
            succeeded = true;
        }

        return succeeded != false;
    }

    /// <summary>
    /// Only the managed path releases the native control; a false argument does nothing.
    /// </summary>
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
