/*
 * Opaque 28-byte native C++ value with sequential layout and no members.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

[NativeCppClass]
[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct OpaqueBlock28
{
  private int _data;
}
