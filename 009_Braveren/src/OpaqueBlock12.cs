/*
 * Opaque 12-byte native C++ value with sequential layout and no members.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct OpaqueBlock12
{
  private int _data;
}
