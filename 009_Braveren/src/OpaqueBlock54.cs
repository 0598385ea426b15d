/*
 * Opaque 54-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 54)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock54
{
  private long _data;
}
