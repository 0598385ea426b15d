/*
 * Opaque 57-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[NativeCppClass]
[UnsafeValueType]
[StructLayout(LayoutKind.Sequential, Size = 57)]
internal struct OpaqueBlock57
{
  private long _data;
}
