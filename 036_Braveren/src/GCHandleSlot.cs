using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Native slot holding a GCHandle as a raw 64-bit value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct GCHandleSlot
{
	private long _storage;
}
