namespace Braveren.RenroTia.Api
{
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.TaltaNia.Commands.Sequence;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Defines the interface to a timeline editor
    /// </summary>
    public interface ITimelineModel : IModel, IEditActions, ICommandSequenceHolder, INestedObjectEditorHost, IStuffInsert
    {
        /// <summary>
        /// Raised when a clip was inserted.
        /// </summary>
        event EventHandler<ClipInsertedEventArgs> ClipInserted;

        /// <summary>
        /// Raised when the selection changed.
        /// </summary>
        event SelectionChangedHandler SelectionChanged;
        /// <summary>
        /// Raised when the focus changed.
        /// </summary>
        event Action<uint, uint> FocusChanged;

        /// <summary>
        /// Raised on document notifications.
        /// </summary>
        event Action<IDocument, DocumentChangeType, IList<ObjectChangedInfo>> DocumentChanged;

        /// <summary>
        /// Raised whenever the view should be refreshed.
        /// </summary>
        event ViewRefreshEventHandler ViewRefreshEvent;

        /// <summary>
        /// Raised after the nested editor was opened.
        /// </summary>
        event Action<IEditorModel> NestedEditorOpened;

        /// <summary>
        /// Raised after the nested editor was closed.
        /// </summary>
        event EventHandler<ModelShuttingDownEventArgs> NestedEditorClosed;

        /// <summary>
        /// TimeFreeze event.
        /// </summary>
        event OnTimeFreezeHandler OnTimeFreeze;

        /// <summary>
        /// Raised when sub project is opened or new sub project is created.
        /// </summary>
        event OpenSubProjectHandler OpenSubProject;

        /// <summary>
        /// Raised if the user is allowed to save subproject, if this is requested
        /// </summary>
        event QuerySaveProjectPathHandler QuerySaveProjectPath;

        /// <summary>
        /// Raised when getting the first project bin.
        /// </summary>
        event GetFirstProjectBinHandler GetFirstProjectBinEvent;

        /// <summary>
        /// Smart editing mode indication
        /// </summary>
        SmartButtonModes SmartEditingMode { get; set; }

        /// <summary>
        /// Timeline edit tool.
        /// </summary>
        TimelineEditTools TimelineEditTool { get; set; }

        /// <summary>
        /// Gets the active edit mode of the timeline.
        /// This can be insert (move), overwrite, shift or optional any other.
        /// If this is not set, the default behavior depends on the toolset.
        /// </summary>
        SequenceEditMode EditMode { get; }

