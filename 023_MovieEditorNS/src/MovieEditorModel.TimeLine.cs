/*
 * Links the movie editor model to its timeline, storyline, preview and media-editor sub-models
 * through event handlers that switch on property names. Changes from each preview or editor are
 * forwarded: positions go to MoveScrubber and SetPlayerPos, dual-mode flags to IsDualMode, and
 * mark in/out changes to timeline commands. Selection and edit-action events keep the timeline and
 * storyline in step: selections are mirrored, a new action stops the other model listening to
 * simulation, and undo or redo turns it back on. InitTimelineMediaEditorModel hooks the media
 * editor model once, when the tab model reports "MediaEditorModel". Navigation mode and height are
 * read from and written to ISettings under GetSettingsPath.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MovieEditorNS
{
    public partial class MovieEditorModel
    {
        private object _documentCS;
        /// <summary>
        /// Read by the white-balance and HSL handlers, which forward their events only while
        /// PlayerBarViewModes.Source is in this list.
        /// </summary>
        private readonly IList<PlayerBarViewModes> _activeViewers;
        private IList<SnapshotDetails> _snapshotDetailsList;
        /// <summary>
        /// NaN stands for "no height", the same value LoadNavigationSettings uses when nothing is
        /// read.
        /// </summary>
        private double _navigationHeight = double.NaN;
        private SmartButtonModes _smartButtonMode;
        private Guid _sourceViewerClipGuid = Guid.Empty;
        private uint _prePreviewItem = 0;
        private MTime _origionSequenceDuration;
        private uint _initialDocumentVersion;
        private uint _trimReferenceDocVersion;
        private string _hint = null;
        private ObservableCollection<SubProjectStruct> _projects;
        private uint _initialSubDocumentVersion;

        /// <summary>
        /// Acts only when TimelineModel is a SequenceModel. It picks the clip's fade-in or fade-out
        /// transition, and any other TransitionType leaves the transition null, so nothing opens.
        /// </summary>
        private void OpenMorphingTransitionEditor(uint trackIndex, uint clipIndex, TransitionType type)
        {
            if (TimelineModel is SequenceModel)
            {
                ITrack track = Sequence.GetTrack(trackIndex);
                ITransition transition = null;
                if (type == TransitionType.FadeIn)
                {
                    // A missing track gives a null transition through ?., and the check below then
                    // returns.
                    transition = track?.GetFadeIn(clipIndex);
                }
                else if (type == TransitionType.FadeOut)
                {
                    transition = track?.GetFadeOut(clipIndex);
                }

                if (transition == null)
                {
                    return;
                }

                SequenceModel sequenceModel = TimelineModel as SequenceModel;
                // The editor is opened for this track and clip, keyed by the transition's ObjectId
                // and the "MorphingTransition" editor name.
                sequenceModel.OpenEditor(trackIndex, clipIndex, transition.ObjectId, "MorphingTransition");
            }
        }

        private void TimelineMediaEditorModel_EffectColorSelectArea(object sender, EffectColorSelectAreaEventArgs args)
        {
            // Unlike the white-balance and HSL handlers, this one does not check the active
            // viewers; it forces the Source viewer first and then forwards the area selection.
            ViewerMode = PlayerBarViewModes.Source;
            (TimelinePreviewModel as GenericPreviewModel).EffectColorSelectArea(sender, args);
        }

        private void TimelineMediaEditorModel_EffectColorBasicWhiteBalance(object sender, EffectColorBasicWhiteBalanceEventArgs args)
        {
            // If the Source viewer is not active the event is dropped and the viewer mode is left
            // unchanged.
            if (_activeViewers.Contains(PlayerBarViewModes.Source))
            {
                (TimelinePreviewModel as GenericPreviewModel).EffectColorBasicWhiteBalance(sender, args);
            }
        }

        private void TimelineMediaEditorModel_ColorHSLAdjust(object sender, ColorHSLAdjustEventArgs args)
        {
            if (_activeViewers.Contains(PlayerBarViewModes.Source))
            {
                (TimelinePreviewModel as GenericPreviewModel).ColorHSLAdjust(sender, args);
            }
        }

        private void TimelineMediaEditorModel_ImportSnippingImage(string fileName)
        {
            ImportFile(fileName, false);
        }

        /// <summary>
        /// InitTimelineMediaEditorModel installs this as the media editor's delegateEvent. The args
        /// type is tested in order, each matching branch returns, and unmatched types are ignored.
        /// </summary>
        private void TimeLineMediaEditorDelegateEventHandler(System.Windows.RoutedEventArgs args)
        {
            if (args is EffectEditorQueryCustomUIArgs)
            {
                EffectEditorQueryCustomUIArgs queryArgs = args as EffectEditorQueryCustomUIArgs;      
                // The player's result is written back into queryArgs.res, where the sender reads
                // it after the delegate returns.
                queryArgs.res = _timelinePreviewModel.M_Player.Player.EditModal(queryArgs.id, queryArgs.EffID, queryArgs.hMainWnd);
                return;
            }

            if (args is MorphingTransitionEditArgs)
            {
                MorphingTransitionEditArgs transitionArgs = args as MorphingTransitionEditArgs;
                if (transitionArgs != null)
                {
                    OpenMorphingTransitionEditor(transitionArgs.trackIndex, transitionArgs.clipIndex, transitionArgs.transitionType);
                }

                return;
            }

            if (args is EffectQueryStabilizeArgs)
            {
                // A stabilize query only starts playback on the timeline preview player.
                _timelinePreviewModel.M_Player.Player.Play();
                return;
            }
        }

        #region Navigation

        /// <summary>
        /// The default mode is "None" when the nested-timeline feature is on and "Storyline"
        /// otherwise. Stored values are read only when the navigation-placeholder feature is on.
        /// Even then, a missing ISettings gives "Navigator" rather than the default. For example,
        /// with the placeholder feature on, settings present and nothing stored, the mode becomes
        /// the default and the height becomes NaN.
        /// </summary>
        protected virtual void LoadNavigationSettings()
        {
            // load settings only if enabled
            ISettings settings = PublicInterface.Get<ISettings>();
            string defaultNavigationMode = IsFeatureEnabled[nameof(PixieFeatureenum.FEATURE_NESTED_TIMELINE)] ? "None" : "Storyline";
            if (IsFeatureEnabled[nameof(PixieFeatureenum.FEATURE_NAVIGATION_PLACEHOLDER)])
            {
                NavigationMode = settings != null ? settings.ReadSettingString(GetSettingsPath(), "NavigationMode", defaultNavigationMode) : "Navigator";
                // ?? turns a missing ISettings into NaN, so the height never stays at a stale
                // value.
                NavigationHeight = settings?.ReadSettingDouble(GetSettingsPath(), "NavigationHeight", double.NaN) ?? double.NaN;
            }
            else
            {
                NavigationMode = defaultNavigationMode;
                NavigationHeight = double.NaN;
            }
        }

        /// <summary>
        /// Both values go under the same path. A NaN height is written as it is, and nothing is
        /// saved when no ISettings is available.
        /// </summary>
        protected virtual void SaveNavigationSettings()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                string settingsPath = GetSettingsPath();
                settings.WriteSettingString(settingsPath, "NavigationMode", NavigationMode);
                settings.WriteSettingDouble(settingsPath, "NavigationHeight", NavigationHeight);
            }
        }
        #endregion

        #region TimelineModel selection events handler

        /// <summary>called when current timeline selection changes</summary>
        private void OnTimelineModelSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position)
        {
            // The storyline is told only while it is active, but the mask viewer enable state is
            // refreshed on every selection change.
            if (IsStorylineActive)
            {
                StorylineModel.OnExternalSelectionChanged(selectionType, trackIndex, position);
            }

            RefreshMaskViewerEnable(false, false);
        }

        // handle changes on storyline selection
        private void OnStorylineModelSelectionChanged(SelectionType selectionType, uint trackIndex, MTime position)
        {
            // Counterpart of OnTimelineModelSelectionChanged: storyline selections are pushed into
            // the timeline whenever a timeline model exists.
            if (TimelineModel != null)
            {
                TimelineModel.OnExternalSelectionChanged(selectionType, trackIndex, position);
            }
        }
        #endregion

        #region IDocumentAction handlers

        // handle any actions in the timeline
        private void OnTimelinePostDoEditAction(EditActions action, EditActionType actionType, IEditActionResult actionResult)
        {
            // A new timeline action that can be done stops an active storyline listening to
            // simulation. Undo or redo sets it listening again. Other action types, and actions
            // with CanDo false, leave the flag unchanged.
            if (actionType == EditActionType.Action)
            {
                if (actionResult.CanDo)
                {
                    if (StorylineModel != null && StorylineModel.IsActive)
                    {
                        StorylineModel.IsListenToSimulation = false;
                    }
                }
            }
            else if (actionType == EditActionType.ActionRedo || actionType == EditActionType.ActionUndo)
            {
                if (StorylineModel != null && StorylineModel.IsActive)
                {
                    StorylineModel.IsListenToSimulation = true;
                }
            }
        }

        // handle any actions in the storyline
        private void OnStorylinePostDoEditAction(EditActions action, EditActionType actionType, IEditActionResult actionResult)
        {
            // Mirrors OnTimelinePostDoEditAction with the roles swapped; the timeline needs no
            // IsActive check, only a non-null model.
            if (actionType == EditActionType.Action)
            {
                if (actionResult.CanDo)
                {
                    if (TimelineModel != null)
                    {
                        TimelineModel.IsListenToSimulation = false;
                    }
                }
            }
            else if (actionType == EditActionType.ActionRedo || actionType == EditActionType.ActionUndo)
            {
                if (TimelineModel != null)
                {
                    TimelineModel.IsListenToSimulation = true;
                }
            }
        }

        /// <summary>
        /// Handle storyline model change event.
        /// </summary>
        /// <param name="sender">Object source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnStorylineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "InsertScrubberTime":
                    // The insert position is followed only during drag-and-drop. Without a
                    // timeline model, the player is positioned directly.
                    if (StorylineModel.IsDragDropMode)
                    {
                        if (TimelineModel != null)
                        {
                            // IsScrubbing is held true around the assignment. The mask and
                            // color-grade handlers here skip MoveScrubber while it is true, so
                            // they do not push a position back into the scrubber.
                            TimelineModel.IsScrubbing = true;
                            TimelineModel.ScrubberTime = StorylineModel.InsertScrubberTime;
                            TimelineModel.IsScrubbing = false;
                        }
                        else
                        {
                            this.SetPlayerPos(StorylineModel.InsertScrubberTime);
                        }
                    }
                    break;

                case "IsDragDropMode":
                    if (StorylineModel.IsDragDropMode)
                    {
                        // Entering drag-and-drop mode switches the viewer to Source; leaving it
                        // does not switch back.
                        ViewerMode = PlayerBarViewModes.Source;
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the text before the first ':' of the current view-filter label and compares it
        /// with the translated bin group name. A label "X:Y" is compared as "X", and a label
        /// without ':' is compared whole.
        /// </summary>
        private bool IsCurrentViewFilterIsProjectBin()
        {
            if (BrowserModel != null && BrowserModel.LibraryModel != null)
            {
                IMediaImportAccess mediaImportAccess = PublicInterface.Get<IMediaImportAccess>();
                if (mediaImportAccess != null && BrowserModel.LibraryModel.CurrentViewFilterPresetLabel != null)
                {
                    string[] strArray = BrowserModel.LibraryModel.CurrentViewFilterPresetLabel.Split(':');
                    string filterName = strArray.Length > 0 ? strArray[0] : "";
                    // The comparison is exact and case-sensitive, unlike the latest-collection
                    // check below.
                    if (StringTranslator.GetString("groupNameBinString").Equals(filterName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsCurrentViewFilterIsLatestCollection()
        {
            if (BrowserModel != null && BrowserModel.LibraryModel != null)
            {
                IMediaImportAccess mediaImportAccess = PublicInterface.Get<IMediaImportAccess>();
                if (mediaImportAccess != null && BrowserModel.LibraryModel.CurrentViewFilterPresetLabel != null)
                {
                    // Matches when the latest import collection name appears anywhere in the
                    // label, ignoring case under the current culture.
                    int index = BrowserModel.LibraryModel.CurrentViewFilterPresetLabel.IndexOf(mediaImportAccess.LatestImportCollectionName, StringComparison.CurrentCultureIgnoreCase);
                    if (index >= 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The title editor's adapter is cleared before the Titler changes. The "Titler" case in
        /// OnTimelinePreviewModelPropertyChanged attaches it again afterwards.
        /// </summary>
        private void OnTimelinePreviewModel_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Titler":
                    _movieEditorTabModel.TitleEditorModel.Adapter = null;
                    break;
            }
        }

        private void OnTimelinePreviewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While _isSetDocumentAndSequence is set, every preview property change is ignored, so
            // timeline marks and editor state are not touched.
            if (_isSetDocumentAndSequence)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "SetMarkIn":
                    // The transport's MarkInState decides between setting and resetting the mark.
                    // Both commands receive the transport's current MarkIn value.
                    if (_timelinePreviewModel.M_Transport.MarkInState)
                    {
                        (TimelineModel as TimelineModel).SetMarkInCommand.Execute(_timelinePreviewModel.M_Transport.MarkIn);
                    }
                    else
                    {
                        (TimelineModel as TimelineModel).ResetMarkInCommand.Execute(_timelinePreviewModel.M_Transport.MarkIn);
                    }
                    break;

                case "SetMarkOut":
                    if (_timelinePreviewModel.M_Transport.MarkOutState)
                    {
                        (TimelineModel as TimelineModel).SetMarkOutCommand.Execute(_timelinePreviewModel.M_Transport.MarkOut);
                    }
                    else
                    {
                        (TimelineModel as TimelineModel).ResetMarkOutCommand.Execute(_timelinePreviewModel.M_Transport.MarkOut);
                    }
                    break;

                // Resets the in and out marks together with no argument.
                case "SetMarkInOut":
                    (TimelineModel as TimelineModel).ResetMarkInOutCommand.Execute(null);
                    break;

                case "IsHSLAdjust":
                    if (_timelineMediaEditorModel != null)
                    {
                        // NotChangeColor follows the preview's IsHSLAdjust flag.
                        _timelineMediaEditorModel.NotChangeColor = (_timelinePreviewModel as GenericPreviewModel).IsHSLAdjust;
                    }
                    break;

                case "Titler":
                    // The adapter points at the preview model only while a titler exists.
                    // Otherwise it is cleared, provided the tab and title editor exist.
                    if (_timelinePreviewModel != null && _timelinePreviewModel.Titler != null && _movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
                    {
                        _movieEditorTabModel.TitleEditorModel.Adapter = this._timelinePreviewModel as IIMGAdapterModel;
                    }
                    else if (_movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
                    {
                        _movieEditorTabModel.TitleEditorModel.Adapter = null;
                    }
                    break;

                case "ValuePropertyBagParameter":
                    if (_timelineMediaEditorModel != null)
                    {
                        // Crop parameters are copied from the preview's crop model into the media
                        // editor.
                        _timelineMediaEditorModel.ValuePropertyBagParameter = _timelinePreviewModel.ImgCropModel.ValuePropertyBagParameter;
                    }
                    break;

                case "ApplyCrop":
                    if (_timelineMediaEditorModel != null)
                    {
                        // Applying a crop clears the media editor's pending correction.
                        _timelineMediaEditorModel.ClearCorrection();
                    }
                    break;
            }
        }

        private void OnPAZPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StopPlaying":
                    if (_timelineMediaEditorModel != null)
                    {
                        // When playback stops, the formatter property is refreshed with the PAZ
                        // player's IsChanging state.
                        _timelineMediaEditorModel.UpdateProperty(_timelineMediaEditorModel.FormatterProperty, _pazPlayer.IsChanging);
                    }
                    break;
            }
        }

        private void OnPAZPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // sender may not be an IPAZPreviewModel. Only the IsDualMode case checks the cast
            // result for null.
            IPAZPreviewModel pazPreviewModel = sender as IPAZPreviewModel;
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    if (pazPreviewModel != null)
                    {
                        IsDualMode = pazPreviewModel.IsDualMode;
                    }
                    break;

                case "PropertyChanged":
                    // Property updates are pushed only while the PAZ player is not stopped.
                    if (_pazPlayer.State != PAZStates.Stopped && _timelineMediaEditorModel != null)
                    {
                        _timelineMediaEditorModel.UpdateProperty(_timelineMediaEditorModel.FormatterProperty, pazPreviewModel.IsChanging);
                    }
                    break;

                case "KeyframesEnabled":
                    // Enabling keyframes switches to Fly unless the mode is already Animated,
                    // which is kept. Disabling them switches to Static from any mode.
                    if (pazPreviewModel.KeyframeEnabled && _timelineMediaEditorModel != null && _timelineMediaEditorModel.EditMode != PanAndZoomEditMode.Animated)
                    {
                        _timelineMediaEditorModel.EditMode = PanAndZoomEditMode.Fly;
                    }
                    else if (!pazPreviewModel.KeyframeEnabled && _timelineMediaEditorModel != null)
                    {
                        _timelineMediaEditorModel.EditMode = PanAndZoomEditMode.Static;
                    }

                    break;

                case "IsChanging":
                    // Runs when a change finishes (IsChanging false) while the player is not
                    // stopped. It pushes the final value, and in Animated mode it also syncs the
                    // last keyframe unless the drag was on "lastFrame".
                    if (!pazPreviewModel.IsChanging && _pazPlayer.State != PAZStates.Stopped && _timelineMediaEditorModel != null)
                    {
                        _timelineMediaEditorModel.UpdateProperty(_timelineMediaEditorModel.FormatterProperty, pazPreviewModel.IsChanging);
                        PAZPreviewModel pazp = _pazPreviewModel as PAZPreviewModel;
                        if (_timelineMediaEditorModel.EditMode == PanAndZoomEditMode.Animated && pazp.DragViewFrame != "lastFrame")
                        {
                            // only if operating on first frame sync last frame
                            _timelineMediaEditorModel.SynchronizeLastkeyframe();
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Syncs the last keyframe only in Animated mode; in any other mode, or with no media
        /// editor model, it does nothing.
        /// </summary>
        private void TimelineMediaEditorModel_SynchronizeLastkeyframe()
        {
            PAZPreviewModel pazp = _pazPreviewModel as PAZPreviewModel;
            if (_timelineMediaEditorModel != null && _timelineMediaEditorModel.EditMode == PanAndZoomEditMode.Animated)
            {
                _timelineMediaEditorModel.SynchronizeLastkeyframe();
            }
        }

        private void OnPanoramaPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IPanoramaPreviewModel panoramaPreviewModel = sender as IPanoramaPreviewModel;
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    if (panoramaPreviewModel != null)
                    {
                        IsDualMode = panoramaPreviewModel.IsDualMode;
                    }
                    break;

                case "ChangePresetToCustom":
                    // The custom-preset change clears the current panorama preset only while the
                    // panorama player is not stopped. The fish-eye handler below clears it without
                    // that check.
                    if (_player.State != PanoramaStates.Stopped && _timelineMediaEditorModel != null)
                    {
                        _timelineMediaEditorModel.EffectEditor.CurrentPanoramaPreset = null;
                    }

                    break;
            }
        }

        public void AddMovieEditorTabPropertyChanged()
        {
            // Removing the handler before adding it leaves exactly one subscription, even when
            // this method is called more than once. Removing a handler that was never added has no
            // effect.
            _movieEditorTabModel.PropertyChanged -= new PropertyChangedEventHandler(OnMovieEditorTabPropertyChanged);
            _movieEditorTabModel.PropertyChanged += new PropertyChangedEventHandler(OnMovieEditorTabPropertyChanged);
        }

        private void InitTimelineMediaEditorModel()
        {
            // Runs once. If the tab model has no MediaEditorModel yet, the field stays null, and a
            // later "MediaEditorModel" change calls this again.
            if (_timelineMediaEditorModel != null)
            {
                return;
            }

            _timelineMediaEditorModel = _movieEditorTabModel.MediaEditorModel;

            if (_timelineMediaEditorModel != null)
            {
                (_colorGradeModel as ColorGradeModel).TimelineMediaEditorModel = _timelineMediaEditorModel;
                (_timelinePreviewModel as TimelineEditorPreviewModel).TimelineMediaModel = _timelineMediaEditorModel;
                // Edit mode, hWnd and Position are copied once here and are not refreshed later by
                // this method.
                _timelineMediaEditorModel.SequenceEditMode = _timelineModel.EditMode;
                _timelineMediaEditorModel.delegateEvent = new TimelineMediaEditorModel.DelegateEvent(TimeLineMediaEditorDelegateEventHandler);
                _timelineMediaEditorModel.EffectColorSelectArea += TimelineMediaEditorModel_EffectColorSelectArea;
                _timelineMediaEditorModel.EffectColorBasicWhiteBalance += TimelineMediaEditorModel_EffectColorBasicWhiteBalance;
                _timelineMediaEditorModel.ColorHSLAdjust += TimelineMediaEditorModel_ColorHSLAdjust;
                _timelineMediaEditorModel.TimelineModel = _timelineModel as TimelineModel;

                _timelineMediaEditorModel.ColorGradingSeekCommand = ColorGradingSeekCommand;
                _timelineMediaEditorModel.ColorGradingPlayCommand = ColorGradingPlayCommand;
                _timelineMediaEditorModel.PropertyChanged += new PropertyChangedEventHandler(OnTimelineMediaEditorPropertyChanged);
                _timelineMediaEditorModel.ImportSnippingImageHandlerEvent += TimelineMediaEditorModel_ImportSnippingImage;
                _timelineMediaEditorModel.PathEditorModel.PropertyChanged += new PropertyChangedEventHandler(OnPathEditorPropertyChanged);
                _timelineMediaEditorModel.hWnd = _timelinePreviewModel.M_Player.hWnd;
                _timelineMediaEditorModel.Position = TimelineModel.ScrubberTime;
                // Raised after all wiring is done, so anything bound to TimelineMediaEditorModel
                // sees a fully hooked model.
                this.OnPropertyChanged("TimelineMediaEditorModel");
            }
        }

        private void OnMovieEditorTabPropertyChanged2(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "MediaEditorModel":
                    InitTimelineMediaEditorModel();
                    break;
            }
        }

        private void OnColorGradePreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    IsDualMode = ColorGradeModel.IsDualMode;
                    break;

                case "Position":
                    // Color-grade positions move the scrubber only while the timeline is not
                    // scrubbing and the color-grade viewer has been added.
                    if (TimelineModel != null && !TimelineModel.IsScrubbing && _isColorGradeAdded)
                    {
                        this.MoveScrubber(ColorGradeModel.Position, true);
                    }
                    break;

                case "IsPlaying":
                    if (!ColorGradeModel.IsPlaying)
                    {
                        // When color-grade playback stops, the main player is moved to the final
                        // color-grade position.
                        SetPlayerPos((double)ColorGradeModel.Position);
                    }
                    break;
            }
        }

        private void OnMovieEditorTabPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    // The tab model and this model are not left in dual mode together. A tab
                    // switching dual mode on turns this model's IsDualMode off.
                    if (_movieEditorTabModel.IsDualMode)
                    {
                        this.IsDualMode = false;
                    }
                    this.OnPropertyChanged("MovieEditorTabIsDualMode");
                    break;

                case "IsTitleFloat":
                    RefreshPreviewContent(false);
                    break;

                case "CurTab":
                    // Leaving the Editor tab removes the seamless viewer, and the PAZ viewer if it
                    // was added. Returning adds the PAZ viewer only for a selected clip with
                    // pan-and-zoom being edited, outside a library-editor sequence.
                    if (_movieEditorTabModel.CurTab != CurTabType.Editor)
                    {
                        RemoveSeamlessViewer();
                        if (_isPAZAdded)
                        {
                            RemovePAZViewer();
                        }
                    }
                    else
                    {
                        if (_timelineMediaEditorModel != null && _timelineMediaEditorModel.IsSelectClip
                                && _timelineMediaEditorModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.PanAndZoom
                                && !Sequence.IsLibraryEditorSeq)
                        {
                            AddPAZViewer();
                        }
                    }

                    OnTabModelCurTabChanged();

                    // The Mask tab forces the Source viewer before the preview content is
                    // refreshed, which comes last in every case.
                    if (_movieEditorTabModel.CurTab == CurTabType.Mask)
                    {
                        ViewerMode = PlayerBarViewModes.Source;
                    }

                    RefreshPreviewContent(false);
                    break;
            }
        }

        private void OnMaskEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Position":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing)
                    {
                        // The second argument is true only while the active timeline preview is
                        // playing.
                        this.MoveScrubber((MTime)_movieEditorTabModel.MaskEditorModel.Position, ActiveTimelinePreviewModel != null && ActiveTimelinePreviewModel.IsPlaying);
                    }

                    // The player is repositioned only when neither the timeline preview nor the
                    // mask preview is playing.
                    if (ActiveTimelinePreviewModel != null && !ActiveTimelinePreviewModel.IsPlaying && !MaskPreviewModel.IsPlaying)
                    {
                        this.SetPlayerPos(_movieEditorTabModel.MaskEditorModel.Position);
                    }

                    break;
                case "CurMaskTab":
                    // The Shape tab also refreshes the mask view mode. The enable refresh runs for
                    // every mask tab, with true as its second argument.
                    if (_maskEditorModel.CurMaskTab == CurMaskTabType.Shape)
                    {
                        RefreshMaskViewMode();
                    }

                    RefreshMaskViewerEnable(false, true);
                    break;

                case "AddPanelSourceImpl":
                    _forceRefreshMaskOnce = true;
                    break;

                case "IsActive":
                // Each of these state flags leads to the same mask viewer enable refresh.
                case "IsObjectPreviewEnable":
                case "IsMaskObjectSetContent":
                case "IsMaskSetAsset":
                case "IsMaskAssetVideo":
                    RefreshMaskViewerEnable(false, false);
                    break;
            }
        }

        private void OnPanoPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IPanoPreviewModel panoPreviewModel = sender as IPanoPreviewModel;
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    if (panoPreviewModel != null)
                    {
                        IsDualMode = panoPreviewModel.IsDualMode;
                    }
                    break;
            }
        }

        private void OnFishEyeEditPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    IsDualMode = FishEyeEditModel.IsDualMode;
                    break;

                case "ChangePresetToCustom":
                    if (_timelineMediaEditorModel != null)
                    {
                        _timelineMediaEditorModel.EffectEditor.CurrentPanoramaPreset = null;
                    }
                    break;
            }
        }

        private void OnSeamlessTransitionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    IsDualMode = SeamlessTransitionModel.IsDualMode;
                    break;
            }
        }

        private void OnPathPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void OnMaskPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    IsDualMode = MaskPreviewModel.IsDualMode;
                    break;

                case "IsScrubbing":
                    if (MaskEditorModel != null)
                    {
                        // The mask editor's scrubbing flag follows the mask preview's.
                        MaskEditorModel.IsScrubbing = MaskPreviewModel.IsScrubbing;
                    }

                    break;

                case "Position":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing)
                    {
                        // Unlike the mask editor's position case, the scrubber is moved with true
                        // regardless of playback.
                        this.MoveScrubber(MaskPreviewModel.Position, true);
                    }

                    break;

                case "IsPlaying":
                    if (!MaskPreviewModel.IsPlaying)
                    {
                        // When mask playback stops, the mask editor and the main player both
                        // receive the final position.
                        _movieEditorTabModel.MaskEditorModel.SetPositionWhilePlaying((double)MaskPreviewModel.Position, true);
                        this.SetPlayerPos((double)MaskPreviewModel.Position);
                    }

                    break;
            }
        }

        private void OnSourcePreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "IsDualMode":
                    IsDualMode = SourcePreviewModel.IsDualMode;
                    break;

                case "IsPlaying":
                    // The source preview rewinds to StartPos when playback stops at the end
                    // position, unless a seek came first. "OnSeek" sets _IsSeek, and every
                    // IsPlaying change clears it. For example, playing to the end rewinds;
                    // stopping right after a seek does not.
                    if (!SourcePreviewModel.IsPlaying && SourcePreviewModel.IsPlayerAtEndPos && !_IsSeek)
                    {
                        SourcePreviewModel.Position = SourcePreviewModel.StartPos;
                    }

                    _IsSeek = false;
                    this.OnPropertyChanged("IsPlaying");
                    break;

                case "OnSeek":
                    _IsSeek = true;
                    break;

                case "IsAssetLoaded":
                case "M_Player":
                    // A newly loaded asset or a replaced player makes the insert-to-timeline
                    // command re-evaluate whether it can run.
                    _insertToTimelineCommand.OnCanExecuteChanged();
                    break;
            }
        }

        private void OnPAZEffectChange(IOperatorProperty property)
        {
        }
        #endregion
    }
}
