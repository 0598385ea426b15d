using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace vfcore
{
    /// <summary>
    /// A 16-byte opaque value matching its native layout; ReleaseNative hands its address, cast to
    /// a CPRTObject pointer, to Module1.mfb.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass]
    public struct NativeCppValue
    {
#pragma warning disable CS0169
        /// <summary>
        /// The field fills only eight bytes; the StructLayout Size pads the struct to 16.
        /// </summary>
        private long _data;
#pragma warning restore CS0169

        [SpecialName]
        public static unsafe void ReleaseNative(NativeCppValue* value) => Module1.mfb((CPRTObject*)value);
    }
}
