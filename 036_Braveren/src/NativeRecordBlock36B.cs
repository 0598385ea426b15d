/*
 * Opaque 36-byte sequential value type; only its first four bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeRecordBlock36B
{
	private int _storage;
}
