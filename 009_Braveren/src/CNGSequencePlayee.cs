using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal class CNGSequencePlayee : CNGNativeRangePlayee, ISequencePlayee
{
    /// <summary> _closeDocument </summary>
    protected bool _closeDocument;

    /// <summary> _isMask3DPreview </summary>
    protected bool _isMask3DPreview = false;


    /// <summary> CNGSequencePlayee </summary>
    protected CNGSequencePlayee() : base(NGID.InvalidId) { }


    /// <summary> CNGSequencePlayee </summary>
    public CNGSequencePlayee(NGID clipId) : base(clipId)
    {
        var completed = false; try
        {
            _closeDocument = false;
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


    /// <summary>
    /// A playee of a clip within its track: the whole track when bEntireTrackToPlay, else the clip
    /// alone, in the document they belong to (the engine renders it at the video format).
    /// </summary>
    public CNGSequencePlayee(ID trackID, ID clipID, VideoFormat videoFormat, bool bEntireTrackToPlay)
        : this(NGID.op_Implicit(bEntireTrackToPlay ? trackID : clipID))
    {
    }

    /// <summary> A playee of one track of a sequence, in the sequence's document. </summary>
    public CNGSequencePlayee(ID seqID, ID trackID, VideoFormat videoFormat)
        : this(NGID.op_Implicit(trackID))
    {
    }

    /// <summary> UnbindNGID </summary>
    private void UnbindNGID()
    {
        if ((_id != null) && !_id.IsInvalid() && _closeDocument)
        {
            DocumentManager.Instance().CloseDocument(_id.DocId);
        }
        // Once reset, DisplaySequence returns null.
        _id = NGID.InvalidId;
    }

    /// <summary> DisplaySequence </summary>
    virtual public ISequence DisplaySequence
    {
        get
        {
            if ((_id != null) && !_id.IsInvalid())
            {
                // Any missing step (document or root object) yields null instead of throwing.
                IDocument pDoc = DocumentManager.Instance().IDocumentManager_GetDocument(_id.DocId);
                if (pDoc == null)
                {
                    return null;
                }
                IObjectSnapshot snapRoot = pDoc.GetObject(pDoc.RootObjectId);
                if (snapRoot == null)
                {
                    return null;
                }
                return snapRoot.As<ISequence>();
            }
            return null;
        }
    }

    /// <summary>
    /// The mask track's properties are taken over into the preview the playee's sequence renders;
    /// displayPanelObj shows the mask's panel object in it.
    /// </summary>
    public virtual unsafe void AsycMaskProperty(ID seqID, ID trackID, bool displayPanelObj)
    {
        NGID sequence = seqID as NGID;
        NGID track = trackID as NGID;
        if ((sequence == null) || (track == null))
        {
            return;
        }
        NativeMethods.SyncMaskProperty(_viewObjectFrozen.W(), sequence, track, displayPanelObj);
    }

    /// <summary> OnUpdateClipInOut </summary>
    protected override bool OnUpdateClipInOut()
    {
        // A sequence always spans 0 to plus infinity, so DefaultViewEnd becomes 0 plus the default
        // duration.
        _start = new MTime(0.0);
        _end = MTime.PInfinity;
        return true;
    }

    /// <summary> Dispose </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
                // The id is unbound before base disposal. The base still runs if unbinding throws.
                UnbindNGID();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        }
    }
}
