using System;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Collections.Generic;
using vfcore;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

/// <summary>
/// A sequence interface that exposes the underlying sequence data in an ngObject
/// </summary>
internal partial class CISequence : CProxyObjectSnapshot, ISequence, IBaseClip, IImageSource
{
    /// <summary>
    /// Constructor that takes the master object
    /// </summary>
    /// <param name="master">The master NG object that this proxy encapsulates</param>
    public CISequence(CObjectSnapshot master) : base(master)
    {
        // The flag starts true so that any exception from the cast below leaves it set and the
        // finally block releases the partly built proxy before the exception leaves the
        // constructor.
        bool failed = true;
        try
        {
            _rtiNGSequence = MasterObject().As<rtiNGSequence>();
            failed = false;
        }
        finally
        {
            // Only a failed cast disposes here; on success the proxy keeps the master object and
            // the cached sequence interface.
            if(failed)
            {
                Dispose(true);
            }
        }
    }

    /// <summary>
    /// An empty array, so this sequence reports no image parameter usages; the same instance is
    /// returned to every caller.
    /// </summary>
    public static ImageParameterUsageFlags[] _parameterUsages = new ImageParameterUsageFlags[0];

    /// <summary>
    /// Called after the underlying NG object has been changed
    /// </summary>
    protected override void OnNGObjectChanged()
    {
        // Once the sequence is no longer valid the cached interface is dropped and the proxy
        // invalidated, so later calls fail on the null field rather than reaching stale native
        // data.
        if(!_rtiNGSequence.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!",
                                GetType().FullName);
            }
            _rtiNGSequence = null;
            Invalidate();
        }
        else
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.",
                                GetType().FullName);
            }
        }
        // The base handler runs last, after the cached interface has been refreshed or cleared.
        base.OnNGObjectChanged();
    }

    /// <summary>
    /// Called after the underlying NG object has been deleted
    /// </summary>
    protected override void OnNGObjectDeleted()
    {
        // After deletion every member that dereferences the field throws, because nothing
        // re-acquires it.
        _rtiNGSequence = null;
    } // end OnNGObjectDeleted

    /// <summary>
    /// Returns the number of tracks in the sequence
    /// </summary>
    /// <returns>the number of tracks</returns>
    public virtual uint GetTrackCount()
    {
        return _rtiNGSequence.Track_GetNTracks();
    }

    /// <summary>
    /// Returns the index of the main track in the sequence
    /// </summary>
    /// <returns>the index of the main track</returns>
    public virtual uint GetMainTrackIndex()
    {
        return _rtiNGSequence.Track_GetMainTrackIndex();
    }

    /// <summary>
    /// Returns the index of the Hardocded Story Track
    /// </summary>
    /// <returns>the index of the Hardcoded Story Track</returns>
    public virtual uint GetStoryTrackIndex()
    {
        return _rtiNGSequence.Track_GetStoryTrackIndex();
    }

    /// <summary>
    /// Gets the number of clips in the specified track.
    /// </summary>
    public virtual uint GetClipCount(int trackIndex)
    {
        // The signed overload asks the sequence directly, while the unsigned one reads the item
        // count of the track; keep the argument type in mind when choosing between them.
        return _rtiNGSequence.GetClipCount(trackIndex);
    } // end GetClipCount


    public virtual uint GetClipCount(uint trackIndex)
    {
        return _rtiNGSequence.Track_GetNItems(trackIndex);
    }

    /// <summary>
    /// Returns the index of the specified track.  Returns -1 if the track is not found
    /// </summary>
    /// <param name="track">the track to find the index for</param>
    /// <returns>the index of the track, or -1 if not found</returns>
    public virtual uint GetTrackIndex(ITrack track)
    {
        // Linear scan comparing object ids, so the cost grows with the track count.
        uint count = GetTrackCount();
        for (uint i = 0; i < count; i++)
        {
            if (GetTrack(i).ObjectId == track.ObjectId)
            {
                return i;
            }
        }
        // Not found is reported as 0xffffffff, the unsigned value that the summary calls -1;
        // callers must compare against that value, not a negative number.
        return 0xffffffff;
    }

    public virtual uint GetTrackIndex(uint trackId)
    {
        return _rtiNGSequence.Track_GetIndex(trackId);
    }

    public virtual uint GetTrackEntryId(uint trackIndex)
    {
        return _rtiNGSequence.Track_GetEntryId(trackIndex);
    }

    public virtual IClipboardObject GetTrackEffectsClipboard(uint trackIndex)
    {
        return _rtiNGSequence.Track_GetEffectsClipboard(trackIndex);
    }

    /// <summary>
    /// Gets the SourceCategories of the specified track.
    /// </summary>
    public virtual unsafe Braveren.TaltaNia.SourceCategories GetTrackAllowedSourceCategories(uint trackIndex)
    {
        // The header is read through an adapter that takes the native header, so KeepAlive below
        // keeps this proxy, and with it the sequence, reachable until the read has finished.
        SourceCategories sc = (SourceCategories)rtiNGRecordingTrackHeaderWithCategoryNetAdapter.Get_allowedSourceCategories(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return sc;
    } // end GetTrackAllowedSourceCategories

    /// <summary>
    /// Gets the SourceCategories of the specified track.
    /// </summary>
    public virtual unsafe Braveren.TaltaNia.SourceCategories GetTrackSourceCategories(uint trackIndex)
    {
        SourceCategories sc = (SourceCategories)rtiNGRecordingTrackHeaderWithCategoryNetAdapter.Get_sourceCategory(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return sc;
    } // end GetTrackSourceCategories

    /// <summary>
    /// gets the name of the specified track
    /// </summary>
    public virtual unsafe string GetTrackName(uint trackIndex)
    {
        string result;
        // The native string handle is disposed as soon as it has been copied into a managed
        // string.
        using (NativeStringHandle sb = rtiNGRecordingTrackHeaderWithNameNetAdapter.Get_name(_rtiNGSequence.Track_GetHeader(trackIndex)))
        {
            result = (string)sb;
        }
        GC.KeepAlive(this);
        return result;
    } // end GetTrackName
    /// <summary>
    /// Gets the sublevel value. Sublevel is the vertical position between tracks.
    /// Any track can have 99 sublevels above it and 99 sublevels below.
    /// The default position is 100
    /// </summary>
    /// <param name="trackIndex">Track index</param>
    /// <returns>the sub level</returns>
    public virtual unsafe uint GetTrackSubLevel(uint trackIndex)
    {
        // Per the summary, 100 is the default sublevel, with 99 positions either side, so values
        // run from 1 to 199.
        uint sublevel = rtiNGRecordingTrackHeaderWithNameNetAdapter.Get_subLevel(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return sublevel;
    }

    /// <summary>
    /// Gets a value that indicates if the track is software protected.
    /// </summary>
    /// <param name="trackIndex">the 0-based index of the track</param>
    /// <returns>true if the track is protected</returns>
    public virtual unsafe bool IsTrackProtected(uint trackIndex)
    {
        bool is_protected = rtiNGRecordingTrackHeaderWithNameNetAdapter.Get_isProtected(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return is_protected;
    }

    /// <summary>
    /// Returns true if the track is collapsed
    /// </summary>
    public virtual unsafe bool IsTrackCollapsed(uint trackIndex)
    {
        bool is_collapsed = rtiNGRecordingTrackHeaderWithFilterNetAdapter.Get_isCollapsed(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return is_collapsed;
    }

    /// <summary>
    /// Gets a value that indicates if the track is calidated for Narration activity only
    /// </summary>
    public virtual unsafe bool IsTrackNarrator(uint trackIndex)
    {
        bool v = rtiNGRecordingTrackHeaderEnhancedNetAdapter.Get_isNarrationTrack(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return v;
    }

    /// <summary>
    /// Gets the assigned language for VO track. The track can be declared with the specified language.
    /// </summary>
    public virtual unsafe string GetTrackLanguage(uint trackIndex)
    {
        string result;
        // The language string is copied out before the handle is released, as in GetTrackName.
        using (NativeStringHandle sb = rtiNGMultiLanguageTrackHeaderNetAdapter.Get_userSpecifiedLanguage(_rtiNGSequence.Track_GetHeader(trackIndex)))
        {
            result = (string)sb;
        }
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Returns true if the track is expanded
    /// </summary>
    public virtual unsafe bool IsTrackExpanded(uint trackIndex)
    {
        bool is_expanded = rtiNGRecordingTrackHeaderWithFilterNetAdapter.Get_isExpanded(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return is_expanded;
    }

    /// <summary>
    /// Returns true if the track is a sub-virtual track
    /// </summary>
    public virtual unsafe bool IsSubVirtualTrack(uint trackIndex)
    {
        bool is_subvirtual = rtiNGRecordingTrackHeaderWithFilterNetAdapter.Get_isSubVirtualTrack(_rtiNGSequence.Track_GetHeader(trackIndex));
        GC.KeepAlive(this);
        return is_subvirtual;
    }

    /// <summary>
    /// Gets the volume of the track in relative units, between 0.0 and 1.0
    /// </summary>
    /// <param name="trackIndex">Track index</param>
    /// <returns>the relative volume</returns>
    public virtual double GetTrackLevel(uint trackIndex)
    {
       return _rtiNGSequence.Track_GetVolume(trackIndex);
    }

    /// <summary>
    /// Finds the range of clips on a given track that overlap a certain time range
    /// </summary>
    /// <param name="trackIndex">0-based index of the track to traverse</param>
    /// <param name="startTime">the time that the range starts</param>
    /// <param name="endTime">the time that the range ends</param>
    /// <param name="startClipIndex">0-based index of the beginning of the range</param>
    /// <param name="endClipIndex">0-based index of the end of the range</param>
    /// <returns>true if clips were found in the range</returns>
    public virtual bool GetRange(uint trackIndex, MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex)
    {
        return _rtiNGSequence.GetRange(trackIndex, startTime, endTime, out startClipIndex, out endClipIndex);
    }

    /// <summary>
    /// Gets a list of magnetic points based on the magnetic point type
    /// </summary>
    /// <param name="type">the type of magnetic point to build</param>
    /// <returns>the magnetic points that were built</returns>
    public virtual IKeyFrameList GetMagneticPoints(MagneticPointType type)
    {
        return _rtiNGSequence.GetMagneticPoints(type);
    }

    /// <summary>
    /// Sets in and out points for the specified track
    /// </summary>
    /// <param name="trackIndex">0-based index of the track</param>
    /// <param name="clipIn">the starting point, in seconds</param>
    /// <param name="clipOut">the end point, in seconds</param>
    public virtual void SetClipInfo(int trackIndex, double clipIn, double clipOut)
    {
        _rtiNGSequence.SetClipInfo(trackIndex, clipIn, clipOut);
    }

    /// <summary>
    /// Returns the starting point for a clip at the specified track and clip indices
    /// </summary>
    public virtual double GetClipIn(int trackIndex, int index)
    {
        return _rtiNGSequence.GetClipIn(trackIndex, index);
    } // end GetClipIn

    /// <summary>
    /// Returns the end point of a clip at the specified track and clip indices
    /// </summary>
    public virtual double GetClipOut(int trackIndex, int index)
    {
        return _rtiNGSequence.GetClipOut(trackIndex, index);
    } // end GetClipOut

    /// <summary>
    /// Clears any in and out info that was set for the clips on the specified track
    /// </summary>
    public virtual void ClearClipInfo(int trackIndex)
    {
        _rtiNGSequence.ClearClipInfo(trackIndex);
    } // end ClearClipInfo

    /// <summary>
    /// Adjust positions of Effects below an Added one on a source or compound track
    /// </summary>
    /// <param name="uTrackIndex">index of the track containing the added Effect</param>
    /// <param name="uIndex">index the added Effect has on the given track</param>
    /// <returns>the new index of the added Effect</returns>
    public virtual uint GetAddFilterPos(uint uTrackIndex, uint uIndex)
    {
        return _rtiNGSequence.GetAddFilterPos(uTrackIndex, uIndex);
    }

    #region ISequence Members

    /// <summary>
    /// Finds the minimum and maximum times on this sequence
    /// </summary>
    /// <param name="min">the minimum start time of all clips in the sequence</param>
    /// <param name="max">the maximum end time of all clips in the sequence</param>
    public virtual void GetMinMax(out MTime min, out MTime max)
    {
        _rtiNGSequence.GetMinMax(out min, out max);
    } // end GetMinMax

    public virtual bool GetFocus(out uint trackIndex, out uint clipIndex)
    {
        // CheckState runs before the focus query, unlike most other members here, which reach the
        // field directly.
        CheckState();
        return _rtiNGSequence.Edit_GetFocus(out trackIndex, out clipIndex);
    }

    public virtual bool GetActiveRange(out MTime start, out MTime end)
    {
        return _rtiNGSequence.GetActiveRange(out start, out end);
    } // end GetActiveRange

    /// <summary>
    /// Gets the active range as a time range  (similar to selection ranges in 4 track systems)
    /// </summary>
    /// <returns>returns true if there is an active range, false if not</returns>
    public virtual bool GetSelectedRange(out MTime start, out MTime end)
    {
        return _rtiNGSequence.GetSelectedRange(out start, out end);
    } // end GetSelectedRange

    public virtual bool GetTrimFocus(out uint trackindex, out uint clipIndex, out TrimType trimType, out TrimPosition trimPosition)
    {
        uint focus;
        bool focused = _rtiNGSequence.Trim_GetFocus(out trackindex, out clipIndex, out focus);
        // Type and position are both decoded from the single focus value the sequence returns.
        trimType = ConvertTypes.ConvertTrimType(focus);
        trimPosition = ConvertTypes.ConvertTrimPosition(focus);
        return focused;
    } // end GetTrimFocus

    public virtual bool GetTrimFocusInfo(out uint trackindex, out uint clipIndexPrime, out uint clipIndexSecond, out TrimType trimTypePrime, out TrimType trimTypeSecond, out TrimPosition trimPositionPrime, out TrimPosition trimPositionSecond)
    {
        uint focusstyle, focuspos;
        bool focused = _rtiNGSequence.Trim_GetFocusInfo(out trackindex, out clipIndexPrime, out clipIndexSecond, out focuspos, out focusstyle);

        // The primary edge is decoded from the position value and the secondary edge from the
        // style value.
        trimTypePrime = ConvertTypes.ConvertTrimType(focuspos);
        trimTypeSecond = ConvertTypes.ConvertTrimType(focusstyle);

        trimPositionPrime = ConvertTypes.ConvertTrimPosition(focuspos);
        trimPositionSecond = ConvertTypes.ConvertTrimPosition(focusstyle);

        return focused;
    }

    public virtual MTime GetTrimFocusPosition()
    {
        return _rtiNGSequence.Trim_GetFocusPosition();
    } // end GetTrimFocusPosition

    public virtual MTime SnapToMagnetic(MTime position, int snapFrames)
    {
        return _rtiNGSequence.Edit_SnapToMagnetic(position, snapFrames);
    }

    public virtual MTime SnapToGap(MTime position, TrackSelector track, bool forwards)
    {
        return _rtiNGSequence.Edit_SnapToGap(position, track, forwards);
    }

    public virtual MTime SnapToNonGap(MTime position, TrackSelector track, bool forwards)
    {
        return _rtiNGSequence.Edit_SnapToNonGap(position, track, forwards);
    }

    public virtual void GetTimelineMarkInOut(out MTime markIn, out MTime markOut)
    {
        _rtiNGSequence.GetTimelineMarkInOut(out markIn, out markOut);
    }

    public virtual bool IsTrimMode()
    {
        return _rtiNGSequence.IsTrimMode();
    }

    public virtual bool Selection_IsActive()
    {
        return _rtiNGSequence.Selection_IsActive();
    }

    public virtual TrimCode GetTrimCode(uint trackIndex)
    {
        // The code is matched as an exact bit combination; any combination not listed, including
        // extra bits, maps to NULL_CODE.
        uint trimcode = _rtiNGSequence.GetTrimCode(trackIndex);
        switch(trimcode)
        {
            case NGTrimPropertyBits.eTrimHasOut:
                return TrimCode.EDIT_OUT;
            case NGTrimPropertyBits.eTrimHasIn:
                return TrimCode.EDIT_IN;
            case NGTrimPropertyBits.eTrimHasCenter:
                return TrimCode.CENTER;
            case NGTrimPropertyBits.eTrimHasInCenter:
                return TrimCode.IN_CENTER;
            case NGTrimPropertyBits.eTrimHasCenterOut:
                return TrimCode.CENTER_OUT;
            case NGTrimPropertyBits.eTrimHasInOutSwapped:
                return TrimCode.SWAPPED;
            case NGTrimPropertyBits.eTrimHasAsymVol:
                return TrimCode.ASYM_VOL;
            case NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.ASYM_TRANS;
            case NGTrimPropertyBits.eTrimItems:
                return TrimCode.ITEMS;

            // Swapped combinations include only the asymmetric volume flag, or both asymmetric
            // flags; swapped with only asymmetric transition falls to the default.
            case NGTrimPropertyBits.eTrimHasInOutSwapped | NGTrimPropertyBits.eTrimHasAsymVol:
                return TrimCode.SWAPPED_ASYM_VOL;
            case NGTrimPropertyBits.eTrimHasInOutSwapped | NGTrimPropertyBits.eTrimHasAsymVol | NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.SWAPPED_ALL_ASYM;

            case NGTrimPropertyBits.eTrimHasOut | NGTrimPropertyBits.eTrimHasAsymVol:
                return TrimCode.EDIT_OUT_ASYM_VOL;
            case NGTrimPropertyBits.eTrimHasOut | NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.EDIT_OUT_ASYM_TRANS;
            case NGTrimPropertyBits.eTrimHasOut | NGTrimPropertyBits.eTrimHasAsymVol | NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.EDIT_OUT_ALL_ASYM;

            case NGTrimPropertyBits.eTrimHasIn | NGTrimPropertyBits.eTrimHasAsymVol:
                return TrimCode.EDIT_IN_ASYM_VOL;
            case NGTrimPropertyBits.eTrimHasIn | NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.EDIT_IN_ASYM_TRANS;
            case NGTrimPropertyBits.eTrimHasIn | NGTrimPropertyBits.eTrimHasAsymVol | NGTrimPropertyBits.eTrimHasAsymTrans:
                return TrimCode.EDIT_IN_ALL_ASYM;

            default:
                return TrimCode.NULL_CODE;
        } // end switch

    } // end GetTrimCode

    /// <summary>
    /// Gets the count of split compounds that meet the split criteria.  This is expensive,
    /// don't call this too much
    /// </summary>
    /// <returns>the count of dynamic compounds</returns>
    public virtual uint GetSplitGraphCount()
    {
        // Per the summary this count is expensive to compute, so avoid calling it repeatedly.
        return _rtiNGSequence.GetSplitGraphCount();
    }

    public virtual IList<IStoryItem> GetStorylineItems(bool bIgnoreSelection)
    {
        // State is checked before the storyline is read.
        CheckState();
        return _rtiNGSequence.GetStorylineItems(bIgnoreSelection);
    } // end GetStorylineItems

    public virtual ITransitionToken QueryTransition(ITransitionToken iToken, uint trackIndex, MTime MTRecIn, MTime MTDuration, SequenceEditMode mode, bool bStaticBehaviour, uint snap)
    {
        return _rtiNGSequence.Transition_Query(iToken, trackIndex, MTRecIn, MTDuration, mode, bStaticBehaviour, snap);
    }

    public virtual IClipboardObject GetClipboard(bool bAttributes)
    {
        return _rtiNGSequence.GetClipboard(bAttributes);
    }

    public virtual IClipboardObject Clipboard
    {
        get
        {
            return _rtiNGSequence.Clipboard();
        }
    }
    public virtual IClipboardObject StorylineClipboard
    {
        get
        {
            return _rtiNGSequence.StorylineClipboard();
        }
    }
    #endregion

    #region ISequenceCache2 Members
    public virtual System.Guid EditGuid
    {
        get
        {
            return _rtiNGSequence.GetEditGuid();
        }
    }
    #endregion

    #region ISequenceCache Members

    public virtual DragRect_34Point DragRect34Point
    {
        get
        {
            return _rtiNGSequence.DragRect34Point();
        }
    }

    public virtual bool IsTimelineSettingApply
    {
        get
        {
            return _rtiNGSequence.IsTimelineSettingApply();
        }
    }

    public virtual bool IsLibraryEditorSeq
    {
        get
        {
            return _rtiNGSequence.IsLibraryEditorSeq();
        }
    }
    #endregion

    #region Chapter List
    public virtual bool GetChapterList(out System.Collections.Generic.List<Braveren.TaltaNia.IChapterInfo> Info)
    {
        return _rtiNGSequence.GetChapterList(out Info);
    }
    #endregion

    /// <summary>
    /// Returns the current list of Project Notes
    /// </summary>
    public virtual bool GetProjectNoteList(out System.Collections.Generic.List<Braveren.TaltaNia.IProjectNoteInfo> Infos)
    {
        return _rtiNGSequence.GetProjectNoteList(out Infos);
    }

    /// <summary>
    /// Force the tracks to refresh to display to the latest data
    /// </summary>
    public virtual void DirectRefreshTrackAll()
    {
        _rtiNGSequence.DirectRefreshTrackAll();
    }

    public virtual bool IsCopyedEffects(IClipboardObject cpClipboard)
    {
        return _rtiNGSequence.IsCopyedEffects(cpClipboard);
    }
    /// <summary>
    /// The id of the track at the index; the invalid id when the sequence has none there.
    /// </summary>
    public virtual ID GetTrackId(uint trackIndex)
    {
        return _rtiNGSequence.Track_GetId(ObjectId, trackIndex);
    }

    /// <summary>
    /// The track at the index, as the document's object; null when the sequence has none there.
    /// </summary>
    public virtual ITrack GetTrack(uint trackIndex)
    {
        return GetDocumentObjectOrNull<ITrack>(_rtiNGSequence.Track_GetId(ObjectId, trackIndex));
    }

    public virtual bool GetTrackAndIndex(ID id, out uint trackIndex, out uint clipIndex)
    {
        return _rtiNGSequence.GetTrackAndIndex(id, out trackIndex, out clipIndex);
    }

    public virtual bool GetTrimMonitorPositions(out MTime timePrime, out ID idPrime, out MTime timeSecond, out ID idSecond)
    {
        return _rtiNGSequence.GetTrimMonitorPositions(out timePrime, out idPrime, out timeSecond, out idSecond);
    }

    public virtual bool GetTrimmedAmounts(uint referenceDocVersion, ID objectIdCompare, out MTime trimIn, out MTime trimFadeIn, out MTime trimOut, out MTime trimFadeOut, out MTime trimRecIn, out MTime trimRecOut)
    {
        return _rtiNGSequence.GetTrimmedAmounts(referenceDocVersion, objectIdCompare, out trimIn, out trimFadeIn, out trimOut, out trimFadeOut, out trimRecIn, out trimRecOut);
    }

    public virtual uint GetNodeIdentifier(ID obj, IdentifierType eType)
    {
        return _rtiNGSequence.GetNodeIdentifier(obj, eType);
    }

    public virtual uint GetVolumeNUID(uint TrackIndex)
    {
        return _rtiNGSequence.GetVolumeNUID(TrackIndex);
    }

    public virtual bool Range_GetLastRolling(ref uint trackIndex, ref uint clipIndex, ref int rollingType)
    {
        return _rtiNGSequence.Range_GetLastRolling(ref trackIndex, ref clipIndex, ref rollingType);
    }

    /// <summary>
    /// The sequence's video format, from its object's resolution; false when it reports none.
    /// </summary>
    public virtual bool GetVideoFormat(out VideoFormat vf)
    {
        rtiGetResolution resolution = MasterObject().As<rtiGetResolution>(true);
        VideoSourceInfo info = new VideoSourceInfo();
        bool known = resolution != null && resolution.GetVideoSourceInfo(MTime.Zero, out info);
        vf = info.VideoFormat;
        return known;
    }

    /// <summary>
    /// The split shape at the index among those the sequence holds; null past the last.
    /// </summary>
    public virtual unsafe SplitGraph GetSplitGraph(uint uIndex)
    {
        List<KeyValuePair<uint, SplitGraph>> graphs = Module1.GetSplitGraphs((SequenceHandle*)(void*)MasterObject(), MTime.Unassigned);
        return uIndex < graphs.Count ? graphs[(int)uIndex].Value : null;
    }

    #region IBaseClip members (through the sequence object's raw clip)

    public virtual MTime ClipIn
    {
        get
        {
            rtiRawClip rawClip = MasterObject().As<rtiRawClip>(true);
            return rawClip == null ? MTime.Unassigned : rawClip.GetClipIn();
        }
    }

    public virtual MTime ClipDuration
    {
        get
        {
            rtiRawClip rawClip = MasterObject().As<rtiRawClip>(true);
            return rawClip == null ? MTime.Unassigned : rawClip.GetClipDuration();
        }
    }

    public virtual MTime ClipOut
    {
        get
        {
            rtiRawClip rawClip = MasterObject().As<rtiRawClip>(true);
            return rawClip == null ? MTime.Unassigned : rawClip.GetClipOut();
        }
    }

    #endregion

    /// <summary>
    /// Asks the thumbnail cache for the sequence's picture at the parameters' position and marks,
    /// made from its compile interface.
    /// </summary>
    public virtual ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
    {
        return RequestThumbnail(target, parameters, options, state);
    }

    #region IImageSource members

    public virtual ImageParameterUsageFlags[] SupportedParameterUsages
    {
        get
        {
            return _parameterUsages;
        }
    }

    #endregion

    private rtiNGSequence _rtiNGSequence;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiNGSequence.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiNGSequence>(args, master => new CISequence(master));
    }
}
