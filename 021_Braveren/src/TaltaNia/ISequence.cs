/*
 * Read access to an edited sequence, organized into tracks that are addressed by a uint track
 * index. GetTrackId and GetTrackEntryId map an index to per-track identifiers, and the
 * GetTrackIndex overloads map back. Clips within a track are likewise addressed by clip index, and
 * most lookups that can fail return a bool with their results in out parameters. The interface
 * also exposes trim state, selection and range queries, snapping, clipboards, storyline items,
 * split graphs, chapters and project notes. ISequencePlayee pairs a displayed sequence with a
 * mask-property call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Public interface of ISequence
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface ISequence : IObjectSnapshot, IQueryInterface, IBaseClip
    {
        uint            GetTrackCount();
        uint            GetMainTrackIndex();
        uint            GetStoryTrackIndex();
        /// <summary>
        /// trackID 每个Track的唯一ID
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <returns></returns>
        ID              GetTrackId(uint trackIndex);
        /// <summary>
        /// 根据trackID获得track的Index
        /// </summary>
        /// <param name="trackEntryId"></param>
        /// <returns></returns>
        uint            GetTrackIndex(uint trackEntryId);
        /// <summary>
        /// Takes the ITrack object instead of a track entry ID; both overloads return the uint
        /// track index.
        /// </summary>
        uint            GetTrackIndex(ITrack track);
        /// <summary>
        /// Maps in the opposite direction from GetTrackIndex(uint trackEntryId): from a track index
        /// to its entry ID.
        /// </summary>
        uint            GetTrackEntryId(uint trackIndex);
        ITrack          GetTrack(uint trackIndex);
        IClipboardObject    GetTrackEffectsClipboard(uint trackIndex);
        SourceCategories    GetTrackAllowedSourceCategories(uint trackIndex);
        SourceCategories    GetTrackSourceCategories(uint trackIndex);
        uint            GetTrackSubLevel(uint trackIndex);
        string          GetTrackName(uint trackIndex);
        bool            IsTrackProtected(uint trackIndex);
        bool            IsTrackCollapsed(uint trackIndex);
        double          GetTrackLevel(uint trackIndex);
        bool            IsTrackNarrator(uint trackIndex);
        string          GetTrackLanguage(uint trackIndex);
        bool            IsTrackExpanded(uint trackIndex);
        bool            IsSubVirtualTrack(uint trackIndex);
        /// <summary>
        /// Returns void, so the minimum and maximum times arrive only through the two out
        /// parameters.
        /// </summary>
        void            GetMinMax(out MTime min, out MTime max);
        /// <summary>
        /// Reports the focused item as a track index and clip index pair through out parameters,
        /// with a bool result.
        /// </summary>
        bool            GetFocus(out uint trackIndex, out uint clipIndex);
        bool            GetTrackAndIndex(ID id, out uint trackIndex, out uint clipIndex);
        /// <summary>
        /// Takes a track index and a time window, and reports a start and an end clip index for
        /// that window.
        /// </summary>
        bool            GetRange(uint trackIndex, MTime startTime, MTime endTime, out uint startClipIndex, out uint endClipIndex);

        bool            GetActiveRange(out MTime start, out MTime end);
        bool            GetSelectedRange(out MTime start, out MTime end);
        /// <summary>
        /// Adds a trim type and a trim position to the focused track and clip index.
        /// </summary>
        bool            GetTrimFocus(out uint trackindex, out uint clipIndex, out TrimType trimType, out TrimPosition trimPosition);

        /// <summary>
        /// The extended form of GetTrimFocus, carrying a prime clip and a second clip, each with
        /// its own trim type and trim position.
        /// </summary>
        bool            GetTrimFocusInfo(out uint trackindex, out uint clipIndexPrime, out uint clipIndexSecond, out TrimType trimTypePrime, out TrimType trimTypeSecond, out TrimPosition trimPositionPrime, out TrimPosition trimPositionSecond);
        MTime           GetTrimFocusPosition();
        bool            GetTrimMonitorPositions(out MTime timePrime, out ID idPrime, out MTime timeSecond, out ID idSecond);
        /// <summary>
        /// Compares against a document version and an object ID, and returns six trim amounts as
        /// out MTime values.
        /// </summary>
        bool            GetTrimmedAmounts(uint referenceDocVersion, ID objectIdCompare, out MTime trimIn, out MTime trimFadeIn, out MTime trimOut, out MTime trimFadeOut, out MTime trimRecIn, out MTime trimRecOut);
        bool            IsTrimMode();
        bool            Selection_IsActive();
        TrimCode        GetTrimCode(uint trackIndex);
        uint            GetNodeIdentifier(ID obj, IdentifierType eType);
        uint            GetVolumeNUID(uint TrackIndex);
        IKeyFrameList       GetMagneticPoints(MagneticPointType type);
        IList<IStoryItem>   GetStorylineItems(bool bIgnoreSelection);
        /// <summary>
        /// Takes an existing token, a track index, a record-in time, a duration, an edit mode, a
        /// static-behaviour flag and a snap value, and returns a transition token.
        /// </summary>
        ITransitionToken    QueryTransition(ITransitionToken token, uint trackIndex, MTime MTRecIn, MTime MTDuration, SequenceEditMode mode, bool bStaticBehaviour, uint snap);
        IClipboardObject    GetClipboard(bool bAttributes);
        IClipboardObject    Clipboard { get; }
        IClipboardObject    StorylineClipboard { get; }
        Guid            EditGuid { get; }

        /// <summary>
        /// One of three snapping helpers. This one works on magnetic points and takes a snapFrames
        /// count; the other two search for gap or non-gap positions on a selected track, forwards
        /// or backwards.
        /// </summary>
        MTime SnapToMagnetic(MTime position, int snapFrames);
        MTime SnapToGap(MTime position, TrackSelector track, bool forwards);
        MTime SnapToNonGap(MTime position, TrackSelector track, bool forwards);

        /// <summary>
        /// The clip info calls address tracks with an int index, unlike the uint indexes used
        /// elsewhere in this interface, and they carry clip in and out points as doubles rather
        /// than MTime.
        /// </summary>
        void    SetClipInfo(int trackIndex, double clipIn, double clipOut);
        double  GetClipIn(int trackIndex, int index);
        double  GetClipOut(int trackIndex, int index);
        uint    GetClipCount(int trackIndex);
        void    ClearClipInfo(int trackIndex);
        uint GetAddFilterPos(uint uTrackIndex, uint uIndex);
        /// <summary>
        /// Returns a bool and hands back the VideoFormat through an out parameter.
        /// </summary>
        bool GetVideoFormat(out VideoFormat vf);
        /// <summary>
        /// Gives the count that goes with the uint index taken by GetSplitGraph.
        /// </summary>
        uint        GetSplitGraphCount();
        SplitGraph  GetSplitGraph(uint uIndex);
        //SplitScreenCtrlUI 返回章节列表
        bool GetChapterList(out List<IChapterInfo> Info);
        void GetTimelineMarkInOut(out MTime markIn, out MTime markOut);

        DragRect_34Point DragRect34Point { get; }
        bool IsTimelineSettingApply { get; }
        bool IsLibraryEditorSeq { get; }

        /// <summary>
        /// 获得上方提示，如果该trackIndex的最高轨道是rolling的话
        /// RollingType(0: No Trim; 1: Left Trim; 2: Right Trim; 3: Both Trim)
        /// </summary>
        /// <param name="trackIndex"></param>
        /// <param name="clipindex"></param>
        /// <param name="rollingType"></param>
        /// <returns></returns>
        bool Range_GetLastRolling(ref uint trackIndex, ref uint clipIndex, ref int rollingType);

        bool IsCopyedEffects(IClipboardObject ICO);
        #region EWP--Project Notes
        /// <summary>
        /// Returns a bool and hands the notes back as an out list of IProjectNoteInfo.
        /// </summary>
        bool GetProjectNoteList(out List<IProjectNoteInfo> Info);
        #endregion
        void DirectRefreshTrackAll();
    }

    /// <summary>
    /// A companion interface that exposes the sequence being displayed and a mask-property call
    /// with a display flag.
    /// </summary>
    public interface ISequencePlayee
    {
        ISequence DisplaySequence
        {
            get;
        }

        /// <summary>
        /// BladeServices用于集成蒙板轨道等编辑功能
        /// </summary>
        void AsycMaskProperty(ID seqID, ID trackID, bool displayPanelObj);
    }
}
