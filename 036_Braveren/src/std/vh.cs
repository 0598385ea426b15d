/*
 * Reserves 8 bytes for a native structure; its private field is never read.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct vh
    {
        private long _storage;
    }
}
