// Stand-in for the C++/CLI glue's CDeviceAccessWrp, the export engine's access to the disc writers: no writer is attached, so it lists none.
public unsafe struct CDeviceAccessWrp
{
	private long _deviceAccess;
	private long _owner;

	public CDeviceAccessWrp* Construct()
	{
		fixed (CDeviceAccessWrp* self = &this)
		{
			return self;
		}
	}

	public CDeviceAccessWrp* Construct(exporter.IDeviceAccess* deviceAccess)
	{
		_deviceAccess = (long)deviceAccess;
		return Construct();
	}

	// The managed access that state changes are reported to; the stand-in never changes state.
	public int start(object owner)
	{
		return 0;
	}

	public void end()
	{
		_deviceAccess = 0;
	}

	public int GetCount()
	{
		return 0;
	}

	// The writer at the index, or null when there is none.
	public CDeviceWriterWrp* GetWriter(int index)
	{
		return null;
	}
}
