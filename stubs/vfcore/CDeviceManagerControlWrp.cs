// Stand-in for the C++/CLI glue's CDeviceManagerControlWrp, the export engine's device manager: the one disc-folder writer is always attached, so a scan or a notice finds nothing new and succeeds.
using System;

public unsafe struct CDeviceManagerControlWrp
{
	private long _control;

	public CDeviceManagerControlWrp* Construct(exporter.IDeviceManagerCtrl* control)
	{
		_control = (long)control;
		fixed (CDeviceManagerControlWrp* self = &this)
		{
			return self;
		}
	}

	public void stop() { _control = 0; }
	public int Scan() { return 0; }
	public int NotifyDevice(Enum reason, ushort* devicePath) { return 0; }
	public int NotifyMedia(Enum reason, ushort* devicePath) { return 0; }
}
