/*
 * Opaque 12-byte sequential value type; only its first four bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeRecordBlock12B
{
	private int _storage;
}
