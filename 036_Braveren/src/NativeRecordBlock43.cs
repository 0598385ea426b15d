/*
 * Opaque 43-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 43)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock43
{
	private long _storage;
}
