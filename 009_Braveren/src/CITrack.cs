/*
 * Wraps an engine-side rtiTrack, taken from a master object snapshot, as a document proxy that
 * implements ITrack for the timeline. Most queries call CheckState and then read one of two
 * sources. The first is a per-clip BaseSourceTrackEntry from GetEntry, with a zero, false or None
 * result when the index has no entry. The second is an engine ID resolved through the document
 * into a typed object, with null or ID.InvalidId when the ID is invalid. The shared _rtiTrack
 * reference is set by the constructor and cleared when the engine object turns invalid or is
 * deleted. Tracing is gated by ResDebug levels, and FactoryMethod registers the constructor as the
 * proxy builder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;


/// <summary>
/// Proxy snapshot for one track object; _ObjectId, inherited from the base, is passed to the engine
/// whenever an engine call must know which track is meant.
/// </summary>
internal class CITrack:CProxyObjectSnapshot, Braveren.TaltaNia.ITrack
{
    /// <summary>
    /// Trace module number shared by every ResDebug check and DebugLog call in this class; the four
    /// constants after it are the levels tested against this module.
    /// </summary>
    private const uint EXT_NGE_BASE = 341;
    private const uint TEMPORARY_INFO = 3;
    private const uint TIMELINE_SERVICE_TRACE = 4;
    private const uint API_RESULT = 5;
    private const uint PLAYBACK_CONTEXT_FLOW_FEEDBACK_FLOW = 13;

    /// <summary>
    /// Engine interface behind this proxy; the constructor sets it, and OnNGObjectChanged and
    /// OnNGObjectDeleted set it to null.
    /// </summary>
    private rtiTrack _rtiTrack;

    public CITrack(CObjectSnapshot master) : base(master)
    {
        // The flag is set only after the cast succeeds, so if As<rtiTrack> throws, the finally
        // block disposes the half-built proxy before the exception leaves the constructor; a null
        // result without an exception does not count as failure here.
        bool isValid = false;
        try
        {
            _rtiTrack = MasterObject().As<rtiTrack>();
            isValid = true;
        }
        finally
        {
            if (!isValid)
                Dispose(true);
        }
    }

    /// <summary>
    /// Base change hook: it checks whether the engine track is still valid, traces the outcome at
    /// the playback-flow level, and on failure drops the engine reference and invalidates the
    /// proxy.
    /// </summary>
    override protected void OnNGObjectChanged()
    {
        if (!(_rtiTrack.IsValid()))
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, PLAYBACK_CONTEXT_FLOW_FEEDBACK_FLOW))
                DebugLog.Traceln(EXT_NGE_BASE, PLAYBACK_CONTEXT_FLOW_FEEDBACK_FLOW, "...Proxy '{0}' - INVALID!", GetType().FullName);

            // The reference is cleared before Invalidate runs, so nothing reached from Invalidate
            // can use the dead engine object through this field.
            _rtiTrack = null;
            Invalidate();
        }
        else
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, PLAYBACK_CONTEXT_FLOW_FEEDBACK_FLOW))
                DebugLog.Traceln(EXT_NGE_BASE, PLAYBACK_CONTEXT_FLOW_FEEDBACK_FLOW, "...Proxy '{0}' - Updated.", GetType().FullName);
        }

        // The base handler runs in both branches, after this proxy's own state has been updated.
        base.OnNGObjectChanged();
    }

    /// <summary>
    /// Deletion only clears the engine reference; unlike a change, it neither calls Invalidate nor
    /// the base handler here.
    /// </summary>
    override protected void OnNGObjectDeleted()
    {
        _rtiTrack = null;
    }

    /// <summary>
    /// Returns the engine's entry ID for the given index, scoped by this track's _ObjectId; it is
    /// not resolved into a document object.
    /// </summary>
    public virtual ID GetClipEntryId(uint value)
    {
        CheckState();
        return _rtiTrack.GetEntryId(_ObjectId, value);
    }

    public virtual ID GetClipId(uint value)
    {
        // Returns the raw clip ID, while GetClip and its siblings below resolve the same ID into
        // document objects.
        CheckState();
        return _rtiTrack.GetClipId(_ObjectId, value);
    }

    /// <summary>
    /// The clip at the index, as the document's object; null when the track has none there.
    /// </summary>
    public virtual IBaseClip GetClip(uint clipIndex)
    {
        CheckState();
        // GetDocumentObjectOrNull turns the clip ID into the document's object of the asked
        // interface; GetSuggestions and GetClipSpeed use this same clip ID and ask for other
        // interfaces.
        return GetDocumentObjectOrNull<IBaseClip>(_rtiTrack.GetClipId(_ObjectId, clipIndex));
    }

    public virtual ISuggestions GetSuggestions(uint clipIndex)
    {
        CheckState();
        // Same clip ID as GetClip, resolved as ISuggestions; null when the clip object does not
        // offer it or there is no clip.
        return GetDocumentObjectOrNull<ISuggestions>(_rtiTrack.GetClipId(_ObjectId, clipIndex));
    }

    /// <summary>
    /// The speed of the clip at the index, from the clip object; null when there is none.
    /// </summary>
    public virtual ISpeed GetClipSpeed(uint clipIndex)
    {
        CheckState();
        return GetDocumentObjectOrNull<ISpeed>(_rtiTrack.GetClipId(_ObjectId, clipIndex));
    }

    /// <summary>
    /// The time freeze of the clip at the index, from its freeze object; null when there is none.
    /// </summary>
    public virtual ISpeed GetClipTimeFreeze(uint clipIndex)
    {
        CheckState();
        // Unlike GetClipSpeed, the ID here comes from GetTimeFreezeId, so a clip may have a speed
        // object and a freeze object that differ, both returned as ISpeed.
        return GetDocumentObjectOrNull<ISpeed>(_rtiTrack.GetTimeFreezeId(_ObjectId, clipIndex));
    }

    public virtual ITransition GetFadeIn(uint clipIndex)
    {
        CheckState();
        // Fade-in transition object resolved from the engine's fade-in ID; GetFadeOut below does
        // the same with the fade-out ID.
        return GetDocumentObjectOrNull<ITransition>(_rtiTrack.GetFadeInId(_ObjectId, clipIndex));
    }

    public virtual ITransition GetFadeOut(uint clipIndex)
    {
        CheckState();
        return GetDocumentObjectOrNull<ITransition>(_rtiTrack.GetFadeOutId(_ObjectId, clipIndex));
    }

    /// <summary>
    /// The trim type of the clip's in or out edge, from its entry; None when the clip has no entry
    /// or no edge is asked for.
    /// </summary>
    public virtual TrimType GetTrimType(uint clipIndex, TrimPosition position)
    {
        CheckState();
        // The entry is looked up before the position is checked, so CheckState and GetEntry run
        // even when None is asked for.
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(clipIndex);
        if (entry == null || position == TrimPosition.None)
            return TrimType.None;
        // In picks uTrimIn and any other position except None picks uTrimOut; the raw uint is
        // mapped by ConvertTrimType, so a position of Out reads entry.uTrimOut.
        return ConvertTypes.ConvertTrimType(position == TrimPosition.In ? entry.uTrimIn : entry.uTrimOut);
    }

    public virtual uint GetClipEntryIndex(uint clipEntryId)
    {
        CheckState();
        // Reverse lookup: from an entry ID back to the clip index, done entirely by the engine.
        return _rtiTrack.GetClipEntryIndex(clipEntryId);
    }

    public virtual uint GetClipIndex(ID id)
    {
        CheckState();
        // The public ID is cast to the engine's NGID before the engine looks up the clip index.
        return _rtiTrack.GetClipIndex((NGID)id);
    }

    public virtual IOperatorProperty GetFormatterCustomProperty(uint clipIndex)
    {
        CheckState();
        // The engine's property object is handed back as it is, with no null check here.
        return _rtiTrack.GetFormatterCustomProperty(clipIndex);
    }

    public virtual ID GetSrcClipId(uint value)
    {
        CheckState();
        // Makes the same engine call as GetClipId, so both return the same ID for the same index.
        return _rtiTrack.GetClipId(_ObjectId, value);
    }

    public virtual MTime GetRecIn(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // A missing entry gives MTime(0.0), so a zero result cannot tell an empty index from a
        // clip whose record-in is at zero; every MTime getter that reads an entry here follows
        // this rule.
        return (entry == null) ? new MTime(0.0) : entry.tRecIn;
    }

    public virtual MTime GetDuration(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // Duration is read straight from the entry; it is not computed from record-in and other
        // times here.
        return (entry == null) ? new MTime(0.0) : entry.tDuration;
    }

    public virtual MTime GetMarkIn(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // The mark-in read here is also the reference point IsIgnoreTrimIn compares against.
        return (entry == null) ? new MTime(0.0) : entry.tMarkIn;
    }

    public virtual MTime GetMarkOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // The mark-out read here is also the reference point IsIgnoreTrimOut compares against.
        return (entry == null) ? new MTime(0.0) : entry.tMarkOut;
    }

    public virtual bool IsSelected(uint value)
    {
        CheckState();

        // Tracing pattern used through this class: at the more detailed level the call is logged
        // with its arguments, otherwise at the lower level with the name only, so each call writes
        // at most one entry.
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::IsSelected", "", value);
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::IsSelected");

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // No entry means not selected, and the result trace below is skipped.
        if (entry == null)
            return false;

        bool isSelected = entry.bSelected;

        // The result line is written at the API_RESULT level with no ResDebug check before it.
        DebugLog.Traceln(EXT_NGE_BASE, API_RESULT, " --> Return {0}", isSelected);

        return isSelected;
    }

    public virtual bool HasFadeIn(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // The null test short-circuits, so a missing entry gives false without touching its
        // fields; the other flag getters do the same.
        return (entry != null) && entry.bFadeIn;
    }

    public virtual bool HasFadeOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // Reports only the entry's flag; GetFadeOut resolves the transition object itself.
        return (entry != null) && entry.bFadeOut;
    }

    public virtual MTime GetRecFadeIn(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // Record-side fade-in time, 0.0 for a missing entry.
        return (entry == null) ? new MTime(0.0) : entry.tRecFadeIn;
    }

    public virtual MTime GetRecFadeOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        return (entry == null) ? new MTime(0.0) : entry.tRecFadeOut;
    }

    public virtual MTime GetOverlapIn(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        // Overlap time at the clip's in edge from the entry, 0.0 when the index has no entry.
        return (entry == null) ? new MTime(0.0) : entry.tOverlapIn;
    }

    public virtual MTime GetOverlapOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        return (entry == null) ? new MTime(0.0) : entry.tOverlapOut;
    }

    public virtual ID GetFadeInId(uint value)
    {
        CheckState();
        // Raw fade-in ID, the same engine call GetFadeIn resolves into a transition object.
        return _rtiTrack.GetFadeInId(_ObjectId, value);
    }

    public virtual ID GetFadeOutId(uint value)
    {
        CheckState();
        return _rtiTrack.GetFadeOutId(_ObjectId, value);
    }

    public virtual bool IsRippleTrim(uint value)
    {
        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        // True only when the entry exists and has its ripple-trim flag set.
        return (entry != null) && entry.bRipTrim;
    }

    public virtual bool IsOverwriteTrim(uint value)
    {
        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        return (entry != null) && entry.bOvrTrim;
    }

    public virtual bool IsSpeedApplied(uint value)
    {
        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        // Only the flag; the speed values themselves come from GetSpeedMode, GetSpeedValue and
        // GetSpeedOptions.
        return (entry != null) && entry.bSpeed;
    }

    public virtual MTime GetClipIn(uint value)
    {
        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        // Clip-in time stored in the entry, separate from mark-in and record-in.
        return (entry == null) ? new MTime(0.0) : entry.tClipIn;
    }

    public virtual MTime GetClipOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        return (entry == null) ? new MTime(0.0) : entry.tClipOut;
    }

    public virtual MTime GetPhysIn(uint value /* clip index */)
    {
        CheckState();
        // The engine fills both the in and out times in one call; GetPhysIn keeps the in time and
        // drops the out, so a caller needing both makes two engine calls.
        MTime tPhysIn = new MTime();
        MTime tPhysOut = new MTime();

        // Both MTime locals are passed by ref, so what the engine does not write keeps the value
        // of new MTime().
        _rtiTrack.GetPhysInOut(value, ref tPhysIn, ref tPhysOut);

        return tPhysIn;
    }

    public virtual MTime GetPhysOut(uint value /* clip index */)
    {
        CheckState();
        MTime tPhysIn = new MTime();
        MTime tPhysOut = new MTime();

        // Same engine call as GetPhysIn; only the out time is returned here.
        _rtiTrack.GetPhysInOut(value, ref tPhysIn, ref tPhysOut);

        return tPhysOut;
    }

    public virtual int GetZOrder(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);
        // A missing entry gives layer 0, the same value a clip stored at z-order 0 gives.
        return (entry == null) ? 0 : entry.zOrder;
    }

    public virtual ID GetVideoFormatterId(uint value)
    {
        CheckState();
        // Video formatter ID for the clip, scoped by this track's object ID and returned
        // unresolved.
        return _rtiTrack.GetVideoFormatterId(_ObjectId, value);
    }

    public virtual ID GetAudioPannerId(uint value)
    {
        CheckState();
        // Audio panner ID for the clip, returned unresolved as well.
        return _rtiTrack.GetAudioPannerId(_ObjectId, value);
    }

    public virtual bool IsIgnoreTrimIn(uint value)
    {
        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        if (entry == null)
            return false;

        // With the flag set and a stored position, the result is true only while that position
        // lies within 0.001 of mark-in; for example a position of 5.0000 against a mark-in of
        // 5.0004 gives a difference of 0.0004 and true, but against 5.2 it gives false, so the
        // flag stops applying once mark-in moves away.
        if (entry.bIgnoreTrimIn && entry.tIgnoreTrimInPos.IsAssigned)
            return Math.Abs((double)(entry.tIgnoreTrimInPos - entry.tMarkIn)) < 0.001;

        // Reached when the flag is clear, or when the flag is set but no position was assigned;
        // the flag is then returned as it is.
        return entry.bIgnoreTrimIn;
    }

    public virtual bool IsIgnoreTrimOut(uint value)
    {
        CheckState();
        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(value);

        if (entry == null)
            return false;

        // Same test as IsIgnoreTrimIn, comparing the stored out position with mark-out within
        // 0.001.
        if (entry.bIgnoreTrimOut && entry.tIgnoreTrimOutPos.IsAssigned)
            return Math.Abs((double)(entry.tIgnoreTrimOutPos - entry.tMarkOut)) < 0.001;

        return entry.bIgnoreTrimOut;

    }

    override public bool Valid
    {
        get
        {
            // An invalid master snapshot settles the answer before the document is looked at.
            if (!_masterSnapshot.Valid)
                return false;

            // Only a document that is a CDocument can veto validity; a null document or another
            // document type is ignored.
            CDocument Doc = GetDocument() as CDocument;
            if ((Doc != null) && !Doc.IsValid)
                return false;

            // Reached only when the master snapshot is valid, so this line gives true.
            return _masterSnapshot.Valid;
        }
    }

    public virtual IClipboardObject GetFadeInClipboard(uint clipIndex)
    {
        // In the clipboard getters the trace is written before CheckState runs, unlike the entry
        // getters above.
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFadeInClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFadeInClipboard");

        CheckState();

        // The engine builds the fade-in clipboard object for the clip index and it is returned as
        // it is.
        return _rtiTrack.GetFadeInClipboard(clipIndex);
    }

    public virtual IClipboardObject GetFadeOutClipboard(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFadeOutClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFadeOutClipboard");

        CheckState();
        return _rtiTrack.GetFadeOutClipboard(clipIndex);
    }

    public virtual IClipboardObject GetEffectsClipboard(uint clipIndex, EffectCopyType copyType)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetEffectsClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetEffectsClipboard");

        CheckState();
        // This overload passes the copy type through; the overload below lets the engine choose
        // what to copy.
        return _rtiTrack.GetEffectsClipboard(clipIndex, copyType);
    }

    public virtual IClipboardObject GetEffectsClipboard(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetEffectsClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetEffectsClipboard");

        CheckState();
        return _rtiTrack.GetEffectsClipboard(clipIndex);
    }

    public virtual IClipboardObject GetClipMasksClipboard(uint clipIndex, uint clipMaskIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipMasksClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipMasksClipboard");

        CheckState();
        // Copies one mask chosen by its index within the clip; the overload below takes only the
        // clip index.
        return _rtiTrack.GetClipMasksClipboard(clipIndex, clipMaskIndex);
    }

    public virtual IClipboardObject GetClipMasksClipboard(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipMasksClipboard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipMasksClipboard");

        CheckState();
        return _rtiTrack.GetClipMasksClipboard(clipIndex);
    }

    public virtual IClipboardObject GetPanoramaClipBoard(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetPanoramaClipBoard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetPanoramaClipBoard");

        CheckState();
        // Panorama clipboard object for the clip, built by the engine.
        return _rtiTrack.GetPanoramaClipBoard(clipIndex);
    }

    public virtual IClipboardObject GetPanAndZoomClipBoard(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetPanAndZoomClipBoard");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetPanAndZoomClipBoard");

        CheckState();
        return _rtiTrack.GetPanAndZoomClipBoard(clipIndex);
    }

    public virtual uint GetSelectClipCount()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetSelectClipCount");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetSelectClipCount");

        CheckState();
        // Counts only selected items, while GetClipCount counts every item on the track.
        return _rtiTrack.GetNSelectItems();
    }

    public virtual uint GetClipCount()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipCount");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipCount");

        CheckState();
        // Item count from the engine; valid clip indices for the per-clip getters are below this
        // count as far as GetEntry is concerned.
        return _rtiTrack.GetNItems();
    }

    public virtual ID GetVolumeID()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetVolumeID");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetVolumeID");

        CheckState();
        // Track-level volume ID, taken from this track's object ID with no clip index.
        return _rtiTrack.GetVolumeID(_ObjectId);
    }

    public virtual IEffectCollection GetClipEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipEffects");

        CheckState();

        NGID effectListId = _rtiTrack.GetClipEffectListId(_ObjectId, clipIndex);

        // Effect-list pattern shared below: an invalid NGID gives null without a document lookup,
        // otherwise the document object is cast with As<IEffectCollection>.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffectCollection>();
    }

    public virtual IEffectCollection GetClipExternEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipExternEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipExternEffects");

        CheckState();

        NGID effectListId = _rtiTrack.GetClipExternEffectListId(_ObjectId, clipIndex);

        // External effect list for the clip, resolved the same way as GetClipEffects.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffectCollection>();
    }

    public virtual IEffectCollection GetClipAllEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipAllEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipAllEffects");

        CheckState();

        NGID effectListId = _rtiTrack.GetClipAllEffectListId(_ObjectId, clipIndex);

        // Combined effect list for the clip, resolved through the document like the two above.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffectCollection>();
    }

    public virtual IEffectCollection GetClipMotionEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipMotionEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipMotionEffects");

        CheckState();

        // The motion-tracking effect ID is resolved as an effect collection, not as the motion
        // track returned by GetMotionTrack.
        NGID effectListId = _rtiTrack.GetMotionTrackEffectId(_ObjectId, clipIndex);

        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffectCollection>();
    }

    public virtual IEffectCollection GetClipBgMaskEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipBgMaskEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipBgMaskEffects");

        CheckState();

        NGID effectListId = _rtiTrack.GetClipBgMaskEffectId(_ObjectId, clipIndex);

        // Background-mask effect ID, resolved as a collection with the same invalid-ID check.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffectCollection>();
    }

    public virtual IMotionTrack GetMotionTrack(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetMotionTrack");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetMotionTrack");

        CheckState();

        NGID motionTrackId = _rtiTrack.GetMotionTrackId(_ObjectId, clipIndex);

        // Motion track object for the clip, null when the engine gives an invalid ID.
        return (motionTrackId.IsInvalid()) ? null : GetDocument().GetObject(motionTrackId).As<IMotionTrack>();
    }

    public virtual IEffect GetClipPanoramaEffect(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipPanoramaEffect");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipPanoramaEffect");

        CheckState();

        NGID effectListId = _rtiTrack.GetPanoramaEffectId(_ObjectId, clipIndex);

        // Unlike the effect lists above, the panorama ID is resolved as a single IEffect.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IEffect>();
    }

    public virtual IClipMaskCollection GetClipMaskEffects(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipMaskEffects");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipMaskEffects");

        CheckState();

        NGID effectListId = _rtiTrack.GetClipMaskListId(_ObjectId, clipIndex);

        // The mask list ID is resolved as IClipMaskCollection, which GetClipMasksClipboard copies
        // from by index.
        return (effectListId.IsInvalid()) ? null : GetDocument().GetObject(effectListId).As<IClipMaskCollection>();
    }

    public virtual IEffectSource GetMaskClip(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetMaskClip");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetMaskClip");

        CheckState();
        NGID maskClipId = _rtiTrack.GetMaskClipId(_ObjectId, clipIndex);

        // Mask source clip resolved as IEffectSource; null when the engine has no mask clip ID.
        return (maskClipId.IsInvalid()) ? null : GetDocument().GetObject(maskClipId).As<IEffectSource>();
    }

    /// <summary>
    /// The raw trim types come back from the engine as uint values and are mapped to TrimType.
    /// </summary>
    public virtual bool Trim_GetSelection(out uint uIn, out TrimType TrimTypeIn, out uint uOut, out TrimType TrimTypeOut)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::Trim_GetSelection");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::Trim_GetSelection");

        CheckState();

        // The engine returns trim types as uint, so locals receive them before they are converted
        // into the out parameters.
        uint trimTypeIn;
        uint trimTypeOut;

        // uIn and uOut are passed straight through; the engine writes all four values.
        bool selected = _rtiTrack.Trim_GetSelection(out uIn, out trimTypeIn, out uOut, out trimTypeOut);

        TrimTypeIn = ConvertTypes.ConvertTrimType(trimTypeIn);
        TrimTypeOut = ConvertTypes.ConvertTrimType(trimTypeOut);

        // The engine's return value is passed back unchanged after both conversions.
        return selected;
    }

    public virtual bool GetRange(MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetRange");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetRange");

        CheckState();
        // Time range to clip-index range is computed by the engine; both indices and the result
        // come straight from it.
        return _rtiTrack.GetRange(startTime, endTime, out startClipIndex, out endClipIndex);
    }

    public virtual bool GetMinMax(out MTime startTime, out MTime endTime)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetMinMax");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetMinMax");

        CheckState();
        // Earliest and latest times on the track, as reported by the engine.
        return _rtiTrack.GetMinMax(out startTime, out endTime);
    }

    public virtual IEffectCollection Effects
    {
        get
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
                DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::Effects::get");
            else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
                DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::Effects::get");

            CheckState();

            // Track-wide effects: this proxy is asked for ISource, and when it offers none the
            // result is null; no clip index is involved.
            ISource iISource = As<ISource>();
            return (iISource == null) ? null : iISource.SourceEffects;
        }
    }

    public virtual IFaderKeyFrameList GetFaderKeys(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFaderKeys");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFaderKeys");

        CheckState();

        // Fader keyframes for the clip, returned as the engine gives them.
        return _rtiTrack.GetFaderKeys(clipIndex);
    }

    public virtual IPannerKeyFrameList GetPannerKeys(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetPannerKeys");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetPannerKeys");

        CheckState();

        // Panner keyframes for the clip, returned as the engine gives them.
        return _rtiTrack.GetPannerKeys(clipIndex);
    }

    public virtual IList<ITrackSection> GetClipRangeInfo(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetClipRangeInfo");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetClipRangeInfo");

        CheckState();
        // Sections of one clip's range as computed by the engine.
        return _rtiTrack.GetClipRangeInfo(clipIndex);
    }

    public virtual IList<ITrackSection> GetFreezeSections(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFreezeSections");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFreezeSections");

        CheckState();
        // Freeze sections of one clip, as the engine computes them.
        return _rtiTrack.GetFreezeSections(clipIndex);
    }

    public virtual IList<ITrackSection> GetGaps()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetGaps");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetGaps");

        CheckState();
        // Gap sections for the whole track; no clip index is passed.
        return _rtiTrack.GetGaps();
    }

    public virtual FormatterScalerModes GetFormatterScalerMode(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFormatterScalerMode");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFormatterScalerMode");

        CheckState();
        // Scaler mode of the clip's formatter, read from the engine by clip index.
        return _rtiTrack.GetFormatterScalerMode(clipIndex);
    }

    public virtual FormatterAlphaModes GetFormatterAlphaMode(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFormatterAlphaMode");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFormatterAlphaMode");
        CheckState();

        // Alpha mode of the clip's formatter, read from the engine by clip index.
        return _rtiTrack.GetFormatterAlphaMode(clipIndex);
    }

    public virtual ID GetFormatter(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFormatter");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFormatter");

        CheckState();

        // The engine's formatter NGID is not returned directly; it is looked up in the document
        // and the document object's ObjectId is returned.
        NGID formatterID = _rtiTrack.GetFormatter(_ObjectId, clipIndex);

        if (formatterID.IsInvalid())
            return ID.InvalidId;

        IObjectSnapshot formatter = GetDocument().GetObject(formatterID);

        // A valid engine ID with no matching document object still gives ID.InvalidId.
        return (formatter == null) ? ID.InvalidId : formatter.ObjectId;
    }

    public virtual ID GetFormatterEffectID(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetFormatterEffectID");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetFormatterEffectID");

        CheckState();

        // Same resolve-and-return-ObjectId pattern as GetFormatter, using the format filter ID
        // instead.
        NGID formatterID = _rtiTrack.GetFormatFilterId(_ObjectId, clipIndex);

        if (formatterID.IsInvalid())
            return ID.InvalidId;

        IObjectSnapshot effect = GetDocument().GetObject(formatterID);

        return (effect == null) ? ID.InvalidId : effect.ObjectId;
    }

    public virtual SpeedMode GetSpeedMode(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetSpeedMode");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetSpeedMode");

        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(clipIndex);

        // The literal 0 converts to the SpeedMode enum, so a missing entry gives that enum's zero
        // value.
        return (entry == null) ? 0 : entry.SpeedMode;
    }

    public virtual double GetSpeedValue(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetSpeedValue");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetSpeedValue");

        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(clipIndex);

        // A missing entry gives a speed of 0.0, which callers must tell apart from a real speed
        // value.
        return (entry == null) ? 0.0 : entry.dSpeed;
    }

    public virtual SpeedOptions GetSpeedOptions(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetSpeedOptions");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetSpeedOptions");

        CheckState();

        BaseSourceTrackEntry entry = _rtiTrack.GetEntry(clipIndex);

        // A missing entry gives the zero value of SpeedOptions.
        return (entry == null) ? 0 : entry.SpeedOptions;
    }

    public virtual uint GetTrimMode(double position)
    {
        // This call and the group, time, selection, transition and mask-sign members below go
        // straight to the engine, with no tracing and no CheckState call before them.
        return _rtiTrack.GetTrimMode(position);
    }

    public virtual bool IsGroupSelected(uint index)
    {
        return _rtiTrack.IsGroupSelected(index);
    }

    public virtual bool ModifyGroup(uint index, int type, uint faGoup)
    {
        // Index, type and group value are handed to the engine unchanged, and its success flag is
        // returned.
        return _rtiTrack.ModifyGroup(index, type, faGoup);
    }

    public virtual uint GetGroup(uint index)
    {
        return _rtiTrack.GetGroup(index);
    }

    public virtual uint GetTrackLength()
    {
        // Track length as the engine reports it, returned as uint.
        return _rtiTrack.GetTrackLength();
    }

    public virtual double GetClipTime(uint index, int type)
    {
        // The meaning of the type argument is left to the engine; the double is returned as it is.
        return _rtiTrack.GetClipTime(index, type);
    }

    public virtual MTime GetMinSelect()
    {
        return _rtiTrack.GetMinSelect();
    }

    public virtual MTime GetMaxSelect()
    {
        return _rtiTrack.GetMaxSelect();
    }

    public virtual bool GetReplaceHolder(out MTime shadowIn, out MTime shadowOut)
    {
        // The engine writes both out times and its bool result is returned.
        return _rtiTrack.GetReplaceHolder(out shadowIn, out shadowOut);
    }

    public virtual bool GetClipTransitionIn(uint uIndex, ref double CT, ref double In, ref double duration, ref bool isCurClip)
    {
        // The ref values go to the engine and whatever it writes back reaches the caller, together
        // with the bool it returns.
        return _rtiTrack.GetClipTransitionIn(uIndex, ref CT, ref In, ref duration, ref isCurClip);
    }

    public virtual bool GetClipTransitionOut(uint uIndex, ref double CT, ref double In, ref double duration, ref bool isCurClip)
    {
        // Same ref pass-through as GetClipTransitionIn, asking the engine for the out transition.
        return _rtiTrack.GetClipTransitionOut(uIndex, ref CT, ref In, ref duration, ref isCurClip);
    }

    public virtual TrackType GetTrackType()
    {
        return _rtiTrack.GetTrackType();
    }

    public virtual bool GetMaskCreateSign(ref double mouseDownPos, ref double pos)
    {
        // Both positions are passed by ref, so the engine may change the caller's values.
        return _rtiTrack.GetMaskCreateSign(ref mouseDownPos, ref pos);
    }

    public virtual Byte[] GetVectorColorBrushMask(uint clipIndex)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE))
            DebugLog.LogFunc(EXT_NGE_BASE, TIMELINE_SERVICE_TRACE, "CITrack::GetVectorColorBrushMask");
        else if (ResDebug.Is_wPrintf_User_Level_Active(EXT_NGE_BASE, TEMPORARY_INFO))
            DebugLog.LogFunc(EXT_NGE_BASE, TEMPORARY_INFO, "CITrack::GetVectorColorBrushMask");
        CheckState();

        // The byte array from the engine is returned without a copy or a null check here.
        return _rtiTrack.GetVectorColorBrushMask(clipIndex);
    }

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiTrack.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      // The lambda receives the master snapshot and runs the constructor, which takes rtiTrack
      // from that snapshot again and disposes the proxy if that step throws.
      CreateProxy<rtiTrack>(args, master => new CITrack(master));
    }
};
