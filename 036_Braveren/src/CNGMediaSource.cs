/*
 * Opaque 344-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 344)]
[NativeCppClass]
[UnsafeValueType]
internal struct CNGMediaSource
{
	private long _storage;
}
