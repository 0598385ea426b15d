/*
 * Opaque 43-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock43
{
  private long _data;
}
