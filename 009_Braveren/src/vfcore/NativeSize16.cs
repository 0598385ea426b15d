/*
 * Declares a 16-byte sequential struct, padded beyond its single long field. Its static helper
 * passes the struct pointer, cast to CPRTObject*, to Module1.mfb.
 */
using System.Runtime.InteropServices;

namespace vfcore
{
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct NativeSize16
    {
        private long _value;

        public static unsafe void ToNativeObject(NativeSize16* obj)
        {
            Module1.mfb((CPRTObject*)obj);
        }
    }
}
