/*
 * Opaque 24-byte sequential value type; only its first four bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[UnsafeValueType]
[NativeCppClass]
internal struct CClipLocator
{
	private int _storage;
}
