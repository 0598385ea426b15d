/*
 * Adds fader lookups to the key frame list by forwarding value and key-type queries for a time to
 * a native fader list it holds.
 */
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal class CIFaderKeyFrameList : CIKeyFrameList, IFaderKeyFrameList
{
    private readonly NativeFaderKeyFrameList _FaderKeyFrameList;

    public virtual double GetValue(MTime time)
    {
        return _FaderKeyFrameList.GetValue(time);
    }

    public virtual FaderKeyType GetType(ref MTime time, MTime snap)
    {
        return _FaderKeyFrameList.GetType(ref time, snap);
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            base.Dispose(disposing: false);
            return;
        }

        try
        {
            base.Dispose(disposing: true);
        }
        finally
        {
            _FaderKeyFrameList.Dispose();
        }
    }
}
