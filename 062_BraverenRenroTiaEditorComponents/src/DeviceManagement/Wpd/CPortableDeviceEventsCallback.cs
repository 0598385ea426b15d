using System;
using PortableDeviceApiLib;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd
{
    /// <summary>
    /// Event sink of a portable device: every event of the device's objects is told as
    /// ObjectChanged.
    /// </summary>
    public class CPortableDeviceEventsCallback : IPortableDeviceEventCallback
    {
        public event EventHandler ObjectChanged;

        public void OnEvent(IPortableDeviceValues eventParameters)
        {
            EventHandler handler = ObjectChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
