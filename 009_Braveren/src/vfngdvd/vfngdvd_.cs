/*
 * Declares fixed-size opaque structs that stand in for native C++ types in memory, with no member
 * visible from managed code. Every struct carries a single int field, which gives 4-byte
 * alignment, and its StructLayout Size sets how many bytes each instance occupies.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace vfngdvd
{
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    [NativeCppClass]
    internal struct CAnchorInfo
    {
        private int _alignment;
    }

    /// <summary>
    /// 164 and 276 are both multiples of 4, so these larger structs stay aligned to their int field
    /// in arrays. Both carry UnsafeValueType.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 164)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CDVDBucket
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 276)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CDVDProject
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    public struct CDVDUniqueId
    {
        /// <summary>
        /// CDVDUniqueId is public and is the only struct here whose Size equals its int, so the
        /// field spans all 4 bytes.
        /// </summary>
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct CPBucketInfoList
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct CPMenuInfoList
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IDVDBucket
    {
        /// <summary>
        /// The 8-byte types hold an int in their first 4 bytes and 4 more bytes that managed code
        /// cannot reach.
        /// </summary>
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IDVDMenu
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IDVDProject
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct IDVDProjectDescription
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct tagBUCKETITEMINFO
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct tagMENUITEMINFO
    {
        private int _alignment;
    }
}
