// Stand-in for the C++/CLI glue's CDeviceWriterWrp, one disc writer of the export engine. The stand-in has none; each call reports failure (a negative result).
using System;

public unsafe struct CDeviceWriterWrp
{
	private const int E_FAIL = unchecked((int)0x80004005);

	private long _deviceWriter;
	private long _id;

	public void end() { _deviceWriter = 0; }
	public int Eject() { return E_FAIL; }
	public int Reload() { return E_FAIL; }
	public int IsMediaMounted() { return E_FAIL; }
	public int WriteImage(ushort* imageFile, bool eject, object progress) { return E_FAIL; }
	public int WriteFolder(ushort* location, ushort* discName, bool eject, object progress) { return E_FAIL; }
	public int WriteData(ushort* files, ushort* discName, bool eject, object progress) { return E_FAIL; }
	public int EraseMedia(bool fastErase, object progress) { return E_FAIL; }
	public string GetName() { return string.Empty; }
	public string GetPath() { return string.Empty; }
	public long GetId() { return _id; }

	// Size, type, capacity and free space of the disc in the writer; the stand-in has no disc.
	public int GetMediaInfo(out ulong size, out int mediaType, out string typeName, out ulong capacity, out ulong marketingCapacity, out ulong freeSpace, out bool isWritable, out bool isErasable)
	{
		size = 0;
		mediaType = 0;
		typeName = string.Empty;
		capacity = 0;
		marketingCapacity = 0;
		freeSpace = 0;
		isWritable = false;
		isErasable = false;
		return E_FAIL;
	}
}
