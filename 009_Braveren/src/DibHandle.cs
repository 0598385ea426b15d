/*
 * Wraps a raw CPTCDib pointer for managed code: the pointer is read out directly or through
 * implicit conversions, replaced through Module1.mwd and tested through Module1.mia.
 */
using System;
using Braveren.TaltaNia;

public partial class DibHandle : CDisposableInstance, IDisposable
{
    private unsafe vfcore.CPTCDib* _t;

    private void Destroy()
    {
        ofe();
    }

    /// <summary>
    /// Both branches call ofe, so disposal runs the same way on either path.
    /// </summary>
    protected virtual void Dispose( bool disposing )
    {
        if ( disposing )
        {
            ofe();
        }
        else
        {
            ofe();
        }
    }

    public void Dispose() {
        Dispose (true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// GC.KeepAlive keeps this handle reachable until after mwd has used its pointer field.
    /// </summary>
    public unsafe DibHandle op_Assign(vfcore.CPTCDib* pT)
    {
        Module1.mwd(_t, pT);
        GC.KeepAlive(this);
        return this;
    }

    public unsafe vfcore.CPTCDib* Obj()
    {
        return _t;
    }

    public unsafe static vfcore.CPTCDib* op_MemberSelection(DibHandle Ptr)
    {
        return Ptr._t;
    }

    public unsafe static implicit operator bool(DibHandle Ptr)
    {
        return Module1.mia((vfcore.CPMemory*)Ptr._t);
    }

    public unsafe static implicit operator vfcore.CPTCDib*(DibHandle Ptr)
    {
        return Ptr._t;
    }
}
