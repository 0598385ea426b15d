/*
 * A 16-byte opaque value laid out like its native counterpart; ReleaseDib hands a pointer to one
 * to Module1.mib.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace vfcore
{
  [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
  public struct DibBuffer
  {
#pragma warning disable CS0169
    private long _data;
#pragma warning restore CS0169

    [SpecialName]
    public static unsafe void ReleaseDib(DibBuffer* dib) => Module1.mib(dib);
  }
}
