/*
 * Declares opaque native-layout value types that only reserve memory for native C++ objects, and
 * managed code sees none of their members. Each struct holds one private field whose type sets the
 * alignment, while the StructLayout Size fixes the total byte count. This lets the runtime
 * allocate and copy the right number of bytes without knowing what is inside. Types marked
 * UnsafeValueType are flagged as containing a fixed buffer that could overflow.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace vfcore
{
    /// <summary>
    /// Size 56 with a long field gives 56 bytes at 8-byte alignment. The field covers only the
    /// first 8 bytes, and managed code cannot address the rest.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct VaState
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 56)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct UzState
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 208)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct VcState
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct WkRecord
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct WlRecord
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    [NativeCppClass]
    internal struct AcrBlock
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 136)]
    [NativeCppClass]
    internal struct WeRecord
    {
        private long _alignment;
    }

    /// <summary>
    /// A double field with Size 16 gives 8-byte alignment over 16 bytes, twice the field's own
    /// width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct RhValue
    {
        private double _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct XcRecord
    {
        private long _alignment;
    }

    /// <summary>
    /// The int field sets 4-byte alignment, so this 16-byte struct may start at any 4-byte
    /// boundary, unlike the long-based records.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct ImRecord
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct UqId
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 40)]
    [NativeCppClass]
    internal struct VbRecord
    {
        private long _alignment;
    }

    /// <summary>
    /// At 568 bytes this is the largest struct here, and as a value type every copy moves all of
    /// those bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 568)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CXMLFileOut
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 48)]
    [NativeCppClass]
    internal struct CXMLMemOut
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct CXMLOut
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 256)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct CiDAGNode
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct ZdValue
    {
        private double _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct filetime
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    public partial struct mtime
    {
        /// <summary>
        /// mtime is the only public struct in this namespace, so it can appear in public
        /// signatures, and partial lets its declaration be split.
        /// </summary>
        private double _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct RecordPair16
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct Inewdelete
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct _fAllocator
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 174)]
    [NativeCppClass]
    [UnsafeValueType]
    internal struct tagDIBINFO
    {
        /// <summary>
        /// A short field gives 2-byte alignment, and 174 is a multiple of 2, so arrays of this
        /// struct keep every element aligned.
        /// </summary>
        private short _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 96)]
    [NativeCppClass]
    internal struct tagRTOBJECTINFO
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    [NativeCppClass]
    internal struct AeaRecord
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [NativeCppClass]
    internal struct tagXMLFLAGMAP
    {
        private long _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 8)]
    [NativeCppClass]
    internal struct XzHeader
    {
        private int _alignment;
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    [NativeCppClass]
    internal struct XmlResult
    {
        /// <summary>
        /// Here Size equals the field width of 4 bytes, so the int covers the whole struct.
        /// </summary>
        private int _alignment;
    }
}
