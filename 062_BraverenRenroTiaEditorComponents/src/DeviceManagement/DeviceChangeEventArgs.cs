/*
 * Carries a media device and its DeviceState together as the payload of a device change
 * notification; the constructor fixes both, and they are exposed read-only.
 */
namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
	public class DeviceChangeEventArgs
	{
		#region constructor

		public DeviceChangeEventArgs(Devices.MediaDevice device, DeviceState state)
		{
			this._device = device;
			this._state = state;
		}

		#endregion

		#region properties

		Devices.MediaDevice _device;
		DeviceState _state;

		public DeviceState State
		{
			get { return this._state; }
		}

		public Devices.MediaDevice Device
		{
			get { return this._device; }
		}

		#endregion
	}
}
