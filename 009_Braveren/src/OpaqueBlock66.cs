/*
 * Opaque 66-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 66)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock66
{
  private long _data;
}
