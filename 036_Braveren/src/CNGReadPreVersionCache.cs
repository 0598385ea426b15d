/*
 * Opaque 1328-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 1328)]
[UnsafeValueType]
[NativeCppClass]
internal struct CNGReadPreVersionCache
{
	private long _storage;
}
