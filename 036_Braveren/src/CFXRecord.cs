using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque native value with a size of 184 bytes, set by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 184)]
[UnsafeValueType]
[NativeCppClass]
internal struct CFXRecord
{
	private long _storage;

	/// <summary>
	/// The first word holds the media database's record as a GCHandle; the main, file, effect and
	/// sub-record views of one record share it.
	/// </summary>
	internal FcRecord Record
	{
		get { return (FcRecord)GCHandle.FromIntPtr((IntPtr)_storage).Target; }
	}
}
