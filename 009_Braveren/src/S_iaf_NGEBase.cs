/*
 * Declares value types whose only content in this code is a byte size and an alignment, so they
 * can be embedded in other layouts or pointed to wherever a block of that exact size is expected.
 * In each case the StructLayout Size value sets the total byte count, and the single private field
 * only fixes alignment, because a struct is aligned to its widest field. Changing either one moves
 * every layout that embeds the type. The file also declares a delegate that takes a CPlayer
 * explicitly and a thumbnail class that holds a file name.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

/// <summary>
/// Size 8 with a long field gives 8 bytes on an 8-byte boundary. The other Size=8 types here that
/// hold a long follow the same pattern.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ICorRuntimeHost
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ICorrections
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ICorrectionsUI
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IDAGCompile
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IEWP
{
    private long data;
}

/// <summary>
/// It is still 8 bytes, but the int field lowers alignment to 4. So inside a containing struct this
/// type can start at offset 4, where a long-based neighbour would be pushed to offset 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IEnumWbemClassObject
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IExportObject
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IExternalMedia
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IFaderKeys
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IFilterSource
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IGetCategories
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IGetDescription
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IGetResolution
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IGetRouting
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IMultiCamExternalMedia
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGArchive
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGCollection
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGFilter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGFormatter
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGMediaObject
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGMotionTrack
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGObjChanges
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGObject
{
    private long data;
}

/// <summary>
/// This type is public, unlike most of its neighbours, so other assemblies can see its 8-byte
/// layout and a change to Size reaches them as well.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
public struct INGSequence
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGSoundstageVariation
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGSource
{
    private long data;
}

/// <summary>
/// Public like INGSequence, so it has the same wider exposure of its 8-byte layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
public struct INGSpeed
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGTrackList
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGTransition
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct INGViewer
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IPanelSource
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IPixieLocking
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IPlaceHolder
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IRTLockedMediaNotify
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IRawClip
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IRetrieveProperty
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IScene
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ISetClipBoundaries
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ISetResolution
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ISetRouting
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ISetSequenceResolution
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct ISuggestDuration
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IVideoRotate
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IWbemClassObject
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IWbemContext
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct IWbemServices
{
    private int data;
}

/// <summary>
/// The declared Size is larger than the field. The runtime reserves 40 bytes at 4-byte alignment,
/// and the 36 bytes after the int have no name, so managed code cannot reach them directly.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct IntersectionTableNode
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct LocalTableNode
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=56)]
internal struct MediaFileInfo
{
    private long data;
}

/// <summary>
/// At 240 bytes this is the largest type in the file. Passing it by value copies all 240 bytes, so
/// use a pointer or ref where copies matter.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=240)]
internal struct MultiCamProjectConvertEngine
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=32)]
internal struct MultiCamSDKHelper
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=136)]
internal struct MultiClipInfo
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct MultiTrackInfo
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct NGViewerProgressCallback
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct ObjectChangedHandler
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct PasteCallBack
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=48)]
internal struct PolyEdge
{
    private int data;
}

/// <summary>
/// A double field gives an 8-byte field width, and 32 is a multiple of 8, so the declared size
/// needs no rounding.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=32)]
internal struct PolygonBoundingBox
{
    private double data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct PolygonItem
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct PolygonNode
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct PolygonPoint
{
    private double data;
}

[StructLayout(LayoutKind.Sequential, Size=88)]
internal struct PolygonSplitHelper
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct PropertyGuid
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct RunTimePluginMangerCallBack
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct ScanningTree
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct SortedEdgeNode
{
    private int data;
}

/// <summary>
/// Like PolygonBoundingBox, this type is aligned by a double, but it is 24 bytes, three times the
/// field width.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct SpeedKeyFrame
{
    private double data;
}

[StructLayout(LayoutKind.Sequential, Size=12)]
internal struct SplitGraphContour
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct SplitGraphPolygon
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct SplitGraphVertex
{
    private double data;
}

/// <summary>
/// Because the CPlayer comes in as the first argument, one delegate instance can be called for
/// different players, each with its own PropertyChangedEventArgs.
/// </summary>
internal delegate void PropertyChangedEventRaisingDelegate(CompositeCProxy.CPlayer thisPtr, System.ComponentModel.PropertyChangedEventArgs args);

/// <summary>
/// Unlike the surrounding structs, this is a reference type. It adds a public, mutable _filename
/// field to BaseThumbnailInfo, which stays null until something assigns it.
/// </summary>
public class ThumbnailInfo_URI : BaseThumbnailInfo
{
    public string _filename;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct TrackHeaderInfo
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct TrackInfo
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct VertexNode
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct VideoFormatParameters
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct WatermarkModifier
{
    private long data;
}

/// <summary>
/// 72 bytes, 8-byte aligned, public and outside CLS checks.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=72)]
[CLSCompliant(false)]
public struct XMLPropData
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct XmlDataParser
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=88)]
internal struct XmlEDLParser
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct XmlEDL_Effect
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=168)]
internal struct XmlEDL_IMGTitle_TrackEntry
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=128)]
internal struct XmlEDL_MediaFile_TrackEntry
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct XmlEDL_SourceEffectInput
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct XmlEDL_SourceEffectProperty
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=168)]
internal struct XmlEDL_SourceEffect_TrackEntry
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=56)]
internal struct XmlEDL_Track
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=128)]
internal struct XmlEDL_TrackEntry
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct XmlEDL_Transition
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=48)]
internal struct _CERT_PUBLIC_KEY_INFO
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct _CRYPTOAPI_BLOB
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct _CRYPTPROTECT_PROMPTSTRUCT
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct _CRYPT_DECODE_PARA
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct _EXCEPTION_POINTERS
{
    private long data;
}

/// <summary>
/// 8 bytes at 4-byte alignment, so in an array each element begins exactly 8 bytes after the one
/// before it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct _FILETIME
{
    private int data;
}

[StructLayout(LayoutKind.Sequential,Size=16)]
public struct _GUID
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=64)]
internal struct _IMAGE_DOS_HEADER
{
    /// <summary>
    /// A short field gives only 2-byte alignment, and 64 is a multiple of 2, so the type occupies
    /// exactly 64 bytes.
    /// </summary>
    private short data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct _Mbstatet
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=32)]
internal struct _OVERLAPPED
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct _RTL_CRITICAL_SECTION
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=24)]
internal struct _SECURITY_ATTRIBUTES
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=32)]
internal struct _SP_DEVICE_INTERFACE_DATA
{
    private long data;
}

/// <summary>
/// Same shape as _FILETIME: 8 bytes, int-aligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct _SP_DEVICE_INTERFACE_DETAIL_DATA_W
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=32)]
internal struct _SP_DEVINFO_DATA
{
    private long data;
}

[StructLayout(LayoutKind.Sequential, Size=40)]
internal struct __TempMemoryItem
{
    private long data;
}

[StructLayout(LayoutKind.Sequential,Size=16)]
internal struct __s_GUID
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=16)]
internal struct __std_exception_data
{
    private long data;
}

/// <summary>
/// The outer type is 8 bytes. Declaring Data_t inside it only scopes the name and adds no field, so
/// the 20 bytes of Data_t are not part of those 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct _bstr_t
{
    private int data;

    /// <summary>
    /// 20 bytes at 4-byte alignment. Since 20 is not a multiple of 8, placing this type after an
    /// 8-byte-aligned member can leave padding in a containing layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size=20)]
    internal struct Data_t
    {
        private int data;
    }
}

/// <summary>
/// 28 bytes at 4-byte alignment, so consecutive array elements sit 28 bytes apart with no gap.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=28)]
internal struct _com_error
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=8)]
internal struct _iobuf
{
    private long data;
}

/// <summary>
/// This type and the next each reserve 36 bytes at 4-byte alignment, and they are laid out
/// identically. Only their names tell them apart.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=36)]
internal struct _s__CatchableType
{
    private int data;
}

[StructLayout(LayoutKind.Sequential, Size=36)]
internal struct _s__RTTIBaseClassDescriptor
{
    private int data;
}
