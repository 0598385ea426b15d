/*
 * An 8-byte value laid out like a native class; Release hands its address, cast to
 * CPObjectMemory*, to a native routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace vfcore
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct NativeHandle2
    {
        private long _value;

        public static unsafe void Release(NativeHandle2* handle)
        {
            Module1.mgv((CPObjectMemory*)handle);
        }
    }
}
