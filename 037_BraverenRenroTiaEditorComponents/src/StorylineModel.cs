using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using System.Diagnostics;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands.Sequence;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The storyline model class
    /// </summary>
    internal class StorylineModel : SequenceModel, IStorylineModelInternal
    {
        /// <summary>
        /// A struct to hold data about an item on the storyline, plus its original index in the storyline
        /// </summary>
        private struct StoryItemInfo
        {
            public uint StorylineIndex;
            public IStoryItem Item;
            public StoryItemInfo(uint storylineIndex, IStoryItem item)
            {
                StorylineIndex = storylineIndex;
                Item = item;
            }
        }

        #region Special Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public StorylineModel()
        {
            IsDragDropAllowed = true;
            IsAnimated = true;

            _deleteSelectionCommand = new ModelCommand(ExecuteDeleteSelection);
            _clearSelectionCommand = new ModelCommand(ExecuteClearSelection);
            _selectAllCommand = new ModelCommand(ExecuteSelectAll);
            _navigateCommand = new ModelCommand(ExecuteNavigate);
            _toggleFocusedClipSelectionCommand = new ModelCommand(ExecuteToggleFocusedClipSelection);
        }

        /// <summary>
        /// Called to shut the model down
        /// </summary>
        /// <returns></returns>
        public override bool Shutdown()
        {
            IsActive = false;
            base.Shutdown();
            MemDebug.ShouldCollect(this, GetType().Name, "Model");
            return true;
        }

        /// <summary>
        /// Gets the model description
        /// </summary>
        public override string Description
        {
            get
            {
                return "StorylineModel";
            }
        }

        /// <summary>
        /// Returns true if the storyline model is initialized
        /// </summary>
        private bool IsStorylineInitialized
        {
            get
            {
                return Document != null && Sequence != null;
            }
        }

        #endregion

        /// <summary>
        /// True if the story track structure has changed during the current document change processing.
        /// </summary>
        private bool _isTrackStructureDirty;

        /// <summary>
        /// The most recent change summary for inter-model communication.
        /// </summary>
        public StorylineChangeInfo ChangeData
        {
            get { return _changeData; }
        }

        /// <summary>
        /// Loads the story items into memory and fills the 'properties' relating to them.
        /// </summary>
        private StorylineChangeInfo RefreshStoryItems()
        {
            StorylineChangeInfo changeData = new StorylineChangeInfo();
            changeData.IsTrackChanged = _isTrackStructureDirty;

            //now get the storyline
            IList<IStoryItem> oldStoryItems = StoryItems;
            // The flag passed to GetStorylineItems is true only while a simulated edit runs for a
            // drag that is neither a replace nor a filter insert, so the list reflects the
            // simulated layout during clip insert or move previews.
            StoryItems = Sequence.GetStorylineItems(IsDocumentSimulating && !_isReplaceMode && _dragDropAction != StorylineDragDropAction.None && _dragDropAction != StorylineDragDropAction.FilterInsert);

            // The diff is skipped on the first load and after a story track change; in those cases
            // the change info carries only IsTrackChanged and empty index lists, so listeners must
            // rebuild rather than patch.
            if (oldStoryItems != null && !_isTrackStructureDirty)
            {
                uint oldStorylineItemsCount = (uint)oldStoryItems.Count;
                StoryItemInfo[] oldItems = new StoryItemInfo[oldStorylineItemsCount];
                for (uint i = 0; i < oldStorylineItemsCount; i++)
                    oldItems[i] = new StoryItemInfo(i, oldStoryItems[(int)i]);

                //they should be sorted already, but this causes no harm
                Array.Sort(oldItems, (x, y) => x.Item.Id > y.Item.Id ? 1 : (x.Item.Id < y.Item.Id ? -1 : 0));

                uint storylineItemsCount = (uint)StoryItems.Count;
                StoryItemInfo[] newItems = new StoryItemInfo[storylineItemsCount];
                for (uint i = 0; i < storylineItemsCount; i++)
                    newItems[i] = new StoryItemInfo(i, StoryItems[(int)i]);

                //they should be sorted already, but this causes no harm
                Array.Sort(newItems, (x, y) => x.Item.Id > y.Item.Id ? 1 : (x.Item.Id < y.Item.Id ? -1 : 0));

                int oldIndex = 0;
                int newIndex = 0;
                bool ok2accessOld = oldStorylineItemsCount > 0;
                bool ok2accessNew = storylineItemsCount > 0;
                // Merge step: an old Id smaller than the current new Id is gone (removed), a new
                // Id smaller than the current old Id is new (added), and equal Ids give an
                // old-to-new position pair. Example: old Ids {3,5,8}, new Ids {3,8,9} give one
                // pair for 3, removed 5, one pair for 8, added 9.
                while (ok2accessOld || ok2accessNew)
                {
                    // A default entry stands in when one side is exhausted; its Item is null, so
                    // the conditions below must test the access flags before reading Item.Id.
                    StoryItemInfo oldEntry = ok2accessOld ? oldItems[oldIndex] : new StoryItemInfo();
                    StoryItemInfo newEntry = ok2accessNew ? newItems[newIndex] : new StoryItemInfo();

                    if (ok2accessOld && (!ok2accessNew || newEntry.Item.Id > oldEntry.Item.Id))
                    {
                        oldIndex++;
                        ok2accessOld = oldIndex < oldStorylineItemsCount;
                        changeData.RemovedIndexes.Add(oldEntry.StorylineIndex);
                        continue;
                    }
                    if (ok2accessNew && (!ok2accessOld || newEntry.Item.Id < oldEntry.Item.Id))
                    {
                        newIndex++;
                        ok2accessNew = newIndex < storylineItemsCount;
                        changeData.AddedIndexes.Add(newEntry.StorylineIndex);
                        continue;
                    }

                    // Reached only when neither side is smaller, so with valid entries the Ids are
                    // equal here; duplicate Ids on one side would pair up in sorted order.
                    if (oldEntry.Item.Id == newEntry.Item.Id)
                    {
                        oldIndex++;
                        newIndex++;
                        ok2accessOld = oldIndex < oldStorylineItemsCount;
                        ok2accessNew = newIndex < storylineItemsCount;
                        changeData.IndexChanges.Add(new KeyValuePair<uint, uint>(oldEntry.StorylineIndex, newEntry.StorylineIndex));
                    }
                }
            }

            return changeData;
        }

        /// <summary>
        /// Refreshes the sequence properties.
        /// </summary>
        private void RefreshSequenceProperties()
        {
            // The story track index is read from the sequence on every refresh, because the story
            // track can change between document changes.
            uint storyTrakIndex = Sequence.GetStoryTrackIndex();

            Track = Sequence.GetTrack(storyTrakIndex);

            // Story items must be refreshed before the focus lookup below, since
            // ClipIndexToStorylineIndex searches the new item list.
            _changeData = RefreshStoryItems();

            //we don't want to count the primary track clip count, since switched off tracks
            //will still provide a *storyline* index in RefreshStoryItems
            IsMediaPresent = (Track.GetClipCount() != 0);
            IsProtected = Sequence.IsTrackProtected(storyTrakIndex);
            IsTrimMode = Sequence.IsTrimMode();

            // uint.MaxValue is the "no item" marker used throughout this class for indexes; focus
            // on another track, or no focus, clears the storyline focus the same way.
            if (Sequence.GetFocus(out uint focusTrackIndex, out uint focusClipIndex) && focusTrackIndex == storyTrakIndex && focusClipIndex != uint.MaxValue)
            {
                FocusedIndex = ClipIndexToStorylineIndex(focusClipIndex);
            }
            else
                FocusedIndex = UInt32.MaxValue;
        }

        /// <summary>
        /// Handles the model set to document event
        /// </summary>
        protected override void BeginDocumentChangesProcessingOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos)
        {
            // Mark the track structure dirty only if story track has changed.
            _isTrackStructureDirty = TrackStructure == null || !(TrackStructure.TrackIndex == Sequence.GetStoryTrackIndex());
        }

        /// <summary>
        /// Handles the model set to sequence event
        /// </summary>
        protected override void OnSetSequence()
        {
            base.OnSetSequence();

            // Reset the track structure as it must be rebuilt
            TrackStructure = null;

            // Update the video format
            UpdateGetVideoFormat();

            // Set properties.
            RefreshSequenceProperties();
        }

        /// <summary>
        /// Called by update when the sequence changed.
        /// </summary>
        /// <param name="snapshot"></param>
        /// <param name="info"></param>
        /// <returns>If the track structure has been dirtied. If so, the track collection must be updated.</returns>
        protected override bool OnSequenceChanged(IObjectSnapshot snapshot, ObjectChangedInfo info)
        {
            switch (info.ChangeType)
            {
                case ObjectChangeType.Modified:
                    // A video format change needs a view redraw; it is posted so it runs after the
                    // current document change processing ends.
                    if (UpdateGetVideoFormat())
                        PostDocumentChangedAction(RefreshView);
                    break;
                default:
                    break;
            }

            //telling video format might have changed so it would force tracks refresh
            if (_isTrackStructureDirty && TrackStructure != null)
            {
                TrackStructure.IsActive = false;
            }

            RefreshSequenceProperties();

            return _isTrackStructureDirty;
        }

        /// <summary>
        /// When the track structure changed, handle it like we are already the owner.
        /// </summary>
        protected override void OnTrackStructureUpdate()
        {
            // The new structure takes the current active state, so an inactive storyline does not
            // get an active structure.
            TrackStructure = new StorylineViewStructure(Sequence.GetStoryTrackIndex(), IsActive);

            OnPropertyChanged("TrackIndex");
        }

        /// <summary>
        /// Handles the model set to sequence event
        /// </summary>
        protected override void EndDocumentChangesProcessingOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos, ref bool bForceRefresh)
        {
            // Get current properties.
            if (changeType == DocumentChangeType.UndoRedo)
            {
                // An undo or redo that reports no changed objects gives no per-object callback, so
                // properties are refreshed here and a full refresh is forced.
                if (changedInfos == null || changedInfos.Count == 0)
                {
                    RefreshSequenceProperties();
                    bForceRefresh = true;
                }
            }

            // Reset after each change batch so the next BeginDocumentChangesProcessingOverride
            // recomputes it from scratch.
            _isTrackStructureDirty = false;
        }

        /// <summary>
        /// Handler for edit actions the storyline does not support itself
        /// </summary>
        private IEditActions _editingHandler;

        /// <summary>
        /// Setter only for the _editingHandler field
        /// </summary>
        public IEditActions EditingHandler
        {
            set { _editingHandler = value; }
        }

        #region Active/inactive management

        /// <summary>
        /// True if the storyline is active
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Whether the storyline is active or not
        /// </summary>
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;

                    OnIsActiveChanged();

                    OnPropertyChanged("IsActive");
                }
            }
        }

        #region Active Management


        /// <summary>
        /// Called when the storyline is activated or deactivated
        /// </summary>
        private void OnIsActiveChanged()
        {
            // Before a document and sequence are set there is nothing to hook, and TrackStructure
            // may not exist yet.
            if (!IsStorylineInitialized)
            {
                return;
            }
            if (IsActive)
            {
                // Hooking happens before the refresh below so changes made after activation are
                // not missed.
                HookDocumentChanges(true);
            }
            else
            {
                UnhookDocumentChanges();
            }

            // Assumes the structure exists once the storyline is initialized; it is dereferenced
            // without a null check.
            TrackStructure.IsActive = IsActive;

            Refresh();
        }

        private void Refresh()
        {
            // An inactive storyline is not hooked to document changes, so its cached state is left
            // untouched.
            if (!IsActive)
            {
                return;
            }

            if (!IsStorylineInitialized)
            {
                return;
            }

            //Set document/sequence properties.
            RefreshSequenceProperties();

            RefreshView();
        }

        /// <summary>
        /// Handles the model set to document event
        /// </summary>
        protected override void OnSetDocument()
        {
            if (!IsStorylineInitialized)
            {
                return;
            }

            // Deactivate without a document.
            if (!IsActive)
            {
                UnhookDocumentChanges();

                if (TrackStructure != null)
                {
                    TrackStructure.IsActive = false;
                }
            }
        }

        #endregion

        #endregion
        #region Insert/Replace/InsertPosition/ReplaceMode
        /// <summary>
        /// True to enable Insert via drag and drop on the storyline
        /// </summary>
        bool _isInsertAllowed;

        /// <summary>
        /// Allow Insert via drag and drop on the storyline
        /// </summary>
        public bool IsInsertAllowed
        {
            get
            {
                return _isInsertAllowed;
            }
            private set
            {
                if (_isInsertAllowed != value)
                {
                    _isInsertAllowed = value;

                    OnPropertyChanged("IsInsertAllowed");
                }
            }
        }

        /// <summary>
        /// True if the app should be in Replace mode.
        /// </summary>
        bool _isReplaceMode;

        /// <summary>
        /// True to enable Storyline drag Move when Replace mode is active.
        /// </summary>
        public bool IsReplaceMode
        {
            get
            {
                return _isReplaceMode;
            }
            private set
            {
                if (_isReplaceMode != value)
                {
                    _isReplaceMode = value;

                    OnPropertyChanged("IsReplaceMode");
                }
            }
        }

        /// <summary>
        /// The current storyline index to use for an insert and/or a replace
        /// </summary>
        uint _insertStorylineIndex;
        public uint InsertStorylineIndex
        {
            get
            {
                // Outside drag and drop the insert position is reported as uint.MaxValue even if a
                // value is stored, so the insert marker is hidden.
                if (!IsDragDropMode)
                {
                    return uint.MaxValue;
                }
                return _insertStorylineIndex;
            }
            private set
            {
                if (_insertStorylineIndex != value)
                {
                    _insertStorylineIndex = value;
                    OnPropertyChanged("InsertStorylineIndex");
                    OnPropertyChanged("InsertScrubberTime");
                }
            }
        }

        /// <summary>
        /// The current time of the storyline index to use for an insert and/or a replace
        /// </summary>
        public double InsertScrubberTime
        {
            get
            {
                // No insert position maps to time 0 rather than to the timeline start.
                if (InsertStorylineIndex == uint.MaxValue)
                {
                    return 0d;
                }
                return GetStart(InsertStorylineIndex).Seconds;
            }
        }
        #endregion
        #region EditMode

        SmartButtonModes _smartEditingMode;
        public SmartButtonModes SmartEditingMode
        {
            get
            {
                return _smartEditingMode;
            }
            set
            {
                if (_smartEditingMode != value)
                {
                    _smartEditingMode = value;
                    OnPropertyChanged("SmartEditingMode");
                }
            }
        }

        #endregion
        #region Animated
        /// <summary>
        /// True to enable animation on the storyline
        /// </summary>
        bool _isAnimated;

        /// <summary>
        /// Enables or disables Animation on the Storyline.
        /// </summary>
        public bool IsAnimated
        {
            get
            {
                return _isAnimated;
            }

            set
            {
                if (_isAnimated != value)
                {
                    _isAnimated = value;
                    OnPropertyChanged("IsAnimated");
                }
            }
        }
        #endregion
        #region External selection change

        /// <summary>
        /// Onboard selection changed event.
        /// </summary>
        public event SelectionChangedHandler SelectionChanged;
        /// <summary>
        /// The focused clip changed event.
        /// </summary>
        public event Action<uint> FocusChanged;
        /// <summary>
        /// The Get MarkIn MarkOut event.
        /// </summary>
        public event GetMarkInMarkOutEventHandler GetMarkInMarkOut;

        /// <summary>
        /// React on selection changed, by moving the view.
        /// </summary>
        public void OnExternalSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position)
        {
            UpdateOnSelectionChanged(selectionType, trackIndex, position);
        }

        private void UpdateOnSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position)
        {
            if (selectionType == SelectionType.Exclusive && trackIndex == TrackIndex)
            {
                MoveView(position, true);
            }
        }
        #endregion
        #region Dataproperties

        /// <summary>
        /// Track from the sequence
        /// </summary>
        ITrack _track;
        public ITrack Track
        {
            get
            {
                return _track;
            }
            private set
            {
                _track = value;
                OnPropertyChanged("Track");
            }
        }

        /// <summary>
        /// Index of the track from the timeline that contains this storyline data
        /// </summary>
        public uint TrackIndex
        {
            get
            {
                // no track index available on track structure is not active.
                if (TrackStructure == null)
                {
                    return uint.MaxValue;
                }

                return TrackStructure.TrackIndex;
            }
        }

        /// <summary>
        /// The list of story items sorted by position.
        /// </summary>
        private IList<IStoryItem> _storyItems;
        private IList<IStoryItem> StoryItems
        {
            get
            {
                return _storyItems;
            }
            set
            {
                _storyItems = value;
                OnPropertyChanged("ClipsCount");
            }
        }

        /// <summary>
        /// The total number of items in the storyline
        /// </summary>
        public uint ClipsCount
        {
            get
            {
                if (StoryItems == null)
                {
                    return 0;
                }
                return (uint)StoryItems.Count;
            }
        }
        /// <summary>
        /// True if the storyline has at least one clip
        /// </summary>
        private bool _isMediaPresent;
        public bool IsMediaPresent
        {
            get
            {
                return _isMediaPresent;
            }
            private set
            {
                if (_isMediaPresent != value)
                {
                    _isMediaPresent = value;
                    OnPropertyChanged("IsMediaPresent");
                }
            }
        }

        /// <summary>
        /// True if the storyline Track is protected
        /// </summary>
        bool _isProtected;
        public bool IsProtected
        {
            get { return _isProtected; }
            private set
            {
                if (_isProtected != value)
                {
                    _isProtected = value;
                    OnPropertyChanged("IsProtected");
                }
            }
        }

        /// <summary>
        /// Gets the edit mode according to EditMode
        /// </summary>
        public override SequenceEditMode EditMode
        {
            get
            {
                if (!IsStorylineInitialized || _projectSettings == null)
                {
                    return SequenceEditMode.Overwrite;
                }

                // Static trim mode counts only when the sequence is in trim mode and the project
                // does not use dynamic trim.
                bool isTrimMode = Sequence.IsTrimMode() && (!_projectSettings.IsDynamicTrimMode);

                // Each smart button mode maps to its plain edit mode or, in static trim, its trim
                // variant; unknown modes fall back to Overwrite.
                switch (_smartEditingMode)
                {
                    case SmartButtonModes.Overwrite:
                        if (isTrimMode)
                        {
                            return SequenceEditMode.Overwrite_Trim;
                        }
                        else
                        {
                            return SequenceEditMode.Overwrite;
                        }

                    case SmartButtonModes.SmartEditing:
                        if (isTrimMode)
                        {
                            return SequenceEditMode.Smart_Trim;
                        }
                        else
                        {
                            return SequenceEditMode.SmartTrim;
                        }

                    case SmartButtonModes.Insert:
                        if (isTrimMode)
                        {
                            return SequenceEditMode.Ripple_Trim;
                        }
                        else
                        {
                            return SequenceEditMode.Insert;
                        }

                    default:
                        return SequenceEditMode.Overwrite;
                }
            }
        }

        /// <summary>
        /// Current focused storyline index (clip)
        /// </summary>
        uint _focusedIndex;
        public uint FocusedIndex
        {
            get
            {
                return _focusedIndex;
            }
            private set
            {
                if (_focusedIndex != value)
                {
                    _focusedIndex = value;
                    OnPropertyChanged("FocusedIndex");
                    OnPropertyChanged("FocusedClipIndex");
                }
            }
        }

        public uint FocusedClipIndex
        {
            get
            {
                // Guards against an unset focus (uint.MaxValue) and a focus left past the end
                // after items were removed.
                if (_focusedIndex >= ClipsCount)
                {
                    return uint.MaxValue;
                }

                return StorylineIndexToClipIndex(_focusedIndex);
            }
        }
        #endregion
        #region View range management

        /// <summary>
        /// Index of the first visible clip (in storyline indexing).
        /// </summary>
        uint _visibleStartIndex;
        public uint VisibleStartIndex
        {
            get
            {
                return _visibleStartIndex;
            }
            set
            {
                if (_visibleStartIndex != value)
                {
                    _visibleStartIndex = value;
                    OnPropertyChanged("VisibleStartIndex");
                }
            }
        }

        /// <summary>
        /// Index of the center visible clip (in storyline indexing).
        /// </summary>
        uint _visibleCenterIndex;
        public uint VisibleCenterIndex
        {
            get
            {
                return _visibleCenterIndex;
            }
            set
            {
                if (_visibleCenterIndex != value)
                {
                    _visibleCenterIndex = value;
                    OnPropertyChanged("VisibleCenterIndex");
                }
            }
        }

        /// <summary>
        /// Index of the last visible clip (in storyline indexing).
        /// </summary>
        uint _visibleEndIndex;
        public uint VisibleEndIndex
        {
            get
            {
                return _visibleEndIndex;
            }
            set
            {
                if (_visibleEndIndex != value)
                {
                    _visibleEndIndex = value;
                    OnPropertyChanged("VisibleEndIndex");
                }
            }
        }

        /// <summary>
        /// Calculate the number of clips visible.
        /// </summary>
        private uint VisibleClipsCount
        {
            get
            {
                // A single visible item (start equal to end) also gives 0, so page navigation then
                // moves by nothing. Example: start 4, end 9 gives 6.
                if (VisibleEndIndex <= VisibleStartIndex)
                {
                    return 0;
                }

                return VisibleEndIndex - VisibleStartIndex + 1;
            }
        }

        /// <summary>
        /// The current view range start position. Public for binding sources.
        /// </summary>
        MTime _visibleStartTime;
        public MTime VisibleStartTime
        {
            get
            {
                return _visibleStartTime;
            }
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        /// <summary>
        /// The current view range end position. Public for binding sources.
        /// </summary>
        MTime _visibleEndTime;
        public MTime VisibleEndTime
        {
            get
            {
                return _visibleEndTime;
            }
            set
            {
                if (_visibleEndTime != value)
                {
                    _visibleEndTime = value;
                    OnPropertyChanged("VisibleEndTime");
                }
            }
        }

        /// <summary>
        /// Returns is clip is currently visisble.
        /// </summary>
        private bool IsInView(uint storylineIndex)
        {
            // The whole item must fit between the visible start and end times; a partly visible
            // item counts as out of view.
            return VisibleStartTime <= GetStart(storylineIndex) && VisibleEndTime >= GetStart(storylineIndex) + GetDuration(storylineIndex);
        }

        /// <summary>
        /// Moves the view according to the given time.
        /// </summary>
        /// <param name="position">The time to move to.</param>
        public void MoveView(MTime position)
        {
            MoveView(position, false);
        }

        /// <param name="storylineIndex">The part to make visible.</param>
        /// <param name="direction">Direction in which we want to keep pointer to be visible (-1, 0, 1)</param>
        protected void BringItemIntoView(uint storylineIndex, int direction)
        {
            if (!IsInView(storylineIndex))
            {
                // Moving forward aligns the item's end with the view end; moving backward or not
                // at all aligns its start with the view start.
                if (direction > 0)
                {
                    VisibleEndTime = GetStart(storylineIndex) + GetDuration(storylineIndex);
                }
                else
                {
                    VisibleStartTime = GetStart(storylineIndex);
                }
            }
        }

        /// <summary>
        /// Moves the view according to the given time.  If setToCenter is true, it will try to center it if possible
        /// </summary>
        /// <param name="position">The time to move to.</param>
        /// <param name="setToCenter">Puts the new time to center if possible.</param>
        protected void MoveView(MTime position, bool setToCenter)
        {
            // With no items, GetStart would return the timeline start for any index and the search
            // below would underflow ClipsCount - 1.
            if (ClipsCount == 0)
            {
                return;
            }

            // Infinite or unassigned positions leave the view unchanged.
            if (position < MTime.PInfinity && position > MTime.MInfinity && position.IsAssigned)
            {
                // Check for a change
                MTime visibleStartTime = GetStart(VisibleStartIndex);
                MTime visibleEndTime = GetStart(VisibleEndIndex);
                // The view only moves when the position is inside the timeline and before the
                // first visible item's start or after the last visible item's start.
                if ((position >= TimelineStart && position < visibleStartTime) ||
                    (position < TimelineEnd && position > visibleEndTime))
                {
                    uint newStorylineIndex = GetClosestStorylineIndex(position);
                    if (setToCenter)
                    {
                        VisibleCenterIndex = newStorylineIndex;
                    }
                    else
                    {
                        VisibleStartIndex = newStorylineIndex;
                    }
                }
            }
        }

        #endregion
        #region Storyline accessor

        /// <summary>
        /// Get an item from the story item collection.
        /// </summary>
        private IStoryItem GetStoryItemData(uint storylineIndex)
        {
            int index = (int)storylineIndex;
            // Out-of-range indexes, including uint.MaxValue which casts to -1, return null instead
            // of throwing.
            if (StoryItems == null || (index < 0 || index >= StoryItems.Count))
            {
                return null;
            }

            return StoryItems[index];
        }

        public MTime GetStart(uint storylineIndex)
        {
            IStoryItem data = GetStoryItemData(storylineIndex);
            if (data == null)
            {
                // Missing items and items with infinite start map to the timeline start, so
                // callers always get a finite time.
                return TimelineStart;
            }

            if (data.Start.IsInfinity)
            {
                return TimelineStart;
            }

            return data.Start;
        }

        public MTime GetDuration(uint storylineIndex)
        {
            IStoryItem data = GetStoryItemData(storylineIndex);
            if (data == null)
            {
                return TimelineEnd;
            }

            // An open-ended item is treated as running to the timeline end.
            if (data.Duration.IsInfinity)
            {
                return TimelineEnd - data.Start;
            }

            return data.Duration;
        }

        /// <summary>
        /// Retruns true if the visible area at the specified index is a gap rather than a clip
        /// </summary>
        /// <param name="storylineIndex"></param>
        /// <returns></returns>
        public bool IsGap(uint storylineIndex)
        {
            // An item with no clip index is a gap. Unlike GetStart this does not range-check the
            // index.
            return (StoryItems[(int)storylineIndex].ClipIndex == uint.MaxValue);
        }

        public bool IsSelectable(uint storylineIndex)
        {
            return (!IsGap(storylineIndex));
        }

        /// <summary>
        /// Steps one item toward the requested direction and clamps at the ends; the result is not
        /// checked again, so two gaps in a row can still yield a gap.
        /// </summary>
        public uint GetClosestSelectableIndex(uint storylineIndex, bool forwardLookup)
        {
            if (forwardLookup)
            {
                // Assumes ClipsCount is at least 1; with 0 the unsigned subtraction wraps and any
                // index passes.
                if (storylineIndex >= ClipsCount - 1)
                {
                    return storylineIndex;
                }

                return storylineIndex + 1;
            }
            else
            {
                if (storylineIndex <= 0)
                {
                    return storylineIndex;
                }

                return storylineIndex - 1;
            }
        }

        /// <summary>
        /// Iterates thru the clips and check selection.
        /// </summary>
        public bool IsSelected(uint storylineIndex)
        {
            if (!IsSelectable(storylineIndex))
            {
                return false;
            }

            uint clipIndex = StorylineIndexToClipIndex(storylineIndex);

            return Track.IsSelected(clipIndex);
        }

        /// <summary>
        /// Gets the index of the storyline index that is closest to specified time.
        /// </summary>
        /// <param name="time"></param>
        /// <returns>0 if the time is outside the storyline</returns>
        public uint GetClosestStorylineIndex(MTime time)
        {
            // Binary search over item start times, which are assumed to be in ascending order.
            // Needs at least one item; with none, right wraps to uint.MaxValue.
            uint left = 0;
            uint right = (ClipsCount - 1);

            // short cut to avoid loop
            if (time <= GetStart(left))
            {
                return left;
            }

            // short cut to avoid loop
            if (GetStart(right) <= time)
            {
                return right;
            }

            // we are in range so had to find the clip to add.
            int cnt = StoryItems.Count; // infinite loop supervisor
            // The counter bounds the loop to Count + 1 steps in case the narrowing stops making
            // progress, for instance when start times are not ascending.
            while (cnt >= 0)
            {
                // in between we take the lower entry
                uint mid = left + ((right - left) / 2);
                // Returns the item whose start is at or before the time and whose next start is
                // after it. Example: starts 0, 10, 20 and time 15 give index 1.
                if (time < GetStart(mid))
                {
                    right = mid;
                }
                else if ((time > GetStart(mid)) && (time >= GetStart(mid + 1)))
                {
                    left = mid;
                }
                else
                {
                    return mid;
                }
                cnt--;
            }

            // Falls back to the first item when the bounded search fails.
            Debug.WriteLine("GetClosestStorylineIndex failed to find a closest index for position " + time.TimeString);
            return 0;
        }

        public uint StorylineIndexToClipIndex(uint storylineIndex)
        {
            return StoryItems[(int)storylineIndex].ClipIndex;
        }

        public uint ClipIndexToStorylineIndex(uint clipIndex)
        {
            // Clip indexes past the track's clip count give uint.MaxValue, the same marker used
            // for no focus.
            if (clipIndex >= Track.GetClipCount())
            {
                return uint.MaxValue;
            }

            // With zero or one item there is no search to do; zero items still returns 0.
            if (ClipsCount <= 1)
            {
                return 0;
            }

            uint storylineIndex = GetClosestStorylineIndex(Track.GetRecIn(clipIndex));
            // A clip whose start lands on a gap is moved to the next item, or to the previous one
            // when the gap is last.
            if (IsGap(storylineIndex))
            {
                storylineIndex = (storylineIndex < (ClipsCount - 1)) ? storylineIndex + 1 : storylineIndex - 1;
            }

            return storylineIndex;
        }

        #endregion
        #region Nested Editor Management

        /// <summary>
        /// Indicates if the context menu must be disabled.
        /// It depends on the track protect flag and the static trim flag.
        /// </summary>
        public virtual bool IsContextMenuDisabled
        {
            get
            {
                return IsProtected || IsStaticTrimMode;
            }
        }

        /// <summary>
        /// Returns true if a nested editor can be opened.
        /// </summary>
        protected override bool OnCanOpenNestedEditor(uint trackIndex, uint clipIndex, ID effectID, string hint)
        {
            if(IsProtected)
            {
                return false;
            }

            return base.OnCanOpenNestedEditor(trackIndex, clipIndex, effectID, hint);
        }

        /// <summary>
        /// Gets the model to use for nested editor when opened the default way.
        /// Storyline or source?
        /// </summary>
        protected override IModel GetContextNavigationModel(uint trackIndex, uint clipIndex)
        {
            // for f/x, I need to open the source model.
            // The source model is responsible for managing the Storyline model editing operations (such as CUE (3117))
            IStorylineNavigationModel newModel = ClassTypeImplementingInterface.CreateInstance<IStorylineNavigationModel>();
            newModel.Document = Document;
            newModel.Sequence = Sequence;
            newModel.SetActiveObject(ObjectsToEdit);

            return newModel;
        }

        /// <summary>
        /// When the editor has closed, a synchronization event must be raised.
        /// This way the mixer will be updated with the change.
        /// </summary>
        protected override void OnMyNestedEditorClosed(IEditorModel editor, ModelShuttingDownEventArgs e)
        {
            base.OnMyNestedEditorClosed(editor, e);

            // After the nested editor closes, the view is centred on the first selected clip and
            // focus and selection listeners are told, so other views follow edits made in the
            // editor.
            MoveView(GetFirstSelectedClipStart(TrackIndex), true);

            if (SelectionChanged != null)
            {
                SelectionChanged(SelectionType.Exclusive, TrackIndex, GetFirstSelectedClipStart(TrackIndex));
            }

            if (FocusChanged != null)
            {
                FocusChanged(GetFirstSelectedClipIndex(TrackIndex));
            }
        }

        #endregion

        #region Drag and Drop

        /// <summary>
        /// True if the data comes from the Storeyline, false otherwise.
        /// </summary>
        protected bool IsStorylineDragData(IDataObject dataObject)
        {
            return dataObject.GetDataPresent(DragDropFormats.Storyline); //this data (3230) is added by the clipcount object of the storyline Track
        }

        /// <summary>
        /// Gets or sets the logicalDragMode flag;
        /// </summary>
        bool _isLogicalDragMode;
        public bool IsLogicalDragMode
        {
            get { return _isLogicalDragMode; }
            set
            {
                if (_isLogicalDragMode != value)
                {
                    _isLogicalDragMode = value;
                    OnPropertyChanged("IsLogicalDragMode");
                }
            }
        }

        /// <summary>
        /// Sets whether the mixer is currently a drop target or not.
        /// </summary>
        public bool IsDragDropMode
        {
            get
            {
                return _isDragDropMode;
            }
            private set
            {
                if (!IsDragDropAllowed && value)
                {
                    return;
                }

                if (_isDragDropMode != value)
                {
                    _isDragDropMode = value;
                    OnPropertyChanged("IsDragDropMode");
                }
            }
        }
        bool _isDragDropAllowed;
        bool _isDragDropMode;
        /// <summary>
        /// True if drag-n-drop mode is enabled in the storyline.
        /// </summary>
        public bool IsDragDropAllowed
        {
            get { return _isDragDropAllowed; }
            set
            {
                if (_isDragDropAllowed != value)
                {
                    _isDragDropAllowed = value;
                    OnPropertyChanged("IsDragDropAllowed");
                }
            }
        }

        StorylineDropZoneInfo _lastDropInfo = StorylineDropZoneInfo.Invalid;

        /// <summary>
        /// Stores the current drag-drop action type
        /// </summary>
        private StorylineDragDropAction _dragDropAction;

        /// <summary>
        /// Drag enter handler. This method needs to determine if it can accept the drop.
        /// </summary>
        /// <param name="dataObject">The data being dragged into the area.</param>
        /// <param name="bSwitchDragDropMode">If drag Storyline is switching to Drop mode</param>
        /// <param name="action">The drop action</param>
        /// <returns>true if the drag-and-drop mode can be applied, false otherwise.</returns>
        public bool CanDoDrop(IDataObject dataObject, bool bSwitchDragDropMode, out StorylineDragDropAction action)
        {
            // Transitions are always rejected; otherwise only data from the storyline itself or
            // from the browser is accepted.
            bool isDropAllowed = IsDragDropAllowed && !IsTransitionDragData(dataObject) && (IsStorylineDragData(dataObject) || IsBrowserDragData(dataObject));
            
            action = _dragDropAction;

            // The action type is worked out only when drag mode turns on; later calls reuse the
            // stored action.
            if (bSwitchDragDropMode)
            {
                // Show insert marker only when drop can be done.
                if (IsDragDropMode != isDropAllowed)
                {
                    IsDragDropMode = isDropAllowed;
                    if (IsDragDropMode)
                    {
                        InitDragInsert(dataObject);
                        action = _dragDropAction;
                    }
                }

            }

            // A known source with no matching action, such as browser data when drag mode was
            // already on, still refuses the drop.
            if (action == StorylineDragDropAction.None)
            {
                return false;
            }

            return isDropAllowed;
        }

        /// <summary>
        /// Check whether to pass the drag&drop info
        /// </summary>
        /// <param name="dragInfo">Drag info</param>
        /// <returns>if the drag&drop could be done</returns>
        public bool CanDoDrag(StorylineDropZoneInfo dragInfo)
        {
            if (!dragInfo.IsOverClip)
            {
                return false;
            }

            if (!IsDragDropAllowed)
            {
                return false;
            }

            if (IsProtected)
            {
                return false;
            }

            if (IsGap(dragInfo.StorylineClipIndex))
            {
                return false;
            }

            return true;
        }

        public void DoDragDrop(IDataObject dataObject, EditActionType actionType, StorylineDropZoneInfo dropInfo)
        {
            // The drop index is clamped to the last item, or to 0 when the storyline is empty.
            dropInfo.StorylineClipIndex = (uint)(ClipsCount > 0 ? Math.Min(dropInfo.StorylineClipIndex, ClipsCount - 1) : 0);

            DebugLog.Traceln(DL.StorylineUser, DL.StorylineModel, 
                "DoDragDrop. DropZoneInfo: ActionType={0}, InsertIndex={1}, IsReplaceMode={2}", 
                actionType, dropInfo.StorylineClipIndex, dropInfo.IsTryToReplace);

            EditActions actionCode = EditActions.None;
            EditActionParameterBase parameter;
            // Required for logic to determine if it's trying to replace
            // during a Browser drag {Start, Source Move, or Source Drop}
            bool bIsReplace = false;
            switch (_dragDropAction)
            {                    
                case StorylineDragDropAction.ClipMove:
                    actionCode = EditActions.StorylineSelectionMove;
                    parameter = new EditActionStorylineSelectionMoveParameter(dropInfo.StorylineClipIndex);
                    break;

                case StorylineDragDropAction.ClipInsert:
                    actionCode = EditActions.StorylineSourceInsert;
                    // Holding Shift forces a replace; a replace asked for by drop position alone
                    // is first tested and falls back to a plain insert if it cannot be done.
                    bIsReplace = (KeyboardModeShift | dropInfo.IsTryToReplace);
                    parameter = new EditActionStorylineSourceInsertParameter(dropInfo.StorylineClipIndex, dataObject, bIsReplace, true);
                    // If this is the first call of the drag data (start), and it's a replace,
                    // execute a query to see if it can be replaced.
                    if (bIsReplace && !KeyboardModeShift && !CanDoEditAction(actionCode, EditActionType.Edit, parameter).CanDo)
                    {
                        bIsReplace = false;
                        parameter = new EditActionStorylineSourceInsertParameter(dropInfo.StorylineClipIndex, dataObject, bIsReplace, true);
                    }
                    break;

                case StorylineDragDropAction.FilterInsert:
                    actionCode = EditActions.StorylineAddFilter;
                    parameter = new EditActionStorylineAddFilterParameter(dropInfo.IsOverClip ?
                                                                            dropInfo.StorylineClipIndex : uint.MaxValue, dataObject);
                    break;
                default:
                    return;
            }

            // Pause between actions
            if (actionType == EditActionType.None && dropInfo.Equals(_lastDropInfo))
            {
                return;
            }

            DoEditActionHandleErrors(actionCode, actionType, parameter);
            // Set after the action runs, so the simulation started above still reads the previous
            // replace state in RefreshStoryItems.
            IsReplaceMode = bIsReplace;

            DebugLog.Traceln(DL.StorylineUser, DL.StorylineModel, 
                "DoDragDrop: ActionType={0}, InsertIndex={1}, IsReplaceMode={2}", 
                actionType, InsertStorylineIndex, _isReplaceMode);

            _lastDropInfo = dropInfo;

            // Reset drag and drop state on drop.
            if ((actionType == EditActionType.Edit) || (actionType == EditActionType.Cancel))
            {
                IsDragDropMode = false;
                IsReplaceMode = false;
                _lastDropInfo = StorylineDropZoneInfo.Invalid;
                _dragDropAction = StorylineDragDropAction.None;
            }
        }

        /// <summary>
        /// Based on Dataobject, determine the Drag Drop action type
        /// </summary>
        /// <param name="data"></param>
        private void InitDragDropActionType(IDataObject data)
        {
            // Source pane drag and drop on storyline
            if (IsStorylineDragData(data))
            {
                _dragDropAction = StorylineDragDropAction.ClipMove;
            }
            else if (IsBrowserDragData(data))
            {
                if (IsFilterDragData(data))
                {
                    _dragDropAction = StorylineDragDropAction.FilterInsert;
                }
                else
                {
                    _dragDropAction = StorylineDragDropAction.ClipInsert;
                }
            }
        }

        /// <summary>
        /// Execute the DragInsert operation, some minor drag&drop funtions should be added.
        /// <param name="data">The drop data</param>
        /// </summary>
        private void InitDragInsert(IDataObject data)
        {
            InitDragDropActionType(data);
        }

        #endregion

        #region Edit actions

        /// <summary>
        /// Executes an edit action.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="actionType"></param>
        /// <param name="parameter"></param>
        /// <param name="testOnly"></param>
        /// <returns></returns>
        private IEditActionResult ExecuteEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            switch (action)
            {
                case EditActions.StorylineSetFocus:
                    return DoStorylineSetFocus(actionType, parameter, testOnly);

                case EditActions.StorylineAddFilter:
                    return DoStorylineAddFilter(actionType, parameter, testOnly);

                case EditActions.StorylineSelectionSet:
                    return DoStorylineSelectionSet(actionType, parameter, testOnly);

                case EditActions.StorylineSelectionMove:
                    return DoStorylineSelectionMove(actionType, parameter, testOnly);

                case EditActions.StorylineSourceInsert:
                    return DoStorylineSourceInsert(actionType, parameter, testOnly);

                case EditActions.StorylineSelectionClear:
                    return DoStorylineClearSelection(actionType, parameter, testOnly);

                case EditActions.StorylineCut:
                    return DoStorylineCut(actionType, testOnly);

                case EditActions.StorylineCopy:
                    return DoStorylineCopy(actionType, testOnly);

                case EditActions.StorylinePaste:
                    return DoStorylinePaste(actionType, testOnly);

                // Actions not handled here go to the editing handler, as a test or as an
                // execution; without a handler they fail.
                default:
                    {
                        DebugLog.Trace(DL.StorylineUser, DL.StorylineModel, "Storyline execute not supported action {0}", action);
                        IEditActions eventHandler = _editingHandler;
                        if (eventHandler == null)
                            return EditActionResultBase.ErrorResult;

                        return testOnly ? eventHandler.CanDoEditAction(action, actionType, parameter) : eventHandler.DoEditAction(action, actionType, parameter);
                    }
 
            }
        }

        /// <summary>
        /// Executes edit action.
        /// </summary>
        protected override IEditActionResult OnEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            // An inactive or uninitialized storyline refuses all edit actions and never forwards
            // them to the editing handler.
            if (!IsActive || !IsStorylineInitialized)
            {
                return EditActionResultBase.ErrorResult;
            }

            return ExecuteEditAction(action, actionType, parameter, false);
        }

        /// <summary>
        /// Checks if edit action could be executed.
        /// </summary>
        protected override IEditActionResult OnCanEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter)
        {
            if (!IsActive || !IsStorylineInitialized)
            {
                return EditActionResultBase.ErrorResult;
            }

            return ExecuteEditAction(action, actionType, parameter, true);
        }

        #region Storyline executions

        /// <summary>
        /// Execute the storyline add filter edit action.
        /// </summary>
        private IEditActionResult DoStorylineAddFilter(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if(actionType == EditActionType.Cancel)
            {
                if (!testOnly)
                {
                    IsInsertAllowed = false;
                }
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;
            EditActionStorylineAddFilterParameter addFilterParameter = parameter as EditActionStorylineAddFilterParameter;
            // During a real call the insert marker is shown at the target index before the checks
            // below can hide it again.
            if (!testOnly)
            {
                IsInsertAllowed = true;
                InsertStorylineIndex = addFilterParameter.InsertStorylineIndex;
            }

            if (IsProtected)
            {
                if (!testOnly)
                {
                    IsInsertAllowed = false;
                }
                return new EditActionMessageError(EditActionErrorTypes.LockedTrackError, EditActions.StorylineAddFilter);
            }

            // Outside test mode this always holds, as IsInsertAllowed was just set to true; it
            // matters only if set elsewhere first.
            if (testOnly || IsInsertAllowed)
            {
                IList<IDbObject> dbObjects = DataObjectHelper.GetData(addFilterParameter.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
                if (dbObjects != null)
                {
                    IStorylineAddFilterCommand storylineAddFilterComm = CreateCommand<IStorylineAddFilterCommand>();
                    storylineAddFilterComm.SetSequence(GetSequence());
                    storylineAddFilterComm.SetEditMode(EditMode);
                    storylineAddFilterComm.InsertGridIndex = addFilterParameter.InsertStorylineIndex;

                    foreach (IDbObject dbItem in dbObjects)
                    {
                        // A sub record of an effect inserts that effect with the first element of
                        // its sub id path as sub index; an empty path gives sub index 0.
                        int subIndex = 0;
                        var dbFx = dbItem.Record as DbFxRecord;
                        if (dbFx == null)
                        {
                            var dbSub = dbItem.Record as DbSubRecord;
                            if (dbSub != null)
                            {
                                if (dbSub.SubIdPath.Length > 0)
                                {
                                    subIndex = dbSub.SubIdPath[0];
                                }
                                dbFx = dbSub.SuperRecord as DbFxRecord;
                            }
                        }
                        if (dbFx != null)
                        {
                            OperatorId operId = new OperatorId(dbFx.EngineGuid, dbFx.EffectGuid, dbFx.UIGuid);
                            storylineAddFilterComm.AddInsertInfo(operId, subIndex);
                        }
                        else if (dbItem.Record.AssetType == _effectCompositionAssetType)
                        {
                            storylineAddFilterComm.AddInsertInfo(dbItem.Record.Guid);
                        }
                    }

                    // Action type None runs the command as a preview simulation rather than a
                    // committed edit.
                    eventResult.CanDo = ExecuteCommand(storylineAddFilterComm, actionType == EditActionType.None, testOnly);
                }
            }

            if(!testOnly)
            {
                // The marker stays only while hovering with a valid result; a real drop hides it.
                IsInsertAllowed = eventResult.CanDo && actionType == EditActionType.None;
            }

            return eventResult;
        }

        /// <summary>
        /// Execute the set focus edit action.
        /// </summary>
        private IEditActionResult DoStorylineSetFocus(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if(actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;
            EditActionParameterTrackClipIndex indexParameter = parameter as EditActionParameterTrackClipIndex;

            ISequenceSetFocusCommand commSetFocus = CreateCommand<ISequenceSetFocusCommand>();
            commSetFocus.SetSequence(Sequence.ObjectId);
            commSetFocus.SetEditMode(EditMode);
            commSetFocus.TrackIndex = indexParameter.TrackIndex;
            // The parameter's clip index is a storyline index and is converted here; it must not
            // point outside the items, as no range check is made.
            commSetFocus.ClipIndex = StorylineIndexToClipIndex(indexParameter.ClipIndex);

            eventResult.CanDo = ExecuteCommand(commSetFocus, actionType == EditActionType.None, testOnly);

            if (eventResult.CanDo && actionType == EditActionType.Edit && !testOnly && FocusChanged != null)
            {
                FocusChanged(StorylineIndexToClipIndex(indexParameter.ClipIndex));
            }

            return eventResult;
        }

        /// <summary>
        /// Execute the set selection.
        /// The focused sub clip is also updated, and will then be the parent for the service
        /// </summary>
        private IEditActionResult DoStorylineSelectionSet(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if(actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;
            EditActionStorylineSelectionSetParameter selectionParameter = parameter as EditActionStorylineSelectionSetParameter;

            // The focus is applied only when the focused index falls inside the selected range, or
            // equals the start when no end is given; otherwise no focus is sent.
            bool isFocusParam = (selectionParameter.StorylineEndIndex != null) ? ((selectionParameter.FocusedIndex >= selectionParameter.StorylineStartIndex) && (selectionParameter.FocusedIndex <= (uint)selectionParameter.StorylineEndIndex)) : (selectionParameter.FocusedIndex == selectionParameter.StorylineStartIndex);
            uint focusedClipIndex = isFocusParam ? StorylineIndexToClipIndex(selectionParameter.FocusedIndex) : uint.MaxValue;

            IStorylineSelectionSetCommand storyline = CreateCommand<IStorylineSelectionSetCommand>();
            storyline.SetSequence(Sequence.ObjectId);
            storyline.SetEditMode(EditMode);
            storyline.StartGridIndex = selectionParameter.StorylineStartIndex;
            if (selectionParameter.StorylineEndIndex != null)
            {
                storyline.EndGridIndex = (uint)selectionParameter.StorylineEndIndex;
            }
            storyline.SelectType = selectionParameter.SelectionType;

            eventResult.CanDo = ExecuteCommand(storyline, actionType == EditActionType.None, testOnly);

            if (eventResult.CanDo && actionType == EditActionType.Edit && !testOnly && isFocusParam)
            {
                if (FocusChanged != null)
                {
                    FocusChanged(StorylineIndexToClipIndex(selectionParameter.FocusedIndex));
                }

                if (SelectionChanged != null)
                {
                    SelectionChanged(selectionParameter.SelectionType, TrackIndex, GetStart(selectionParameter.FocusedIndex));
                }
            }

            return eventResult;
        }

        /// <summary>
        /// Gets the mark in / mark out information from the JohanssenClipSource
        /// </summary>
        /// <param name="param">output MarkInMarkOut</param>
        private void OnGetMarkInMarkOut(out MarkInMarkOutStruct param)
        {
            // Without a listener the mark in and mark out come from a default struct; these are
            // then treated as unset below when they are unassigned or out <= in.
            if (GetMarkInMarkOut != null)
            {
                GetMarkInMarkOut(out param);
            }
            else
            {
                param = new MarkInMarkOutStruct();
            }
        }

        /// <summary>
        /// Execute the source insert action.
        /// This function is called when a Source Insert occurs.
        /// Check if there's a Mark In/Mark Out set in the Source. If so, it is checked out after the Source Insert
        /// It also fixes the sizes of the clips to insert.
        /// </summary>
        private IEditActionResult DoStorylineSourceInsert(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                if (!testOnly)
                {
                    IsInsertAllowed = false;
                }
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;
            EditActionStorylineSourceInsertParameter insertParameter = parameter as EditActionStorylineSourceInsertParameter;

            IStorylineSourceInsertCommand storylineInsertCommand = CreateCommand<IStorylineSourceInsertCommand>();
            // Feature check for 3D composition is passed to the command so it can handle such
            // media.
            storylineInsertCommand.Is3DEnable = IsFeatureEnabled[PixieFeatureenum.COMPOSITION_3D.ToString()];
            storylineInsertCommand.SetSequence(Sequence.ObjectId);
            storylineInsertCommand.SetEditMode(EditMode);
            storylineInsertCommand.InsertGridIndex = insertParameter.InsertStorylineIndex;
            storylineInsertCommand.ReplaceExistingClip = insertParameter.Replace;
            // Dereferences _projectSettings without a null check, while the still duration below
            // allows it to be null.
            storylineInsertCommand.DeduceFormatFromFirstClip = _projectSettings.IsUseFirstClipSettings;
            if(!testOnly)
            {
                IsInsertAllowed = true;
                InsertStorylineIndex = insertParameter.InsertStorylineIndex;
            }

            if (IsProtected)
            {
                if (!testOnly)
                {
                    IsInsertAllowed = false;
                }
                return new EditActionMessageError(EditActionErrorTypes.LockedTrackError, EditActions.StorylineSourceInsert);
            }

            string hintString = "";
            IList<IDbObject> dbObjects = null;
            IList<ID> ids = null;
            IDataObject iData = insertParameter.Data as IDataObject;
            if (iData != null)
            {
                ids = DataObjectHelper.GetData(iData, DragDropFormats.ObjectIdList) as IList<ID>;
                dbObjects = DataObjectHelper.GetData(iData, DragDropFormats.DbObjectList) as IList<IDbObject>;
                // Data objects may carry a hint string telling how to size the insert; plain lists
                // have no hint.
                hintString = (string)DataObjectHelper.GetData(iData, DragDropFormats.InsertClipHint);
            }
            else
            {
                dbObjects = insertParameter.Data as IList<IDbObject>;
                if (dbObjects == null)
                {
                    ids = insertParameter.Data as IList<ID>;
                }
            }

            // Data that holds neither database objects nor object ids cannot be inserted.
            if (dbObjects == null && ids == null)
            {
                return EditActionResultBase.ErrorResult;
            }

            MTime recordIn = MTime.Unassigned;
            MTime recordOut = MTime.Unassigned;
            MTime recordDuration = MTime.Unassigned;
            SourceCategories srcCategory = SourceCategories.AV;

            if (hintString == "UseSourceMarkInMarkOut")
            {
                MarkInMarkOutStruct param;
                OnGetMarkInMarkOut(out param);
                recordIn = param.MarkIn;
                recordOut = param.MarkOut;
                recordDuration = param.Duration;
                srcCategory = param.SourceCategory;
            }
            storylineInsertCommand.Categories = (Braveren.TaltaNia.Commands.Sequence.SourceCategories)srcCategory;

            // An empty or reversed mark range is ignored so the whole source is inserted. Example:
            // in 5 s, out 5 s gives duration 0 and is dropped.
            if (recordIn.IsUnassigned || recordOut.IsUnassigned || (recordOut - recordIn <= 0))
            {
                recordIn = MTime.Unassigned;
                recordOut = MTime.Unassigned;
            }

            if (dbObjects != null)
            {
                //find the max record duration to use for copying an image
                MTime stillDuration = (_projectSettings != null) 
                    ? new MTime(_projectSettings.DefaultStillsDuration).Align(VideoFormat.FrameLength)
                    : new MTime(1).Align(VideoFormat.FrameLength);

                foreach (IDbObject dbObject in dbObjects)
                {
                    RecordInsertInfo renderInfo = null;
                    SceneInsertInfo sceneInfo = null;
                    // A single audio or video record skips the type checks and uses the mark
                    // range; multiple records or other types are checked by type.
                    if (dbObjects.Count > 1 || (dbObject.Record.AssetType != _audioAssetType &&
                                                dbObject.Record.AssetType != _videoAssetType))
                    {
                        if (dbObject.Record.AssetType == _pictureAssetType)
                        {
                            renderInfo = new RecordInsertInfo(dbObject.Record.Guid, new MTime(0), stillDuration);
                        }
                        else if (dbObject.Record.AssetType == _titleAssetType && hintString == "UseDefaultDuration") // Make sure to check to see if it's a text asset.
                        {
                            renderInfo = new RecordInsertInfo(dbObject.Record.Guid, new MTime(0), stillDuration);
                        }
                        else if (dbObject.Record.AssetType == _dvdProjectType ||
                                dbObject.Record.AssetType == _dvdMenuType ||
                                dbObject.Record.AssetType == _movieBundleType ||
                                dbObject.Record.AssetType == _dvdBundleType ||
                                dbObject.Record.AssetType == _transitionAssetType)
                        {
                            if(!testOnly)
                            {
                                IsInsertAllowed = false;
                            }
                            return EditActionResultBase.ErrorResult;
                        }
                    }

                    // Scene sub records are inserted by their parent record and element path,
                    // using the mark range.
                    if ((renderInfo == null) && dbObject.Record is DbSubRecord && ((dbObject.Record.StatusFlags & DbRecordStatusFlags.HasSceneInformation) == DbRecordStatusFlags.HasSceneInformation))
                    {
                        DbSubRecord dbSubRecord = (DbSubRecord)dbObject.Record;
                        uint[] elementPath = new uint[dbSubRecord.SubIdPath.Length];
                        for (uint i = 0; i < dbSubRecord.SubIdPath.Length; ++i)
                            elementPath[i] = (uint)dbSubRecord.SubIdPath[i];

                        sceneInfo = new SceneInsertInfo(dbSubRecord.SuperRecordId, elementPath, recordIn, recordOut - recordIn);
                    }
                    else if (renderInfo == null)
                    {
                        renderInfo = new RecordInsertInfo(dbObject.Record.Guid, recordIn, recordOut - recordIn);
                    }

                    if (renderInfo != null)
                    {
                        storylineInsertCommand.AddInsertInfo(renderInfo);
                    }
                    else
                    {
                        storylineInsertCommand.AddInsertInfo(sceneInfo);
                    }
                }
            }

            if (ids != null)
            {
                foreach (ID id in ids)
                {
                    storylineInsertCommand.AddInsertInfo(new IDInsertInfo(id, recordIn, recordOut - recordIn));
                }
            }

            // IsInsertAllowed can only be false here in test mode, where it blocks the test if an
            // earlier drop cleared it.
            eventResult.CanDo = IsInsertAllowed && ExecuteCommand(storylineInsertCommand, actionType == EditActionType.None, testOnly);

            if (!testOnly)
            {
                IsInsertAllowed = eventResult.CanDo && actionType == EditActionType.None;
            }

            return eventResult;
        }

        /// <summary>
        /// Execute the storyline selection move edit action.
        /// </summary>
        private IEditActionResult DoStorylineSelectionMove(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;
            EditActionStorylineSelectionMoveParameter moveParameter = parameter as EditActionStorylineSelectionMoveParameter;

            if(!testOnly)
            {
                InsertStorylineIndex = moveParameter.DestinationStorylineIndex;
            }

            if(IsProtected)
            {
                if(!testOnly)
                {
                    IsInsertAllowed = false;
                }
                eventResult.CanDo = false;
                return eventResult;
            }

            IStorylineSelectionMoveCommand storylineMove = CreateCommand<IStorylineSelectionMoveCommand>();
            storylineMove.SetSequence(Sequence.ObjectId);
            storylineMove.SetEditMode(EditMode);
            storylineMove.DestGridIndex = moveParameter.DestinationStorylineIndex;
            // Holding Control copies the selection to the destination instead of moving it.
            storylineMove.Copy = KeyboardModeControl;

            eventResult.CanDo = ExecuteCommand(storylineMove, actionType == EditActionType.None, testOnly);
            if(!testOnly)
            {
                // Unlike insert, the marker stays true after a successful drop, as DoDragDrop
                // resets drag mode itself.
                IsInsertAllowed = eventResult.CanDo;
            }
            return eventResult;
        }

        /// <summary>
        /// Execute the clear selection action.
        /// </summary>
        private IEditActionResult DoStorylineClearSelection(EditActionType actionType, EditActionParameterBase parameter, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult eventResult = EditActionResultBase.ErrorResult;

            ISequenceSelectionClearCommand seqClearSelection = CreateCommand<ISequenceSelectionClearCommand>();
            seqClearSelection.SetSequence(Sequence.ObjectId);
            seqClearSelection.SetEditMode(EditMode);
            eventResult.CanDo = ExecuteCommand(seqClearSelection, actionType == EditActionType.None, testOnly);

            return eventResult;
        }

        /// <summary>
        /// Executes the storyline cut.
        /// </summary>
        private IEditActionResult DoStorylineCut(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            // Cut is copy then delete; the delete runs only if the copy succeeded, and both run as
            // Edit whatever the incoming type.
            IEditActionResult result = ExecuteEditAction(EditActions.StorylineCopy, EditActionType.Edit, null, testOnly);

            if (!result.CanDo)
            {
                return result;
            }

            return ExecuteEditAction(EditActions.StorylineDelete, EditActionType.Edit, null, testOnly);
        }

        /// <summary>
        /// Executes the storyline copy.
        /// </summary>
        private IEditActionResult DoStorylineCopy(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;

            IClipboardObject clipboard = Sequence.StorylineClipboard;
            // Copy is possible only when the sequence provides a storyline clipboard object.
            result.CanDo = (clipboard != null);

            if (testOnly)
            {
                return result;
            }

            if (clipboard != null)
            {
                DataObject dataObject = new DataObject();
                // The object is stored without serialization, so the paste works only inside the
                // same running process.
                DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject, clipboard); // Neccessary to Paste in the same instance of the app
                ClipboardWrapper.SetDataObject(dataObject);
            }

            return result;
        }

        /// <summary>
        /// Executes the storyline paste.
        /// </summary>
        private IEditActionResult DoStorylinePaste(EditActionType actionType, bool testOnly)
        {
            if (actionType == EditActionType.Cancel)
            {
                return EditActionResultBase.SuccessResult;
            }

            IEditActionResult result = EditActionResultBase.ErrorResult;

            IDataObject dataObject = ClipboardWrapper.GetDataObject();
            if (dataObject == null)
            {
                return result;
            }

            IClipboardObject clipbord = DataObjectHelper.GetData(dataObject, DragDropFormats.Braveren_PinnacleServices_IClipboardObject) as IClipboardObject;
            if (clipbord == null)
            {
                return result;
            }

            IPasteToStorylineCommand pasteStory = CreateCommand<IPasteToStorylineCommand>();
            pasteStory.SetSequence(GetSequence());
            pasteStory.SetEditMode(EditMode);
            pasteStory.Clipboard = clipbord;
            // Paste goes to the scrubber time, not to the focused item or the insert marker.
            pasteStory.Position = ScrubberTime;
            result.CanDo = ExecuteCommand(pasteStory, actionType == EditActionType.None, testOnly);

            return result;
        }

        #endregion

        #endregion

        #region UI commands

        public ICommand ClearSelectionCommand
        {
            get { return _clearSelectionCommand; }
        }
        private ModelCommand _clearSelectionCommand;
        void ExecuteClearSelection(object parameter)
        {
            DoEditAction(EditActions.StorylineSelectionClear);
        }

        public ICommand SelectAllCommand
        {
            get { return _selectAllCommand; }
        }
        private ModelCommand _selectAllCommand;
        void ExecuteSelectAll(object parameter)
        {
            if (ClipsCount < 1)
            {
                return;
            }

            DoEditAction(EditActions.StorylineSelectionSet, EditActionType.Edit, new EditActionStorylineSelectionSetParameter(0, ClipsCount - 1, Braveren.TaltaNia.SelectionType.Select));
        }

        public ICommand DeleteSelectionCommand
        {
            get { return _deleteSelectionCommand; }
        }
        private ModelCommand _deleteSelectionCommand;
        void ExecuteDeleteSelection(object parameter)
        {
            DoEditAction(EditActions.StorylineDelete);
        }

        public ICommand NavigateCommand
        {
            get { return _navigateCommand; }
        }
        private ModelCommand _navigateCommand;
        void ExecuteNavigate(object parameter)
        {
            if (!(parameter is KeyboardNavigationPoint))
            {
                return;
            }

            KeyboardNavigationPoint direction = (KeyboardNavigationPoint)parameter;

            // With zero or one item there is nothing to navigate to.
            if (ClipsCount <= 1)
            {
                return;
            }

            int increment;
            // A copy of the field is taken so the index math uses the focus at the moment of the
            // key press.
            uint lastIndex = _focusedIndex; //this is a copy only

            switch (direction)
            {
                default:
                    return;
                case KeyboardNavigationPoint.First:
                    // First and Last are expressed as offsets from the current focus so the gap
                    // skip below knows the direction.
                    increment = -(int)lastIndex;
                    break;
                case KeyboardNavigationPoint.Last:
                    increment = (int)(ClipsCount - lastIndex) - 1;
                    break;
                case KeyboardNavigationPoint.Previous:
                    increment = -1;
                    break;
                case KeyboardNavigationPoint.Next:
                    increment = 1;
                    break;
                case KeyboardNavigationPoint.NextPage:
                    increment = (int)VisibleClipsCount;
                    break;
                case KeyboardNavigationPoint.PreviousPage:
                    increment = -(int)VisibleClipsCount;
                    break;
            }

            // lastIndex + increment is computed in unsigned arithmetic, so moving back past index
            // 0 wraps and Math.Max does not clamp it to 0.
            uint newIndex = (uint)Math.Min(ClipsCount - 1, Math.Max(lastIndex + increment, 0));
            // Focus and selection skip gaps; the step direction is that of the key.
            if (!IsSelectable(newIndex))
            {
                newIndex = GetClosestSelectableIndex(newIndex, increment > 0);
            }

            BringItemIntoView(newIndex, increment);

            // Control moves the focus only and leaves the selection unchanged.
            if (KeyboardModeControl)
            {
                //setting focus parameter index to focus
                DoEditAction(EditActions.StorylineSetFocus, EditActionType.Edit, new EditActionParameterTrackClipIndex(newIndex, TrackIndex));
            }
            else
            {
                uint selectStartIndex;
                uint selectEndIndex;

                Braveren.TaltaNia.SelectionType selectType;
                // Shift asks for a delta selection of the new item; without it the new item
                // replaces the selection. Both use the same single-item range.
                if (KeyboardModeShift)
                {
                    selectType = Braveren.TaltaNia.SelectionType.Toggle;
                    selectStartIndex = newIndex;
                    selectEndIndex = newIndex;
                }
                else
                {
                    selectType = Braveren.TaltaNia.SelectionType.Select;
                    selectStartIndex = newIndex;
                    selectEndIndex = newIndex;
                }

                DebugLog.Trace(DL.StorylineUser, DL.StorylineNavigation, "selectStartIndex={0}, selectEndIndex={1}\n", selectStartIndex, selectEndIndex);
                DoEditAction(EditActions.StorylineSelectionSet, EditActionType.Edit, new EditActionStorylineSelectionSetParameter(selectStartIndex, selectEndIndex, newIndex, selectType));
            }
        }

        public ICommand ToggleFocusedClipSelectionCommand
        {
            get { return _toggleFocusedClipSelectionCommand; }
        }
        private ModelCommand _toggleFocusedClipSelectionCommand;
        void ExecuteToggleFocusedClipSelection(object parameter)
        {
            // Toggles the selection of the focused item and keeps it focused.
            DoEditAction(EditActions.StorylineSelectionSet, EditActionType.Edit, new EditActionStorylineSelectionSetParameter(_focusedIndex, _focusedIndex, FocusedIndex, Braveren.TaltaNia.SelectionType.Toggle));
        }

        #endregion


        /// <summary>
        /// The most recent change summary for inter-model communication.
        /// </summary>
        private StorylineChangeInfo _changeData;
    }
}
