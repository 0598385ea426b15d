/*
 * Contracts behind the storyline view, where a track is shown as a row of items that can include
 * gaps. A storyline index counts items, gaps included, while a clip index counts clips on the
 * track; the model converts between them and answers start, duration and selection per storyline
 * index. Reuse requests name the clip whose control is asked for, and the storyline form adds its
 * storyline index and gap flag. The panel maps points and times to indexes and rectangles, and
 * takes placeholder insertions while a drag is in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public interface IReuseRequest
    {
        uint ClipIndex { get; }
        uint SearchClipIndex { get; }
    }

    public interface IStorylineReuseRequest : IReuseRequest
    {
        uint StorylineClipIndex { get; }
        bool IsGap { get; }
    }

    internal interface IStorylineClipModel : ISequenceClipModel
    {
        /// <summary>
        /// Settable, so one clip model can be moved to another storyline model and index.
        /// </summary>
        IStorylineModelInternal StorylineModel { get; set; }
        bool IsGap { get; }
        uint StorylineClipIndex { get; set; }
    }

    internal interface IStorylineModelInternal : IStorylineModel, IModel, INotifyPropertyChanged, IEditActions
    {
        /// <summary>
        /// Raised with a list of indexes; the type does not say whether they are clip or storyline
        /// indexes.
        /// </summary>
        event Action<IList<uint>> RefreshItems;
        /// <summary>
        /// Write-only: the model is handed the UI dispatcher, and nothing can read it back.
        /// </summary>
        System.Windows.Threading.Dispatcher UIDispatcher { set; }
        ITrackViewStructure TrackStructure { get; }
        ITrack Track { get; }
        uint ClipsCount { get; }
        StorylineChangeInfo ChangeData { get; }
        bool IsContextMenuDisabled { get; }
        bool IsProtected { get; }
        bool IsMediaPresent { get; }
        bool IsStaticTrimMode { get; }
        uint VisibleStartIndex { get; set; }
        uint VisibleCenterIndex { get; set; }
        uint VisibleEndIndex { get; set; }
        MTime VisibleStartTime { get; set; }
        MTime VisibleEndTime { get; set; }
        /// <summary>
        /// Keyboard modifier state is set from outside, so the model can read drag and edit modes
        /// from it.
        /// </summary>
        bool KeyboardModeAlt { get; set; }
        bool KeyboardModeControl { get; set; }
        bool KeyboardModeShift { get; set; }
        bool KeyboardModeIns { get; set; }
        uint FocusedIndex { get; }
        bool IsGap(uint storylineIndex);
        bool IsSelected(uint storylineIndex);
        MTime GetStart(uint storylineIndex);
        MTime GetDuration(uint storylineIndex);
        /// <summary>
        /// Maps a time to the nearest storyline index.
        /// </summary>
        uint GetClosestStorylineIndex(MTime position);
        uint StorylineIndexToClipIndex(uint storylineIndex);
        uint ClipIndexToStorylineIndex(uint clipIndex);
        bool IsLogicalDragMode { get; set; }
        bool IsAnimated { get; }
        bool IsInsertAllowed { get; }
        uint InsertStorylineIndex { get; }
        bool IsReplaceMode { get; }
        /// <summary>
        /// Reports through the out action what a drop would do; bSwitchDragDropMode is passed to
        /// the check.
        /// </summary>
        bool CanDoDrop(IDataObject dataObject, bool bSwitchDragDropMode, out StorylineDragDropAction action);
        bool CanDoDrag(StorylineDropZoneInfo dragInfo);
        void DoDragDrop(IDataObject dataObject, EditActionType actionType, StorylineDropZoneInfo dropInfo);
    }

    internal interface IStorylinePanel
    {
        ScrollViewer ScrollOwner { set; }
        /// <summary>
        /// Write-only input for the layout.
        /// </summary>
        IEnumerable<FakeInsertionInfo> FakeInsertions { set; }
        Size ClipSize { get; }
        /// <summary>
        /// Maps a point to a storyline index.
        /// </summary>
        uint TranslatePoint(Point p);
        /// <summary>
        /// Returns a coordinate for a time, measured relative to the given element.
        /// </summary>
        double TranslateTime(MTime time, UIElement relativeTo);
        UIElement GetChildFromIndex(uint storylineIndex);
        Rect GetRectByIndex(uint storylineIndex);
        void InvalidateLayout();
    }
}
