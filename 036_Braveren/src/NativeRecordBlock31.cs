/*
 * Opaque 31-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 31)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeRecordBlock31
{
	private long _storage;
}
