using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace vfcore
{
    /// <summary>
    /// Opaque native array; ResultsArray's block is reached only through pointers to it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct CPDynArray
    {
        private long _storage;
    }
}
