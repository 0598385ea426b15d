/*
 * Opaque 36-byte sequential block; only its leading int is named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeRecordBlock36C
{
	private int _storage;
}


/// <summary>
/// A separate 12-byte block that likewise names only one int.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeRecordBlock12A
{
	private int _storage;
}
