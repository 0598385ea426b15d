/*
 * Opaque 45-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 45)]
[NativeCppClass]
internal struct OpaqueBlock45
{
  private long _data;
}
