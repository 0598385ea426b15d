using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Adds panner lookups to the key frame list by forwarding them to a native panner list it holds.
/// </summary>
internal class CIPannerKeyFrameList : CIKeyFrameList, IPannerKeyFrameList
{
    private readonly NativePannerKeyFrameList _PannerKeyFrameList;

    /// <summary>
    /// Fills all eight values for the given time through their refs and returns the native call's
    /// result unchanged.
    /// </summary>
    public virtual bool GetValues(MTime time, ref double dAngle, ref double dXPos, ref double dYPos, ref double dSpread, ref double dCenter, ref double dLFE, ref bool bLFEonly, ref double dFocus)
    {
        return _PannerKeyFrameList.GetValues(time, ref dAngle, ref dXPos, ref dYPos, ref dSpread, ref dCenter, ref dLFE, ref bLFEonly, ref dFocus);
    }

    public virtual uint GetFocus()
    {
        return _PannerKeyFrameList.GetFocus();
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
            _PannerKeyFrameList.Dispose();
        }
    }
}
