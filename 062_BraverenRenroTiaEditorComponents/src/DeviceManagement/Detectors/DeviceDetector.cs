/*
 * Base class for detectors that publish the media devices of one DeviceType and announce changes
 * through two events. Subclasses attach to system notifications in Register and release them in
 * UnRegister, which Dispose calls.
 */
using System;
using System.Collections.Generic;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    public abstract class DeviceDetector : IDisposable
    {
        abstract public DeviceType DeviceType { get; }

        public event EventHandler DeviceChanged;
        public event EventHandler DeviceItemsChanged;

        abstract public IEnumerable<MediaDevice> GetDevices();
        abstract public void Register();
        abstract public void UnRegister();
        abstract public void Refresh ();

        /// <summary>
        /// These parameters let the method be attached directly as an event handler, but both are
        /// ignored: the event always carries this detector and EventArgs.Empty.
        /// </summary>
        protected void RaiseDeviceChanged(object sevder, EventArgs e)
        {
            if (DeviceChanged != null)
                DeviceChanged(this, EventArgs.Empty);
        }

        protected void RaiseDeviceItemsChanged(object sevder, EventArgs e)
        {
            if (DeviceItemsChanged != null)
                DeviceItemsChanged(this, EventArgs.Empty);
        }

        public virtual bool IsSupportsType(DeviceType checkedType)
        {
            return checkedType == DeviceType;
        }

        public virtual void Dispose()
        {
            UnRegister();
        }
    }

}
