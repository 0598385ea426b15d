/*
 * Opaque 118-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 118)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock118
{
	private long _storage;
}
