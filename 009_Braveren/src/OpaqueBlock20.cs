/*
 * Opaque 20-byte native C++ value with sequential layout and no members.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct OpaqueBlock20
{
  private int _data;
}
