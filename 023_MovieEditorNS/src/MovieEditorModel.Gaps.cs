using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using IBaseClip = Braveren.TaltaNia.IBaseClip;
using ISequence = Braveren.TaltaNia.ISequence;
using MTime = Braveren.TaltaNia.MTime;

namespace MovieEditorNS
{
    /// <summary>
    /// The viewers, browser hooks and timeline hooks of the movie editor that its other pieces
    /// call: which viewers are on screen, what the source viewer shows, and how timeline, browser
    /// and tab events reach the previews.
    /// </summary>
    public partial class MovieEditorModel
    {
        /// <summary>
        /// Most transitions kept in the recent list the timeline offers first.
        /// </summary>
        private const int RecentTransitionCount = 10;

        private bool _updatePanoramaView;
        private bool _checkPanoramaView;

        #region Viewers

        /// <summary>
        /// Dual mode shows the source viewer beside the timeline viewer; the trim and three/four
        /// point viewers take the timeline's place only in dual mode.
        /// </summary>
        public virtual bool IsDualMode
        {
            get { return _isDualMode; }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    if (ActiveTimelinePreviewModel != null)
                    {
                        ActiveTimelinePreviewModel.IsDualMode = value;
                    }
                    if (Document != null)
                    {
                        SwitchActiveTimelinePreviewModel();
                    }
                    OnPropertyChanged("IsDualMode");
                }
            }
        }

        /// <summary>
        /// The viewer in use; the one before it is kept so a temporary viewer can hand back.
        /// </summary>
        public PlayerBarViewModes ViewerMode
        {
            get { return _viewerMode; }
            set
            {
                if (_viewerMode != value)
                {
                    _previousViewerMode = _viewerMode;
                    _viewerMode = value;
                    OnPropertyChanged("ViewerMode");
                }
            }
        }

        public bool SuspendClosed
        {
            get { return _suspendClosed; }
            set
            {
                if (_suspendClosed != value)
                {
                    _suspendClosed = value;
                    if (_suspendClosed)
                    {
                        SuspendClose();
                    }
                    else
                    {
                        Resume();
                    }
                    OnPropertyChanged("SuspendClosed");
                }
            }
        }

        protected void Resume()
        {
            foreach (PlayerBarViewModes viewerMode in _activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (genericPreviewModel != null)
                {
                    genericPreviewModel.Resume();
                }
            }
        }

        protected void SuspendClose()
        {
            foreach (PlayerBarViewModes viewerMode in _activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (genericPreviewModel != null)
                {
                    genericPreviewModel.SuspendClose();
                }
            }
        }

        protected void ResumeViewer(PlayerBarViewModes viewerMode)
        {
            if (!SuspendClosed)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (genericPreviewModel != null)
                {
                    genericPreviewModel.Resume();
                }
            }
        }

        /// <summary>
        /// The viewer is always stopped; it is suspended only while the editor is not closing.
        /// </summary>
        protected void SuspendViewer(PlayerBarViewModes viewerMode)
        {
            IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
            if (genericPreviewModel == null)
                return;

            genericPreviewModel.Stop();
            if (!SuspendClosed)
            {
                genericPreviewModel.Suspend();
            }
        }

        protected virtual IGenericPreviewModel GetPreviewModel(PlayerBarViewModes viewerMode)
        {
            switch (viewerMode)
            {
                case PlayerBarViewModes.Source:
                    return _sourcePreviewModel;
                case PlayerBarViewModes.Timeline:
                    return ActiveTimelinePreviewModel;
                case PlayerBarViewModes.MaskPreview:
                    return _maskPreviewModel;
                case PlayerBarViewModes.ColorGrade:
                    return _colorGradeModel;
            }
            return null;
        }

        protected void StopActiveViewers()
        {
            foreach (PlayerBarViewModes viewerMode in _activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (genericPreviewModel != null)
                {
                    genericPreviewModel.Stop();
                }
            }
        }

        protected virtual void OnPreActivateViewer(PlayerBarViewModes viewerMode)
        {
            if (viewerMode == PlayerBarViewModes.Source)
            {
                SetSourceViewer(false);
            }
        }

        private void ActivateViewer(PlayerBarViewModes viewerMode)
        {
            if (_activeViewers.Contains(viewerMode))
                return;

            _activeViewers.Add(viewerMode);
            OnPreActivateViewer(viewerMode);
            ResumeViewer(viewerMode);
        }

        private void DeactivateViewer(PlayerBarViewModes viewerMode)
        {
            if (!_activeViewers.Contains(viewerMode))
                return;

            _activeViewers.Remove(viewerMode);
            SuspendViewer(viewerMode);
        }

        /// <summary>
        /// Called by the view with the viewers it shows; the others are stopped and suspended.
        /// </summary>
        public void SetActiveViewers(IList<PlayerBarViewModes> viewers)
        {
            foreach (PlayerBarViewModes viewer in new List<PlayerBarViewModes>(_activeViewers))
            {
                if (!viewers.Contains(viewer))
                {
                    DeactivateViewer(viewer);
                }
            }

            foreach (PlayerBarViewModes viewer in viewers)
            {
                ActivateViewer(viewer);
            }
        }

        /// <summary>
        /// Only the viewer in use keeps playing.
        /// </summary>
        public void SuspendOthersViewer()
        {
            IGenericPreviewModel current = GetPreviewModel(ViewerMode);
            foreach (PlayerBarViewModes viewerMode in _activeViewers)
            {
                IGenericPreviewModel genericPreviewModel = GetPreviewModel(viewerMode);
                if (genericPreviewModel != null && genericPreviewModel != current && genericPreviewModel.IsPlaying)
                {
                    genericPreviewModel.Stop();
                }
            }
        }

        /// <summary>
        /// Export renders the document itself: every viewer stops playing.
        /// </summary>
        public void OnExporting()
        {
            StopActiveViewers();
        }

        public void PlayPauseSelectedSourceClip()
        {
            if (_sourcePreviewModel == null)
                return;

            ViewerMode = PlayerBarViewModes.Source;
            SuspendOthersViewer();
            if (_sourcePreviewModel.IsPlaying)
            {
                _sourcePreviewModel.Stop();
            }
            else
            {
                _sourcePreviewModel.Play();
            }
        }

        void SetPlayerPos(double time)
        {
            if (ActiveTimelinePreviewModel != null)
            {
                ActiveTimelinePreviewModel.Seek((MTime)time);
            }
        }

        #endregion

        #region Source viewer

        /// <summary>
        /// The record the library has selected, the one the source viewer shows.
        /// </summary>
        IDbObject CurrentBrowserObject
        {
            get
            {
                IList<IDbObject> selected = BrowserSelectedDbObjects;
                return (selected != null && selected.Count > 0) ? selected[0] : null;
            }
        }

        /// <summary>
        /// Loads the library's current record into the source viewer; it is reloaded only when
        /// forced or when the record's GUID or modification time changed.
        /// </summary>
        void SetSourceViewer(bool forceReload)
        {
            if (_sourcePreviewModel == null)
                return;

            IDbObject dbObject = CurrentBrowserObject;
            if (dbObject == null)
            {
                _sourceViewerClipGuid = Guid.Empty;
                _sourcePreviewModel.SetClip((IDbObject)null);
                return;
            }

            if (!IsDualMode)
            {
                ViewerMode = PlayerBarViewModes.Source;
            }

            if (forceReload || _sourceViewerClipGuid != dbObject.Record.Guid || _sourceViewerClipModificationTime != dbObject.Record.ModificationTime)
            {
                _sourceViewerClipGuid = dbObject.Record.Guid;
                _sourceViewerClipModificationTime = dbObject.Record.ModificationTime;
                _sourcePreviewModel.SetClip(dbObject);
            }
        }

        /// <summary>
        /// The source viewer's jump buttons: nothing here takes a jump over, so the transport's own
        /// handling (the marks, then the start or end, pausing first while playing) runs.
        /// </summary>
        private bool ExecuteSourceJump(int jumpDirection)
        {
            return false;
        }

        #endregion

        #region Panorama, pan and zoom, colour grade and mask viewers

        /// <summary>
        /// Set when the panorama viewer must be worked out again.
        /// </summary>
        public bool UpdatePanoramaView
        {
            get { return _updatePanoramaView; }
            set
            {
                _updatePanoramaView = value;
                if (value)
                {
                    SetPanoramaViewer();
                }
                OnPropertyChanged("UpdatePanoramaView");
            }
        }

        /// <summary>
        /// A request to check that the panorama viewer still has its one panorama clip.
        /// </summary>
        public bool CheckPanoramaView
        {
            get { return _checkPanoramaView; }
            set
            {
                if (_checkPanoramaView != value)
                {
                    _checkPanoramaView = value;
                    OnPropertyChanged("CheckPanoramaView");
                }
            }
        }

        /// <summary>
        /// The clips under the scrubber that carry the spherical panorama effect, with the
        /// effect's property and its time on the timeline.
        /// </summary>
        private List<PanoramaInfo> GetPanoramaClips()
        {
            List<PanoramaInfo> infos = new List<PanoramaInfo>();
            if (Document == null || Sequence == null || TimelineModel == null)
                return infos;

            for (uint trackIndex = 0; trackIndex < Sequence.GetTrackCount(); ++trackIndex)
            {
                ITrack track = Sequence.GetTrack(trackIndex);
                foreach (uint clipIndex in GetClip(trackIndex, (MTime)TimelineModel.ScrubberTime))
                {
                    IEffectCollection clipEffects = track.GetClipEffects(clipIndex);
                    if (clipEffects == null)
                        continue;

                    int idx = 0;
                    foreach (IEffect effect in clipEffects)
                    {
                        IOperatorProperty prop = effect.GetProperty(effect.Categories);
                        if (prop != null && prop.ID.Operator == TimelineMediaEditorModel.EquirectangularToSphericalPanoramaID.Operator)
                        {
                            MTime start = track.GetRecIn(clipIndex);
                            infos.Add(new PanoramaInfo(track.GetClip(clipIndex), trackIndex, clipIndex, prop, effect.ObjectId,
                                start, start + track.GetDuration(clipIndex), idx));
                        }
                        idx++;
                    }
                }
            }
            return infos;
        }

        /// <summary>
        /// With exactly one panorama clip under the scrubber the panorama previews show it;
        /// otherwise they stop and the viewer goes back to the timeline.
        /// </summary>
        private void SetPanoramaViewer()
        {
            if (_panoramaPreviewModel == null || _panoramaSubModel == null)
                return;

            List<PanoramaInfo> infos = GetPanoramaClips();
            if (infos.Count != 1)
            {
                if (_isPanoramaAdded)
                {
                    _panoramaPreviewModel.Stop();
                    _panoramaSubModel.Stop();
                    _isPanoramaAdded = false;
                    if (ViewerMode == PlayerBarViewModes.Panorama || ViewerMode == PlayerBarViewModes.PanoramaView)
                    {
                        ViewerMode = PlayerBarViewModes.Timeline;
                    }
                }
                return;
            }

            PanoramaInfo info = infos[0];
            foreach (IPanoramaPreviewModel model in new IPanoramaPreviewModel[] { _panoramaPreviewModel, _panoramaSubModel })
            {
                model.Sequence = Sequence;
                model.TrackIndex = info.TrackIndex;
                model.ClipIndex = info.ClipIndex;
                model.PanoramaClip = info.Clip;
                model.EffectId = info.EffectId;
                model.Idx = info.Idx;
                model.StartPos = (double)info.StartPos;
                model.EndPos = (double)info.EndPos;
                model.VideoFormat = TimelineModel.VideoFormat;
                model.CommandSequence = CommandSequence;
                model.UpdateProperty(info.Property);
            }
            _isPanoramaAdded = true;
            SetPanoramaPlayerPos((MTime)TimelineModel.ScrubberTime, true);
        }

        /// <summary>
        /// Called before a sequence switch: a panorama viewer without its clip goes back to the
        /// timeline viewer.
        /// </summary>
        private void OnCheckPanoramaViewer()
        {
            if (_isPanoramaAdded && (ViewerMode == PlayerBarViewModes.Panorama || ViewerMode == PlayerBarViewModes.PanoramaView))
            {
                CheckPanoramaView = true;
                ViewerMode = PlayerBarViewModes.Timeline;
            }
        }

        /// <summary>
        /// Keeps the panorama previews at the timeline position; while the panorama plays on its
        /// own they are moved only when forced.
        /// </summary>
        private void SetPanoramaPlayerPos(MTime position, bool force)
        {
            if (!_isPanoramaAdded || _panoramaPreviewModel == null || _panoramaSubModel == null)
                return;
            if (!force && _player != null && _player.State == PanoramaStates.Playing)
                return;

            _panoramaPreviewModel.CurTime = (double)position;
            _panoramaSubModel.CurTime = (double)position;
        }

        /// <summary>
        /// An effect change made in the panorama sub viewer reaches the main panorama viewer and
        /// the media editor.
        /// </summary>
        private void OnPanoramaEffectChange(IOperatorProperty property)
        {
            if (_panoramaPreviewModel != null)
            {
                _panoramaPreviewModel.UpdateProperty(property);
            }
            if (_timelineMediaEditorModel != null)
            {
                _timelineMediaEditorModel.UpdateProperty(property, false);
            }
        }

        /// <summary>
        /// Shows the pan-and-zoom viewers for the selected clip and its formatter.
        /// </summary>
        private void AddPAZViewer()
        {
            if (_pazPreviewModel == null || _pazSubModel == null || _timelineMediaEditorModel == null || SelectedClipList == null || SelectedClipList.Count != 1)
                return;

            PipInfo selected = SelectedClipList[0];
            ITrack track = Sequence.GetTrack(selected.TrackIndex);
            IBaseClip clip = track.GetClip(selected.ClipIndex);
            foreach (IPAZPreviewModel model in new IPAZPreviewModel[] { _pazPreviewModel, _pazSubModel })
            {
                model.Sequence = Sequence;
                model.TrackIndex = selected.TrackIndex;
                model.ClipIndex = selected.ClipIndex;
                model.PAZClip = clip;
                model.VideoFormat = TimelineModel.VideoFormat;
                model.CommandSequence = CommandSequence;
                model.CurTime = (double)SequenceHelper.TimelineTimeToClipTime((MTime)TimelineModel.ScrubberTime, track, selected.ClipIndex);
                model.UpdateProperty(_timelineMediaEditorModel.FormatterProperty);
            }
            _isPAZAdded = true;
            ViewerMode = PlayerBarViewModes.PAZ;
        }

        private void RemovePAZViewer()
        {
            if (_pazPreviewModel != null)
            {
                _pazPreviewModel.Stop();
            }
            if (_pazSubModel != null)
            {
                _pazSubModel.Stop();
            }
            _isPAZAdded = false;
            if (ViewerMode == PlayerBarViewModes.PAZ || ViewerMode == PlayerBarViewModes.PAZView)
            {
                ViewerMode = PlayerBarViewModes.Timeline;
            }
        }

        /// <summary>
        /// The seamless transition viewer belongs to the media editor tab; leaving it ends the
        /// viewer.
        /// </summary>
        private void RemoveSeamlessViewer()
        {
            if (_seamlessTransitionModel != null)
            {
                _seamlessTransitionModel.Stop();
            }
            if (ViewerMode == PlayerBarViewModes.SeamlessView)
            {
                ViewerMode = PlayerBarViewModes.Timeline;
            }
        }

        /// <summary>
        /// The colour grade viewer is there while the one selected clip has a colour grade.
        /// </summary>
        private void AddOrRemoveColorGradeView()
        {
            if (_colorGradeModel == null)
                return;

            bool hasColorGrade = _timelineMediaEditorModel != null && _timelineMediaEditorModel.IsSelectClip
                && _timelineMediaEditorModel.FxColor != null && _timelineMediaEditorModel.FxColor.Count > 0
                && SelectedClipList != null && SelectedClipList.Count == 1;
            if (hasColorGrade == _isColorGradeAdded)
                return;

            _isColorGradeAdded = hasColorGrade;
            if (!hasColorGrade)
            {
                _colorGradeModel.Stop();
                if (ViewerMode == PlayerBarViewModes.ColorGrade)
                {
                    ViewerMode = PlayerBarViewModes.Timeline;
                }
            }
            RefreshColorGradeViewer();
        }

        /// <summary>
        /// Loads the selected clip into the colour grade viewer at the scrubber.
        /// </summary>
        private void RefreshColorGradeViewer()
        {
            if (_colorGradeModel == null || !_isColorGradeAdded || Sequence == null || SelectedClipList == null || SelectedClipList.Count != 1)
                return;

            PipInfo selected = SelectedClipList[0];
            ITrack track = Sequence.GetTrack(selected.TrackIndex);
            _colorGradeModel.SetColorGradeClip(track, track.GetClip(selected.ClipIndex), TimelineModel.VideoFormat,
                (MTime)TimelineModel.ScrubberTime, true);
        }

        /// <summary>
        /// The mask viewers are usable while the mask tab is current and the mask editor has an
        /// object to preview; the mask asset viewer also needs an asset set on the mask.
        /// </summary>
        private void RefreshMaskViewerEnable(bool forceUpdate, bool refreshContent)
        {
            if (_maskEditorModel == null || _movieEditorTabModel == null)
                return;

            bool maskEnable = IsMaskEnable && _movieEditorTabModel.CurTab == CurTabType.Mask && _maskEditorModel.IsActive
                && _maskEditorModel.IsObjectPreviewEnable;
            bool maskAssetEnable = maskEnable && _maskEditorModel.IsMaskSetAsset;
            bool changed = maskEnable != _isMaskPreviewEnable || maskAssetEnable != _isMaskAssetPreviewEnable;

            _isMaskPreviewEnable = maskEnable;
            _isMaskAssetPreviewEnable = maskAssetEnable;
            if (changed)
            {
                OnPropertyChanged("IsMaskPreviewEnable");
                OnPropertyChanged("IsMaskAssetPreviewEnable");
                if (!maskEnable && ViewerMode == PlayerBarViewModes.MaskPreview)
                {
                    ViewerMode = PlayerBarViewModes.Timeline;
                }
            }

            if (refreshContent && (changed || forceUpdate))
            {
                RefreshPreviewContent(forceUpdate);
            }
        }

        /// <summary>
        /// The clips selected on the timeline.
        /// </summary>
        private List<PipInfo> SelectedClipList
        {
            get
            {
                SequenceModel sequenceModel = _timelineModel as SequenceModel;
                return sequenceModel != null ? sequenceModel.SelectedClipList : null;
            }
        }

        #endregion

        #region Sub-models

        protected virtual ITimelineModel CreateTimelineModel()
        {
            return new TimelineModel();
        }

        protected virtual INavigatorModel CreateNavigatorModel()
        {
            return ClassTypeImplementingInterface.CreateInstance<INavigatorModel>();
        }

        void OnActiveTimelinePreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "WantSeekPosition":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing)
                    {
                        MoveScrubber((MTime)ActiveTimelinePreviewModel.WantSeekPosition, !ActiveTimelinePreviewModel.IsScrubbing);
                    }
                    break;
                case "Position":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing)
                    {
                        // While playing, the timeline view scrolls to follow the position.
                        MoveScrubber(ActiveTimelinePreviewModel.Position, ActiveTimelinePreviewModel.IsPlaying);
                    }
                    break;
                case "Peaks":
                    if (TimelineModel != null && ActiveTimelinePreviewModel.Player != null)
                    {
                        float[] peaks = ActiveTimelinePreviewModel.Player.Peaks;
                        if (peaks != null && peaks.Length >= 2)
                        {
                            TimelineModel.MasterAudioLevels = new AudioMeterLevels(new double[2] { peaks[0], peaks[1] });
                        }
                        TimelineModel.PeakList = ActiveTimelinePreviewModel.Player.PeakList;
                    }
                    break;
                case "Player":
                    if (TimelineModel != null)
                        TimelineModel.TimelinePlayer = ActiveTimelinePreviewModel.Player;
                    break;
                case "IsPlaying":
                    if (ActiveTimelinePreviewModel.IsPlaying)
                    {
                        SuspendOthersViewer();
                    }
                    break;
            }
        }

        /// <summary>
        /// A clip property changed in the viewer (a picture-in-picture frame dragged, say): the
        /// media editor shows the new values, and the pip frames follow once it is committed.
        /// </summary>
        void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, OperatorInterpolationAction[] actions, bool commit)
        {
            if (Sequence == null)
                return;

            ITrack track = Sequence.GetTrack(uTrackIndex);
            if (track == null || !track.IsSelected(uClipIndex))
                return;

            if (_timelineMediaEditorModel != null && _timelineMediaEditorModel.IsSelectClip)
            {
                _timelineMediaEditorModel.UpdateProperty(_timelineMediaEditorModel.FormatterProperty, !commit);
            }
            if (commit)
            {
                RefreshPipItems();
            }
        }

        #endregion

        #region Timeline and storyline events

        /// <summary>
        /// While a nested editor is open the viewers are stopped; the document does not change
        /// under it.
        /// </summary>
        protected void OnNestedEditorOpened(IEditorModel editor)
        {
            StopActiveViewers();
        }

        /// <summary>
        /// Back from a nested editor: the document is shown again at the scrubber.
        /// </summary>
        protected void OnNestedEditorClosed(object sender, ModelShuttingDownEventArgs e)
        {
            if (TimelineModel != null)
            {
                TimelineModel.RefreshView();
                SetPlayerPos(TimelineModel.ScrubberTime);
            }
        }

        /// <summary>
        /// Shows the clip's library record in the library, at the offset.
        /// </summary>
        private void OnNavigateToDbItem(Guid guid, MTime offset)
        {
            if (_browserModel != null)
            {
                _browserModel.NavigateToDbItem(guid, offset);
            }
        }

        /// <summary>
        /// Shows the clip's library record in the library and opens its information.
        /// </summary>
        private void OnNavigateShowDbGuidInfo(Guid guid, MTime offset)
        {
            if (_browserModel == null || _browserModel.LibraryModel == null)
                return;

            _browserModel.NavigateToDbItem(guid, offset);
            InfoPlayerWindow.EnsureVisible(_browserModel.LibraryModel, InfoPlayerMode.Info);
        }

        /// <summary>
        /// The timeline's insert menu puts the library record at the scrubber.
        /// </summary>
        private void OnInsertMenuToTimeline(IDbObject obj)
        {
            if (obj != null)
            {
                InsertMediaToTimeline(new List<IDbObject> { obj });
            }
        }

        /// <summary>
        /// A transition double-clicked on the timeline or storyline opens in the media editor's
        /// transition page.
        /// </summary>
        private void OnTransitionEdit(IObjectsInDocument objects, TransitionType type)
        {
            if (_movieEditorTabModel == null)
                return;

            _movieEditorTabModel.CurTab = CurTabType.Editor;
            if (_timelineMediaEditorModel != null)
            {
                _timelineMediaEditorModel.CurEditEffect = (type == TransitionType.FadeOut)
                    ? TimelineMediaEditorModel.CurEditEffectType.TransitionOut
                    : TimelineMediaEditorModel.CurEditEffectType.TransitionIn;
            }
        }

        private IList<uint> OnGetRecentTransitionCollection()
        {
            if (_recentTransitionCollection == null)
            {
                _recentTransitionCollection = new List<uint>();
            }
            return _recentTransitionCollection;
        }

        /// <summary>
        /// The inserted transition goes to the front of the recent list, once.
        /// </summary>
        private void OnTransitionInserted(uint transitionRecordId)
        {
            IList<uint> recent = OnGetRecentTransitionCollection();
            recent.Remove(transitionRecordId);
            recent.Insert(0, transitionRecordId);
            while (recent.Count > RecentTransitionCount)
            {
                recent.RemoveAt(recent.Count - 1);
            }
        }

        /// <summary>
        /// The timeline asks for the effect page of the selected clip, at this effect.
        /// </summary>
        private void OnCurrentSelectedClipEffectEdit(int effectIndex)
        {
            if (_movieEditorTabModel == null)
                return;

            _movieEditorTabModel.CurTab = CurTabType.Editor;
            if (_timelineMediaEditorModel != null)
            {
                _timelineMediaEditorModel.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Effect;
            }
        }

        /// <summary>
        /// The timeline asks for the mask editor of the selected mask clip.
        /// </summary>
        private void OnCurrentSelectedMaskClipEdit()
        {
            if (_movieEditorTabModel != null && IsMaskEnable)
            {
                _movieEditorTabModel.CurTab = CurTabType.Mask;
            }
        }

        private void OnSetCurrentTabType(uint tab)
        {
            if (_movieEditorTabModel != null)
            {
                _movieEditorTabModel.CurTab = (CurTabType)tab;
            }
        }

        /// <summary>
        /// A selected clip moved: the viewers that follow it are worked out again.
        /// </summary>
        private void OnSelectedClipMove()
        {
            if (_isPAZAdded)
            {
                AddPAZViewer();
            }
            SetPanoramaViewer();
            RefreshColorGradeViewer();
        }

        /// <summary>
        /// The timeline hands the title editor the text edit whose notification must not switch
        /// the tab.
        /// </summary>
        private void OnTimelineModel_IgnoreTextTabChange(object data)
        {
            if (_movieEditorTabModel != null && _movieEditorTabModel.TitleEditorModel != null)
            {
                _movieEditorTabModel.TitleEditorModel.IgnoreTextTabChange = data as CommandNofifyParameter;
            }
        }

        private void OnTitleEditorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Position":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing && ActiveTimelinePreviewModel != null && !ActiveTimelinePreviewModel.IsPlaying)
                    {
                        MoveScrubber((MTime)_movieEditorTabModel.TitleEditorModel.Position, false);
                    }
                    break;
                case "IsActive":
                    RefreshPreviewContent(false);
                    break;
            }
        }

        private void OnTimelineMediaEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Position":
                    if (TimelineModel != null && !TimelineModel.IsScrubbing && !_timelinePreviewModel.IsPlaying)
                    {
                        MoveScrubber((MTime)_timelineMediaEditorModel.Position, false);
                    }
                    break;
                case "CurEditEffect":
                case "IsSelectClip":
                    if (_timelineMediaEditorModel.IsSelectClip && _timelineMediaEditorModel.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.PanAndZoom
                        && _movieEditorTabModel != null && _movieEditorTabModel.CurTab == CurTabType.Editor && Sequence != null && !Sequence.IsLibraryEditorSeq)
                    {
                        AddPAZViewer();
                    }
                    else if (_isPAZAdded)
                    {
                        RemovePAZViewer();
                    }
                    AddOrRemoveColorGradeView();
                    RefreshPreviewContent(false);
                    break;
                case "CurEditCorrections":
                    RefreshPreviewContent(false);
                    break;
                case "FormatterProperty":
                    if (_isPAZAdded && _pazPreviewModel != null && !_pazPreviewModel.IsChanging)
                    {
                        _pazPreviewModel.UpdateProperty(_timelineMediaEditorModel.FormatterProperty);
                    }
                    break;
            }
        }

        private void OnPathEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPathEditorVisible")
            {
                RefreshPreviewContent(false);
            }
        }

        #endregion

        #region Library events

        /// <summary>
        /// A record executed in the library opens in its editor where it has one, else goes onto
        /// the timeline.
        /// </summary>
        void OnBrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (TryOpenLibraryEditor(e))
                return;

            if (e.ExecutedDbObjects != null && e.ExecutedDbObjects.Count > 0 && CanExecuteInsertToTimeline(null))
            {
                InsertMediaToTimeline(e.ExecutedDbObjects);
            }
        }

        void OnMultiCamSDKOpened(object sender, EventArgs e)
        {
            StopActiveViewers();
        }

        /// <summary>
        /// The record in the source viewer changed in the library: it is loaded again.
        /// </summary>
        void OnBrowserItemChanged(object sender, AssetDbChangedEventArgs e)
        {
            IDbObject current = CurrentBrowserObject;
            if (current != null && e.RecordIds != null && e.RecordIds.Contains(current.Record.Id) && _activeViewers.Contains(PlayerBarViewModes.Source))
            {
                SetSourceViewer(true);
            }
        }

        /// <summary>
        /// Records unlocked or relinked: the timeline and the source viewer show them again.
        /// </summary>
        void OnRefreshItems(IList<uint> changedIds)
        {
            if (TimelineModel != null)
            {
                TimelineModel.RefreshView();
            }
            if (StorylineModel != null)
            {
                StorylineModel.RefreshView();
            }
            if (_activeViewers.Contains(PlayerBarViewModes.Source))
            {
                SetSourceViewer(true);
            }
        }

        /// <summary>
        /// A drag from the library goes to the timeline: the source viewer stops.
        /// </summary>
        protected virtual void OnBrowserDragStarted(object sender, BrowserItemEventArgs e)
        {
            if (_sourcePreviewModel != null)
            {
                _sourcePreviewModel.Stop();
            }
        }

        void OnBrowserSelectionChangeEnded(object sender, BrowserSelectionChangedEventArgs e)
        {
            if (_activeViewers.Contains(PlayerBarViewModes.Source) || !IsDualMode)
            {
                SetSourceViewer(false);
            }
        }

        /// <summary>
        /// The library previews a record in place: the other viewers stop meanwhile.
        /// </summary>
        void OnBrowserPrePreviewItem(object sender, BrowserItemEventArgs e)
        {
            _prePreviewItem = e.RecordId;
            StopActiveViewers();
        }

        void OnBrowserEndPreviewItem(object sender, BrowserItemEventArgs e)
        {
            if (_prePreviewItem == e.RecordId)
            {
                _prePreviewItem = 4294967294u;
            }
        }

        /// <summary>
        /// Clicking the selected record again shows it in the source viewer again.
        /// </summary>
        void OnSingleItemReselected(object sender, EventArgs e)
        {
            SetSourceViewer(false);
        }

        #endregion

        #region Editor identity

        /// <summary>
        /// The editor model's own name; an editor built on this one gives its own.
        /// </summary>
        protected virtual string ModelName
        {
            get { return "MovieEditorModel"; }
        }

        /// <summary>
        /// Whether this factory is the one that makes this editor.
        /// </summary>
        protected virtual bool IsThisMyFactory(IEditorModelFactory factory)
        {
            return factory is MovieEditorModelFactory;
        }

        /// <summary>
        /// Moves the scrubber, with the view, and the player to the time.
        /// </summary>
        protected void UpdatePlayerPosition(MTime newPosition)
        {
            if (TimelineModel == null)
                return;

            MoveScrubber(newPosition, true);
            SetPlayerPos(newPosition);
        }

        #endregion

        #region File names

        protected virtual string GetAutoNamedFilePath()
        {
            IFolderSettingsInspectorControlPanelModel folderSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string newFileName = Path.Combine(GetDocumentsFolder(folderSettings), folderSettings.MovieDocumentDefaultName);
            // The name is numbered against the documents folder; the file itself waits in the temp
            // documents folder until it is saved.
            return Path.Combine(folderSettings.TempDocumentsFolder, Path.GetFileName(FileUtil.AutonameFile(newFileName)));
        }

        /// <summary>
        /// The path with the casing the file has on disk; a missing folder or file leaves it as
        /// given.
        /// </summary>
        public string GetFilenamefromDisk(string file1)
        {
            string realFilename = file1;
            if (file1 != null)
            {
                string folder = Path.GetDirectoryName(file1);
                if (Directory.Exists(folder))
                {
                    foreach (string filename in Directory.GetFiles(folder, Path.GetFileName(file1)))
                    {
                        realFilename = filename;
                    }
                }
            }
            return realFilename;
        }

        #endregion
    }
}
