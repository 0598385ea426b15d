using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace o
{
    /// <summary>
    /// Empty native tag type that selects the placement form of new and delete.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    [NativeCppClass]
    internal struct __clr_placement_new_t
    {
    }
}
