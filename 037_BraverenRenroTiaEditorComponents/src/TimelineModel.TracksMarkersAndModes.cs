/*
 * Keeps the timeline's per-track view objects in step with the sequence and holds the editing
 * modes, markers, mark in/out and selection-rectangle state that the timeline view binds to. When
 * the track structure changes, OnTrackStructureUpdate shrinks or grows TrackStructure and
 * TrackHeaderModels together to match the sequence's track count, reactivates them, and then
 * rebuilds the multi-camera lists and moves or hides the keyframe view using the
 * _isTrackAdded/_isTrackRemoved flags. Document-change callbacks re-read trim-mode availability,
 * the add-track command state, markers, volume and mark in/out from the sequence. Keyboard
 * callbacks feed the Ctrl/Shift/Alt/Ins properties, and these in turn decide the EditMode used for
 * edit commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.Windows;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.TaltaNia.Commands.Sequence;
using Cyrofen.TaltaNia.MultiCam;
using ICommand = System.Windows.Input.ICommand;
using VirtualTrackInfo = Braveren.RenroTia.ElromexTools.JalreVia.VirtualTrackInfo;
using SourceCategories = Braveren.TaltaNia.SourceCategories;
using IMediaExtern = Cyrofen.TaltaNia.MultiCam.IMediaExtern;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineModel : SequenceModel, ITimelineModel
    {
        /// <summary>
        /// Reconciles the view-side track lists with the sequence. TrackStructure and
        /// TrackHeaderModels are indexed in parallel, so every removal and addition touches both
        /// lists at the same index. Keyframe-view adjustments at the end depend on _isTrackAdded,
        /// _isTrackRemoved and _nTrackChangedIndex being set before this runs. Those flags are
        /// cleared on exit.
        /// </summary>
        protected override void OnTrackStructureUpdate()
        {
            ResDebug.wPrintf(RD.User, RD.Refresh, "InitialTimelineUpdate \n");

            uint realTrackCount = Sequence.GetTrackCount();

            // Created lazily on the first update. The root is a node structure and starts active.
            if (TrackStructure == null)
            {
                TrackStructure = new TrackViewStructure(isNode: true);
                TrackStructure.IsActive = true;
            }

            if (TrackHeaderModels == null)
            {
                TrackHeaderModels = new ObservableCollection<TrackHeaderModel>();
            }

            if (MaskTrackHeaderModels == null)
            {
                MaskTrackHeaderModels = new ObservableCollection<MaskTrackHeader>();
            }

            // Every existing structure is deactivated while the lists are reshaped. All of them
            // are reactivated in one pass further down, once each index has been confirmed.
            for (int i = 0; i < TrackStructure.Count; i++)
            {
                var track = TrackStructure[i];
                track.IsActive = false;
            }

            // Surplus entries are removed from the end so the remaining indices stay aligned. With
            // 5 structures and 3 real tracks, indices 4 and 3 are removed, and each header is shut
            // down before it is dropped.
            for (int i = (TrackStructure.Count - 1); i >= realTrackCount; i--)
            {
                var trackHeader = TrackStructure[i];
                TrackStructure.RemoveAt(i);
                TrackHeaderModels[i].Shutdown();
                TrackHeaderModels.RemoveAt(i);
            }

            // Add any required track view structures to the track structure and confirm the existing ones.
            for (uint i = 0; i < realTrackCount; i++)
            {
                // Indices that already exist reuse their structure. New indices get a non-node
                // structure plus a header that points back to this model.
                ITrackViewStructure trackStructure;
                if (i < TrackStructure.Count)
                {
                    trackStructure = TrackStructure[(int)i];
                }
                else
                {
                    trackStructure = new TrackViewStructure(false);
                    TrackStructure.Add(trackStructure);
                    var header = new TrackHeaderModel(trackStructure);
                    header.SequenceModel = this;
                    TrackHeaderModels.Add(header);
                }
                // Header visibility follows the sequence's collapse flag for that track. It is
                // refreshed for every track on each update, reused or new.
                TrackHeaderModels[(int)i].IsTrackHeaderVisible = !Sequence.IsTrackCollapsed(i);
                OnTrackMetaDataRestore(trackStructure, i);
            }

            for (int i = 0; i < TrackStructure.Count; i++)
            {
                TrackStructure[i].IsActive = true;
            }

            RangeVisibleTimes(); // gotta call this after you set IsActive to true so all the layouts get created (should only affect A/B track)

            // When the surround panel's track no longer exists, the panel is switched off. For
            // example, with 3 tracks and index 3 it is switched off. SurroundPanelTrackIndex
            // itself is left unchanged.
            if (SurroundPanelTrackIndex >= Sequence.GetTrackCount())
            {
                IsSurroundPanelActivated = false;
            }

            if (JalreVia.IsMultiCameraView)
            {
                CreateMultiCameraList();
            }

            // An insert at or above the keyframe-view track pushes that track down, so the view
            // follows it. Inserting at 2 while viewing 2 shows 3.
            if (_isTrackAdded && ViewKeyframesTrackStructure != null && _nTrackChangedIndex <= ViewKeyframesTrackStructure.TrackIndex)
            {
                ShowViewKeyframes(ViewKeyframesTrackStructure.TrackIndex + 1);
            }

            // A removal above the viewed track shifts the view up one index. Removing the viewed
            // track itself hides the view. A removal below it changes nothing.
            if (_isTrackRemoved && ViewKeyframesTrackStructure != null)
            {
                if (_nTrackChangedIndex < ViewKeyframesTrackStructure.TrackIndex)
                {
                    ShowViewKeyframes(ViewKeyframesTrackStructure.TrackIndex - 1);
                }
                else if (_nTrackChangedIndex == ViewKeyframesTrackStructure.TrackIndex)
                {
                    HideViewkeyframes();
                }
            }

            // Reset so that a later update with no add or remove does not shift the keyframe view
            // again.
            _isTrackAdded = false;
            _isTrackRemoved = false;
        }

        /// <summary>
        /// Returns 0 when the header list is missing or the index is past its end. Otherwise the
        /// height is clamped to at least 50, so a height of 30 gives 50 and 80 gives 80.
        /// </summary>
        private double GetTrackHeadHeight(int index)
        {
            if (TrackHeaderModels == null)
            {
                return 0;
            }

            if (TrackHeaderModels.Count <= index)
            {
                return 0;
            }

            double headHeight = TrackHeaderModels[index].Height;
            return (headHeight < 50 ? 50 : headHeight);
        }

        /// <summary>
        /// Returns the vertical centre of a track's header: the clamped heights of all tracks above
        /// it plus half of its own. With heights 40, 60 and 70, track 2 gives 50 + 60 + 35 = 145.
        /// </summary>
        public double GetHeightByTrackIndex(int trackIndex)
        {
            double yPos = 0;
            for (int index = 0; index < trackIndex; index++)
            {
                yPos += GetTrackHeadHeight(index);
            }

            yPos += GetTrackHeadHeight(trackIndex) / 2;
            return yPos;
        }

        /// <summary>
        /// Builds one MaskTrackHeader for each run of consecutive mask tracks, reusing existing
        /// entries by position. selectedHeight sums a run's heights. totoalHeight sums the tracks
        /// since the previous run ended and becomes the next header's top margin, so margins are
        /// relative gaps, not absolute offsets. Example: N(60) M(50) M(50) N(60) M(50) yields a
        /// header of height 99 with top margin 60, then one of height 49 with top margin 60.
        /// </summary>
        private void RefreshMaskTrackHeaderModels()
        {
            double totoalHeight = 0;
            double selectedHeight = 0;
            uint mainTackIndex = Sequence.GetMainTrackIndex(); // main track index
            int currentMaskTrackHeaderIndex = 0;
            for (int i = 0; i < TrackHeaderModels.Count; i++)
            {
                ITrack track = Sequence.GetTrack((uint)i);
                if (track.GetTrackType() == TrackType.Mask)
                {
                    selectedHeight += GetTrackHeadHeight(i);
                    // Consumes the rest of the mask run. The first non-mask track closes it, and
                    // the outer loop then continues past that track.
                    while (++i < TrackHeaderModels.Count)
                    {
                        track = Sequence.GetTrack((uint)i);
                        if (track.GetTrackType() == TrackType.Mask)
                        {
                            selectedHeight += GetTrackHeadHeight(i);
                        }
                        else
                        {
                            // Reuses the header already at this position when there is one,
                            // otherwise appends a new one. Either way the position counter
                            // advances.
                            if (currentMaskTrackHeaderIndex >= MaskTrackHeaderModels.Count)
                            {
                                MaskTrackHeader maskTrackHeader = new MaskTrackHeader();
                                // The height is one less than the run's summed height, with a
                                // bottom margin of 1.
                                maskTrackHeader.Height = selectedHeight - 1;
                                maskTrackHeader.Margin = new Thickness(0, totoalHeight, 0, 1);
                                // Marks the header when the track that closes the run is the
                                // sequence's main track.
                                maskTrackHeader.IsAboveMainTrack = i == mainTackIndex;
                                MaskTrackHeaderModels.Add(maskTrackHeader);
                                currentMaskTrackHeaderIndex++;
                            }
                            else
                            {
                                MaskTrackHeaderModels[currentMaskTrackHeaderIndex].Height = selectedHeight - 1;
                                MaskTrackHeaderModels[currentMaskTrackHeaderIndex].Margin = new Thickness(0, totoalHeight, 0, 1);
                                MaskTrackHeaderModels[currentMaskTrackHeaderIndex].IsAboveMainTrack = i == mainTackIndex;
                                currentMaskTrackHeaderIndex++;
                            }
                            // Both accumulators restart after a run closes. The closing non-mask
                            // track's height is then added on the next line, so it counts toward
                            // the following gap.
                            selectedHeight = 0;
                            totoalHeight = 0;
                            break;
                        }
                    }
                    // When the run reached the last track, i is past the end here and
                    // GetTrackHeadHeight adds 0.
                    totoalHeight += GetTrackHeadHeight(i);
                }
                else
                {
                    totoalHeight += GetTrackHeadHeight(i);
                }
            }
            // A run that reaches the last track never meets a non-mask track, so it is closed
            // here. With no track below it, IsAboveMainTrack is false.
            if (selectedHeight != 0)
            {
                if (currentMaskTrackHeaderIndex >= MaskTrackHeaderModels.Count)
                {
                    MaskTrackHeader maskTrackHeader = new MaskTrackHeader();
                    maskTrackHeader.Height = selectedHeight - 1;
                    maskTrackHeader.Margin = new Thickness(0, totoalHeight, 0, 1);
                    maskTrackHeader.IsAboveMainTrack = false;
                    MaskTrackHeaderModels.Add(maskTrackHeader);
                    currentMaskTrackHeaderIndex++;
                }
                else
                {
                    MaskTrackHeaderModels[currentMaskTrackHeaderIndex].Height = selectedHeight - 1;
                    MaskTrackHeaderModels[currentMaskTrackHeaderIndex].Margin = new Thickness(0, totoalHeight, 0, 1);
                    MaskTrackHeaderModels[currentMaskTrackHeaderIndex].IsAboveMainTrack = false;
                    currentMaskTrackHeaderIndex++;
                }
            }
            // Drops headers left over from an earlier refresh that had more mask runs.
            for (int i = MaskTrackHeaderModels.Count - 1; i >= currentMaskTrackHeaderIndex; i--)
            {
                MaskTrackHeaderModels.RemoveAt(i);
            }
        }

        /// <summary>
        /// Rebuilds JalreVia's virtual-track list and its distinct-index list from scratch. Both
        /// are cleared first, so repeated calls from OnTrackStructureUpdate do not accumulate
        /// entries.
        /// </summary>
        public void CreateMultiCameraList()
        {
            if (Sequence == null)
            {
                return;
            }

            JalreVia.VirtualTrackList.Clear();
            JalreVia.VirtualTrackNum.Clear();

            AnalyseMultiCameraTrack();

            UpdateVirtualTrackNum();
        }

        /// <summary>
        /// Scans only the first contiguous block of tracks whose source category is MultiCamera.
        /// Leading tracks of other categories are skipped, and scanning stops at the first
        /// non-MultiCamera track after the block.
        /// </summary>
        private void AnalyseMultiCameraTrack()
        {
            if (Sequence == null)
            {
                return;
            }

            uint trackCount = Sequence.GetTrackCount();
            uint i = 0;
            while (i < trackCount && Sequence.GetTrackSourceCategories(i) != SourceCategories.MultiCamera)
            {
                i++;
            }

            for (; i < trackCount; i++)
            {
                if (Sequence.GetTrackSourceCategories(i) != SourceCategories.MultiCamera)
                {
                    break;
                }

                string trackName = Sequence.GetTrackName(i);
                uint clipCount = 0;
                // Each clip that yields IMediaExtern adds one entry carrying the media's own track
                // index and name plus the asset guid found so far. Clips without it add nothing.
                ITrack trackExtension = Sequence.GetTrack(i);
                Guid assetGuid = Guid.Empty;
                if (trackExtension != null)
                {
                    clipCount = trackExtension.GetClipCount();
                    for (uint j = 0; j < clipCount; j++)
                    {
                        IBaseClip clip = trackExtension.GetClip(j);

                        if (clip != null)
                        {
                            var clipRecord = SequenceHelper.GetClipDbObject(clip);
                            if (clipRecord != null && clipRecord.Record != null)
                            {
                                assetGuid = clipRecord.Record.Guid;
                            }

                            IMediaExtern media = ((IQueryInterface)clip).As<IMediaExtern>();
                            if (media != null)
                            {
                                uint trackIndex = media.TrackIndex;
                                trackName = media.TrackName;
                                VirtualTrackInfo item = new VirtualTrackInfo(trackName, trackIndex, assetGuid);
                                JalreVia.VirtualTrackList.Add(item);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Sorts the virtual tracks by index and records each distinct index once, in ascending
        /// order. Indices 2, 0, 2, 1 sort to 0, 1, 2, 2 and give 0, 1, 2. Sorting makes duplicates
        /// adjacent, which is what lets the strict comparison skip them. An empty list returns
        /// before element 0 is read.
        /// </summary>
        private void UpdateVirtualTrackNum()
        {
            if (JalreVia.VirtualTrackList.Count == 0)
            {
                return;
            }

            JalreVia.VirtualTrackList.Sort(CompareByTrackIndex);
            uint lastValue = JalreVia.VirtualTrackList[0].trackIndex;
            JalreVia.VirtualTrackNum.Add(lastValue);
            for (int i = 1; i < JalreVia.VirtualTrackList.Count; i++)
            {
                if (lastValue < JalreVia.VirtualTrackList[i].trackIndex)
                {
                    lastValue = JalreVia.VirtualTrackList[i].trackIndex;
                    JalreVia.VirtualTrackNum.Add(lastValue);
                }
            }
        }

        /// <summary>
        /// Ascending comparison on trackIndex, used as the Sort delegate.
        /// </summary>
        private int CompareByTrackIndex(VirtualTrackInfo x, VirtualTrackInfo y)
        {
            return x.trackIndex.CompareTo(y.trackIndex);
        }

        #region Pinnacle events

        /// <summary>
        /// Runs at the end of a batch of document changes. While the document is simulating, the
        /// trim and add-track refreshes are skipped, but mark in/out is still refreshed. Trim
        /// availability is recomputed only outside trim mode. bForceRefresh is left as passed.
        /// </summary>
        protected override void EndDocumentChangesProcessingOverride(DocumentChangeType changeType, IList<ObjectChangedInfo> changedInfos, ref bool bForceRefresh)
        {
            if (!IsDocumentSimulating)
            {
                if (!IsTrimMode)
                {
                    RefreshIsTrimModeAllowed();
                }
                RefreshCanAddTrack();
            }
            RefreshMarkInOut();
        }

        protected override bool OnSequenceChanged(IObjectSnapshot snapshot, ObjectChangedInfo info)
        {
            // The base handler runs first and its result is returned unchanged.
            bool handled = base.OnSequenceChanged(snapshot, info);

            ObjectChangeType changeType = info.ChangeType;
            switch (changeType)
            {
                // The marker list is reloaded only when child objects were added or deleted.
                // Volume, inserted clips and the notifications below run on every change.
                case ObjectChangeType.AddDeleteChildObject:
                    Marker_Update();
                    break;
            }
            UpdateVolume();
            ProcessInsertedClips();
            if (IsTrimMode)
            {
                // These notifications make bindings re-read the named properties.
                OnPropertyChanged("TrimPointsCount");
            }
            OnPropertyChanged("IsMotionTrackEditEnable");
            OnPropertyChanged("IsMatchColorEditEnable");
            return handled;
        }

        /// <summary>
        /// OnSetSequence event is fired after a new Sequence is set to the Model.
        /// We can set several properties of Model after Sequence set.
        /// </summary>
        protected override void OnSetSequence()
        {
            // The base runs first so Sequence is in place before it is queried. The pending
            // inserted-clips state is cleared, then trim availability, the add-track command,
            // volume and mark in/out are read for the new sequence.
            base.OnSetSequence();
            IsTrimMode = Sequence.IsTrimMode();
            _insertedClips = null;
            RefreshIsTrimModeAllowed();
            RefreshCanAddTrack();
            UpdateVolume();
            RefreshMarkInOut();
        }
        #endregion

        #region Markers Properties

        public virtual IMarkerList Markers
        {
            get
            {
                // The model's current frame rate is stamped onto the list on every read, so
                // callers always get the list with FrameRate up to date.
                _markers.FrameRate = this.FrameRate;
                return _markers;
            }
        }

        #endregion

        #region Markers Functions

        private void Marker_Update()
        {
            // Every marker operation here returns early when the TimelineMarking feature is off.
            // This one reloads _markers from the sequence snapshot.
            if (!IsFeatureEnabled[PixieFeatureenum.TimelineMarking.ToString()])
                return;
            IObjectSnapshot snapshot = ((IQueryInterface)Sequence).As<IObjectSnapshot>();
            MarkersCommandsHandler.UpdateList(snapshot, _markers);
        }

        /// <summary>
        /// Handler for _markers.ModifyMarker, unsubscribed in Shutdown. bCommit chooses commit or
        /// simulate, both for the edit action and for the modify command.
        /// </summary>
        private void Marker_ModifyMarker(int Index, string title,
        MTime position, MTime duration, string comment, int color, bool bCommit)
        {
            if (!IsFeatureEnabled[PixieFeatureenum.TimelineMarking.ToString()])
                return;

            DoEditAction(EditActions.TimelineMarkers, bCommit ? EditActionType.CommitChange : EditActionType.Simulate);

            // Round all the markers to the nearest frame
            MTime position_aligned = position.Align((double)VideoFormat.FrameLength);
            MTime durationd_aligned = duration.Align((double)VideoFormat.FrameLength);

            MarkersCommandsHandler.ModifyMarker(CommandSequence, (IObjectSnapshot)Sequence, _markers[Index],
                                                title, position_aligned, durationd_aligned, comment, color, bCommit);
        }

        private void Marker_Add()
        {
            if (!IsFeatureEnabled[PixieFeatureenum.TimelineMarking.ToString()])
                return;

            // The default title is the translated prefix followed by the list's counter, which is
            // post-incremented. A counter of 3 gives the prefix plus "3" and leaves the counter at
            // 4. The marker is placed at the scrubber with zero duration and the list's current
            // color.
            string markerTitle = StringTranslator.GetString("MECNS.MarkerTitle");
            string markerDefaultTitle;
            {
                // Keep an index of used numbers so as not to create duplicate naming on user supplied names of markers
                var markers = _markers;
                markerDefaultTitle = markerTitle + markers.NextInsertMarkerIdx++;
                MarkersCommandsHandler.AddMarker(CommandSequence,
                    (IObjectSnapshot)Sequence,
                    markerDefaultTitle,
                    ScrubberTime,
                    new MTime(0.0),
                    _markers.Properties.CurrentMarkerColorIdx);
            }
        }

        private void Marker_Delete()
        {
            if (!IsFeatureEnabled[PixieFeatureenum.TimelineMarking.ToString()])
            {
                return;
            }
            // Deletion under the playhead is done by the list itself. Deletion by index goes
            // through a command in Marker_DeleteMarker, which is the _markers.DeleteMarker
            // handler.
            _markers.DeleteMarkerUnderPlayhead();
        }

        private void Marker_DeleteMarker(int Index)
        {
            if (!IsFeatureEnabled[PixieFeatureenum.TimelineMarking.ToString()])
            {
                return;
            }
            MarkersCommandsHandler.DeleteMarker(CommandSequence, (IObjectSnapshot)Sequence, Index);
        }

        /// <summary>
        /// Reacts only to SeekToTime. The jump is skipped while a scrub is already in progress or
        /// while playing forward. IsScrubbing is held true around the scrubber assignment, and the
        /// view is then scrolled to the new time.
        /// </summary>
        private void OnMarkersPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SeekToTime")
            {
                if (!IsScrubbing)
                {
                    if (TimelinePlayer == null || TimelinePlayer.State != PlayerStates.PlayFwd)
                    {
                        IsScrubbing = true;
                        {
                            ScrubberTime = Markers.SeekToTime;
                        }
                        IsScrubbing = false;
                        MoveView(ScrubberTime);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the handlers on the markers, the asset database query and the message
        /// transceiver, then shuts down and clears every track header before the base shutdown.
        /// Unsubscribing with new delegate instances works because delegate equality compares
        /// target and method. Always returns true.
        /// </summary>
        public override bool Shutdown()
        {
            // Unwire from events
            _markers.ModifyMarker -= new MarkerList.ModifyMarkerDelegate<int, string, MTime, MTime, string, int, bool>(Marker_ModifyMarker);
            _markers.DeleteMarker -= new Action<int>(Marker_DeleteMarker);
            _markers.PropertyChanged -= new PropertyChangedEventHandler(OnMarkersPropertyChanged);
            _assetDbQuery.AssetDbChanged -= new EventHandler<AssetDbChangedEventArgs>(OnAssetDbChanged);
            _messageTransceiver.MessageActivity -= new EventHandler<AssetMessageActivityEventArgs>(this.OnMessageReceiveActivity);
            // The header count is read once before the loop.
            for (int i = TrackHeaderModels.Count, j = 0; j < i; j++)
            {
                TrackHeaderModels[j].Shutdown();
            }

            TrackHeaderModels.Clear();
            base.Shutdown();
            MemDebug.ShouldCollect(this, GetType().Name, "Model");
            return true;
        }
        #endregion

        #region Modes Properties

        private void UpdateModeOnAction(EditActions action, EditActionType actionType)
        {
            // Align is the only action that changes a mode here: it turns ControlMode off.
            if (action == EditActions.Align)
            {
                ControlMode = false;
            }
        }

        /// <summary>
        /// True if the alt key is pressed, or the caps lock key is on.
        /// </summary>
        public bool AltMode
        {
            get
            {
                return _altMode;
            }
            set
            {
                // Only turn alt mode on if the pixie sticky caps key is enabled
                value = value && this._pixie.IsFeatureEnabled(PixieFeatureenum.StickyCaps);
                if (_altMode != value)
                {
                    _altMode = value;
                    OnPropertyChanged("AltMode");
                }
            }
        }

        /// <summary>
        /// True if the insert button is pressed.
        /// </summary>
        public bool InsMode
        {
            get
            {
                return _insMode;
            }
            set
            {
                if (_insMode != value)
                {
                    _insMode = value;
                    OnPropertyChanged("InsMode");
                }
            }
        }

        /// <summary>
        /// True if the ctrl key is pressed.
        /// </summary>
        public bool ControlMode
        {
            get
            {
                return _controlMode;
            }
            set
            {
                if (_controlMode != value)
                {
                    _controlMode = value;
                    OnPropertyChanged("ControlMode");
                }
            }
        }

        /// <summary>
        /// True if the shift key is pressed.
        /// </summary>
        public bool ShiftMode
        {
            get
            {
                return _shiftMode;
            }
            set
            {
                if (_shiftMode != value)
                {
                    _shiftMode = value;
                    OnPropertyChanged("ShiftMode");
                }
            }
        }

        protected override void OnKeyboardCtrlModeChanged()
        {
            // Each keyboard callback copies the base keyboard state into its property.
            // PropertyChanged is raised only on a real change.
            ControlMode = KeyboardModeControl;
        }

        protected override void OnKeyboardShiftModeChanged()
        {
            ShiftMode = KeyboardModeShift;
        }

        protected override void OnKeyboardAltModeChanged()
        {
            AltMode = KeyboardModeAlt;
        }

        protected override void OnKeyboardInsModeChanged()
        {
            InsMode = KeyboardModeIns;
        }

        /// <summary>
        /// True if the trim mode button should be enabled.
        /// The trim mode button is enabled when the sequence has trim points.
        /// </summary>
        public bool IsTrimModeAllowed
        {
            get
            {
                // Reads true whenever trim mode is active, whatever the computed flag holds.
                return _isTrimModeAllowed || IsTrimMode;
            }
            private set
            {
                if (_isTrimModeAllowed != value)
                {
                    _isTrimModeAllowed = value;
                    OnPropertyChanged("IsTrimModeAllowed");
                }
            }
        }

        /// <summary>
        /// Sums GetTrackLength over every non-null track. RefreshIsTrimModeAllowed only tests this
        /// total against zero.
        /// </summary>
        private uint FindClipNum()
        {
            uint clipNum = 0;
            for (uint trackIndex = 0; trackIndex < this.Sequence.GetTrackCount(); trackIndex++)
            {
                ITrack pTrack = Sequence.GetTrack(trackIndex);
                if (pTrack != null)
                {
                    clipNum += pTrack.GetTrackLength();
                }
            }
            return clipNum;
        }

        /// <summary>
        /// When MarkInOut are changed, check if the TrimModeButton should be enabled or not and update the value of IsTrimModeAllowed.
        /// </summary>
        private void RefreshIsTrimModeAllowed()
        {
            // SkipRefreshMarkInOut suppresses this refresh as well as RefreshMarkInOut.
            if (SkipRefreshMarkInOut)
            {
                return;
            }

            // Probes whether an AddRemoveTrim commit at TimelineStart with ClosestAll selection
            // could be done, without performing it.
            IsTrimModeAllowed = CanDoEditAction(EditActions.AddRemoveTrim, EditActionType.CommitChange, new EditActionParameterSetTrimPoint(this.TimelineStart, 0, false, false, TrimSelectType.ClosestAll)).CanDo;
            if (FindClipNum() > 0)
            {
                // As long as there are clips in the sequence, IsMarkInOutEdit should be enabled.
                IsMarkInOutEdit = true;
            }
            else
            {
                // With an empty sequence, mark state is reset the same way RefreshMarkInOut treats
                // unassigned marks: in at 0, out NaN, modes off. Trim is then forced off,
                // overriding the probe above.
                MarkIn = 0;
                MarkOut = Double.NaN;
                IsMarkInOutMode = false;
                isMarkInMode = isMarkOutMode = false;
                IsMarkInOutEdit = false;
                IsTrimModeAllowed = false;
                OnPropertyChanged("IsAddTrackButtonVisible");
            }
        }

        private void RefreshCanAddTrack()
        {
            // Makes the insert-first-track command's listeners re-evaluate whether it can execute.
            _insertFirstTrackCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Update MarkIn and MarkOut values, as well as the TrimCommands
        /// </summary>
        public void RefreshMarkInOut()
        {
            // Three guards apply: no sequence, refresh suppressed, or a veto from the optional
            // CanRefreshMarkEvent delegate. A null delegate counts as allowed.
            if (this.Sequence == null)
            {
                return;
            }
            if (SkipRefreshMarkInOut)
            {
                return;
            }

            if (CanRefreshMarkEvent != null && !CanRefreshMarkEvent())
            {
                return;
            }

            MTime pTimelineMarkIn, pTimelineMarkOut;
            bool markInOut = false;
            this.Sequence.GetTimelineMarkInOut(out pTimelineMarkIn, out pTimelineMarkOut);

            #region Set fields regardless of whether Mark In/Out are enabled based on info from Pinnacle.

            // An unassigned mark in becomes 0 with its flags off. An unassigned mark out becomes
            // NaN. If only mark out is set, IsMarkInOutMode is still true and MarkIn reads 0.
            if (pTimelineMarkIn.IsUnassigned)
            {
                this.MarkIn = 0;
                isMarkInMode = false;
                MarkInState = false;
            }
            else
            {
                this.MarkIn = pTimelineMarkIn;
                isMarkInMode = true;
                MarkInState = true;
                markInOut = true;
            }

            if (pTimelineMarkOut.IsUnassigned)
            {
                this.MarkOut = Double.NaN;
                isMarkOutMode = false;
                MarkOutState = false;
            }
            else
            {
                this.MarkOut = pTimelineMarkOut;
                isMarkOutMode = true;
                MarkOutState = true;
                markInOut = true;
            }
            #endregion

            // Finally mark the InOutMode as active or otherwise.
            IsMarkInOutMode = markInOut;
        }

        /// <summary>
        /// Set the Mark In Out to the Sequence
        /// </summary>
        public void SetMarkInOutToSequence(bool simulate)
        {
            // Inverse of RefreshMarkInOut: a mark whose State flag is off is sent as Unassigned.
            // The command carries the current EditMode, and simulate is passed straight through.
            Braveren.TaltaNia.Commands.Sequence.ISequenceSetTimelineMarkInOut setMarkCommand = base.CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceSetTimelineMarkInOut>();
            setMarkCommand.SetSequence(((IObjectSnapshot)this.Sequence).ObjectId);
            setMarkCommand.SetEditMode(this.EditMode);
            setMarkCommand.MarkIn = MarkInState ? new MTime(this.MarkIn) : MTime.Unassigned;
            setMarkCommand.MarkOut = MarkOutState ? new MTime(this.MarkOut) : MTime.Unassigned;
            this.ExecuteCommand(setMarkCommand, simulate, false);
        }

        public override bool IsStaticTrimMode
        {
            get
            {
                // Reads false while _isLeavingTrimMode is set, whatever the base reports.
                return !_isLeavingTrimMode && base.IsStaticTrimMode;
            }
        }

        public int MagneticFrames
        {
            get
            {
                // The snap range is 1.5% of the visible span converted to frames and truncated.
                // With a span of 40 and a frame length of 0.04, fps is 25, the range is 0.6, and
                // the result is 15 frames. A non-positive frame length falls back to 25 fps. The
                // result is 0 when magnetic mode is effectively off.
                if (IsMagneticMode)
                {
                    double timelineWidth = VisibleTimespan;
                    double fps = 25;
                    if (VideoFormat.FrameLength > 0)
                    {
                        fps = 1 / (double)VideoFormat.FrameLength;
                    }
                    double magRangeSecs = timelineWidth * 0.015;
                    return (int)(magRangeSecs * fps);
                }
                else
                    return 0;
            }
        }

        public bool IsMagneticMode
        {
            get
            {
                // Holding Shift inverts the stored magnetic setting.
                return ShiftMode ? !_magneticMode : _magneticMode;
            }
            set
            {
                if (_magneticMode != value)
                {
                    _magneticMode = value;

                    // Enabling snaps the scrubber at once. The field is set first so
                    // MagneticFrames sees the new state, but if Shift is held the effective mode
                    // is off and the snap range is 0.
                    if (_magneticMode)
                    {
                        ScrubberTime = Sequence.SnapToMagnetic(ScrubberTime, MagneticFrames);
                    }
                    OnPropertyChanged("IsMagneticMode");
                }
            }
        }

        /// <summary>
        /// Picture-in-picture edit mode.
        /// </summary>
        public PipEditMode PipEditMode
        {
            get
            {
                return _pipEditMode;
            }
            set
            {
                // Background rendering is paused for any mode other than None and resumed for
                // None, only on a real change. When no runtime is available the pause is skipped,
                // but the mode still updates.
                if (_pipEditMode != value)
                {
                    // Pause background rendering in PiP mode.
                    IRuntime runtime = PublicInterface.Get<IRuntime>();

                    if (runtime != null)
                        runtime.PauseBR(value == PipEditMode.None ? false : true);

                    _pipEditMode = value;
                    OnPropertyChanged("PipEditMode");
                }
            }
        }

        public bool IsMagneticToolMode
        {
            get
            {
                return _isMagneticToolMode;
            }
            set
            {
                if (_isMagneticToolMode != value)
                {
                    _isMagneticToolMode = value;
                    // Tool mode drives the stored magnetic setting, so toggling the tool toggles
                    // magnetic mode too.
                    IsMagneticMode = _isMagneticToolMode;
                    OnPropertyChanged("IsMagneticToolMode");
                }
            }
        }

        public bool IsAudioDuckingMode
        {
            get
            {
                return _isAudioDuckingMode;
            }
            set
            {
                if (_isAudioDuckingMode != value)
                {
                    _isAudioDuckingMode = value;
                    OnPropertyChanged("IsAudioDuckingMode");
                }
            }
        }

        public bool IsDynamicTransitionToolMode
        {
            get
            {
                return _isDynamicTransitionToolMode;
            }
            set
            {
                if (_isDynamicTransitionToolMode != value)
                {
                    _isDynamicTransitionToolMode = value;
                    OnPropertyChanged("IsDynamicTransitionToolMode");
                }
            }
        }

        public bool IsVolumeKeyFrameMode
        {
            get
            {
                return _isVolumeKeyFrameMode;
            }
            set
            {
                // Unlike its neighbours, this setter, like IsAudioScrubbing's, notifies even when
                // the value is unchanged.
                _isVolumeKeyFrameMode = value;
                OnPropertyChanged("IsVolumeKeyFrameMode");
            }
        }

        public bool IsAudioScrubbing
        {
            get
            {
                return _isAudioScrubbing;
            }
            set
            {
                _isAudioScrubbing = value;
                OnPropertyChanged("IsAudioScrubbing");
            }
        }

        public ICommand AudioScrubbingToggleCommand
        {
            get { return _audioScrubbingToggleCommand; }
        }

        void ExecuteAudioScrubbingToggle(object parameter)
        {
            // Body of AudioScrubbingToggleCommand: flips IsAudioScrubbing, which always notifies.
            IsAudioScrubbing = !IsAudioScrubbing;
        }

        #endregion

        #region Selection Rect Model

        /// <summary>
        /// The four bound setters notify on every assignment, even with an unchanged value. Only
        /// SelectionRectVisible compares first.
        /// </summary>
        public double SelectionRectStartTime
        {
            get
            {
                return _selectionRectStartTime;
            }
            set
            {
                _selectionRectStartTime = value;
                OnPropertyChanged("SelectionRectStartTime");
            }
        }

        public double SelectionRectEndTime
        {
            get
            {
                return _selectionRectEndTime;
            }
            set
            {
                _selectionRectEndTime = value;
                OnPropertyChanged("SelectionRectEndTime");
            }
        }

        public double SelectionRectTopPercent
        {
            get
            {
                return _selectionRectTopPercent;
            }
            set
            {
                _selectionRectTopPercent = value;
                OnPropertyChanged("SelectionRectTopPercent");
            }
        }

        public double SelectionRectBottomPercent
        {
            get
            {
                return _selectionRectBottomPercent;
            }
            set
            {
                _selectionRectBottomPercent = value;
                OnPropertyChanged("SelectionRectBottomPercent");
            }
        }

        public bool SelectionRectVisible
        {
            get
            {
                return _selectionRectVisible;
            }
            set
            {
                if (_selectionRectVisible != value)
                {
                    _selectionRectVisible = value;
                    OnPropertyChanged("SelectionRectVisible");
                }
            }
        }
        #endregion

        #region INestedObjectEditorHost implementation

        public event GetMarkInMarkOutEventHandler GetMarkInMarkOut;

        /// <summary>
        /// Asks the subscriber to fill the struct. With no subscriber, a default struct is
        /// returned.
        /// </summary>
        private void OnGetMarkInMarkOut(out MarkInMarkOutStruct param)
        {
            if (GetMarkInMarkOut != null)
            {
                GetMarkInMarkOut(out param);
            }
            else
            {
                param = new MarkInMarkOutStruct();
            }
        }

        #endregion

        #region peak

        public Dictionary<int, float[]> PeakList
        {
            get
            {
                return _peakList;
            }
            // Replacing the dictionary notifies. Changing its contents in place does not.
            set
            {
                _peakList = value;
                OnPropertyChanged("PeakList");
            }
        }
        #endregion

        public bool IsSurroundPanelActivated
        {
            get
            {
                return _isSurroundPanelActivated;
            }
            set
            {
                // Always notifies. OnTrackStructureUpdate clears it when the panel's track index
                // is out of range.
                _isSurroundPanelActivated = value;
                OnPropertyChanged("IsSurroundPanelActivated");
            }
        }

        public uint SurroundPanelTrackIndex
        {
            get
            {
                return _surroundPanelTrackIndex;
            }
            // Only set from SurroundTrackData and its TrackIndex changes.
            private set
            {
                _surroundPanelTrackIndex = value;
                OnPropertyChanged("SurroundPanelTrackIndex");
            }
        }

        public ISurroundTrackData SurroundTrackData
        {
            get
            {
                return _surroundTrackData;
            }
            set
            {
                // Unhooks the old data before hooking the new, so reassigning the same instance
                // leaves a single subscription. Assigning null leaves SurroundPanelTrackIndex at
                // its last value.
                if (_surroundTrackData != null)
                {
                    _surroundTrackData.PropertyChanged -= new PropertyChangedEventHandler(OnSurroundTrackDataPropertyChanged);
                }
                _surroundTrackData = value;
                if (_surroundTrackData != null)
                {
                    _surroundTrackData.PropertyChanged += new PropertyChangedEventHandler(OnSurroundTrackDataPropertyChanged);
                    SurroundPanelTrackIndex = _surroundTrackData.TrackIndex;
                }
                OnPropertyChanged("SurroundTrackData");
            }
        }

        protected void OnSurroundTrackDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;


            // Only TrackIndex changes are tracked. Other properties of the surround data are
            // ignored.
            if (propertyName == "TrackIndex")
            {
                SurroundPanelTrackIndex = _surroundTrackData.TrackIndex;
            }
        }

        public override SequenceEditMode EditMode
        {
            get
            {
                // Maps the smart button mode plus Alt/Ins to a sequence edit mode, using the
                // Static variant while IsStaticTrimMode holds. TrimIn ignores Ins and switches to
                // Up under Alt. TrimOut and Specific swap with each other under Alt or Ins, so
                // Specific with Insert held in static trim gives StaticOutTrim. Start ignores all
                // modifiers, and any other value gives In.
                switch (SmartEditingMode)
                {
                    case SmartButtonModes.TrimIn:
                        if (!AltMode)
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticInTrim : SequenceEditMode.In);
                        }
                        else
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticUp : SequenceEditMode.Up);
                        }
                    case SmartButtonModes.TrimOut:
                        if (!AltMode && !InsMode)
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticOutTrim : SequenceEditMode.Out);
                        }
                        else
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticSpecific : SequenceEditMode.Specific);
                        }
                    case SmartButtonModes.Undefined:
                    case SmartButtonModes.Specific:
                        if (!AltMode && !InsMode)
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticSpecific : SequenceEditMode.Specific);
                        }
                        else
                        {
                            return (IsStaticTrimMode ? SequenceEditMode.StaticOutTrim : SequenceEditMode.Out);
                        }
                    case SmartButtonModes.Start:
                        return SequenceEditMode.Start;

                    default:
                        return SequenceEditMode.In;
                }
            }
        }
    }
}
