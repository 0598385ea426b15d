/*
 * Opaque 55-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 55)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock55
{
  private long _data;
}
