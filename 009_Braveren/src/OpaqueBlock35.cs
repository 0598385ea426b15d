/*
 * Opaque 35-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock35
{
  private long _data;
}
