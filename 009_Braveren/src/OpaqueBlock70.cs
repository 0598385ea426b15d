/*
 * Opaque 70-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 70)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock70
{
  private long _data;
}
