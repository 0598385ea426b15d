/*
 * Opaque 31-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 31)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock31
{
  private long _data;
}
