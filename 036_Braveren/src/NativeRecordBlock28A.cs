/*
 * Opaque 28-byte sequential value type; only its first four bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeRecordBlock28A
{
	private int _storage;
}
