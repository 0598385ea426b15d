/*
 * Rebuilds the writer list from the native access. Existing DeviceWriter wrappers are disposed and
 * the list is cleared. Then a new DeviceWriter is made for each non-null native writer pointer,
 * and OnStateChanged reports the new state.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

/// <summary>
/// The writer list: one DeviceWriter for each writer the native access reports.
/// </summary>
public partial class DeviceAccess
{
    public virtual void Enumerate()
    {
        unsafe
        {
            // Every entry is cast to DeviceWriter, so the list must hold only that type. Each
            // wrapper is disposed before Clear drops it.
            foreach (IExportDeviceWriter writer in _deviceWriters)
                ((DeviceWriter)writer).Dispose();
            _deviceWriters.Clear();
            // With no native access the count is 0, and the list ends empty.
            int count = _deviceAccess == null ? 0 : _deviceAccess->GetCount();
            for (int i = 0; i < count; i++)
            {
                CDeviceWriterWrp* writer = _deviceAccess->GetWriter(i);
                if (writer != null)
                    _deviceWriters.Add(new DeviceWriter(writer));
            }
        }
        OnStateChanged();
        // Keeps this object reachable until the native calls above have finished.
        GC.KeepAlive(this);
    }
}
