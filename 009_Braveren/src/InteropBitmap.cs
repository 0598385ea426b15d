/*
 * Wraps a native DIB handle and exposes its pixels as a managed byte array of tightly packed rows,
 * optionally in reversed row order. Header values are read from the native DIB into fields, and
 * uint.MaxValue in those fields means "not read yet". The array is built on the first read through
 * ManagedBytes or the implicit byte[] conversion, then cached. Changing BottomUpConversion clears
 * the cache and rereads the header, so the next read rebuilds the bytes in the new order. Dispose
 * releases the DIB handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

// -------------------------------------
internal partial class InteropBitmap : IDisposable
//-------------------------------------
{
    // Private Members
    private CreatedFrom _createdFrom;
    private readonly DibHandle _CPTCDib;
    private byte[] _MANAGED_DIB_BYTES;
    private Bitmap _SYSTEM_DRAWING_BITMAP;
    private uint _uWidth;
    private uint _uHeight;
    private uint _uBitsPerPixel;
    private uint _uRowStride;
    private bool _bottomUp;
    private ConversionMethod _conversionMethod;

    /// <summary>
    /// Builds the managed copy on demand. The result is null when building fails, and a null ioBM
    /// throws on the member access.
    /// </summary>
    public static implicit operator byte[](InteropBitmap ioBM)
    {
        ioBM.CreateManagedBytes();
        return ioBM._MANAGED_DIB_BYTES;
    }

    public uint Width { get { return (_uWidth); } }
    public uint Height { get { return (_uHeight); } }
    public uint BitsPerPixel { get { return (_uBitsPerPixel); } }
    public uint RowStride { get { return (_uRowStride); } }

    public bool BottomUpConversion
    {
        get { return (_bottomUp); }
        set
        {
            // Row reversal applies only to a DIB source. Any other origin throws, even when the
            // value would not change.
            if (_createdFrom == CreatedFrom.CPTCDib)
            {
                if (_bottomUp != value)
                {
                    _bottomUp = value;
                    // Resetting the fields to the sentinels drops the cached bytes, so the next
                    // read rebuilds them in the new row order. Setting the same value keeps the
                    // cache.
                    InitManaged();
                    ExtractHeaderValuesCPTCDib();
                }
            }
            else
            {
                throw new InvalidOperationException("Only valid when created from CPTCDib!");
            }
        }
    }

    public byte[] ManagedBytes
    {
        get
        {
            CreateManagedBytes();
            return (_MANAGED_DIB_BYTES);
        }
    }

    // -----------------------------------------------------------
    private bool CreateManagedBytes()
    // -----------------------------------------------------------
    {
        // A cached array is reused, so repeated reads return the same array instance.
        if (_MANAGED_DIB_BYTES != null)
        {
            return true;
        }
        if (_createdFrom == CreatedFrom.CPTCDib)
        {
            // Both conversion method values take the row-wise copy. Any other origin or method
            // returns false and leaves the array null.
            switch (_conversionMethod)
            {
                case ConversionMethod.Default:
                case ConversionMethod.MarshallerRowWise:
                    return CreateManagedBytes_FromCPTCDib_MarshallerRowWise();
            }
        }
        return false;
    }

    // -----------------------------------------------------------
    private unsafe bool CreateManagedBytes_FromCPTCDib_MarshallerRowWise()
    // -----------------------------------------------------------
    {
        // Copies the DIB's pixels row by row, RowStride bytes of each row: the DIB's own rows may
        // be padded (its byte count over its height). With BottomUpConversion the rows are taken
        // from the last to the first. False when the header is not read or there are no pixels.
        byte* pixels = NativeMethods.GetDibPixels(_CPTCDib.Obj());
        // uint.MaxValue here is the sentinel left by InitManaged, meaning the header was never
        // read.
        if (pixels == null || _uHeight == uint.MaxValue || _uRowStride == uint.MaxValue || _uHeight == 0)
        {
            return false;
        }
        // Example: a DIB 3 pixels wide at 24 bits has RowStride 9. With height 2 and 24 bytes in
        // total, the source stride is 12, so 3 padding bytes per row are skipped.
        uint sourceStride = NativeMethods.GetDibByteCount(_CPTCDib.Obj()) / _uHeight;
        if (sourceStride < _uRowStride)
        {
            return false;
        }
        // Widening to long keeps stride times height from wrapping in uint arithmetic.
        byte[] bytes = new byte[(long)_uRowStride * _uHeight];
        for (uint row = 0; row < _uHeight; row++)
        {
            // With height 3 and bottom-up on, destination rows 0, 1 and 2 read source rows 2, 1
            // and 0.
            uint sourceRow = _bottomUp ? _uHeight - 1 - row : row;
            Marshal.Copy(new IntPtr(pixels + (long)sourceRow * sourceStride), bytes, (int)(row * _uRowStride), (int)_uRowStride);
        }
        _MANAGED_DIB_BYTES = bytes;
        // Keeps this object reachable until the copy through the raw pointer has finished.
        GC.KeepAlive(this);
        return true;
    }

    // -----------------------------------------------------------
    private unsafe void ExtractHeaderValuesCPTCDib()
    // -----------------------------------------------------------
    {
        _uHeight = NativeMethods.GetDibHeight(_CPTCDib.Obj());
        _uWidth = NativeMethods.GetDibWidth(_CPTCDib.Obj());
        uint bitsPerPixel = NativeMethods.GetDibBitsPerPixel(_CPTCDib.Obj());
        _uBitsPerPixel = bitsPerPixel;
        // Rounds bits up to whole bytes with no further padding. Width 5 at 1 bit gives (5+7)>>3 =
        // 1 byte, and width 3 at 24 bits gives 9.
        _uRowStride = (_uWidth * bitsPerPixel + 7u) >> 3;
        GC.KeepAlive(this);
    }

    // -----------------------------------------------------------
    private void InitManaged()
    // -----------------------------------------------------------
    {
        _MANAGED_DIB_BYTES = null;
        // These markers make the pixel copy refuse to run until ExtractHeaderValuesCPTCDib has
        // filled in real values.
        _uWidth = uint.MaxValue;
        _uHeight = uint.MaxValue;
        _uBitsPerPixel = uint.MaxValue;
        _uRowStride = uint.MaxValue;
    }

    public void DoNothing()
    {
    }

    // -----------------------------------------------------------
    protected virtual void Dispose(bool disposing)
    // -----------------------------------------------------------
    {
        // The DIB handle is released only on an explicit Dispose call.
        if (disposing)
        {
            ((IDisposable)_CPTCDib).Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public enum ConversionMethod
    {
        /// <summary>
        /// Default takes the same row-wise copy as MarshallerRowWise.
        /// </summary>
        Default = 0,
        MarshallerRowWise = 1,
    }

    private enum CreatedFrom
    {
        NONE = 0,
        CPTCDib = 1,
        SYSTEM_DRAWING_BITMAP = 2,
        MANAGED_BYTES = 3,
    }
}
