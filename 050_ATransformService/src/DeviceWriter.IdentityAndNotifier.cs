using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// The writer's identity, its disc, the data write and the native notifier the writer reports
/// progress through.
/// </summary>
public partial class DeviceWriter
{
    public virtual string GetName()
    {
        string value;
        unsafe
        {
            value = _deviceWriter->GetName();
        }
        GC.KeepAlive(this);
        return value;
    }

    public virtual string GetPath()
    {
        string value;
        unsafe
        {
            value = _deviceWriter->GetPath();
        }
        GC.KeepAlive(this);
        return value;
    }

    public virtual long GetId()
    {
        long value;
        unsafe
        {
            value = _deviceWriter->GetId();
        }
        GC.KeepAlive(this);
        return value;
    }

    /// <summary>
    /// An empty info (Media_None) when the writer holds no disc.
    /// </summary>
    public virtual DriveMediaInfo GetMediaInfo()
    {
        DriveMediaInfo info = new DriveMediaInfo();
        unsafe
        {
            int mediaType;
            if (_deviceWriter->GetMediaInfo(out info.Size, out mediaType, out info.TypeName, out info.Capacity,
                out info.MarketingCapacity, out info.FreeSpace, out info.IsWritable, out info.IsErasable) < 0)
                info = new DriveMediaInfo();
            else
                info.DriveType = (DriveMediaType)mediaType;
        }
        GC.KeepAlive(this);
        return info;
    }

    /// <summary>
    /// Writes the files and folders as a data disc; the locations go to the native writer as one
    /// string, separated by '|'.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool WriteData(IList<string> locations, string discName, [MarshalAs(UnmanagedType.U1)] bool eject)
    {
        IntPtr tLocationsPointer = Marshal.StringToBSTR(string.Join("|", locations));
        IntPtr tDiscNamePointer = Marshal.StringToBSTR(discName);
        int hr;
        unsafe
        {
            hr = _deviceWriter->WriteData((ushort*)tLocationsPointer.ToPointer(), (ushort*)tDiscNamePointer.ToPointer(), eject, this);
        }
        Marshal.FreeBSTR(tLocationsPointer);
        Marshal.FreeBSTR(tDiscNamePointer);
        if (hr < 0)
        {
            throw new Exception("Cannot write data");
        }
        GC.KeepAlive(this);
        return hr == 0;
    }

    private void InitNotifier()
    {
        unsafe
        {
            _notifier = (NativeLongBlock24B*)Module1.HeapAllocate(24);
        }
    }

    private void ReleaseNotifier()
    {
        unsafe
        {
            if (_notifier != null)
                Module1.delete(_notifier, 24);
            _notifier = null;
        }
    }
}