        /// <summary>
        /// Gets or sets the timeline scrubber position
        /// </summary>
        double ScrubberTime { [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "Changing this would break clients and black box libs")]get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether scrubbing is currently active.
        /// </summary>
        bool IsScrubbing { [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", Justification = "Changing this would break clients and black box libs")]get; set; }

        /// <summary>
        /// Gets a value indicating whether view scrolls automatically.
        /// </summary>
        bool IsAutoScrolling { get; }

        /// <summary>
        /// Obtains the indicator whether any audio asset is playing or not.
        /// </summary>
        bool IsAudioScrubbing { get; set; }

        /// <summary>
        /// Get or sets the indicator whether the surround panel should be visible or not.
        /// Setting that has no bearing if the clicked track supports surround or not.
        /// </summary>
        bool IsSurroundPanelActivated { get; set; }

        /// <summary>
        /// Gets or sets the editing mode for picture-in-picture editing.
        /// </summary>
        PipEditMode PipEditMode { get; set; }

        /// <summary>
        /// Gets or sets the edited document
        /// </summary>
        IDocument Document { get; set; }

        /// <summary>
        /// Gets or sets the sequence of the document to be edited
        /// </summary>
        ISequence Sequence { get; set; }

        /// <summary>
        /// Gets a value indicating whether the document is a simulation or not.
        /// </summary>
        bool IsDocumentSimulating { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the timeline listens to simulations or only to actual playback
        /// </summary>
        bool IsListenToSimulation { get; set; }

        /// <summary>
        /// Opens a nested editor
        /// </summary>
        /// <param name="editorModel">the parent for the nested editor</param>
        void OnNestedEditorOpened(IEditorModel editorModel);

        /// <summary>
        /// Closes the current nested editor, if any.
        /// </summary>
        void OnNestedEditorClosed();

        /// <summary>
        /// Called when an external selection on the timeline has been made
        /// </summary>
        /// <param name="selectionType">the selection type</param>
        /// <param name="trackIndex">the track index</param>
        /// <param name="position">the position</param>
        void OnExternalSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position);

        /// <summary>
        /// Writes the sequence metadata to filesystem. Used if a module containing several sequences within the project
        /// has to make sure that the meta data is updated to the actual live sequence
        /// </summary>
        void SequenceMetaDataStore();

        /// <summary>
        /// Stores metadata of a given sequence
        /// </summary>
        /// <param name="sequence">a sequence</param>
        void StoreMetadata(ISequence sequence);

        /// <summary>
        /// Gets or sets the starting time of the visible portion of the timeline 
        /// in seconds
        /// </summary>
        double VisibleStartTime { get; set; }

        /// <summary>
        /// Gets or sets the time span of the visible portion of the timeline (zoom factor)
        /// in seconds.
        /// </summary>
        double VisibleTimespan { get; set; }

        /// <summary>
        /// Gets or sets the current start time for a timeline navigator 
        /// in seconds.
        /// </summary>
        double NavigatorStartTime { get; set; }

        /// <summary>
        /// Gets or sets the current time span for a timeline navigator 
        /// in seconds.
        /// </summary>
        double NavigatorTimespan { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the component should try to focus
        /// the timeline upon the next call of Redraw. This is in accordance with Avids
        /// timeline focus keyboard swapping.
        /// </summary>
        bool DoFocusOnTimeline { set; }

        /// <summary>
        /// Gets the timeline component's logical start position.
        /// </summary>
        double TimelineStart { get; }

        /// <summary>
        /// Gets the timeline components logical end position.
        /// </summary>
        double TimelineEnd { get; }

        /// <summary>
        /// Moves the view to the given destination
        /// </summary>
        /// <param name="position">the destination to move to</param>
        void MoveView(MTime position);

        /// <summary>
        /// Zoom in and out on Timeline and Track views.
        /// </summary>
        /// <param name="fact">Zoom factor</param>
        /// <param name="anchorPosition">Anchor position in seconds (used for zoom out)</param>
        /// <param name="bForceKeepAnchor">Keeps the anchor position when zooming</param>
        void Zoom(double fact, MTime anchorPosition, bool bForceKeepAnchor = false);

        /// <summary>
        /// Reflects the internal representation of the Track data in a multiple tree
        /// structure.
        /// </summary>
        ITrackViewStructure TrackStructure { get; }

        /// <summary>
        /// Gets indication if Entire Track Head mode is on
        /// </summary>
        bool IsShowEntireTrackHead { get; }

        /// <summary>
        /// Gets or sets indicator that the audio mixer is expanded
        /// </summary>
        bool IsAudioMixerExpanded { get; set; }

        /// <summary>
        /// Gets or sets indicator that the transparency is expanded
        /// </summary>
        bool IsTransparencyExpanded { get; set; }

        /// <summary>
        /// Gets the command which toggles the track expander.
        /// </summary>
        ICommand ToggleTrackExpanderCommand { get; }

        /// <summary>
        /// Gets the end position of the sequence in seconds
        /// </summary>
        double SequenceEnd { get; }

        /// <summary>
        /// Return the current sequence end in seconds.
        /// This may be different to model field since this method is directly forwarded by Timeline model i.e only 
        /// one call to document has been made in case last track changed.
        /// Field sequence end is updated in each redraw i.e call to document(-> seq.Duration) for each change might 
        /// reduce editing perforamnce (not measured).
        /// </summary>
        double GetCurrentSequenceEnd();

        /// <summary>
        /// Gets the length of the timeline in Dpi
        /// </summary>
        double TimelineLength { get; }

        /// <summary>
        /// Gets thelist of markers
        /// </summary>
        IMarkerList Markers { get; }

        /// <summary>
        /// Gets the magnetic value in numbers of frames
        /// </summary>
        int MagneticFrames { get; }

        /// <summary>
        /// Gets the sequence's video format
        /// </summary>
        VideoFormat VideoFormat { get; }

        /// <summary>
        /// The GetMarkInMarkOut request.
        /// </summary>
        event GetMarkInMarkOutEventHandler GetMarkInMarkOut;

        /// <summary>
        /// The transition Double-click event triggered.
        /// </summary>
        event Action<IObjectsInDocument, TransitionType> TransitionEdit;

        /// <summary>
        /// Indicates that the transition has been inserted
        /// </summary>
        event Action<uint> TransitionInserted;

        /// <summary>
        /// Get the most recently used transition list when Double-click transition.
        /// </summary>
        event Func<IList<uint>> GetRecentTransitionCollection;

        /// <summary>
        /// Current dragging the time line selected clip's effect parameters.
        /// </summary>
        event Action<int> CurrentSelectedClipEffectEdit;

        /// <summary>
        /// Set the Media browser and the timeline selected item ,the current tab to Video or Audio
        /// </summary>
        event Action<uint> SetCurrentTab;

        /// <summary>
        /// Moving the timeline selected clip to other location
        /// </summary>
        event OnSelectedClipMoveHandler OnSelectedClipMove;

        /// <summary>
        /// Moving the timeline selected clip to other location
        /// </summary>
        event NormalEventHandler IgnoreTextTabChange;

        /// <summary>
        /// Current selected mask item changed.
        /// </summary>
        event MaskClipSelectedHandler CurrentSelectedMaskClipEdit;

        /// <summary>
        /// The navigation request receives guid.
        /// </summary>
        event TimelineNavigateToDbGuidHandler NavigateToDbGuid;

        /// <summary>
        /// The navigation display request receives guid.
        /// </summary>
        event TimelineNavigateShowDbGuidInfoHandler NavigateShowDbGuidInfo;

        /// <summary>
        /// Double click media item in timeline.
        /// </summary>
        event TimelineInsertMenuItemHandler InsertMenu;

        /// <summary>
        /// Indicates that the sequence has ended dragging elements outside of the timeline view and should be recalculated.
        /// </summary>
        /// <param name="dataObject">provides access to the data container that supports the IDataObject interface</param>
        /// <returns>true if the object is handled properly, false otherwise.</returns>
        /// <remarks>
        /// This is an Braveren specific fork to support the older avx drag and drop behavior. This can probably be removed
        /// once we can assume that every application component supports executing the insert component. This means that
        /// all applications support drag and drop of database (indirect) objects, e.g. the timeline depends upon this operation.
        /// </remarks>
        bool IsFilterDragData(IDataObject dataObject);

        /// <summary>
        /// Indicates that the sequence has ended dragging elements outside of the timeline view and should be recalculated.
        /// </summary>
        /// <param name="dataObject">provides access to the data container that supports the IDataObject interface</param>
        /// <returns>true if the object is handled properly, false otherwise.</returns>
        /// <remarks>
        /// This is an Braveren specific fork to support the older avx drag and drop behavior. This can probably be removed
        /// once we can assume that every application component supports executing the insert component. This means that
        /// all applications support drag and drop of database (indirect) objects, e.g. the timeline depends upon this operation.
        /// </remarks>
        bool IsBrowserDragData(IDataObject dataObject);

        /// <summary>
        /// Gets or sets the peak value
        /// </summary>
        Dictionary<int, float[]> PeakList { set; }
        /// <summary>
        /// Gets or sets MasterAudioLevels.
        /// </summary>
        AudioMeterLevels MasterAudioLevels { set;}
       
        /// <summary>
        /// Gets or sets available timeline features
        /// </summary>
        TimelineFeatures Features { get;set; }

        /// <summary>
        /// Gets the index of the track that is opened in the surround panel, or
        /// uint.MaxValue if the panel is closed.
        /// </summary>
        uint SurroundPanelTrackIndex { get; }

        /// <summary>
        /// Determines whether a given clip's object may be edited by the user
        /// </summary>
        /// <param name="trackIndex">the track index of the clip</param>
        /// <param name="clipIndex">the clip's index</param>
        /// <returns>true if the clip may be edited, false otherwise</returns>
        bool CanEditClip(uint trackIndex, uint clipIndex);

        /// <summary>
        /// This method shows a messagebox to the user telling him, that the requested operation is not allowed.
        /// </summary>
        void ShowEditClipErrorMessage();

        /// <summary>
        /// Gets the markers for the current selection.
        /// </summary>
        /// <param name="start">the start</param>
        /// <param name="end">the end</param>
        /// <returns>true, if there is a valid selection, false otherwise.</returns>
        bool GetSelectionStartEnd(out MTime start, out MTime end);

        /// <summary>
        /// Gets the markers for the current range.
        /// </summary>
        /// <param name="start">the start</param>
        /// <param name="end">the end</param>
        /// <returns>true, if start/end has been set. false otherwise</returns>
        /// <remarks>
        /// Method gets the range either from markers (in timeline) or for 1-2ptr edits from the edit ptrs 
        /// </remarks>
        bool GetRange(out MTime start, out MTime end);

        /// <summary>
        /// Gets a value indicating whether trim mode is active.
        /// </summary>
        bool IsTrimMode { get; }
        /// <summary>
        /// Mark in and out values are in seconds, like ScrubberTime; the state flags say whether
        /// each mark is set, so check them before reading the value.
        /// </summary>
        bool IsMarkInOutMode { set;get; }
        /// <summary>
        /// Expected to stay at or before MarkOut while both states are set.
        /// </summary>
        double MarkIn { set;get; }
        /// <summary>
        /// False means MarkIn holds no valid point.
        /// </summary>
        bool MarkInState { set;get; }
        /// <summary>
        /// Expected to stay at or after MarkIn while both states are set.
        /// </summary>
        double MarkOut { set;get; }
        /// <summary>
        /// False means MarkOut holds no valid point.
        /// </summary>
        bool MarkOutState { set;get; }

        /// <summary>
        /// Gets a value indicating whether "static trim mode" is active.
        /// </summary>
        bool IsStaticTrimMode { get; }

        /// <summary>
        /// Gets a value indicating whether "3/4 point edit mode" is active.
        /// </summary>
        bool IsThreeOrFourPointsMode { get; }

        /// <summary>
        /// Gets a value indicating whether "insert mode" is active.
        /// </summary>
        bool IsInsertMode { get; }

        /// <summary>
        /// Gets a value indicating whether shift mode is active or not.
        /// </summary>
        bool ShiftMode { get; }
        /// <summary>
        /// Gets a value indicating whether alt mode is active or not.
        /// </summary>
        bool AltMode { get;}
        /// <summary>
        /// The storybord window model change
        /// </summary>
        bool IsStorylineActive { set; }
        /// <summary>
        /// Write-only flag telling the timeline that the change comes from the navigator model.
        /// </summary>
        bool IsNavigatorModelChange { set; }

        /// <summary>
        /// Gets the in point icon for the media navigator.
        /// </summary>
        Geometry MarkInIcon { get; }

        /// <summary>
        /// Gets the out point icon for the media navigator.
        /// </summary>
        Geometry MarkOutIcon { get; }

        /// <summary>
        /// Gets the command which performs the goto start action.
        /// </summary>
        ICommand GotoHomeCommand { get; }

        /// <summary>
        /// Gets the command which performs the goto end action.
        /// </summary>
        ICommand GotoEndCommand { get; }

        /// <summary>
        /// Gets the command which moves playing position to the next edit.
        /// </summary>
        ICommand GotoNextEditCommand { get; }

        /// <summary>
        /// Gets the command which moves playing position to the previous edit.
        /// </summary>
        ICommand GotoPreviousEditCommand { get; }

        /// <summary>
        /// Gets the command which moves playing position to the next gap.
        /// </summary>
        ICommand GotoNextGapCommand { get; }

        /// <summary>
        /// Gets the command which performs the trim right action.
        /// </summary>
        ICommand TrimRightCommand { get; }

        /// <summary>
        /// Gets the command which performs the trim left action.
        /// </summary>
        ICommand TrimLeftCommand { get; }

        /// <summary>
        /// Gets the command which performs the trim right action with increment ten.
        /// </summary>
        ICommand Trim10RightCommand { get; }

        /// <summary>
        /// Gets the command which performs the trim left action with increment ten.
        /// </summary>
        ICommand Trim10LeftCommand { get; }

        /// <summary>
        /// Gets the command which toggles the trim mode.
        /// </summary>
        ICommand ToggleTrimModeCommand { get; }

        /// <summary>
        /// Gets or sets the timeline player.
        /// </summary>
        IPlayer TimelinePlayer { get; set; }

        /// <summary>
        /// Gets or sets the state of the buttons that affect to what edits should do
        /// defined by bits. Multiple state might be set.
        /// 
        /// The timeline edit mode determines the way edits will execute. Multiple state bits can be selected.
        /// The following rules apply:
        /// - splice: default, makes ripple on the tracks depending on locks and toggle options.
        /// - overwrite: ignores the current state of the ripple toggle, thus overwrite everything on the tracks.
        /// - backtime: given the insert, all items with a position higher than the insert will be moved on multiple tracks.
        /// - 3line / 4line: Prefer 3line instead of 4 line edits.
        /// - toptrimmed: opens up the clip with the mirrored source end.
        /// - 3pointtabs: when in 3line mode and 3tab is selected use program mode instead.
        /// <summary>
        TimelineEditModes TimelineEditModes { get; set; }

        /// <summary>
        /// Gets the position of the current trim point (= trimmed clip edge)
        /// </summary>
        double CurrentTrimPointPosition { get; }

        /// <summary>
        /// Refreshes the view
        /// </summary>
        void RefreshView();

        /// <summary>
        /// refreshes the view content for own and all embedded elements containing the changed ids
        /// </summary>
        /// <remarks>
        /// This is intended to be implemented within the model functionality.
        /// </remarks>
        /// <param name="changedIds">the changed ids</param>
        void OnRefreshItems(IList<uint> changedIds);

        /// <summary>
        /// Determined whether the given clip is under the scrubber from the mouse event
        /// </summary>
        /// <param name="trackIndex">the track index of the clip</param>
        /// <param name="clipIndex">the clip's index</param>
        /// <returns>true if the clip may be edited, false otherwise</returns>
        bool IsClipUnderScrubber(uint trackIndex, uint clipIndex);

        /// <summary>
        /// The Dispatcher instance of your main user interface (UI) thread.
        /// </summary>
        Dispatcher UIDispatcher { get; set;}

        /// <summary>
        /// The objects to edit
        /// </summary>
        IObjectsInDocument ObjectsToEdit { get;set;}

        /// <summary>
        /// Gets the panel model for surrounding audio
        /// </summary>
        ISurroundTrackData SurroundTrackData { get; }

        /// <summary>
        /// Gets or sets the preview content control model
        /// </summary>
        IEditorCanvasContentControlModel PreviewContentControlModel { get; set;}

        /// <summary>
        ///Determines whether the selected clip has a panorama view effect attached
        /// </summary>
        bool ContainPanoramaViewEffect();

        /// <summary>
        /// Pushes the current panorama view effect values of the selected clip to the preview;
        /// pairs with ContainPanoramaViewEffect.
        /// </summary>
        void UpdatePanoramaViewEffectParameters();
        /// <summary>
        /// Marks this timeline as hosted in the multi camera edit window.
        /// </summary>
        bool IsMultiCamEditWindow { get; set; }

        /// <summary>
        /// Raised when the multi camera start window button is clicked.
        /// </summary>
        event OnMultiCamStartWindowButtonClick onMultiCamStartWindowButtonClick;

        /// <summary>
        /// Notifies the timeline model that a clip's property changed
        /// </summary>
        /// <param name="uTrackIndex">the track's index</param>
        /// <param name="uClipIndex">the clip's index</param>
        /// <param name="obj">the clip's new property</param>
        /// <param name="commit">whether we should wait for the next updates</param>
        void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, object obj, bool commit);

        /// <summary>
        /// Turns timeline interaction on or off, like the IsTimelineEnabled flag on the source
        /// views.
        /// </summary>
        void SetTimelineEnabled(bool isEnable);
        /// <summary>
        /// Recomputes the hint text shown in the editor.
        /// </summary>
        void RefreshEditorHintText();
        /// <summary>
        /// Set the mark points in seconds, the same units as the MarkIn and MarkOut properties.
        /// </summary>
        void SetMarkIn(double markin);
        void SetMarkOut(double markOut);
        /// <summary>
        /// Applies the current mark in and out range to the sequence; with simulate true it runs as
        /// a simulation, which IsListenToSimulation decides whether views follow.
        /// </summary>
        void SetMarkInOutToSequence(bool simulate);
    }
}
