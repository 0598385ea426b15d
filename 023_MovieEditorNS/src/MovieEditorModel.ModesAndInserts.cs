/*
 * Part of the movie editor model that turns jump keys and transport range requests into timeline
 * actions, depending on whether trim mode, TFP mode or neither is on. It also swaps the active
 * timeline preview model as those modes and dual-screen mode change, and reacts to desktop events
 * and editor activation. Inserting new objects (titles, graphics, audio) and restoring or storing
 * navigation metadata on the sequence are handled here too. Inserts share state across calls:
 * InsertNewObject records success in _isInsertedNewObject and a drop hint in _hint.
 * OnTimelineClipInserted then reads and clears _hint, and a nested editor shutting down clears
 * _isInsertedNewObject.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using X = Braveren.AppFramework.ResDebug;

namespace MovieEditorNS
{   
    public partial class MovieEditorModel : EditorModel, IMovieEditorModel, IPublicInterface, INestedObjectEditorHost, IFeatureService, IExporting, IStuffInsert, ITitleInsert
    {
        #region private method
        /// <summary>
        /// Trim mode is checked before TFP mode, so it wins if both flags were ever set. In trim
        /// and TFP mode only codes -1, -2, 1 and 2 do anything. The method returns true for every
        /// code, including ignored ones.
        /// </summary>
        private bool OnExecuteJump(int Jump)
        {
            if (IsTrimMode)
            {
                // Negative codes trim to the left and positive codes to the right. Magnitude 1
                // uses the single-step trim commands and magnitude 2 uses the "10" variants.
                switch (Jump)
                {
                    case -1:  // Previous edit
                        _timelineModel.TrimLeftCommand.Execute(null);
                        break;
                    case -2:  // Left half second
                        _timelineModel.Trim10LeftCommand.Execute(null);
                        break;
                    case 1:   // Next edit
                        _timelineModel.TrimRightCommand.Execute(null);
                        break;
                    case 2:   // Right half second
                        _timelineModel.Trim10RightCommand.Execute(null);
                        break;
                    default:
                        break;
                }
            }
            else if (IsTFPMode)
            {
                TFPEditorModel tfpModel = _tfpEditorModel as TFPEditorModel;
                TimelineModel timelineModel = _timelineModel as TimelineModel;
                uint curSelectedClipIndex = 0;
                // The track index is returned and the clip index comes back through the ref
                // argument. UInt32.MaxValue means nothing is selected, and the Extend branches
                // below then do nothing.
                uint curSelectedTrackIndex = GetCurSelecteClipTrackIndex(ref curSelectedClipIndex);
                switch (Jump)
                {
                    case -1:  // Previous edit
                        // Normal and ARC tools extend the selected clip. A left extension puts the
                        // amount in the first offset argument and a right extension in the second.
                        // The Rolling tool instead passes one signed amount using the current
                        // rolling point from the TFP model.
                        if (timelineModel.TimelineEditTool == TimelineEditTools.Normal
                            || timelineModel.TimelineEditTool == TimelineEditTools.ARC)
                        {
                            if (curSelectedTrackIndex != UInt32.MaxValue)
                                timelineModel.DoEditAction(EditActions.Extend, EditActionType.Left, new EditActionParameterClipMove(
                                    curSelectedTrackIndex, curSelectedTrackIndex, (double)VideoFormat.FrameLength, 0, false));
                        }
                        else if (timelineModel.TimelineEditTool == TimelineEditTools.Rolling)
                            timelineModel.DoEditAction(EditActions.Rolling, EditActionType.Left, 
                                new EditActionParameterRolling(tfpModel.CurRollingTrackIndex,
                                tfpModel.CurRollingClipIndex, tfpModel.CurRollingType, (double)(-VideoFormat.FrameLength)));
                        break;
                    case -2: // Left half second
                        // Ten frames instead of one. For example, a frame length of 0.04 gives an
                        // offset of 0.4, passed as -0.4 to the rolling action.
                        if (timelineModel.TimelineEditTool == TimelineEditTools.Normal
                            || timelineModel.TimelineEditTool == TimelineEditTools.ARC)
                        {
                            if (curSelectedTrackIndex != UInt32.MaxValue)
                                timelineModel.DoEditAction(EditActions.Extend, EditActionType.Left, new EditActionParameterClipMove(
                                    curSelectedTrackIndex, curSelectedTrackIndex, (double)((MTime)10 * VideoFormat.FrameLength), 0, false));
                        }
                        else if (timelineModel.TimelineEditTool == TimelineEditTools.Rolling)
                            timelineModel.DoEditAction(EditActions.Rolling, EditActionType.Left,
                                new EditActionParameterRolling(tfpModel.CurRollingTrackIndex,
                                tfpModel.CurRollingClipIndex, tfpModel.CurRollingType, (double)((MTime)(-10) * VideoFormat.FrameLength)));
                        break;
                    case 1:   // Next edit
                        // The same Extend action and Left type as the previous-edit case, but the
                        // frame length goes in the second offset, so the edit moves the other way.
                        if (timelineModel.TimelineEditTool == TimelineEditTools.Normal
                            || timelineModel.TimelineEditTool == TimelineEditTools.ARC)
                        { 
                            if (curSelectedTrackIndex != UInt32.MaxValue)
                                timelineModel.DoEditAction(EditActions.Extend, EditActionType.Left, new EditActionParameterClipMove(
                                    curSelectedTrackIndex, curSelectedTrackIndex, 0, (double)VideoFormat.FrameLength, false));
                        }
                        else if (timelineModel.TimelineEditTool == TimelineEditTools.Rolling)
                            timelineModel.DoEditAction(EditActions.Rolling, EditActionType.Left,
                                new EditActionParameterRolling(tfpModel.CurRollingTrackIndex,
                                tfpModel.CurRollingClipIndex, tfpModel.CurRollingType, (double)VideoFormat.FrameLength));
                        break;
                    case 2:   // Right half second
                        if (timelineModel.TimelineEditTool == TimelineEditTools.Normal
                            || timelineModel.TimelineEditTool == TimelineEditTools.ARC)
                        {
                            if (curSelectedTrackIndex != UInt32.MaxValue)
                                timelineModel.DoEditAction(EditActions.Extend, EditActionType.Left, new EditActionParameterClipMove(
                                    curSelectedTrackIndex, curSelectedTrackIndex, 0, (double)((MTime)10 * VideoFormat.FrameLength), false));
                        }
                        else if (timelineModel.TimelineEditTool == TimelineEditTools.Rolling)
                            timelineModel.DoEditAction(EditActions.Rolling, EditActionType.Left,
                                new EditActionParameterRolling(tfpModel.CurRollingTrackIndex,
                                tfpModel.CurRollingClipIndex, tfpModel.CurRollingType, (double)((MTime)10 * VideoFormat.FrameLength)));

                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Outside trim and TFP mode, -2 and -4 both go home, and 2 and 4 both go to the
                // end. Codes ±3 go to the marks, and any other code is ignored.
                switch (Jump)
                {
                    case -1:  // Previous edit
                        _timelineModel.GotoPreviousEditCommand.Execute(null);
                        break;
                    case -2: // Left half second
                    case -4: // Go Home
                        _timelineModel.GotoHomeCommand.Execute(null);
                        break;
                    case 1:   // Next edit
                        _timelineModel.GotoNextEditCommand.Execute(null);
                        break;
                    case 2:   // Right half second
                    case 4:   // Go End
                        _timelineModel.GotoEndCommand.Execute(null);
                        break;
                    case 3:      // Go Mark Out
                        JumpToMarkInOut(false);
                        break;
                    case -3:      // Go Mark In
                        JumpToMarkInOut(true);
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Moves both the scrubber and the player so that they stay in sync.
        /// </summary>
        void JumpToMarkInOut(bool IsMarkIn)
        {
            if (IsMarkIn)
            {
                MoveScrubber((MTime)TimelineModel.MarkIn, true);
                SetPlayerPos(TimelineModel.MarkIn);
                return;
            }

            // A NaN MarkOut makes the jump go to the end of the timeline preview's duration
            // instead.
            if (Double.IsNaN(TimelineModel.MarkOut))
            {
                MoveScrubber((MTime)TimelinePreviewModel.Duration.Seconds, true);
                SetPlayerPos(TimelinePreviewModel.Duration.Seconds);
            }
            else
            {
                MoveScrubber((MTime)TimelineModel.MarkOut, true);
                SetPlayerPos(TimelineModel.MarkOut);
            }
        }
        
        /// <summary>
        /// Fills the transport playback range through the refs and may also force is_loop on. There
        /// are three cases: looping or trim mode, TFP mode, and ordinary playback from the
        /// scrubber.
        /// </summary>
        void OnTransportGetStartEnd(ref MTime start, ref MTime end, ref bool is_loop)
        {
            if (is_loop || _timelineModel.IsTrimMode)
            {
                _timelinePreviewModel.IsJumpToStartAllowed = true;
                AdjustPlayerTrimMode();

                // In trim mode the centre of the window is the sequence's trim focus position
                // rather than the scrubber, and looping is forced on.
                double scrubberTime = _timelineModel.ScrubberTime;
                if (_timelineModel.IsTrimMode)
                {
                    scrubberTime = (double)Sequence.GetTrimFocusPosition();
                    is_loop = true;
                }

                // This is a six-second window clamped at zero. A centre of 1.5 gives 0 to 4.5, and
                // a centre of 10 gives 7 to 13. Only the trim-mode path keeps it; every other path
                // below overwrites start and end.
                start = (MTime)(Math.Max(scrubberTime - 3, 0));
                end = (MTime)(scrubberTime + 3);

                if (_timelineModel.IsTrimMode)
                {
                    // After being connected to transport for a while, the playback can move the scrubber outside of preview area
                    // and then the player can behave erratically. Fix this by moving the scrubber inside the preview area in such case
                    if ((MTime)(_timelineModel.ScrubberTime) <= start ||
                        (MTime)(_timelineModel.ScrubberTime) >= end)
                    {
                        _timelineModel.ScrubberTime = scrubberTime;
                    }
                    return;
                }

                // Looping with marks set plays between MarkIn and MarkOut. Otherwise the first
                // available source wins: the timeline range, then the selection, then the whole
                // span from TimelineStart to SequenceEnd.
                if (is_loop && _timelineModel.IsMarkInOutMode)
                {
                    start = (MTime)(_timelineModel.MarkIn);
                    end = (MTime)(_timelineModel.MarkOut);
                }
                else
                {
                    MTime startRange = MTime.Zero;
                    MTime endRange = MTime.Zero;

                    if (_timelineModel.GetRange(out startRange, out endRange))
                    {
                        start = startRange;
                        end = endRange;
                    }
                    else
                    {
                        MTime startSelection = MTime.Zero;
                        MTime endSelection = MTime.Zero;
                        if (_timelineModel.GetSelectionStartEnd(out startSelection, out endSelection))
                        {
                            start = startSelection;
                            end = endSelection;
                        }
                        else
                        {
                            start = (MTime)_timelineModel.TimelineStart;
                            end = (MTime)_timelineModel.SequenceEnd;
                        }
                    }
                }
            }
            else if (IsTFPMode)
            {
                // TFP mode always loops, over the selection if there is one, otherwise over the
                // whole sequence.
                is_loop = true;

                MTime startSelection = MTime.Zero;
                MTime endSelection = MTime.Zero;
                if (_timelineModel.GetSelectionStartEnd(out startSelection, out endSelection))
                {
                    start = startSelection;
                    end = endSelection;
                }
                else
                {
                    start = (MTime)_timelineModel.TimelineStart;
                    end = (MTime)_timelineModel.SequenceEnd;
                }
            }
            else
            {
                // Ordinary playback runs from the scrubber to the end, and jumping back to start
                // is disabled.
                ActiveTimelinePreviewModel.IsJumpToStartAllowed = false;

                start = (MTime)_timelineModel.ScrubberTime;
                // A non-positive SequenceEnd falls back to TimelineEnd.
                if (_timelineModel.SequenceEnd <= 0)
                {
                    end = (MTime)_timelineModel.TimelineEnd;
                }
                else
                {
                    // One frame is added when the frame length is assigned. For example, a
                    // sequence end of 20.0 with a frame length of 0.04 gives an end of 20.04.
                    end = (MTime)_timelineModel.GetCurrentSequenceEnd();
                    if (_timelineModel.VideoFormat.FrameLength.IsAssigned)
                    {
                        end += _timelineModel.VideoFormat.FrameLength;
                    }
                }
            }
        }

        // I do the Trim done in TrimEditorModel through the Sequence object because the receiver model will take care of different view/zoom settings.
        void OnTrimEditorSetTrimPoint(object sender, SetTrimPointEventArgs e)
        {
            // The event is ignored when there is no timeline model.
            if (_timelineModel != null)
            {
                EditActionParameterBase eap;
                // Only when existing trim points are kept does the parameter carry
                // TrimSelectType.TrimEditor; otherwise the shorter constructor is used.
                if (e.KeepExistingTrimPoints)
                    eap = new EditActionParameterSetTrimPoint((double)e.Position, e.TrackIndex, false, true, TrimSelectType.TrimEditor);
                else
                    eap = new EditActionParameterSetTrimPoint((double)e.Position, e.TrackIndex, false, true);
                _timelineModel.DoEditAction(EditActions.SetTrimPoint, EditActionType.Left, eap);
            }
        }

        /// <summary>
        /// Forwards the trim editor's action type, trimmed time, focus position and track index to
        /// the timeline as a DoTrim edit action. The second parameter is passed as null.
        /// </summary>
        void OnTrimEditorDoTrim(object sender, DoTrimEventArgs e)
        {
            if (_timelineModel != null)
            {
                _timelineModel.DoEditAction(EditActions.DoTrim, e.ActionType, new EditActionParameterTrim((double)e.TrimmedTime, 
                    null, (double)e.FocusPosition, e.TrackIndex));
            }
        }

        /// <summary>
        /// Trim and TFP previews are used only in dual mode and only when their editor model
        /// exists, with trim taking precedence; otherwise the plain timeline preview is active. The
        /// chosen editor is activated with _trimReferenceDocVersion, so callers must update that
        /// field before calling this, as the IsTrimMode setter does.
        /// </summary>
        void SwitchActiveTimelinePreviewModel()
        {
            bool isTFPModeAvailable = IsTFPMode && IsDualMode && (TFPEditorModel != null);
            bool isTrimModeAvailable = IsTrimMode && IsDualMode && (TrimEditorModel != null);

            if (isTrimModeAvailable)
            {
                ActiveTimelinePreviewModel = TrimEditorModel;
            }
            else if (isTFPModeAvailable)
            {
                ActiveTimelinePreviewModel = TFPEditorModel;
            }
            else
            {
                ActiveTimelinePreviewModel = TimelinePreviewModel;
            }

            if (isTrimModeAvailable)
            {
                TrimEditorModel.Activate(Sequence, _trimReferenceDocVersion);
                // Trim callbacks are attached only while the trim editor is active. They are
                // cleared in the fallback branch, but the TFP branch leaves them as they are.
                TrimEditorModel.OnSetTrimPoint = OnTrimEditorSetTrimPoint;
                TrimEditorModel.OnDoTrim = OnTrimEditorDoTrim;
            }
            else if (isTFPModeAvailable)
            {
                TFPEditorModel.Activate(Sequence, _trimReferenceDocVersion);
            }
            else
            {
                // Release resources when not used.
                if (TrimEditorModel != null)
                {
                    TrimEditorModel.OnSetTrimPoint = null;
                    TrimEditorModel.OnDoTrim = null;
                }
            }
        }
        #endregion

        #region Mode members

        /// <summary>
        /// Sets the document to the player when refresh mode is changed.
        /// </summary>
        public bool IsRefreshMode
        {
            get { return _isRefreshMode; }
            set
            {
                // Runs only on a real change. The order is: store the value, push the document to
                // the player, rebuild the active preview model, then notify.
                if (_isRefreshMode != value)
                {
                    _isRefreshMode = value;
                    SetDocumentToPlayer();
					InitActiveTimelinePreviewModel();
                    OnPropertyChanged("IsRefreshMode");
                }
            }
        }

        /// <summary>
        /// The trim mode of the editor.
        /// </summary>
        public bool IsTrimMode
        {
            get { return _isTrimMode; }

            set
            {
                if (_isTrimMode != value)
                {
                    _isTrimMode = value;

                    // clear the protection of origin version
                    if (_trimReferenceDocVersion != UInt32.MaxValue)
                    {
                        Document.SetVersionProtection(_trimReferenceDocVersion, false);
                        Document.PurgeBetween(_trimReferenceDocVersion, Document.DocumentVersion);
                        if (JalreVia.trimLeftIndex != 0 || JalreVia.trimRightIndex != 0)
                        {
							JalreVia.isTrimChanges = true;
                        }
                    }

                    //remeber the version. If this is trim mode
                    _trimReferenceDocVersion = _isTrimMode ? Document.GetPreviousVersion() : UInt32.MaxValue;

                    //protect the version
                    if (_trimReferenceDocVersion != UInt32.MaxValue)
                    {
                        Document.SetVersionProtection(_trimReferenceDocVersion, true);
                    }
                    // TFP is switched off through the field, not the IsTFPMode setter. That means
                    // no IsTFPMode notification is raised and TFP's dual-mode restore does not
                    // run.
                    if (_isTrimMode)
                    {
                        _isTFPMode = false;
                    }

                    OnPropertyChanged("IsTrimMode");

                    // With this feature enabled, entering trim mode saves the dual-mode state and
                    // forces dual mode on. Leaving restores the saved state only if dual mode is
                    // still on. For example, single screen, then trim on, gives dual; trim off
                    // returns to single. If the user turned dual off meanwhile, it stays off.
                    if (IsFeatureEnabled[PixieFeatureenum.PixieFeatureenumSetInDualScreenMode.ToString()])
                    {
                        if (_isTrimMode)
                        {
                            _dualModeBeforeTrimModeOn = IsDualMode;
                            IsDualMode = _isTrimMode;
                        }
                        else
                        {
                            // restore the mode
                            IsDualMode = IsDualMode ? _dualModeBeforeTrimModeOn : IsDualMode;
                        }
                    }

                    // The flag is set on the currently active preview before it may be replaced by
                    // the switch below.
                    if (ActiveTimelinePreviewModel != null)
                        ActiveTimelinePreviewModel.IsTrimMode = _isTrimMode;

                    SwitchActiveTimelinePreviewModel();
                }
            }
        }

        /// <summary>
        /// The TFP mode of the editor.
        /// </summary>
        public bool IsTFPMode
        {
            get { return _isTFPMode; }

            set
            {
                if (_isTFPMode != value)
                {
                    // While trim mode is on, the value is forced back to false. The notification,
                    // dual-mode handling and preview switch still run with that false value.
                    _isTFPMode = value;
                    if (_isTrimMode)
                    {
                        _isTFPMode = false;
                    }

                    OnPropertyChanged("IsTFPMode");

                    // Unlike trim mode, this dual-mode save and restore is not gated by a feature
                    // flag. Dual mode is restored only if it is still on when TFP turns off.
                    if (_isTFPMode)
                    {
                        _dualModeBeforeTFPMode = IsDualMode;
                        IsDualMode = _isTFPMode;
                    }
                    else
                    {
                        IsDualMode = IsDualMode ?(_dualModeBeforeTFPMode) : IsDualMode;
                    }

                    SwitchActiveTimelinePreviewModel();
                }
            }
        }

        /// <summary>
        /// The sender is read as the desktop. When another editor becomes current, the panorama and
        /// PAZ previews and all active viewers stop. "StopPlayer" stops only the panorama and PAZ
        /// previews.
        /// </summary>
        void OnDesktopPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
           if (e.PropertyName == "CurrentEditor")
           {
               if (this != (sender as IDesktop).CurrentEditor)
               {
                   if (PanoramaPreviewModel != null)
                       PanoramaPreviewModel.Stop();

                   if (PAZPreviewModel != null)
                       PAZPreviewModel.Stop();

                   StopActiveViewers();
               }
           }
           else if (e.PropertyName == "StopPlayer")
           {
               if (PanoramaPreviewModel != null)
                   PanoramaPreviewModel.Stop();

               if (PAZPreviewModel != null)
                   PAZPreviewModel.Stop();
           }
        }

        /// <summary>
        /// Any feature activation refreshes both the storyline and timeline views, whatever the
        /// feature id.
        /// </summary>
        void OnDesktopFeatureActivated(uint featureId)
        {
            if (StorylineModel != null)
            {
                StorylineModel.RefreshView();
            }
            if (TimelineModel != null)
            {
                TimelineModel.RefreshView();
            }
        }
        #endregion

        #region IEditorModel members

        public override bool IsActive
        {
            get
            { 
                return base.IsActive;
            }
            set
            {
                // _isActiveChanging stays true while the whole activation or deactivation sequence
                // below runs, and is reset at the end.
                _isActiveChanging = true;
                base.IsActive = value;

                // We don't want these viewers to go to full screen
                if (SourcePreviewModel != null && SourcePreviewModel.IsFullScreen)
                    SourcePreviewModel.IsFullScreen = false;

                if (ActiveTimelinePreviewModel != null && ActiveTimelinePreviewModel.IsFullScreen)
                    ActiveTimelinePreviewModel.IsFullScreen = false;

                // Settings may be absent. In that case recent transitions are neither loaded nor
                // saved.
                ISettings settings = PublicInterface.Get<ISettings>();

                if (value)
                {
                    IExportEditorModelFactory editorFactory = PublicInterface.Get<IExportEditorModelFactory>();
                    ((ModelCommand)editorFactory.OpenExportModelCommand).OnCanExecuteChanged();

                    // get recent transitions from settings
                    if (settings != null)
                    {
                        // Recent transitions are read as a binary object, with an empty list as
                        // the default when nothing is stored.
                        _recentTransitionCollection = settings.ReadObjectBin<IList<UInt32>>("Timeline", "RecentTransitionCollection", new List<UInt32>());
                    }

                    SuspendClosed = false;
                    _saveCommand.OnCanExecuteChanged();
                    _saveAsCommand.OnCanExecuteChanged();
                    _exportCommand.OnCanExecuteChanged();
                    _closeCommand.OnCanExecuteChanged();
                    // If the source viewer was among the active viewers, it is set up again with
                    // false.
                    if (_activeViewers.Contains(PlayerBarViewModes.Source))
                    {
                        SetSourceViewer(false);
                    }

                    if (StorylineModel != null)
                    {
                        StorylineModel.RefreshView();
                    }
                    if (TimelineModel != null)
                    {
                        TimelineModel.RefreshView();
                    }

                    // The player is moved to the scrubber only when neither the active preview nor
                    // the mask preview is playing, so playback is not interrupted.
                    if (ActiveTimelinePreviewModel != null && !ActiveTimelinePreviewModel.IsPlaying && !MaskPreviewModel.IsPlaying)
                    {
                        SetPlayerPos(TimelineModel.ScrubberTime);
                    }
                }
                else
                {
                    SuspendClosed = true;

                    // store recent transitions to settings
                    if (settings != null)
                    {
                        // On deactivation the current recent-transition list is written back under
                        // the same section and key that activation reads.
                        settings.WriteObjectBin("Timeline", "RecentTransitionCollection", OnGetRecentTransitionCollection());
                    }
                }

                _isActiveChanging = false;
            }
        }
        #endregion

        #region ILimitations

        /// <summary>
        /// Simulated inserts are ignored. For a real insert, the new clip is addressed by the ID
        /// path of position, track and sequence, and the first matching editor factory decides
        /// whether to open it.
        /// </summary>
        private void OnTimelineClipInserted(object sender, ClipInsertedEventArgs e)
        {
            if (e.IsSimulating) return;

            ITrack track = Sequence.GetTrack(e.TrackIndex);
            if (track != null)
            {
                IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
                ObjectsInDocument embObject = new ObjectsInDocument(TimelineModel.Document, new ID[]{ e.Position, track.ObjectId, Sequence.ObjectId }, MTime.Unassigned);
                string hint = null;
                // Only a stored hint containing "MontageTemplate" is passed on to the lookup; any
                // other hint is dropped.
                if (!string.IsNullOrEmpty(_hint) && _hint.Contains("MontageTemplate"))
                {
                    hint = "MontageTemplate";
                }
                IList<IEditorModelFactory> factories = manager.GetMatchingEditors(embObject, hint);
                
                // _hint is cleared after the lookup whether or not an editor opens, so a hint
                // applies to one insert only.
                _hint = string.Empty;
                if (factories != null && factories.Count > 0)
                {                    
                    // The reason "InsertedNewObject" is used only if the last InsertNewObject call
                    // succeeded. A montage hint overrides the reason in both calls below.
                    string reason = _isInsertedNewObject ? "InsertedNewObject" : string.Empty;

                    if (factories[0].CanOpenWhenAdded(track.GetClip(e.ClipIndex), (hint != null?hint:reason)))
                    {
                        ((INestedObjectEditorHost)TimelineModel).OpenObjectEditor(embObject, (hint != null ? hint : reason));
                        // Marking the event handled tells the sender that an editor was opened for
                        // this clip.
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion ILimitations

        #region INestedObjectEditorHost
        public string HostName
        {
            get
            {
                return Name;
            }
        }

        /// <summary>
        /// Returns false if there is no editor manager or no editor matches the data. Otherwise the
        /// embedded editor gets a context navigator from the browser model and is initialized if
        /// needed, then added as a nested editor.
        /// </summary>
        public bool OpenObjectEditor(object objData, string hint)
        {
            
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager != null)
            {
                IEditorModel embeddedEditor = manager.GetEditorModel(objData, hint, null);
                if (embeddedEditor == null)
                    return false;
                //The model here (when clicking on double click) needs to load storyline too
                IModel navigationModel = _browserModel.CreateContextNavigator();
                embeddedEditor.SetContextNavigationModel(navigationModel, true);

                if (!embeddedEditor.IsInitialized)
                    embeddedEditor.Initialize(new MVCInfo());
                // Check if we are in Timeline or story line
                // If it is story line, we don't want to close the object we have opened inside the object.
                if (TimelineModel != null)//it is timeline
                {
                    // The shutdown subscription is made only when a timeline exists, so only then
                    // is _isInsertedNewObject cleared on close.
                    embeddedEditor.ShuttingDown += OnEditorShuttingDown;

                }
                AddNestedEditorModel(embeddedEditor);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unsubscribes itself so the handler runs once per editor, then clears the insert flag so
        /// later clip inserts are no longer treated as new objects.
        /// </summary>
        void OnEditorShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            (sender as IEditorModel).ShuttingDown -= OnEditorShuttingDown;
            _isInsertedNewObject = false;
        }

        /// <summary>
        /// Returns MTime.Unassigned when there is no timeline.
        /// </summary>
        public MTime GetSuggestedDuration()
        {
            if (TimelineModel != null)
            {
                return TimelineModel.GetSuggestedDuration();
            }
            return MTime.Unassigned;
        }

        public bool InsertNewObject(object objData)
        {
            // Goes through the shared helper so that the viewer switch, seek monitor, scrubber
            // capture and hint handling apply.
            return InsertNewObject(objData, o => ((INestedObjectEditorHost)TimelineModel).InsertNewObject(o));
        }
        #endregion INestedObjectEditorHost

        #region ITitleInsert
        public bool NeedAdjustTitleScrubberTime
        {
            get
            {
                return _needAdjustTitleScrubberTime;
            }
            set
            {
                // The value is only assigned, and no change notification is raised.
                if (_needAdjustTitleScrubberTime != value)
                {
                    _needAdjustTitleScrubberTime = value;
                }
            }
        }

        public bool InsertNewTitle(object objData,bool is3DTitle)
        {
            bool success = false;
            // 3D titles go through the shared helper. Other titles go straight to the timeline
            // model, skipping the scrubber capture and hint, and then switch to the timeline
            // viewer and the title tab.
            if (is3DTitle)
                success = InsertNewObject_GraphStuff(objData);
            else
            {
                success = _timelineModel.InsertNewObject_GraphStuff(objData);
                ViewerMode = PlayerBarViewModes.Timeline;
                _movieEditorTabModel.CurTab = CurTabType.Title;
            }
            return success;
        }
        #endregion
        #region IStuffInsert

        public bool InsertNewObject_GraphStuff(object objData)
        {
            return InsertNewObject(objData, o => TimelineModel.InsertNewObject_GraphStuff(o));
        }

        public bool InsertNewObject_AudioStuff(object objData)
        {
            return InsertNewObject(objData, o => TimelineModel.InsertNewObject_AudioStuff(o));
        }

        /// <summary>
        /// Returns false when there is no timeline. Otherwise it switches a source viewer to the
        /// timeline, sets up the preview for non-titles, runs the insert action and records the
        /// result.
        /// </summary>
        bool InsertNewObject(object objData, InsertAction action)
        {
            // If the timelinemodel is null, don't do this. No need to set up preview.
            if (TimelineModel != null)
            {
                // If we are in source viewer, we need to switch to timeline viewer first.
                if (ViewerMode == PlayerBarViewModes.Source)
                {
                    ViewerMode = PlayerBarViewModes.Timeline; // If insert, always set in timeline viewer mode.
                }
                bool isTitle = false;
                //for title objData is DataObject
                DataObject dataObject = objData as DataObject;
                if (dataObject != null)
                {
                    List<IDbObject> list = DataObjectHelper.GetData(dataObject, DragDropFormats.DbObjectList) as List<IDbObject>;
                    if (list != null && list.Count > 0)
                    {
                        // Any dropped record whose effect GUID matches either title GUID marks the
                        // whole drop as a title.
                        foreach (var item in list)
                        {
                            DbFxRecord record = item.Record as DbFxRecord;
                            Guid guid_css_title = new Guid("{44c41490-277e-be61-a36c-790b4e764b5d}");
                            Guid guid_3d_title = JalreVia.Title3DID;
                            if (record != null)
                            {
                                if (record.EffectGuid == guid_css_title || record.EffectGuid == guid_3d_title)
                                {
                                    isTitle = true;
                                }
                            }
                        }
                    }
                }

                // Titles leave the seek monitor unchanged; other inserts set it to the selection.
                if (ActiveTimelinePreviewModel != null && !isTitle)
                {
                    ActiveTimelinePreviewModel.SetSeekMonitor(eSeekMonitor.SM_Selection);
                }

                _scrubberPosBeforeInsert = (MTime)_timelineModel.ScrubberTime; // Make sure next edit will restore the scrubber to this position
                // The result is kept in _isInsertedNewObject, which OnTimelineClipInserted later
                // reads as the insert reason.
                _isInsertedNewObject = action(objData);

                // The insert hint is read only after a successful insert from a DataObject.
                // OnTimelineClipInserted consumes and clears it.
                if (_isInsertedNewObject && dataObject != null)
                {
                    _hint = (string)DataObjectHelper.GetData(dataObject, DragDropFormats.InsertClipHint);
                }
                return _isInsertedNewObject;
            }
            return false;
        }

        #endregion

        #region IExporting

        /// <summary>
        /// Delegates to AskNewLocation, which may replace path through the ref, and returns its
        /// result.
        /// </summary>
        public bool OnQuerySaveProjectPath(ref string path)
        {
            return AskNewLocation(null, ref path, true);
        }

        #endregion

        protected virtual void RestoreMetadata()
        {
            // Needs both a sequence and a document. If the sequence object is not found, nothing
            // is restored.
            if (Sequence == null || Document == null) { return; }
            var sequenceSnapshot = Document.GetObject(Sequence.ObjectId);
            if (sequenceSnapshot != null)
            {
                string metadata = sequenceSnapshot.GetMetadata(MOVIEEDITORMETADATATAG);
                if (metadata != null)
                {
                    // Stored XML is merged into a fresh bag. NavigationHeight becomes NaN when it
                    // is missing or not a double. Sequences without this metadata tag fall back to
                    // LoadNavigationSettings.
                    var bag = CreateMetaDataBag();
                    bag.XMLMerge(metadata);
                    
                    NavigationMode = ((bag.GetProperty("NavigationMode") as ValuePropertyString)).Value;
                    ValuePropertyBase navHeight = bag.GetProperty("NavigationHeight");
                    if (navHeight is ValuePropertyDouble)
                    {
                        NavigationHeight = (navHeight as ValuePropertyDouble).Value;
                    }
                    else
                    {
                        NavigationHeight = double.NaN;
                    }
                }
                else
                {
                    LoadNavigationSettings();
                }
            }
        }

        public ModelCommand StoreMetadataCommand { get; protected set; }
        /// <summary>
        /// The command parameter is ignored.
        /// </summary>
        protected void StoreMetadataExec(object param)
        {
            StoreMetadata();
        }
        protected void StoreMetadata()
        {
            // Skipped when there is no sequence or while _isInitializingMetadata is set.
            if (Sequence == null || _isInitializingMetadata) { return; }
            var bag = CreateMetaDataBag();
            // The current bag's XML is written onto the sequence object through a set-metadata
            // command run by CommandSequence. The call is logged first.
            var cmd = CreateCommand<Braveren.TaltaNia.Commands.IObjectSetMetadataCommand>();
            cmd.Metadata = bag.XMLValueTree;
            cmd.SetObject(Sequence.ObjectId);
            X.wPrintf(RD.User, RD.EditAction, "MovieEditorModel::StoreMetadata(" + bag.XMLValueTree + ")\n");
            // Any exception from executing the command is discarded, so the caller gets no sign of
            // failure.
            try
            {
                CommandSequence.Execute(cmd);
            }
            catch { }
        }
    }
}
