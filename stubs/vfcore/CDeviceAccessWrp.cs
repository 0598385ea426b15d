// Stand-in for the C++/CLI glue's CDeviceAccessWrp, the export engine's access to the disc writers: it lists one writer, the disc-folder drive of CDeviceWriterWrp.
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
		return 1;
	}

	// The writer at the index, or null when there is none; the caller frees it.
	public CDeviceWriterWrp* GetWriter(int index)
	{
		return index == 0 ? CDeviceWriterWrp.Create(_deviceAccess, index) : null;
	}
}
