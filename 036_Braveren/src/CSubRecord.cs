using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque native value with a size of 144 bytes, set by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 144)]
[NativeCppClass]
[UnsafeValueType]
internal struct CSubRecord
{
	private long _storage;
}
