/*
 * A 24-byte value laid out like a native class, whose static helpers pass pointers to native copy
 * and destroy routines.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct NativeBuffer
    {
        private long _storage;

        public static unsafe void CopyFrom(NativeBuffer* target, NativeBuffer* source)
        {
            // A null target skips the copy; the source pointer goes through as given.
            if (target != null)
            {
                Module1.pdu(target, source);
            }
        }

        public static unsafe void Destroy(NativeBuffer* buffer)
        {
            Module1.jev(buffer);
        }
    }
}
