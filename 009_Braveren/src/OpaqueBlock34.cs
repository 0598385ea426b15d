/*
 * Opaque 34-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 34)]
[UnsafeValueType]
[NativeCppClass]
internal struct OpaqueBlock34
{
  private long _data;
}
