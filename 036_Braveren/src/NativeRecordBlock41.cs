/*
 * Opaque 41-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 41)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock41
{
	private long _storage;
}
