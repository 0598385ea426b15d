/*
 * Opaque 120-byte sequential value type; only its first eight bytes are named.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 120)]
[UnsafeValueType]
[NativeCppClass]
internal struct CMainRecord
{
	private long _storage;
}
