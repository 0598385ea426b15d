/*
 * Opaque 50-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 50)]
[UnsafeValueType]
internal struct OpaqueBlock50
{
  private long _data;
}
