/*
 * Holds the player side of the audio/video clip editor. It creates nested base-player, transport
 * and channel-mixer models and keeps range, marks, scenes, markers, waveform, mixer and solo state
 * in step with the edited clip. SetClip is the entry point: it stores the clip, hands it to the
 * player and transport, then reads range, mark info, scenes, markers, thumbnail, waveform and
 * effects in that order. Edits to markers, scenes and fades go out as commands through the command
 * registry and CommandSequence. A thread-pool wait on an event grabs the zoom preview frame again
 * on the UI dispatcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.MediaClipCollection;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using ICommand = System.Windows.Input.ICommand;
using PreviewClipSettingsInfo = Braveren.RenroTia.EditorComponents.ClipEditorComponents.PreviewMediaPlayerModel.PreviewClipSettingsInfo;

namespace MediaEditor
{
    /// <summary>
    /// The audio/video clip editor's player, transport, range, scenes, markers, channel mixer and
    /// solo state, and the members its base class leaves to it.
    /// </summary>
    public partial class ClipEditorAVModel
    {
        /// <summary>
        /// These nested models are created by interface lookup in the constructor; every use in
        /// this part checks them for null first.
        /// </summary>
        public IBasePlayerModel M_BaseCE;
        public ITransportModel M_Transport;
        protected EffectModel M_ChannelMixer;

        private Dictionary<Guid, PreviewClipSettingsInfo> _mapMarkInOut = new Dictionary<Guid, PreviewClipSettingsInfo>();
        private MTime _position = MTime.Zero;
        private MTime _startPos = MTime.Zero;
        private MTime _endPos = MTime.Zero;
        private bool _bVideoMode = true;
        private bool _IsPlaying;
        private double _ScaleValue = 1.0;
        private double _VisibleStartTimeValue;
        private double _VisibleTimespanValue;
        private double _PreviewPosition;
        private double _PreviewTimeSpan;
        private IImageSource _ThumbnailSource;
        private IWaveData _WavData;
        private AudioMeterLevels _AudioLevels;
        private AudioMeterLevels _Spectrum;
        /// <summary>
        /// The marker and scene lists are created once and refilled on each clip. The marker list's
        /// delete and modify events are turned into commands here.
        /// </summary>
        private readonly MarkerList _Markers = new MarkerList();
        private readonly ScenesList _Scenes = new ScenesList();
        private readonly KeyframedParametersList _Keyframes = new KeyframedParametersList();
        private readonly ModelCommand _toggleAudioCmd;
        /// <summary>
        /// The solo mode the player starts in, and the one applied until the user chooses another.
        /// </summary>
        private SoloContextMode _SoloMode = SoloContextMode.SourceAndBackground;
        /// <summary>
        /// Reset by SetClip, so the channel mixer is set up again for each new clip.
        /// </summary>
        private bool _ChannelMixerInitialized;
        private bool _ShowChannelMixer;
        private bool _ShowDuration;
        private bool _ShowScenes;
        private bool _Is3DPlaybackMode;
        private bool _ShowZoomViewer;
        private bool _UpdateFadeInEffectProperty;
        private bool _UpdateFadeOutEffectProperty;
        private BitmapSource _previewFrame;
        private bool _isPreparingSnapshot;
        private ArrayList _KeyframeColorsPool;
        private ID LastKnownCorrectionsID;
        private ID LastKnownSourceEffectsID;
        private ID LastKnownEffectsID;

        // Signalled when the effect collections change; while the zoom navigator shows, the
        // preview frame is then grabbed again.
        private readonly AutoResetEvent evReleasePreviewThread = new AutoResetEvent(false);
        private RegisteredWaitHandle _previewWait;

        /// <summary>
        /// The operator id searched for among the clip's corrections to find the channel mixer
        /// effect.
        /// </summary>
        private static readonly OperatorId channelMixerID = new OperatorId(new Guid("1E033E48-0FCA-433e-A45E-2FFF730C6269"), new Guid("863C4711-4C4A-4679-AC26-1444ED4807D3"), new Guid("00000000-0000-0000-0000-000000000001"));

        private readonly ValuePropertyDouble _audioLevelValueProperty =
            new ValuePropertyDouble("AudioLevelValueProperty", string.Empty, 0, 1, 0.75);

        public ClipEditorAVModel()
        {
            // Each nested model is registered as a nested model, and its PropertyChanged is
            // subscribed; Shutdown unsubscribes the same handlers.
            M_BaseCE = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
            if (M_BaseCE != null)
            {
                AddNestedModel((IModel)M_BaseCE);
                M_BaseCE.PropertyChanged += BasePlayerChanged;
            }
            M_Transport = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
            if (M_Transport != null)
            {
                AddNestedModel((IModel)M_Transport);
                M_Transport.PropertyChanged += TransportChanged;
            }
            M_ChannelMixer = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
            if (M_ChannelMixer != null)
                AddNestedModel((IModel)M_ChannelMixer);

            _toggleAudioCmd = new ModelCommand(ExecuteToggleAudio, null);
            _Markers.DeleteMarker += OnMarkerDelete;
            _Markers.ModifyMarker += OnMarkerModify;
            // Timeout -1 waits forever and executeOnlyOnce false keeps the registration alive, so
            // the callback runs on a pool thread after every signal. It checks ShowZoomViewer at
            // that moment and marshals the grab to the UI dispatcher.
            _previewWait = ThreadPool.RegisterWaitForSingleObject(evReleasePreviewThread,
                delegate(object state, bool timedOut) { if (_ShowZoomViewer) _uiDispatcher.BeginInvoke(new Action(ManualRefreshPreview)); },
                null, -1, false);
        }

        public override bool Shutdown()
        {
            // Mark info is saved first, while the current clip is still set.
            SaveMarkInOutInfo();
            // Unregistering stops further preview callbacks before the model is torn down.
            if (_previewWait != null)
                _previewWait.Unregister(null);
            _previewWait = null;
            _Markers.DeleteMarker -= OnMarkerDelete;
            _Markers.ModifyMarker -= OnMarkerModify;
            if (M_BaseCE != null)
                M_BaseCE.PropertyChanged -= BasePlayerChanged;
            if (M_Transport != null)
                M_Transport.PropertyChanged -= TransportChanged;
            return base.Shutdown();
        }

        public string Description
        {
            get { return "Audio and video clip editor"; }
        }

        public override event Action<object> ViewModeChanged;

        /// <summary>
        /// The frame at the player position, grabbed for the zoom navigator.
        /// </summary>
        public override BitmapSource PreviewFrame
        {
            get { return _previewFrame; }
        }

        public override SourceCategories EffectCategories
        {
            // Effects are offered for the side being edited: video categories in video mode, audio
            // otherwise.
            get { return bVideoMode ? SourceCategories.Video : SourceCategories.Audio; }
        }

        public override void SetClip(IBaseClip clip)
        {
            // The expanded state is stored before _iClip is replaced, so it is kept for the
            // outgoing clip.
            StoreCurrentEffectExpandedState();
            _iClip = clip;
            m_effects._iClip = clip;
            m_effects._CommandSequence = CommandSequence;
            Source = (clip == null) ? null : clip.As<ISource>();
            OnPropertyChanged("Source");
            // Cleared before the null check, so even after a null clip the next clip sets the
            // mixer up again.
            _ChannelMixerInitialized = false;
            // A null clip stops here with Source cleared; the player and transport keep whatever
            // they had.
            if (clip == null)
                return;

            if (M_BaseCE != null)
            {
                // Inside a track the base player is given the track as context; otherwise it gets
                // the clip alone.
                if (_ParentTrack != null)
                    M_BaseCE.SetClip(_ParentTrack, clip, false);
                else
                    M_BaseCE.SetClip(clip);
                if (M_Transport != null)
                    M_Transport.SetPlayer(M_BaseCE.Player, M_BaseCE.IsPlayable);
            }
            // The range is read with init true before the saved mark info is loaded. A clip
            // outside a track therefore keeps the transport's marks at this point.
            UpdateRange(true);
            LoadMarkInOutInfo();
            UpdateScenes();
            UpdateMarkers();
            ThumbnailSource = Source;
            RefreshWaveform();
            RefreshEffects();
            UpdateEffectCollectionsID();
            InitChannelMixer();
            if (M_Transport != null)
                M_Transport.Position = _InitialViewPos.IsAssigned ? _InitialViewPos : M_Transport.MarkIn;
            OnPropertyChanged("IsVideo");
            OnPropertyChanged("HasAudio");
            OnPropertyChanged("IsMediaClip");
        }

        /// <summary>
        /// Adds an effect at the end of the source effects. For example, with 3 source effects the
        /// new one goes to index 3, and with no collection to index 0. When bCommit is false, the
        /// add is passed on as a preview.
        /// </summary>
        protected override void AddEffect(OperatorId effectId, int presetid, bool bCommit)
        {
            _bAddEffect = bCommit;
            _addEffectType = AddEffectType.Normal;
            EffectCollectionHandler.AddEffect(Source, effectId, presetid,
                (SourceEffects == null) ? 0 : SourceEffects.Count, EffectUsage.Effects, CommandSequence,
                !bCommit, null);
        }

        /// <summary>
        /// A clip of the parent track changed outside the editor: the range, fades and markers of
        /// the edited clip are read again.
        /// </summary>
        public void OnClipPropertyChanged(uint uTrackIndex, uint uClipIndex, object obj, bool commit)
        {
            // Only a change to this editor's own clip in its own track is handled; clips at other
            // indices are ignored.
            if (_ParentTrack == null || uTrackIndex != GetCurrentTrackIndex() || uClipIndex != GetCurrentClipIndex())
                return;
            UpdateRange(false);
            // Range is read on every change, but markers and fades only on a committed change, so
            // intermediate steps do not re-read them.
            if (commit)
            {
                UpdateMarkers();
                OnPropertyChanged("HasFadeIn");
                OnPropertyChanged("HasFadeOut");
            }
        }

        /// <summary>
        /// Switches between the picture (true) and the sound (false) side of the clip.
        /// </summary>
        public void SwitchMode(bool videoMode)
        {
            bVideoMode = videoMode;
            if (M_BaseCE != null)
                M_BaseCE.VideoMode = videoMode;
        }

        public VideoFormat VideoFormat
        {
            get
            {
                // Never returns null: without a transport format, a new default VideoFormat is
                // returned.
                if (M_Transport != null && M_Transport.VideoFormat != null)
                    return M_Transport.VideoFormat;
                return new VideoFormat();
            }
        }

        /// <summary>
        /// A clip of a media file (not a generated one): its in and out points are set on the source.
        /// </summary>
        public bool IsMediaClip
        {
            get { return Source != null && ((IQueryInterface)Source).As<IMediaExtern>() != null; }
        }

        public bool HasAudio
        {
            get
            {
                ICategories cat = Source == null ? null : Source.As<ICategories>();
                // Audio counts when the audio bit is set among the source's categories; a source
                // without ICategories has none.
                return cat != null && (cat.Categories & SourceCategories.Audio) > 0;
            }
        }

        public bool HasOverlapIn
        {
            // An overlap counts only when it is longer than zero; outside a track there is none.
            get { return _ParentTrack != null && Source != null && _ParentTrack.GetOverlapIn(GetCurrentClipIndex()) > MTime.Zero; }
        }

        public bool HasOverlapOut
        {
            get { return _ParentTrack != null && Source != null && _ParentTrack.GetOverlapOut(GetCurrentClipIndex()) > MTime.Zero; }
        }

        /// <summary>
        /// The clip is edited on its own, in no real track of a sequence.
        /// </summary>
        public bool IsVirtualTrack
        {
            get { return _ParentTrack == null || _ParentSequence == null; }
        }

        public SoloContextMode SoloMode
        {
            get { return _SoloMode; }
            set
            {
                // The player is told only when the mode actually changes.
                if (_SoloMode != value)
                {
                    _SoloMode = value;
                    UpdateSoloMode();
                }
            }
        }

        /// <summary>
        /// The colours the view hands out to the keyframed parameters' curves.
        /// </summary>
        public ArrayList KeyframeColorsPool
        {
            get { return _KeyframeColorsPool; }
            set { _KeyframeColorsPool = value; OnPropertyChanged("KeyframeColorsPool"); }
        }

        public IEffectModel ChannelMixer
        {
            get { return M_ChannelMixer; }
        }

        public ValuePropertyBase AudioLevelValueProperty
        {
            get { return _audioLevelValueProperty; }
        }

        public bool ShowChannelMixer
        {
            get { return _ShowChannelMixer; }
            set
            {
                if (_ShowChannelMixer != value)
                {
                    _ShowChannelMixer = value;
                    // Turning the mixer on sets it up if it is not already set up for this clip;
                    // turning it off leaves the effect in place.
                    if (value)
                        InitChannelMixer();
                    OnPropertyChanged("ShowChannelMixer");
                }
            }
        }

        /// <summary>
        /// The clock shows the duration between the marks instead of the position.
        /// </summary>
        public bool ShowDuration
        {
            get { return _ShowDuration; }
            set { _ShowDuration = value; OnPropertyChanged("ShowDuration"); }
        }

        public bool ShowScenes
        {
            get { return _ShowScenes; }
            set { _ShowScenes = value; OnPropertyChanged("ShowScenes"); }
        }

        public bool Is3DPlaybackMode
        {
            get { return _Is3DPlaybackMode; }
            set { _Is3DPlaybackMode = value; OnPropertyChanged("Is3DPlaybackMode"); }
        }

        public bool ShowZoomViewer
        {
            get { return _ShowZoomViewer; }
            set
            {
                if (_ShowZoomViewer != value)
                {
                    _ShowZoomViewer = value;
                    OnPropertyChanged("ShowZoomViewer");
                    // Turning the viewer on grabs a frame at once; later frames come through the
                    // preview event callback.
                    if (value)
                        ManualRefreshPreview();
                }
            }
        }

        public bool UpdateFadeInEffectProperty
        {
            get { return _UpdateFadeInEffectProperty; }
            set { _UpdateFadeInEffectProperty = value; OnPropertyChanged("UpdateFadeInEffectProperty"); }
        }

        public bool UpdateFadeOutEffectProperty
        {
            get { return _UpdateFadeOutEffectProperty; }
            set { _UpdateFadeOutEffectProperty = value; OnPropertyChanged("UpdateFadeOutEffectProperty"); }
        }

        /// <summary>
        /// Grabs the frame at the player position for the zoom navigator.
        /// </summary>
        private void ManualRefreshPreview()
        {
            IImageSource src = Source;
            // Only video mode has a frame to grab; in audio mode the last frame stays.
            if (src == null || !bVideoMode)
                return;
            ImageParameters param = new ImageParameters();
            param.Position = GetPosInClip(Position);
            GrabImage grab = new GrabImage();
            ICacheRequest request = src.GetImage(grab, param, ThumbnailRequestOptions.Cache, null);
            // The frame is taken only if the cached request has already finished. Otherwise
            // PreviewFrame keeps its old frame and no change is raised.
            if (request != null && request.State == CacheRequestState.Finished)
            {
                _previewFrame = grab._bitmapSource;
                OnPropertyChanged("PreviewFrame");
            }
        }

        private void SetPlayerPosToDependant(MTime pos)
        {
            // Pushes the player position to the markers, the effect and property editors, and the
            // channel mixer, so all follow the playhead.
            _Markers.PlayerPos = pos;
            if (EffectEditor != null)
                EffectEditor.CurrentPos = pos;
            if (PropertyEditor != null)
                PropertyEditor.CurrentPos = pos;
            if (ChannelMixer != null)
                ChannelMixer.CurrentPos = pos;
        }

        /// <summary>
        /// A position of the player as time in the clip's source.
        /// </summary>
        private MTime GetPosInClip(MTime pos)
        {
            // The player position is taken as source time as it stands.
            return pos;
        }

        /// <summary>
        /// A position of the player relative to the start of the clip's media.
        /// </summary>
        private MTime GetPosInClipRel(MTime pos)
        {
            // For example, StartPos 10 s and pos 12 s give 2 s; an unassigned position passes
            // through unassigned.
            if (pos.IsUnassigned)
                return pos;
            return pos - StartPos;
        }

        /// <summary>
        /// Reads the media range of the source and, for a clip, its in and out points.
        /// </summary>
        private void UpdateRange(bool init)
        {
            if (Source == null)
                return;
            // The full media range of the source becomes the editor's start and end.
            StartPos = Source.GetMediaStart();
            EndPos = Source.GetMediaEnd();
            IBaseClip clip = _iClip;
            if (_document != null)
            {
                // The document's current snapshot of the same object replaces the stored clip when
                // it is an IBaseClip. When _iClip is null, the Source's id is looked up instead.
                IObjectSnapshot current = _document.GetObject(_iClip == null ? Source.ObjectId : _iClip.ObjectId);
                if (current != null && current.As<IBaseClip>() != null)
                    clip = current.As<IBaseClip>();
            }
            // Marks are taken from the clip's in and out points on every later read and for clips
            // in a track. On the first read, a clip outside a track keeps the transport's marks.
            if (M_Transport != null && clip != null && (!init || _ParentTrack != null))
            {
                M_Transport.MarkIn = clip.ClipIn;
                M_Transport.MarkOut = clip.ClipOut;
            }
            OnPropertyChanged("HasFadeIn");
            OnPropertyChanged("HasFadeOut");
        }

        public void UpdateScenes()
        {
            ISceneList scenes = Source == null ? null : ((IQueryInterface)Source).As<ISceneList>();
            // A source without a scene list leaves the list empty.
            if (scenes == null)
            {
                _Scenes.ClearScenes();
                return;
            }
            _Scenes.IsHidingScenes = scenes.HiddenScenesEnabled;
            _Scenes.UpdateScenes(scenes.Scenes);
        }

        private void UpdateMarkers()
        {
            if (Source == null)
                return;
            // The frame rate is set before the list is refilled from the source.
            _Markers.FrameRate = FrameRate;
            MarkersCommandsHandler.UpdateList(Source, _Markers);
        }

        public void AddMarker()
        {
            if (Source == null)
                return;
            // The counter is used and then incremented. For example, with NextInsertMarkerIdx 3
            // the title ends in 3 and the next marker gets 4.
            string title = StringTranslator.GetString("MECNS.MarkerTitle") + (_Markers.NextInsertMarkerIdx++).ToString();
            // The marker starts at the playhead with zero duration and the current marker colour.
            MarkersCommandsHandler.AddMarker(CommandSequence, Source, title, GetPosInClip(Position), new MTime(0.0), _Markers.Properties.CurrentMarkerColorIdx);
        }

        public void DeleteMarker()
        {
            // The list picks the marker under the playhead; removal from the source goes out as a
            // command through OnMarkerDelete.
            _Markers.DeleteMarkerUnderPlayhead();
        }

        private void OnMarkerDelete(int index)
        {
            MarkersCommandsHandler.DeleteMarker(CommandSequence, Source, index);
        }

        private void OnMarkerModify(int index, string title, MTime position, MTime duration, string comment, int color, bool commit)
        {
            // Position and duration are aligned to the frame length before the command is built.
            MarkersCommandsHandler.ModifyMarker(CommandSequence, Source, _Markers[index], title,
                position.Align(VideoFormat.FrameLength), duration.Align(VideoFormat.FrameLength), comment, color, commit);
        }

        /// <summary>
        /// Starts a new scene of the source at the player position.
        /// </summary>
        public void SplitScene()
        {
            // Follows the command pattern used throughout: create the command from the registry,
            // fill it, and run it only if CanDo and the context lock both succeed. If any step
            // fails, nothing is done.
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null || Source == null)
                return;
            ISceneAddCommand cmd = registry.CreateCommand<ISceneAddCommand>();
            if (cmd == null)
                return;
            cmd.MediaClipCollectionId = Source.ObjectId;
            cmd.SceneStart = GetPosInClip(Position);
            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
                DoCommandExecute(cmd);
        }

        /// <summary>
        /// Shows or hides the scenes that are marked hidden.
        /// </summary>
        public void ToggleHidingScenes()
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null || Source == null)
                return;
            IToggleHiddenClipScenesCommand cmd = registry.CreateCommand<IToggleHiddenClipScenesCommand>();
            if (cmd == null)
                return;
            cmd.SourceId = Source.ObjectId;
            // Asks for the opposite of the list's current hiding state.
            cmd.HideScenes = !_Scenes.IsHidingScenes;
            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
                DoCommandExecute(cmd);
        }

        /// <summary>
        /// Hides again the scenes that were hidden and shown for a while.
        /// </summary>
        public void RehideScenes()
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null || Source == null)
                return;
            // Walks a copy of the scene list, which can therefore change while commands run. If a
            // command cannot be created, the remaining scenes are not rehidden.
            foreach (ScenesListItem item in new List<ScenesListItem>(_Scenes))
            {
                if (!item.IsRehide)
                    continue;
                ISceneHideCommand cmd = registry.CreateCommand<ISceneHideCommand>();
                if (cmd == null)
                    return;
                cmd.MediaClipCollectionId = Source.ObjectId;
                // Each scene is identified by its original start time.
                cmd.SceneStart = item.OrigStartTime;
                cmd.Hide = true;
                if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
                    DoCommandExecute(cmd);
            }
        }

        public void ToggleScenes()
        {
            ShowScenes = !ShowScenes;
        }

        /// <summary>
        /// The fade-in of the clip becomes as long as the new start of the timeline item.
        /// </summary>
        public void UpdateFadeIn(MTime newStart, bool simulate)
        {
            if (_ParentTrack == null)
                return;
            uint idx = GetCurrentClipIndex();
            // The current fade-in length is RecFadeIn minus RecIn. For example, RecIn 10 s and
            // RecFadeIn 12 s give 2 s; a newStart of 3 s then shifts the fade by 1 s.
            MTime current = _ParentTrack.GetRecFadeIn(idx) - _ParentTrack.GetRecIn(idx);
            AdjustFade(true, newStart - current, simulate);
        }

        /// <summary>
        /// The fade-out of the clip becomes what the new duration of the timeline item leaves of
        /// the clip.
        /// </summary>
        public void UpdateFadeOut(MTime newDuration, bool simulate)
        {
            if (_ParentTrack == null)
                return;
            uint idx = GetCurrentClipIndex();
            // The current fade-out length is RecIn plus duration minus RecFadeOut. For example, 10
            // + 20 − 25 gives 5 s. With Duration 20 s and newDuration 14 s the target is 6 s, so
            // the shift is 1 s.
            MTime current = _ParentTrack.GetRecIn(idx) + _ParentTrack.GetDuration(idx) - _ParentTrack.GetRecFadeOut(idx);
            AdjustFade(false, (Duration - newDuration) - current, simulate);
        }

        private void AdjustFade(bool fadeIn, MTime shift, bool simulate)
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null || _ParentSequence == null)
                return;
            Braveren.TaltaNia.Commands.Sequence.ISequenceAdjustFadeCommand cmd = registry.CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceAdjustFadeCommand>();
            if (cmd == null)
                return;
            cmd.Shift = shift;
            cmd.TrackIndex = GetCurrentTrackIndex();
            cmd.ClipIndex = GetCurrentClipIndex();
            // UsePosition false makes the command apply Shift; TransIn picks the fade-in over the
            // fade-out.
            cmd.UsePosition = false;
            cmd.TransIn = fadeIn;
            cmd.SetSequence(_ParentSequence.ObjectId);
            // Simulate goes to both the command and its execution, so a simulated adjustment is
            // executed as a simulation.
            cmd.Simulate = simulate;
            if (cmd.CanDo() && CommandSequence.TryLockContext(cmd))
                DoCommandExecute(cmd, simulate);
        }

        /// <summary>
        /// True while the snapshot crop frame is laid over the player: the view builds the frame
        /// when it turns on and takes it down when it turns off.
        /// </summary>
        public bool IsPreparingSnapshot
        {
            get { return _isPreparingSnapshot; }
            set
            {
                if (_isPreparingSnapshot != value)
                {
                    _isPreparingSnapshot = value;
                    OnPropertyChanged("IsPreparingSnapshot");
                }
            }
        }

        /// <summary>
        /// Saves the frame at the player position, cut to rect (fractions of the frame, lower left
        /// origin), into the importer's snapshot folder and imports the file into the library.
        /// </summary>
        public void MakeSnapshot(Rect rect)
        {
            IImporterControlPanelModel importer = PublicInterface.Get<IImporterControlPanelModel>();
            IImageEncodingService encoder = PublicInterface.Get<IImageEncodingService>();
            // All services, a snapshot folder and a source are needed; if any is missing, nothing
            // happens.
            if (importer == null || encoder == null || string.IsNullOrEmpty(importer.SnapshotPath) || Source == null)
                return;
            // A fresh grab is tried first. If it does not finish at once, the last frame grabbed,
            // or none, is used.
            ManualRefreshPreview();
            BitmapSource frame = _previewFrame;
            if (frame == null)
                return;
            // The rect counts from the bottom edge; the bitmap's rows from the top.
            int x = (int)Math.Round(rect.X * frame.PixelWidth);
            // For example, with rect.Y 0.1, height 0.5 and 1000 pixel rows, y = (1 − 0.1 − 0.5) ×
            // 1000 = 400, counted from the top row.
            int y = (int)Math.Round((1.0 - rect.Y - rect.Height) * frame.PixelHeight);
            // Width is clipped to what lies right of x. For example, with x 1500 in a 1920-pixel
            // frame and a rect 0.5 wide, w becomes 420.
            int w = Math.Min((int)Math.Round(rect.Width * frame.PixelWidth), frame.PixelWidth - x);
            int h = Math.Min((int)Math.Round(rect.Height * frame.PixelHeight), frame.PixelHeight - Math.Max(0, y));
            // An empty rect, or one lying off the frame, returns without saving.
            if (w <= 0 || h <= 0)
                return;
            BitmapSource cropped = new CroppedBitmap(frame, new Int32Rect(x, Math.Max(0, y), w, h));

            // Stereoscopic video is saved in the importer's 3D snapshot format; all other video
            // uses its plain format.
            string format = VideoFormat != null && VideoFormat.StereoscopicType != StereoscopicType.None ? importer.Snapshot3DFormat : importer.SnapshotFormat;
            Directory.CreateDirectory(importer.SnapshotPath);
            // The file is named from the source name without its extension, an underscore, the
            // default snapshot name and the format. For example, beach.mp4, Snapshot and png give
            // beach_Snapshot.png before autonaming.
            string fileName = FileUtil.AutonameFile(Path.Combine(importer.SnapshotPath,
                Path.GetFileNameWithoutExtension(Source.Name) + "_" + importer.SnapshotFileDefaultName + "." + format));

            System.Drawing.Bitmap bitmap;
            // The cropped frame is encoded as BMP into memory so it can be read as a
            // System.Drawing bitmap for the encoding service.
            using (MemoryStream stream = new MemoryStream())
            {
                BitmapEncoder bmp = new BmpBitmapEncoder();
                bmp.Frames.Add(BitmapFrame.Create(cropped));
                bmp.Save(stream);
                bitmap = new System.Drawing.Bitmap(stream);
            }
            // If saving fails, nothing is imported.
            if (!encoder.SaveImage(bitmap, fileName))
                return;

            IMediaImportAccess importAccess = PublicInterface.Get<IMediaImportAccess>();
            if (importAccess == null)
                return;
            // The job is a single-file job whose file goes into the latest import collection.
            MediaImportJobSummary job = new MediaImportJobSummary();
            job.TotalFileCount = 1;
            job.AddToLatestImportCollection = true;
            importAccess.BeginJob(job);
            importAccess.PrepareFileImport(fileName, null);
            try
            {
                importAccess.ImportFile(null);
            }
            catch (MediaImportException)
            {
                // A failed import leaves the saved file where it is.
            }
            // EndJob closes the job even when ImportFile has thrown a MediaImportException.
            importAccess.EndJob(false, null, false);
        }

        /// <summary>
        /// Reads the waveform of the source again, e.g. after another audio stream was chosen.
        /// </summary>
        public void RefreshWaveform()
        {
            // A source without audio clears the waveform instead of reading one.
            if (Source == null || !HasAudio)
            {
                WavData = null;
                return;
            }
            GetWaveData((IWavform)Source);
        }

        /// <summary>
        /// An effect of none of this clip's collections: its change is not the editor's.
        /// </summary>
        private bool IsCheckAllEffectCollection(IEffect effect)
        {
            // The channel mixer's effect counts as part of the clip too, even though it is matched
            // by id outside the collections.
            return GetAllEffectCollectionEffect(effect) == null && (ChannelMixer == null || ChannelMixer.TheEffect == null || ChannelMixer.TheEffect.ObjectId != effect.ObjectId);
        }

        /// <summary>
        /// The effect as this clip's collections hold it, or null.
        /// </summary>
        private IEffect GetAllEffectCollectionEffect(IEffect effect)
        {
            // Searches corrections, property overrides, source effects and then effects, skipping
            // missing collections; the first match by ObjectId is returned.
            foreach (IEffectCollection col in new IEffectCollection[] { Corrections, PropertyOverrides, SourceEffects, Effects })
            {
                if (col == null)
                    continue;
                for (int i = 0; i < col.Count; i++)
                {
                    if (col[i] != null && col[i].ObjectId == effect.ObjectId)
                        return col[i];
                }
            }
            return null;
        }

        private void UpdateEffectCollectionsID()
        {
            // Records the current collection ids, or null for a missing collection.
            LastKnownCorrectionsID = Corrections == null ? null : Corrections.ObjectId;
            LastKnownSourceEffectsID = SourceEffects == null ? null : SourceEffects.ObjectId;
            LastKnownEffectsID = Effects == null ? null : Effects.ObjectId;
        }

        private void InitChannelMixer()
        {
            // Runs once per clip. The old effect is cleared first, and the mixer is marked
            // initialized only when the clip has audio, so a clip without audio is tried again on
            // each call.
            if (ChannelMixer != null && !_ChannelMixerInitialized)
            {
                ChannelMixer.TheEffect = null;
                if (HasAudio)
                {
                    UpdateChannelMixerEffect();
                    _ChannelMixerInitialized = true;
                }
            }
        }

        private void UpdateChannelMixerEffect()
        {
            // Nothing is done when an effect is already attached, the clip has no audio, or there
            // are no corrections.
            if (ChannelMixer == null || ChannelMixer.TheEffect != null || !HasAudio || Corrections == null)
                return;
            ChannelMixer.AllowKeyframes = EffectModelKeyframeMode.Optional;
            ChannelMixer.ExtendedParameters = false;
            ChannelMixer.Duration = Duration;
            int index = m_effects.GetIndex_Correction(SourceCategories.AV, channelMixerID);
            // An index outside the corrections leaves TheEffect null; the change notifications are
            // raised either way.
            if (index >= 0 && index < Corrections.Count)
            {
                ChannelMixer.TheEffect = Corrections[index];
                ChannelMixer.IsVirtual = false;
            }
            OnPropertyChanged("ChannelMixer");
            OnPropertyChanged("AudioLevelValueProperty");
        }

        /// <summary>
        /// Plays the clip in the solo mode chosen, and tells the preview-mode combo.
        /// </summary>
        private void UpdateSoloMode()
        {
            IPlayer player = M_BaseCE == null ? null : M_BaseCE.Player;
            // The source's id is passed as both solo arguments; the mode is applied only when a
            // player and a source exist.
            if (player != null && Source != null)
                player.SetSolo(Source.ObjectId, Source.ObjectId, _SoloMode);
            OnPropertyChanged("SoloMode");
        }

        private void UpdateVideoCorrectionsCommands()
        {
            // These only raise change notifications, so bound commands and views read the
            // corrections state again.
            OnPropertyChanged("CorrectionsActive");
            OnPropertyChanged("FxCorrections");
        }

        private void UpdateAudioCorrectionsCommands()
        {
            OnPropertyChanged("ChannelMixer");
            OnPropertyChanged("AudioLevelValueProperty");
        }
    }
}
