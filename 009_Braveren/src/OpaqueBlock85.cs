/*
 * Opaque 85-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 85)]
[UnsafeValueType]
internal struct OpaqueBlock85
{
  private long _data;
}
