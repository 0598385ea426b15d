using System;
using System.Runtime.InteropServices;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <summary> CNGObjIDPlayee </summary>
public abstract class CNGObjIDPlayee : CPlayee, IPlayee
{
    /// <summary>
    /// Trace module and level, used to check whether tracing is active before writing.
    /// </summary>
    private const uint TraceModule = 346;
    private const uint TraceLevel = 3;

    /// <summary> _adjustSize </summary>
    protected bool _adjustSize;

    /// <summary> _id </summary>
    protected NGID _id;

    /// <summary> _doc </summary>
    protected IDocumentInstance _doc;

    /// <summary> _viewObject </summary>
    protected ngObject _viewObject;

    /// <summary> _viewObjectFrozen </summary>
    protected readonly NativeRootObject _viewObjectFrozen;

    /// <summary> _videoSourceInfoCache </summary>
    protected VideoSourceInfo? _videoSourceInfoCache;

    /// <summary> _audioSourceInfoCache </summary>
    protected AudioSourceInfo? _audioSourceInfoCache;

    /// <summary> OnUpdateClipInOut </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    protected abstract bool OnUpdateClipInOut();

    /// <summary>
    /// A playee bound to no update thread and no object yet (see SetId).
    /// </summary>
    protected CNGObjIDPlayee()
    {
        _viewObjectFrozen = new NativeRootObject();
        _updateThreadId = int.MaxValue;
    }

    /// <summary>
    /// The object the playee plays, frozen as its document holds it now until the first Update.
    /// </summary>
    protected unsafe void SetId(NGID id)
    {
        _id = id;
        _viewObjectFrozen.op_Assign(Module1.GetDocumentObject(id.DocId, id.ObjPath));
    }

