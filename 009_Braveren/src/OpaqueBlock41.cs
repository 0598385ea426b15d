/*
 * Opaque 41-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 41)]
[NativeCppClass]
internal struct OpaqueBlock41
{
  private long _data;
}
