/*
 * Opaque 42-byte sequential block; only its leading long is named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 42)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock42
{
	private long _storage;
}


/// <summary>
/// A separate 44-byte block that likewise names only its first eight bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeRecordBlock44A
{
	private long _storage;
}
