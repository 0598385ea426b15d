using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque native value with a size of 144 bytes, set by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 144)]
[NativeCppClass]
[UnsafeValueType]
internal struct CSubRecord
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
