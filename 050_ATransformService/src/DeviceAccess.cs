/*
 * Wraps a native device access object and exposes its device writers as a managed list. Either
 * constructor creates the list, builds the native wrapper (new or around a given native pointer),
 * starts it with this object, then calls Enumerate. StateChanged reaches subscribers through
 * OnStateChanged. Disposal disposes every listed writer, clears the list, then ends and frees the
 * native wrapper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public partial class DeviceAccess : IExportDeviceAccess
{
    public unsafe DeviceAccess()
    {
        // The list is created before start and Enumerate run, so it already exists when they run.
        _deviceWriters = new List<IExportDeviceWriter>();
        CDeviceAccessWrp* memory = (CDeviceAccessWrp*)Module1.HeapAllocate(16);
        try
        {
            // If the allocation returns null, _deviceAccess stays null, and the start call that
            // follows then goes through a null pointer.
            _deviceAccess = memory != null ? memory->Construct() : null;
        }
        catch
        {
            Module1.delete(memory, 16);
            throw;
        }
        // Gives the native wrapper this managed object before any enumeration takes place.
        _deviceAccess->start(this);
        Enumerate();
        GC.KeepAlive(this);
    }

    public unsafe DeviceAccess(exporter.IDeviceAccess* deviceAccess)
    {
        _deviceWriters = new List<IExportDeviceWriter>();
        CDeviceAccessWrp* memory = (CDeviceAccessWrp*)Module1.HeapAllocate(16);
        try
        {
            _deviceAccess = memory != null ? memory->Construct(deviceAccess) : null;
        }
        catch
        {
            Module1.delete(memory, 16);
            throw;
        }
        _deviceAccess->start(this);
        Enumerate();
        GC.KeepAlive(this);
    }

    private unsafe void DisposeManaged()
    {
        IEnumerator<IExportDeviceWriter> enumerator = _deviceWriters.GetEnumerator();
        try
        {
            while (enumerator.MoveNext())
            {
                // The explicit cast requires every entry to be a DeviceWriter or null; null
                // entries are skipped.
                DeviceWriter d = (DeviceWriter)enumerator.Current;
                if (d != null)
                {
                    d.Dispose();
                }
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }

        _deviceWriters.Clear();
        CDeviceAccessWrp* p = _deviceAccess;
        if (p != null)
        {
            // end() is called before the memory is released, and the size passed to delete matches
            // the one used at allocation.
            p->end();
            Module1.delete(p, 16);
        }

        // Clearing the pointer makes a second dispose skip the native cleanup.
        _deviceAccess = null;
        GC.KeepAlive(this);
    }

    public virtual event EventHandler StateChanged;

    protected virtual void OnStateChanged(object sender, EventArgs e)
    {
        EventHandler handler = StateChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual IEnumerable<IExportDeviceWriter> DeviceWriters
    {
        get
        {
            return _deviceWriters;
        }
    }

    public virtual void OnStateChanged()
    {
        OnStateChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// With freeManaged false nothing is released; native cleanup happens only on the managed path.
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

    private unsafe CDeviceAccessWrp* _deviceAccess;
    private IList<IExportDeviceWriter> _deviceWriters;
}
