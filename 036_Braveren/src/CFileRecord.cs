using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque native value with a size of 248 bytes, set by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 248)]
[UnsafeValueType]
[NativeCppClass]
internal struct CFileRecord
{
	private long _storage;
}
