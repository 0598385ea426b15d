/*
 * Wraps one native device writer and takes ownership of it. Methods forward eject, reload, image
 * writing, folder writing, mount checks and erasing to the native writer. Progress, error,
 * end-of-export and state notices come in through the public On... methods and are raised as
 * events with this writer as sender. Write and erase operations pass this object as their last
 * argument. Disposal first releases the notifier, then ends and frees the native writer.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public partial class DeviceWriter : IExportDeviceWriter, IDVDExportProgress
{
    /// <summary>
    /// Stores the given native pointer, which DisposeManaged later ends and deletes, then sets up
    /// the notifier.
    /// </summary>
    public unsafe DeviceWriter(CDeviceWriterWrp* deviceWriter)
    {
        _deviceWriter = deviceWriter;
        _notifier = null;
        InitNotifier();
    }

    private void DisposeManaged()
    {
        // The notifier is released before the native writer is ended.
        ReleaseNotifier();

        unsafe
        {
            CDeviceWriterWrp* p = _deviceWriter;
            if (p != null)
            {
                // end() precedes delete, and the size matches the native block size used elsewhere
                // in this program.
                p->end();
                Module1.delete(p, 16);
            }

            // After disposal the null pointer makes ToString return null.
            _deviceWriter = null;
        }

        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool Eject()
    {
        bool succeeded;
        unsafe
        {
            // Eject reports false only for a negative native result.
            if (_deviceWriter->Eject() < 0)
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
    public virtual bool Load()
    {
        bool succeeded;
        unsafe
        {
            // Load maps to the native Reload call; a negative result gives false.
            if (_deviceWriter->Reload() < 0)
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
    public virtual bool WriteImage(string imageFile, [MarshalAs(UnmanagedType.U1)] bool eject)
    {
        // The path is passed as a BSTR.
        IntPtr tStringPtr = Marshal.StringToBSTR(imageFile);

        unsafe
        {
            ushort* nativeStyle = (ushort*)tStringPtr.ToPointer();
            int hr = _deviceWriter->WriteImage(nativeStyle, eject, this);
            // The BSTR is freed before the result is checked, so it is released even when the
            // method then throws.
            Marshal.FreeBSTR(tStringPtr);

            // Failure throws instead of returning false. A false return means success with a
            // non-zero code: hr of 0 gives true, hr of 1 gives false.
            if (hr < 0)
            {
                throw new Exception("Cannot write image");
            }

            GC.KeepAlive(this);
            return hr == 0;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool WriteFolder(string location, string discName, [MarshalAs(UnmanagedType.U1)] bool eject)
    {
        unsafe
        {
            // Both strings become BSTRs freed after the call. The result follows the same rule as
            // WriteImage: negative throws, 0 gives true, and a positive code gives false.
            IntPtr tLocationPointer = Marshal.StringToBSTR(location);
            ushort* tLocation = (ushort*)tLocationPointer.ToPointer();
            IntPtr tDiscNamePointer = Marshal.StringToBSTR(discName);
            ushort* tDiscName = (ushort*)tDiscNamePointer.ToPointer();
            int hr = _deviceWriter->WriteFolder(tLocation, tDiscName, eject, this);
            Marshal.FreeBSTR(tLocationPointer);
            Marshal.FreeBSTR(tDiscNamePointer);

            if (hr < 0)
            {
                throw new Exception("Cannot write folder");
            }

            GC.KeepAlive(this);
            return hr == 0;
        }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsMediaMounted()
    {
        bool succeeded;
        unsafe
        {
            // Any non-negative result, including positive codes, is reported as mounted.
            if (_deviceWriter->IsMediaMounted() < 0)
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

    public virtual void EraseMedia([MarshalAs(UnmanagedType.U1)] bool fastErase)
    {
        unsafe
        {
            // Erasing reports failure only by throwing; on success nothing is returned.
            if (_deviceWriter->EraseMedia(fastErase, this) < 0)
            {
                throw new Exception("Cannot EraseMedia");
            }
        }

        GC.KeepAlive(this);
    }

    public override string ToString()
    {
        unsafe
        {
            // A disposed writer returns null instead of calling GetName on a freed native object.
            if (_deviceWriter == null)
            {
                return null;
            }
            else
            {
                return GetName();
            }
        }
    }

    /// <summary>
    /// The public On... methods raise their events with this writer as sender; each protected
    /// overload copies the handler before invoking it.
    /// </summary>
    public virtual void OnUpdate(UpdateEventArgs args)
    {
        OnUpdate(this, args);
    }

    protected virtual void OnUpdate(object sender, UpdateEventArgs e)
    {
        EventHandler<UpdateEventArgs> handler = Update;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual void OnDisplayError(DisplayErrorEventArgs args)
    {
        OnDisplayError(this, args);
    }

    protected virtual void OnDisplayError(object sender, DisplayErrorEventArgs e)
    {
        EventHandler<DisplayErrorEventArgs> handler = DisplayError;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual void OnExportEnded(ExportEndedEventArgs args)
    {
        OnExportEnded(this, args);
    }

    protected virtual void OnExportEnded(object sender, ExportEndedEventArgs e)
    {
        EventHandler<ExportEndedEventArgs> handler = ExportEnded;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual void OnStateChanged()
    {
        OnStateChanged(this, EventArgs.Empty);
    }

    protected virtual void OnStateChanged(object sender, EventArgs e)
    {
        EventHandler handler = StateChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }

    public virtual event EventHandler<UpdateEventArgs> Update;

    public virtual event EventHandler<DisplayErrorEventArgs> DisplayError;

    public virtual event EventHandler<ExportEndedEventArgs> ExportEnded;

    public virtual event EventHandler StateChanged;

    /// <summary>
    /// Only the managed path frees the notifier and the native writer.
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

    /// <summary>
    /// Owned native writer; it is null after disposal.
    /// </summary>
    private unsafe CDeviceWriterWrp* _deviceWriter;
    /// <summary>
    /// Native notifier set up by InitNotifier and released by ReleaseNotifier before the writer is
    /// freed.
    /// </summary>
    private unsafe NativeLongBlock24B* _notifier;
}
