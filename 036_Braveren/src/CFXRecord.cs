using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque native value with a size of 184 bytes, set by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 184)]
[UnsafeValueType]
[NativeCppClass]
internal struct CFXRecord
{
	private long _storage;
}
