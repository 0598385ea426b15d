using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

public class CNGObjPlayee : CPlayee
{
    protected readonly NativeRootObject _cpObject;

    protected rtObject _rtObject;

    protected MTime _tDefMarkIn;

    protected MTime _tDefMarkOut;

    /// <summary>
    /// Start and End come straight from the raw clip's in and out points on every read; they are
    /// not cached.
    /// </summary>
    public override MTime Start => _rtObject.As<rtiRawClip>().GetClipIn();

    public override MTime End => _rtObject.As<rtiRawClip>().GetClipOut();

    public override void InitializeUpdateForThisThread()
    {
    }

    public override void UninitializeUpdate()
    {
    }

    public override void ActivateListen()
    {
    }

    public override void StopListen()
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Update()
    {
        _changedEvent.Reset();
        return false;
    }

    public override CPlayeeId PlayeeId => _playeeId;

    /// <summary>
    /// Precedence is the default mark-in, then the clip's Start, then zero. Unassigned and
    /// minus-infinite values are skipped at each step.
    /// </summary>
    public override MTime DefaultViewStart
    {
        get
        {
            MTime result = default(MTime);
            if (!_tDefMarkIn.IsMInfinity && _tDefMarkIn.IsAssigned)
            {
                result = _tDefMarkIn;
            }
            else if (Start.IsAssigned && !Start.IsMInfinity)
            {
                result = Start;
            }
            else
            {
                MTime mTime = new MTime(0.0);
                result = mTime;
            }

            return result;
        }
    }

    /// <summary>
    /// Same order for the end. With no usable mark-out or End, the view spans ten time units from
    /// DefaultViewStart; for example, a start of 3.0 gives 13.0.
    /// </summary>
    public override MTime DefaultViewEnd
    {
        get
        {
            MTime result = default(MTime);
            if (!_tDefMarkOut.IsPInfinity && _tDefMarkOut.IsAssigned)
            {
                result = _tDefMarkOut;
            }
            else if (End.IsAssigned && !End.IsPInfinity)
            {
                result = End;
            }
            else
            {
                MTime mTime = new MTime(10.0);
                result = DefaultViewStart + mTime;
            }

            return result;
        }
    }

    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        if (!A_0)
        {
            base.Dispose(A_0: false);
            return;
        }

        try
        {
            base.Dispose(A_0: true);
        }
        finally
        {
            // The native root object is released after the base, even when base disposal throws.
            _cpObject.Dispose();
        }
    }
}
