/*
 * Opaque 432-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 432)]
[UnsafeValueType]
[NativeCppClass]
internal struct CNGEWP
{
	private long _storage;
}
