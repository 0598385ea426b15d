/*
 * Opaque 52-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 52)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock52
{
	private long _storage;
}
