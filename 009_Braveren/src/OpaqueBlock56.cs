/*
 * Opaque 56-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock56
{
  private long _data;
}
