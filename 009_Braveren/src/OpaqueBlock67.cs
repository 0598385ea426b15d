/*
 * Opaque 67-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 67)]
[NativeCppClass]
internal struct OpaqueBlock67
{
  private long _data;
}
