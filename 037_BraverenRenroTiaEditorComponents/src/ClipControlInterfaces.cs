/*
 * Contracts between timeline clip controls and their hosts: hit-testing inside a clip, rendering
 * it at different detail levels, scroll state, and the basic identity of a control. Controls are
 * made by factories that rank themselves per view id string and report whether an existing control
 * matches one. A register collects factories and creates a control for a view id.
 * ISequenceClipModel is the read-only description of one clip (sequence, track, indexes, assigned
 * features) that context menus and controls share.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public interface IBasicClipInternalAreaInfo
    {
        bool IsMouseInAdjustFadeRegion(MouseEventArgs e);
        bool IsMouseInFadeTrimPointSelectionArea(MouseEventArgs e);
        bool IsMouseOverTransitionArea(MouseEventArgs e);
        /// <summary>
        /// When it returns true, the ref parameters carry back which clip and which rolling kind
        /// were hit; the caller must pass initialized variables.
        /// </summary>
        bool IsMouseOverRollingArea(MouseEventArgs e, ref uint clipIndex, ref int rollingType);
        /// <summary>
        /// Same ref pattern as IsMouseOverRollingArea, for stretch lines.
        /// </summary>
        bool IsMouseOverStretchLine(MouseEventArgs e, ref uint clipIndex, ref int stretchType);
        bool IsOverLeftTransitionDragArea { get; }
        bool IsOverRightTransitionDragArea { get; }
        bool IsOverTransition { get; }
        bool IsOverLeftTransition { get; }
        bool IsOverRightTransition { get; }
        bool IsMaskClip { get; }
    }

    public interface IBasicClipRenderInfo
    {
        /// <summary>
        /// Picks a ViewDetail from the available width; the override form also gets the clip and
        /// track.
        /// </summary>
        ViewDetail GetViewDetail(double w);
        ViewDetail GetViewDetailOverride(double w, uint clipIndex, ITrack track);
        /// <summary>
        /// Three render paths: simple per clip, block by ObjectType, and full per clip index.
        /// </summary>
        void RenderSimple(DrawingContext dc, Rect rect, ITrack track, uint clipIndex, bool isSelected);
        void RenderBlock(DrawingContext dc, Rect rect, ObjectType blockType, bool isSelected);
        void RenderFull(DrawingContext dc, Rect rect, uint clipIndex);
        SequenceModel SequenceModel { get; set; }
        ITrackViewStructure TrackStructure { get; set; }
    }

    public interface IBasicClipScrollInfo
    {
        double VisibleStartTime { get; set; }
        double VisibleTimespan { get; set; }
        double ScrubberTime { get; set; }
    }

    /// <summary>
    /// Identity and viewport of a clip control. IsUsed and GenericViewID are settable, and the
    /// parent's visible range is passed down to the control.
    /// </summary>
    public interface IBasicControlInfo
    {
        uint ClipIndex { get; set; }
        ID ObjectId { get; set; }
        ITrackViewStructure TrackStructure { get; set; }
        ITrack Track { get; set; }
        bool IsUsed { get; set; }
        string GenericViewID { get; set; }
        SequenceModel SequenceModel { get; set; }
        double ParentVisibleStartTime { get; set; }
        double ParentVisibleTimespan { get; set; }
        /// <summary>
        /// The change list and view state feed a refresh; bForceRefresh is passed in by the caller.
        /// </summary>
        void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh);
    }

    public interface IBasicControlScrollInfo
    {
        double AutoScroll { get; set; }
        double VisibleStartTime { get; set; }
        double VisibleTimespan { get; set; }
    }

    public interface IClipControlFactory
    {
        /// <summary>
        /// Ranks how well this factory fits a view id; IClipControlRegister takes factories and
        /// creates a control for a view id.
        /// </summary>
        MvRanking GetRanking(string viewId);
        bool IsControlMatchViewId(object control, string viewId);
        ITimelineClipControl Create();
    }

    /// <summary>
    /// Also an IPublicInterface, unlike the other interfaces here.
    /// </summary>
    public interface IClipControlRegister : Braveren.AppFramework.IPublicInterface
    {
        void Register(IClipControlFactory factory);
        bool IsControlMatchViewId(object control, string viewId);
        ITimelineClipControl CreateControl(string viewId);
    }

    public interface IClipMaskItemModel
    {
        string Name { get; }
        uint Index { get; }
        uint ClipIndex { get; }
        uint TrackIndex { get; }
        void Select();
        /// <summary>
        /// Move takes source and destination indexes and reports success as a bool.
        /// </summary>
        bool Move(uint srcIndex, uint dstIndex);
        bool Delete();
        ICommand EditCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand CopyCommand { get; }
        ICommand CutCommand { get; }
    }

    /// <summary>
    /// Uses uint for both track and clip index, matching IBasicControlInfo.ClipIndex.
    /// </summary>
    public interface ISequenceClipModel
    {
        SequenceModel SequenceModel { get; }
        ISequence Sequence { get; }
        ITrack Track { get; }
        IBaseClip BaseClip { get; }
        uint TrackIndex { get; }
        uint ClipIndex { get; }
        bool IsSelected { get; }
        bool IsPanAndZoomAssigned { get; }
        bool IsCorrectionsAssigned { get; }
        bool IsPanoramaAssigend { get; }
        bool IsEffectAssigned { get; }
        bool IsEditEffectAssigned { get; }
        bool IsSpeedAssigned { get; }
        bool IsLeftTransitionAssigned { get; }
        bool IsRightTransitionAssigned { get; }
        bool IsColorAssigned { get; }
    }
}
