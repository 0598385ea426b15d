using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Carries the details of a transition edit (track, record-in time, duration, edit mode, static
/// behaviour, snap and type) in public fields, together with a native token handle. The read-only
/// ITransitionToken properties report these fields as they stand, so any holder that writes a field
/// changes what the matching property returns. An explicit dispose releases the token handle.
/// </summary>
internal class CITransToken : ITransitionToken, IDisposable
{
    public readonly NativeObjectHandle token;

    public uint uTrackIndex;

    public MTime MTRecIn;

    public MTime MTDuration;

    public SequenceEditMode mode;

    public bool bStaticBehaviour;

    public uint ufrSnap;

    public int itransType;

    public virtual uint TrackIndex => uTrackIndex;

    public virtual MTime RecIn => MTRecIn;

    public virtual MTime Duration => MTDuration;

    public virtual SequenceEditMode Mode => mode;

    public virtual bool StaticBehaviour
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return bStaticBehaviour;
        }
    }

    public virtual uint Snap => ufrSnap;

    public virtual int Type => itransType;

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        token.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
