namespace Braveren.RenroTia.Api
{
    using System;
    using System.Collections.Generic;
    using Braveren.AppFramework.WPF;
    using Braveren.TaltaNia;
    using Braveren.TaltaNia.Commands.Sequence;

    /// <summary>
    /// Defines the interface to the model of a storyline model.
    /// </summary>
    public interface IStorylineModel : IModel, IEditActions
    {
        /// <summary>
        /// A storyline model is triggered to change
        /// </summary>
        event SelectionChangedHandler SelectionChanged;

        /// <summary>
        /// The focus changed
        /// </summary>
        event Action<uint> FocusChanged;

        /// <summary>
        /// Notification of the changes on the document.
        /// </summary>
        event Action<IDocument, DocumentChangeType, IList<ObjectChangedInfo>> DocumentChanged;

        /// <summary>
        /// The navigation request receives guid.
        /// </summary>
        event TimelineNavigateToDbGuidHandler NavigateToDbGuid;

        /// <summary>
        /// The navigation display request receives guid.
        /// </summary>
        event TimelineNavigateShowDbGuidInfoHandler NavigateShowDbGuidInfo;

        /// <summary>
        /// The GetMarkInMarkOut request.
        /// </summary>
        event GetMarkInMarkOutEventHandler GetMarkInMarkOut;

        /// <summary>
        /// The transition Double-click event triggered, the timeline editor model triggered it.
        /// </summary>
        event Action<IObjectsInDocument, TransitionType> TransitionEdit;

        /// <summary>
        /// Get the most recently used transition list when Double-click transition.
        /// </summary>
        event Func<IList<uint>> GetRecentTransitionCollection;

        /// <summary>
        /// Raised after the nested editor was opened.
        /// </summary>
        event Action<IEditorModel> NestedEditorOpened;

        /// <summary>
        /// Raised after the nested editor was closed.
        /// </summary>
        event EventHandler<ModelShuttingDownEventArgs> NestedEditorClosed;

        /// <summary>
        /// Gets or sets indication whether the smart editing mode is active or not, synchronized between timeline and storyline
        /// </summary>
        SmartButtonModes SmartEditingMode { set; }

        /// <summary>
        /// Gets or sets the document to be edited.
        /// </summary>
        IDocument Document { get; set; }

        /// <summary>
        /// Gets or sets a reference to the sequence to be edited (or played)
        /// </summary>
        ISequence Sequence { get; set; }

        /// <summary>
        /// Gets a value indicating whether the document is a simulation
        /// </summary>
        bool IsDocumentSimulating { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the storyline listens to simulations or actual playback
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
        /// Gets or sets the interface to forward editing requests
        /// </summary>
        IEditActions EditingHandler { set; }

        /// <summary>
        /// Gets the index of the focused track.
        /// </summary>
        uint TrackIndex { get; }

        /// <summary>
        /// Gets the index of the focused clip.
        /// </summary>
        uint FocusedClipIndex { get; }

        /// <summary>
        /// Gets or sets the current time corresponding the position of transport control located in the schematic time line scrubber.
        /// </summary>
        double ScrubberTime { get; set; }

        /// <summary>
        /// Current scrubber location corresponding to the time position of the transport control in the time line scrubber.
        /// </summary>       
        double InsertScrubberTime { get; }

        /// <summary>
        /// Gets or sets the indicator whether editor is active or not
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Moves the view
        /// </summary>
        /// <param name="position">the position to move to</param>
        void MoveView(MTime position);

        /// <summary>
        /// Refreshes the model's view
        /// </summary>
        void RefreshView();

        /// <summary>
        /// Gets or sets a value indicating whether, drag and drop mode is allowed or not
        /// </summary>
        bool IsDragDropAllowed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the storyline is in drag and drop mode or not
        /// </summary>
        bool IsDragDropMode { get;}

        /// <summary>
        /// Raised when an external selection event has happened (e.g. selection in storyline), used to synchronize timeline
        /// </summary>
        /// <param name="selectionType">the selection type</param>
        /// <param name="trackIndex">the track index</param>
        /// <param name="position">the position of the selection origin</param>
        void OnExternalSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position);

        /// <summary>
        /// refreshes the view content for own and all embedded elements containing the changed ids
        /// </summary>
        /// <remarks>
        /// This is intended to be implemented within the model functionality.
        /// </remarks>
        /// <param name="changedIds">the changed ids</param>
        void OnRefreshItems(IList<uint> changedIds);
    }
}
