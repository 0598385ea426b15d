/*
 * Holds one disk space estimate: sizes, play times, a quality value and an enough-space flag, all
 * fixed at construction and read through properties.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class DiskSpaceEstimation : IDiskSpaceEstimation, IDisposable
{
    /// <summary>
    /// Stores every argument as given, with no checks. IsEnoughSpace is taken from the caller, not
    /// worked out from the sizes.
    /// </summary>
    public DiskSpaceEstimation(ulong spaceNeeded, ulong spaceUsedTemporal, ulong spaceUsedFinal, ulong mediaSize, uint usedPlayTime, uint mediaSizePlayTime, uint quality, [MarshalAs(UnmanagedType.U1)] bool isEnoughSpace)
    {
        _spaceNeeded = spaceNeeded;
        _spaceUsedTemporal = spaceUsedTemporal;
        _spaceUsedFinal = spaceUsedFinal;
        _mediaSize = mediaSize;
        _usedPlayTime = usedPlayTime;
        _mediaSizePlayTime = mediaSizePlayTime;
        _quality = quality;
        _isEnoughSpace = isEnoughSpace;
    }

    public virtual ulong SpaceNeeded
    {
        get
        {
            return _spaceNeeded;
        }
    }

    public virtual ulong SpaceUsedTemporal
    {
        get
        {
            return _spaceUsedTemporal;
        }
    }

    public virtual ulong SpaceUsedFinal
    {
        get
        {
            return _spaceUsedFinal;
        }
    }

    public virtual ulong MediaSize
    {
        get
        {
            return _mediaSize;
        }
    }

    public virtual uint MediaSizePlayTime
    {
        get
        {
            return _mediaSizePlayTime;
        }
    }

    public virtual uint UsedPlayTime
    {
        get
        {
            return _usedPlayTime;
        }
    }

    public virtual uint Quality
    {
        get
        {
            return _quality;
        }
    }

    public virtual bool IsEnoughSpace
    {
        // The flag is marshalled as a single byte when it crosses to native code.
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return _isEnoughSpace;
        }
    }

    /// <summary>
    /// The object holds only value fields, so there is nothing to release.
    /// </summary>
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool freeManaged)
    {
    }

    /// <summary>
    /// Disposal does no work beyond suppressing finalization.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private ulong _spaceNeeded;
    private ulong _spaceUsedTemporal;
    private ulong _spaceUsedFinal;
    private ulong _mediaSize;
    private uint _usedPlayTime;
    private uint _mediaSizePlayTime;
    private uint _quality;
    private bool _isEnoughSpace;
}
