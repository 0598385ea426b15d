/*
 * Opaque 58-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 58)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock58
{
	private long _storage;
}
