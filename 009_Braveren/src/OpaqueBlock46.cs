/*
 * Opaque 46-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 46)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock46
{
  private long _data;
}
