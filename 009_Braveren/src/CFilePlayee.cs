using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal class CFilePlayee : CPlayee
{
    protected readonly RtObjectHandle _clipObject;

    protected VideoSourceInfo? _videoSourceInfoCache;

    protected AudioSourceInfo? _audioSourceInfoCache;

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
        // File playees never report a change. The change event is cleared and Update returns false
        // on every call.
        _changedEvent.Reset();
        return false;
    }

    public override CPlayeeId PlayeeId => base.PlayeeId;

    /// <summary>
    /// An unassigned or minus-infinite Start falls back to time zero.
    /// </summary>
    public override MTime DefaultViewStart
    {
        get
        {
            MTime result = default(MTime);
            if (!Start.IsMInfinity && Start.IsAssigned)
            {
                return Start;
            }

            result = new MTime(0.0);
            return result;
        }
    }

    public override MTime DefaultViewEnd
    {
        get
        {
            MTime result = default(MTime);
            // An open or unassigned End is replaced by Start plus the default duration. For
            // example, Start 2.0 with a default duration of 5.0 gives 7.0.
            if (!End.IsPInfinity && End.IsAssigned)
            {
                return End;
            }

            result = OnGetDefaultDuration();
            return Start + result;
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
            // Runs in finally so the clip object is released even if base disposal throws. It is
            // skipped on the finalizer path.
            _clipObject.Dispose();
        }
    }
}
