/*
 * Opaque 62-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 62)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock62
{
  private long _data;
}
