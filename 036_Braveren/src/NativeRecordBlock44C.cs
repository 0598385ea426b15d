/*
 * Opaque 44-byte sequential value type; only its first four bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeRecordBlock44C
{
	private int _storage;
}
