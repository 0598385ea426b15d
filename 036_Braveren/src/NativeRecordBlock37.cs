/*
 * Opaque 37-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 37)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock37
{
	private long _storage;
}
