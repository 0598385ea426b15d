/*
 * Moves strings, GUIDs, times and enum values between managed code and native pointers or native
 * enum types for interop calls. The Marshal helpers copy a string into unmanaged Unicode or BSTR
 * memory and write the pointer into a slot the caller supplies. They release that memory on
 * Dispose or in their finalizer. marshal_context disposes each IDisposable in its clean-up list,
 * but only when it is disposed explicitly. UnmanagedUnicodeString allocates only when op_Implicit
 * is called and frees on Dispose, so its pointer is usable only between those two calls.
 * ConvertTypes holds only static methods; they map flags and enum members between the two type
 * families, and unmatched input falls back to a default member.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

namespace msclr.interop
{
    /// <summary>
    /// Common base for the marshal helpers; its flag is static, so one value is shared by every
    /// derived type rather than held per instance.
    /// </summary>
    internal class context_node_base
    {
        public static bool _Needs_Context = true;
    }

    /// <summary>
    /// Owns a native pointer and hands it to NativeMethods.DeleteArray on both explicit disposal
    /// and finalization, because Dispose(bool) ignores the disposing flag.
    /// </summary>
    internal class NativeHandleHolder : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        ~NativeHandleHolder()
        {
            Dispose(false);
        }

        protected virtual unsafe void Dispose(bool disposing)
        {
            NativeMethods.DeleteArray((void*)_ptr);
            // Keeps this object reachable until DeleteArray has returned, so the finalizer cannot
            // run while the pointer is still being used.
            GC.KeepAlive(this);
        }

        public void Dispose()
        {
            Dispose(true);
            // Once the pointer has been released explicitly, the finalizer is skipped, so the
            // release is not repeated.
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Copies a string into HGlobal memory and stores the address in the caller's pointer slot;
    /// that pointer is valid only until this object is disposed or finalized.
    /// </summary>
    internal class MarshalUnicodeString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe MarshalUnicodeString(ushort** _to_object, string _from_object)
        {
            // A null string gives IntPtr.Zero, so the caller's slot receives a null pointer and no
            // memory is allocated.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (ushort*)_ip.ToPointer();
        }

        ~MarshalUnicodeString()
        {
            Dispose(false);
        }

        private void free()
        {
            // Covers the null-input case, where nothing was allocated.
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
            }
        }

        /// <summary>
        /// Frees whether or not disposing is true, because the memory is unmanaged and the
        /// finalizer path must release it too.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            free();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Gathers helper objects so they can be released together; the list is internal, so other code
    /// in the assembly can append nodes to it.
    /// </summary>
    internal class marshal_context : IDisposable
    {
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        private void free()
        {
            // A LinkedList enumerates from first to last, so nodes are disposed in the order they
            // were added; items that are not IDisposable are passed over.
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // There is no finalizer here, so cleanup happens only on explicit disposal; the string
            // and pointer helpers in this file each have their own finalizer for their unmanaged
            // memory.
            if (disposing)
            {
                free();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Follows the same pattern as MarshalUnicodeString, but the string is copied into a
    /// length-prefixed BSTR instead of plain HGlobal memory.
    /// </summary>
    internal class MarshalBstrString : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe MarshalBstrString(ushort** _to_object, string from)
        {
            _ip = Marshal.StringToBSTR(from);
            *_to_object = (ushort*)_ip.ToPointer();
        }

        ~MarshalBstrString()
        {
            Dispose(false);
        }

        private void free()
        {
            if (_ip != IntPtr.Zero)
            {
                // A BSTR must be released with FreeBSTR, which matches the StringToBSTR allocator;
                // FreeHGlobal is not the matching call.
                Marshal.FreeBSTR(_ip);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            free();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

/// <summary>
/// Copies a native string into a managed string at construction time; Dispose has nothing unmanaged
/// to release, because only that managed copy is kept.
/// </summary>
public class ManagedAnsiString : IDisposable
{
    private string _str;

    private ManagedAnsiString()
    {
    }

    public unsafe ManagedAnsiString(sbyte* pszStr)
    {
        // Reads bytes up to the first null terminator using the system ANSI code page; a null
        // pointer gives a null string.
        _str = Marshal.PtrToStringAnsi(new IntPtr(pszStr));
    }

    public unsafe ManagedAnsiString(ushort* pszStr)
    {
        _str = Marshal.PtrToStringAuto(new IntPtr(pszStr));
    }

    /// <summary>
    /// Returns the copy made in the constructor; the native buffer is not read again.
    /// </summary>
    public string op_Implicit()
    {
        return _str;
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Keeps only the managed string until op_Implicit asks for a native pointer.
    /// </summary>
    public class UnmanagedUnicodeString : IDisposable
    {
        private string _string;
        private IntPtr _ptr;

        private UnmanagedUnicodeString()
        {
        }

        public UnmanagedUnicodeString(string @string)
        {
            _string = @string;
        }

        /// <summary>
        /// Each call allocates a new UTF-16 buffer; a null string returns a null pointer and
        /// allocates nothing.
        /// </summary>
        public unsafe ushort* op_Implicit()
        {
            if (_string != null)
            {
                _ptr = Marshal.StringToHGlobalUni(_string);
                return (ushort*)_ptr.ToPointer();
            }
            return null;
        }

        private void free()
        {
            // The check is on _string, not _ptr; if op_Implicit was never called, _ptr is still
            // zero, and FreeHGlobal does nothing with zero.
            if (_string != null)
            {
                Marshal.FreeHGlobal(_ptr);
                // Resetting the pointer means a second Dispose passes zero, which FreeHGlobal
                // ignores.
                _ptr = IntPtr.Zero;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            // With no finalizer, the buffer is released only by an explicit Dispose.
            if (disposing)
            {
                free();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

public class ConvertTypes
{
    /// <summary>
    /// An invalid native time maps to MTime.Unassigned instead of its raw value.
    /// </summary>
    public static unsafe MTime To_MTime(vfcore.mtime* t)
    {
        if (t->IsValid())
        {
            return new MTime(t->GetValue());
        }
        return MTime.Unassigned;
    }

    /// <summary>
    /// ToByteArray stores the first three fields little-endian, which matches the in-memory layout
    /// of a native GUID; the destination needs 16 writable bytes.
    /// </summary>
    public static unsafe void GuidToGUID(Guid g, _GUID* guid)
    {
        byte[] bytes = g.ToByteArray();
        Marshal.Copy(bytes, 0, new IntPtr(guid), 16);
    }

    /// <summary>
    /// The caller owns the returned BSTR and must free it with a BSTR release.
    /// </summary>
    public static unsafe ushort* StringToBSTR(string str)
    {
        return (ushort*)Marshal.StringToBSTR(str).ToPointer();
    }

    public static unsafe string BSTRToString(ushort** @string)
    {
        // Reads characters up to the first null character, so an embedded null cuts the string
        // short; a null BSTR gives an empty string, and the BSTR is not freed here.
        return new string((char*)*@string);
    }

    /// <summary>
    /// Copies the flags bit by bit: Import|Export becomes Import|Export, any other bits are
    /// dropped, and zero becomes None.
    /// </summary>
    public static eFileSupportType Convert(Braveren.TaltaNia.FileSupportTypes supportTypes)
    {
        eFileSupportType result = eFileSupportType.None;
        if ((supportTypes & Braveren.TaltaNia.FileSupportTypes.Import) != 0)
        {
            result |= eFileSupportType.Import;
        }
        if ((supportTypes & Braveren.TaltaNia.FileSupportTypes.Export) != 0)
        {
            result |= eFileSupportType.Export;
        }
        return result;
    }

    /// <summary>
    /// Maps members one to one by name; a value outside the listed members becomes None.
    /// </summary>
    public static Braveren.TaltaNia.StereoscopicType Convert(eStereoscopicType stereoscopicType)
    {
        switch (stereoscopicType)
        {
            case eStereoscopicType.None:
                return Braveren.TaltaNia.StereoscopicType.None;
            case eStereoscopicType.SideBySideLeftFirst:
                return Braveren.TaltaNia.StereoscopicType.SideBySideLeftFirst;
            case eStereoscopicType.SideBySideRightFirst:
                return Braveren.TaltaNia.StereoscopicType.SideBySideRightFirst;
            case eStereoscopicType.TopBottomLeftFirst:
                return Braveren.TaltaNia.StereoscopicType.TopBottomLeftFirst;
            case eStereoscopicType.TopBottomRightFirst:
                return Braveren.TaltaNia.StereoscopicType.TopBottomRightFirst;
            case eStereoscopicType.SideBySideHalfLeftFirst:
                return Braveren.TaltaNia.StereoscopicType.SideBySideHalfLeftFirst;
            case eStereoscopicType.SideBySideHalfRightFirst:
                return Braveren.TaltaNia.StereoscopicType.SideBySideHalfRightFirst;
            case eStereoscopicType.TopBottomHalfLeftFirst:
                return Braveren.TaltaNia.StereoscopicType.TopBottomHalfLeftFirst;
            case eStereoscopicType.TopBottomHalfRightFirst:
                return Braveren.TaltaNia.StereoscopicType.TopBottomHalfRightFirst;
            case eStereoscopicType.LineInterleaved:
                return Braveren.TaltaNia.StereoscopicType.LineInterleaved;
            case eStereoscopicType.Checkerboard:
                return Braveren.TaltaNia.StereoscopicType.Checkerboard;
            case eStereoscopicType.FrameSequential:
                return Braveren.TaltaNia.StereoscopicType.FrameSequential;
            case eStereoscopicType.Anaglyph:
                return Braveren.TaltaNia.StereoscopicType.Anaglyph;
            case eStereoscopicType.DualStream:
                return Braveren.TaltaNia.StereoscopicType.DualStream;
            case eStereoscopicType.MultiStream:
                return Braveren.TaltaNia.StereoscopicType.MultiStream;
            default:
                return Braveren.TaltaNia.StereoscopicType.None;
        }
    }

    /// <summary>
    /// The inverse of the mapping above, with the same fallback to None.
    /// </summary>
    public static eStereoscopicType Convert(Braveren.TaltaNia.StereoscopicType stereoscopicType)
    {
        switch (stereoscopicType)
        {
            case Braveren.TaltaNia.StereoscopicType.None:
                return eStereoscopicType.None;
            case Braveren.TaltaNia.StereoscopicType.SideBySideLeftFirst:
                return eStereoscopicType.SideBySideLeftFirst;
            case Braveren.TaltaNia.StereoscopicType.SideBySideRightFirst:
                return eStereoscopicType.SideBySideRightFirst;
            case Braveren.TaltaNia.StereoscopicType.TopBottomLeftFirst:
                return eStereoscopicType.TopBottomLeftFirst;
            case Braveren.TaltaNia.StereoscopicType.TopBottomRightFirst:
                return eStereoscopicType.TopBottomRightFirst;
            case Braveren.TaltaNia.StereoscopicType.SideBySideHalfLeftFirst:
                return eStereoscopicType.SideBySideHalfLeftFirst;
            case Braveren.TaltaNia.StereoscopicType.SideBySideHalfRightFirst:
                return eStereoscopicType.SideBySideHalfRightFirst;
            case Braveren.TaltaNia.StereoscopicType.TopBottomHalfLeftFirst:
                return eStereoscopicType.TopBottomHalfLeftFirst;
            case Braveren.TaltaNia.StereoscopicType.TopBottomHalfRightFirst:
                return eStereoscopicType.TopBottomHalfRightFirst;
            case Braveren.TaltaNia.StereoscopicType.LineInterleaved:
                return eStereoscopicType.LineInterleaved;
            case Braveren.TaltaNia.StereoscopicType.Checkerboard:
                return eStereoscopicType.Checkerboard;
            case Braveren.TaltaNia.StereoscopicType.FrameSequential:
                return eStereoscopicType.FrameSequential;
            case Braveren.TaltaNia.StereoscopicType.Anaglyph:
                return eStereoscopicType.Anaglyph;
            case Braveren.TaltaNia.StereoscopicType.DualStream:
                return eStereoscopicType.DualStream;
            case Braveren.TaltaNia.StereoscopicType.MultiStream:
                return eStereoscopicType.MultiStream;
            default:
                return eStereoscopicType.None;
        }
    }

    /// <summary>
    /// Only three members are mapped; any other value becomes Progressive.
    /// </summary>
    public static eInterlacedType Convert(Braveren.TaltaNia.InterlacedType interlaceTyp)
    {
        switch (interlaceTyp)
        {
            case Braveren.TaltaNia.InterlacedType.Progressive:
                return eInterlacedType.Progressive;
            case Braveren.TaltaNia.InterlacedType.UpperFieldFirst:
                return eInterlacedType.UpperFieldFirst;
            case Braveren.TaltaNia.InterlacedType.LowerFieldFirst:
                return eInterlacedType.LowerFieldFirst;
            default:
                return eInterlacedType.Progressive;
        }
    }

    /// <summary>
    /// Copies the Video, Audio and Image bits; for example, Video|Image becomes Video|Image, and
    /// other bits are ignored.
    /// </summary>
    public static eSourceCategory Convert(Braveren.TaltaNia.SourceCategories sourceCategories)
    {
        eSourceCategory result = eSourceCategory.None;
        if ((sourceCategories & Braveren.TaltaNia.SourceCategories.Video) != 0)
        {
            result |= eSourceCategory.Video;
        }
        if ((sourceCategories & Braveren.TaltaNia.SourceCategories.Audio) != 0)
        {
            result |= eSourceCategory.Audio;
        }
        if ((sourceCategories & Braveren.TaltaNia.SourceCategories.Image) != 0)
        {
            result |= eSourceCategory.Image;
        }
        return result;
    }

    /// <summary>
    /// Any tool that is not listed falls back to Select.
    /// </summary>
    public static Braveren.TaltaNia.TimelineEditTools Convert(eEditTools editTool)
    {
        switch (editTool)
        {
            case eEditTools.Select:
                return Braveren.TaltaNia.TimelineEditTools.Select;
            case eEditTools.Trim:
                return Braveren.TaltaNia.TimelineEditTools.Trim;
            case eEditTools.Slip:
                return Braveren.TaltaNia.TimelineEditTools.Slip;
            case eEditTools.Slide:
                return Braveren.TaltaNia.TimelineEditTools.Slide;
            case eEditTools.Razor:
                return Braveren.TaltaNia.TimelineEditTools.Razor;
            default:
                return Braveren.TaltaNia.TimelineEditTools.Select;
        }
    }

    /// <summary>
    /// The inverse of the mapping above; unknown values also become Select.
    /// </summary>
    public static eEditTools Convert(Braveren.TaltaNia.TimelineEditTools editTool)
    {
        switch (editTool)
        {
            case Braveren.TaltaNia.TimelineEditTools.Select:
                return eEditTools.Select;
            case Braveren.TaltaNia.TimelineEditTools.Trim:
                return eEditTools.Trim;
            case Braveren.TaltaNia.TimelineEditTools.Slip:
                return eEditTools.Slip;
            case Braveren.TaltaNia.TimelineEditTools.Slide:
                return eEditTools.Slide;
            case Braveren.TaltaNia.TimelineEditTools.Razor:
                return eEditTools.Razor;
            default:
                return eEditTools.Select;
        }
    }

    /// <summary>
    /// The top bit is tested before the next one, so 0xC0000000 gives Start, 0x40000000 gives End,
    /// and the lower 30 bits never affect the result.
    /// </summary>
    public static Braveren.TaltaNia.TrimPosition ConvertTrimPosition(uint dwTrimPosition)
    {
        if ((dwTrimPosition & 0x80000000u) != 0u)
        {
            return Braveren.TaltaNia.TrimPosition.Start;
        }
        if ((dwTrimPosition & 0x40000000u) != 0u)
        {
            return Braveren.TaltaNia.TrimPosition.End;
        }
        return Braveren.TaltaNia.TrimPosition.None;
    }

    public static uint ConvertRouting(Braveren.TaltaNia.Routings routings)
    {
        // The enum's numeric value is passed through unchanged; no member-by-member mapping is
        // done.
        return (uint)routings;
    }

    /// <summary>
    /// The private constructor prevents instances, since all members are static.
    /// </summary>
    private ConvertTypes()
    {
    }
}
