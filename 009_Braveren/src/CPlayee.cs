using System;
using System.Runtime.InteropServices;
using System.Threading;
using Braveren.TaltaNia;

using IPlayee = Braveren.TaltaNia.IPlayee;
using IRTInterface = Braveren.TaltaNia.IRTInterface;

/// <summary> CPlayee </summary>
public abstract class CPlayee : CExternalInterface, IPlayee
{
    /// <summary>  CPlayee </summary>
    public CPlayee()
    {
        // Created already signalled, so a waiter does not block before the first change.
        _changedEvent = new ManualResetEvent(true);

        var completed = false; try
        {
            _boundaryMode = PlayeeBoundaryMode.None;
            completed = true;
        }
        finally
        {
            if (!completed)
            {
                base.Dispose(true);
            }
        }
    }

    /// <summary> GetVideoSourceInfo </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info);

    /// <summary> GetAudioSourceInfo </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info);

    /// <summary>
    /// The source's video format at the position; false when it offers no rtiGetResolution or does not tell.
    /// </summary>
    protected static bool ReadVideoSourceInfo(rtObject source, MTime position, out VideoSourceInfo info)
    {
        rtiGetResolution spInterface = source.As<rtiGetResolution>(true);
        if ((spInterface == null) || !spInterface.GetVideoSourceInfo(position, out info))
        {
            info = new VideoSourceInfo();
            return false;
        }
        return true;
    }

    /// <summary>
    /// The source's audio format at the position; false when it offers no rtiGetResolution or does not tell.
    /// </summary>
    protected static bool ReadAudioSourceInfo(rtObject source, MTime position, out AudioSourceInfo info)
    {
        rtiGetResolution spInterface = source.As<rtiGetResolution>(true);
        if ((spInterface == null) || !spInterface.GetAudioSourceInfo(position, out info))
        {
            info = new AudioSourceInfo();
            return false;
        }
        return true;
    }

    /// <summary> Categories </summary>
    public abstract Braveren.TaltaNia.SourceCategories Categories { get; }

    /// <summary> GetRoutings </summary>
    public abstract Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories);

    /// <summary> IsNullPlayee </summary>
    virtual public bool IsNullPlayee
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }


    /// <summary> Start </summary>
    public virtual MTime Start { get { return _start; } }


    /// <summary> End </summary>
    public virtual MTime End { get { return _end; } }


    /// <summary> SetBoundaryMode </summary>
    public virtual bool SetBoundaryMode(PlayeeBoundaryMode mode)
    {
        _boundaryMode = mode;
        return true;
    }


    /// <summary> SetPreviewAdjustMode </summary>
    public virtual bool SetPreviewAdjustMode([MarshalAs(UnmanagedType.U1)] bool active)
    {
        //In the base class we do not
        //understand what it means to be
        //in preview adjust mode.
        return false;
    }


    /// <summary> Has3DContent </summary>
    public virtual bool Has3DContent()
    {
        MTime timePos = new MTime(0.0);
        VideoSourceInfo info = new VideoSourceInfo();

        // Only position 0 is sampled. If no info is available there, the source is treated as not
        // 3D.
        if (!GetVideoSourceInfo(timePos, out info))
            return false;

        // Any stereoscopic type other than None counts as 3D.
        bool has3D = (info.VideoFormat.StereoscopicType != null && info.VideoFormat.StereoscopicType != StereoscopicType.None) ? true : false;
        return has3D;
    }


    /// <summary> Changed </summary>
    public event EventHandler<EventArgs> Changed;

    protected void raise_Changed(object sender, EventArgs e)
    {
        // Copying to a local prevents a null invoke if the last handler unsubscribes concurrently.
        var handler = Changed;
        if ((handler != null))
        {
            handler.Invoke(sender, e);
        }
    }

    /// <summary> ChangedEvent </summary>
    public ManualResetEvent ChangedEvent { get { return _changedEvent; } }


    /// <summary> InitializeUpdateForThisThread </summary>
    public abstract void InitializeUpdateForThisThread();

    /// <summary> UninitializeUpdate </summary>
    public abstract void UninitializeUpdate();

    /// <summary> ActivateListen </summary>
    public abstract void ActivateListen();

    /// <summary> StopListen </summary>
    public abstract void StopListen();

    /// <summary> Update </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public abstract bool Update();

    // GetSeekMonitor default implementation returning no Monitor
    /// <summary> GetSeekMonitor </summary>
    public virtual MTime GetSeekMonitor(eSeekMonitor eSM, double OutFrameSize, ref ID seekID, ref int syncID)
    {
        // Unassigned means this playee offers no seek monitor.
        return MTime.Unassigned;
    }

    /// <summary> _playeeId </summary>
    public CPlayeeId _playeeId;
    /// <summary> PlayeeId </summary>
    public virtual CPlayeeId PlayeeId { get { if (_playeeId == null) { _playeeId = new CUniquePlayeeId(); } return _playeeId; } }


    /// <summary> DefaultViewStart </summary>
    public virtual MTime DefaultViewStart { get { return Start; } }

    /// <summary> DefaultViewEnd </summary>
    public virtual MTime DefaultViewEnd { get { return End; } }

    /// <summary> GetRTInterface </summary>
    public virtual T GetRTInterface<T>() where T : IRTInterface
    {
        // By default no runtime interface is supplied.
        return default(T);
    }

    /// <summary> GetRTObject </summary>
    public abstract unsafe vfcore.CPRTObject* GetRTObject(vfcore.CPRTObject* p0);


    /// <summary> OnGetDefaultDuration </summary>
    protected virtual MTime OnGetDefaultDuration()
    {
        // Fallback duration of 10 used when no subclass can suggest one.
        return new MTime(10.0);
    }



    /// <summary> _changedEvent </summary>
    protected ManualResetEvent _changedEvent;

    /// <summary> _start </summary>
    protected MTime _start;

    /// <summary> _end </summary>
    protected MTime _end;

    /// <summary> _updateThreadId </summary>
    protected int _updateThreadId;

    /// <summary> _boundaryMode </summary>
    protected PlayeeBoundaryMode _boundaryMode;

    /// <summary> _simulate </summary>
    public bool _simulate;

    /// <summary> _forceRecompile </summary>
    public bool _forceRecompile;
}
