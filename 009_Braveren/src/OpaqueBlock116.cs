/*
 * Opaque 116-byte native C++ value, kept only as sequential raw storage.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 116)]
[NativeCppClass]
[UnsafeValueType]
internal struct OpaqueBlock116
{
  private long _data;
}