    /// <summary> InitializeUpdateForThisThread </summary>
    public override void InitializeUpdateForThisThread()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(TraceModule, TraceLevel))
        {
            DebugLog.Traceln(TraceModule, TraceLevel, "CNGObjIDPlayee::InitializeUpdateForThisThread Subscribe", new object[0]);
        }

        // int.MaxValue marks that no update thread is bound. A repeat call from the bound thread
        // does nothing. A call from any other thread while bound throws.
        lock (this)
        {
            int updateThreadId = _updateThreadId;
            if (Thread.CurrentThread.ManagedThreadId == updateThreadId)
            {
                return;
            }

            if (updateThreadId != int.MaxValue)
            {
                throw new InvalidOperationException("Only one Client/Thread can use a Playee for Playback!");
            }

            // A null or invalid id skips the lookup. The thread is still bound, but _doc stays
            // null, so ActivateListen subscribes nothing.
            if ((_id != null) && !_id.IsInvalid())
            {
                _doc = DocumentManager.Instance().GetDocument(_id.DocId);
                if (_doc == null)
                {
                    // These throws happen before _updateThreadId is set, so the playee stays
                    // unbound and the call can be retried.
                    throw new ArgumentException();
                }

                _viewObject = _doc.GetNGObject(_id);
                if (_viewObject == null)
                {
                    throw new ArgumentException();
                }
            }

            _updateThreadId = Thread.CurrentThread.ManagedThreadId;
        }
    }

    /// <summary> UninitializeUpdate </summary>
    public override void UninitializeUpdate()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(TraceModule, TraceLevel))
        {
            DebugLog.Traceln(TraceModule, TraceLevel, "CNGObjIDPlayee::UninitializeUpdate Subscribe", new object[0]);
        }

        lock (this)
        {
            if (_updateThreadId == int.MaxValue)
            {
                return;
            }

            // StopListen needs _doc, so _doc is cleared only after unsubscribing.
            _updateThreadId = int.MaxValue;
            StopListen();
            _doc = null;
            _viewObject = null;
        }
    }

    /// <summary> ActivateListen </summary>
    public override void ActivateListen()
    {
        // Caches are cleared when listening starts, so no source info from before the subscription
        // survives.
        IDocument document = (IDocument)_doc;
        if (document != null)
        {
            document.Changed += OnDocumentChanged;
            ClearCaches();
        }
    }

    /// <summary> StopListen </summary>
    public override void StopListen()
    {
        IDocument document = (IDocument)_doc;
        if (document != null)
        {
            document.Changed -= OnDocumentChanged;
        }
    }

    /// <summary> PlayeeId </summary>
    public override CPlayeeId PlayeeId { get { return base.PlayeeId; } }

    /// <summary> DefaultViewStart </summary>
    public override MTime DefaultViewStart
    {
        get
        {
            // Start is used only when it is assigned and not minus infinity. Otherwise the view
            // starts at 0.
            if (!Start.IsMInfinity && Start.IsAssigned)
            {
                return Start;
            }
            return new MTime(0.0);
        }
    }

    /// <summary> DefaultViewEnd </summary>
    public override MTime DefaultViewEnd
    {
        get
        {
            // If End is unbounded or unassigned, the view ends at start plus the default duration.
            // For example, a start of 2 s with the base default of 10 s gives 12 s.
            if (!End.IsPInfinity && End.IsAssigned)
            {
                return End;
            }
            MTime duration = OnGetDefaultDuration();
            return DefaultViewStart + duration;
        }
    }

    /// <summary> SetPreviewAdjustMode </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SetPreviewAdjustMode([MarshalAs(UnmanagedType.U1)] bool active)
    {
        SizeAdjustMode = active;
        return true;
    }

    /// <summary> SizeAdjustMode </summary>
    public virtual bool SizeAdjustMode
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _adjustSize; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { _adjustSize = value; }
    }

    /// <summary> OnDocumentChanged </summary>
    protected void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
    {
        // Only these change types clear caches. Any other type is ignored.
        if (e.ChangeType == DocumentChangeType.Modified
            || e.ChangeType == DocumentChangeType.Inserted
            || e.ChangeType == DocumentChangeType.Deleted
            || e.ChangeType == DocumentChangeType.SimulateChange
            || e.ChangeType == DocumentChangeType.Reloaded
            || e.ChangeType == DocumentChangeType.RecompileRequired)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(TraceModule, TraceLevel))
            {
                DebugLog.Traceln(TraceModule, TraceLevel, "CNGObjIDPlayee::OnDocumentChanged {0}", new object[] { e.ChangeType });
            }

            ClearCaches();

            // Caches are cleared for any matching change in the document. The recompile and
            // simulate flags and the event are set only when this playee's own object changed. If
            // several entries match, the last one sets the flags.
            foreach (ObjectChangedInfo changedInfo in e.ChangedObjectIds)
            {
                if (changedInfo.ObjectId == _id)
                {
                    _forceRecompile = (e.ChangeType == DocumentChangeType.RecompileRequired);
                    _simulate = (e.ChangeType == DocumentChangeType.SimulateChange);

                    if (ResDebug.Is_wPrintf_User_Level_Active(TraceModule, TraceLevel))
                    {
                        DebugLog.Traceln(TraceModule, TraceLevel, "CNGObjIDPlayee::OnDocumentChanged DocID {0}", new object[] { _id.ToString() });
                    }

                    // A manual-reset event stays signalled until something resets it.
                    _changedEvent.Set();
                }
            }
        }
    }

    /// <summary> ClearCaches </summary>
    protected virtual void ClearCaches()
    {
        _videoSourceInfoCache = null;
        _audioSourceInfoCache = null;
    }

    /// <summary> The categories the playee's object reports; none when it offers no rtiGetCategories. </summary>
    public override unsafe Braveren.TaltaNia.SourceCategories Categories
    {
        get
        {
            rtiGetCategories spInterface = new ngObject(_viewObjectFrozen.W(), _id).As<rtiGetCategories>();
            return spInterface == null ? Braveren.TaltaNia.SourceCategories.None : spInterface.GetCategories();
        }
    }

    /// <summary> The routings the playee's object uses for the categories; none when it offers no rtiGetRouting. </summary>
    public override unsafe Routings GetRoutings(Braveren.TaltaNia.SourceCategories categories)
    {
        rtiGetRouting spInterface = new ngObject(_viewObjectFrozen.W(), _id).As<rtiGetRouting>();
        return spInterface == null ? Routings.None : spInterface.GetRouting((eSourceCategory)categories);
    }

    /// <summary>
    /// Takes over the document's changes on the update thread: the object is frozen as the document
    /// holds it now and the clip's in and out are read again. True when the playee's own object
    /// changed since the last update; the change event is cleared.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool Update()
    {
        bool changed = _changedEvent.WaitOne(0);
        _changedEvent.Reset();
        if ((_id == null) || _id.IsInvalid())
        {
            return false;
        }

        _viewObjectFrozen.op_Assign(Module1.GetDocumentObject(_id.DocId, _id.ObjPath));
        OnUpdateClipInOut();
        return changed;
    }

    /// <summary>
    /// The frozen object's video and audio format at the position, kept until the next change;
    /// false when the object offers no rtiGetResolution or does not tell.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
    {
        if (_videoSourceInfoCache.HasValue)
        {
            info = _videoSourceInfoCache.Value;
            return true;
        }

        if (!ReadVideoSourceInfo(new ngObject(_viewObjectFrozen.W(), _id), position, out info))
            return false;

        _videoSourceInfoCache = info;
        return true;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info)
    {
        if (_audioSourceInfoCache.HasValue)
        {
            info = _audioSourceInfoCache.Value;
            return true;
        }

        if (!ReadAudioSourceInfo(new ngObject(_viewObjectFrozen.W(), _id), position, out info))
            return false;

        _audioSourceInfoCache = info;
        return true;
    }

    /// <summary>
    /// The run-time object the player plays: the frozen object.
    /// </summary>
    public override unsafe vfcore.CPRTObject* GetRTObject(vfcore.CPRTObject* p0)
    {
        NativeModule.AssignPrtObject(p0, _viewObjectFrozen.W());
        return p0;
    }

    /// <summary> OnGetDefaultDuration </summary>
    protected override unsafe MTime OnGetDefaultDuration()
    {
        // Reads from the frozen root, not _viewObject. Objects without rtiSuggestDuration fall
        // back to the base default.
        rtiSuggestDuration spInterface = new ngObject(_viewObjectFrozen.W(), _id).As<rtiSuggestDuration>();
        if (spInterface == null)
        {
            return base.OnGetDefaultDuration();
        }
        return spInterface.GetSuggestedDuration();
    }

    /// <summary> Dispose </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // The base is disposed first. The frozen object is released in finally, so it is released
        // even if the base throws.
        if (disposing)
        {
            try
            {
                base.Dispose(true);
            }
            finally
            {
                _viewObjectFrozen.Dispose();
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
