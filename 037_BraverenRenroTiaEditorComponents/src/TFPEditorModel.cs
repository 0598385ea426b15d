/*
 * Drives a trim monitor with a left and a right preview, each backed by its own preview model. The
 * constructor makes the left preview the "timeline" preview, so most read-only state comes from
 * it, while settings are written to both previews. SetDocument or SetClip attaches a document and
 * players, and Activate supplies the sequence. After that, every document change is passed to the
 * UI thread and Update runs. One of two paths follows. Either both previews seek to frames around
 * the selected clip or rolling edit point, or, when the sequence's DragRect34Point is enabled,
 * four native MultiPlayer handles or picture files are loaded and copied into bitmaps on each WPF
 * render pass.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Property-change notifications from both nested preview models are re-raised under the same
    /// name. Consumers can therefore bind to this model alone and still see changes in either
    /// preview.
    /// </summary>
    public class TFPEditorModel : Braveren.AppFramework.WPF.Model, ITFPEditorModel
    {
        #region Variables

        /// <summary>
        /// _timelinePreviewModel is not a third instance. It points at one of the two side
        /// previews, and the constructor sets it to the left one. Getters such as Player, Clip and
        /// Duration read through it.
        /// </summary>
        private ITrimPreviewModel 
            _leftPreviewModel,
            _rightPreviewModel,
            _timelinePreviewModel;

        /// <summary>
        /// The trim transport model is created once in the constructor. It receives both preview
        /// players whenever a document or clip is set, loses them in Unload, and is shut down and
        /// nulled in Shutdown.
        /// </summary>
        private ITrimEditorTransportModel      _trimEditorTransportModel;

        /// <summary>
        /// _isDualMode is only stored and announced. _isSoloMode picks the solo context that
        /// UpdateSoloState pushes to both players.
        /// </summary>
        private bool                           _isDualMode;
        private bool                           _isSoloMode;

        /// <summary>
        /// _clip is written by SetClip, but the public Clip property reads the timeline preview
        /// instead of this field.
        /// </summary>
        private IBaseClip                      _clip;
        private IDocument                      _document;
        private ISequence                      _sequence;
        /// <summary>
        /// _referenceDocVersion is the baseline version handed to ISequence.GetTrimmedAmounts. Trim
        /// amounts are therefore measured against the document version captured at Activate.
        /// </summary>
        private UInt32                         _referenceDocVersion;
        /// <summary>
        /// Document change events are handled only while this dispatcher is set. Unload clears it,
        /// so changes that arrive afterwards are dropped.
        /// </summary>
        private System.Windows.Threading.Dispatcher _uiDispatcher;
        /// <summary>
        /// _isClosed is true while no document is attached. SwitchDocument keeps it in step with
        /// _document.
        /// </summary>
        private bool                           _isClosed;

        /// <summary>
        /// _trimMonitorPosition starts Unassigned. While it stays unassigned, Position falls
        /// through to the timeline preview's position.
        /// </summary>
        private MTime _trimMonitorPosition;
        private bool _isFocusedTrimPoint;
        private bool _showTrimModeFrame;
        /// <summary>
        /// _curTrackID is the track whose solo state is applied. Its setter re-applies solo to both
        /// players whenever the ID changes.
        /// </summary>
        private ID _curTrackID;

        #endregion

        public event ClipPropertyChangedEventHandler ClipPropertyChanged;

        public bool IsFloat
        {
            get { return false; }
        }

        public TFPEditorModel()
        {
            // The model starts closed. IsSoloMode and other setters therefore skip Update until a
            // document is attached, because Update needs _document and _sequence.
            IsClosed = true;

            // Each preview is assigned through its property setter, which subscribes the relay
            // handler. The preview is then registered as a nested model of the framework base
            // class.
            LeftPreviewModel = new TrimPreviewModel();
            AddNestedModel(LeftPreviewModel);

            RightPreviewModel = new TrimPreviewModel();
            AddNestedModel(RightPreviewModel);

            // The transport model must exist before TimelinePreviewModel is assigned below. That
            // setter calls UpdateTrimTransportModel, which calls SetPlayer on the transport model
            // whenever the left preview already has a player.
            _trimEditorTransportModel = new TFPEditorTransportModel();
            _trimEditorTransportModel.OnStartPlayback += OnTransportModelStartPlayback;
            _trimEditorTransportModel.PropertyChanged += OnTrimEditorTransportModelPropertyChanged;

            // Unassigned means "no trim monitor position". With this value, Position returns the
            // timeline preview's position.
            _trimMonitorPosition = MTime.Unassigned;

            // This choice fixes which preview answers every delegated getter (Player, IsPlaying,
            // Position, VideoFormat and so on). It also sets which player the transport model
            // drives during playback.
            TimelinePreviewModel = LeftPreviewModel;
            // _isSoloMode is already false here, so the setter sees no change and neither notifies
            // nor calls Update.
            IsSoloMode = false;

        }

        public override void Initialize(Braveren.AppFramework.WPF.MVCInfo info)
        {
            base.Initialize(info);
            // CompositionTarget.Rendering fires once per WPF frame and is a static event. This
            // instance stays referenced until Shutdown removes the handler, and the handler copies
            // decoded MultiPlayer samples into the image bitmaps.
            System.Windows.Media.CompositionTarget.Rendering += CompositionTarget_Rendering;
        }

        public void SetTrack(ISequence sequence, ITrack track, MTime firstSeekPos, VideoFormat videoFormat, bool display3D, bool isMaskObjectPreviewMode, bool isShowWholeObject, bool isMaskObjectSemiTransparent, bool forceNew)
        {
        }

        public void SetColorGradeClip(ITrack track, IBaseClip clip, VideoFormat videoFormat, MTime firstSeekPos, bool forceNew)
        {
        }

        public override bool Shutdown()
        {
            // Unload only runs when a document is attached, because it returns early once IsClosed
            // is true.
            if (!IsClosed)
            {
                Unload();
            }

            // The transport handler is detached before Shutdown and null, so late
            // PlaybackDisplayMode notifications cannot reach this model.
            _trimEditorTransportModel.PropertyChanged -= OnTrimEditorTransportModelPropertyChanged;
            _trimEditorTransportModel.Shutdown();
            _trimEditorTransportModel = null;

            // Setting the previews through their setters also unsubscribes
            // OnChildPreviewModelPropertyChanged from each old instance.
            LeftPreviewModel = null;
            RightPreviewModel = null;

            // ClosePlayer ignores an ID of 0, so slots that never opened a video are skipped.
            ClosePlayer(_leftImagePlayer);
            ClosePlayer(_rightImagePlayer);

            ClosePlayer(_leftTopImagePlayer);
            ClosePlayer(_rightTopImagePlayer);

            // Removing the static Rendering handler is what stops the per-frame copy and releases
            // the reference that the static event held.
            System.Windows.Media.CompositionTarget.Rendering -= CompositionTarget_Rendering;

            return base.Shutdown();
        }

        public string Description
        {
            get { return "TFPEditorModel"; }
        }

        //-----------------------------------------
        // Transport Model
        //----------------------------------------
        private bool OnTransportModelStartPlayback()
        {
            return true;
        }

        void OnTrimEditorTransportModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // IsHardwareModeActive is computed from the transport's PlaybackDisplayMode, so a
                // change there is reported as a change of IsHardwareModeActive.
                case "PlaybackDisplayMode":
                    OnPropertyChanged("IsHardwareModeActive");
                    break;
            }
        }


        private void UpdateTrimTransportModel()
        {
            // Nothing happens until the timeline preview has a player. Its playability is read
            // from the preview's own M_Transport, not from this model's trim transport.
            if (_timelinePreviewModel.Player != null)
            {
                // The trim transport is rebound to the timeline preview's player, using that
                // player's current position as the start point.
                _trimEditorTransportModel.SetPlayer(
                    _timelinePreviewModel.Player,
                    _timelinePreviewModel.M_Transport.IsPlayable,
                    _timelinePreviewModel.Position);

                // M_Transport returns the same object before and after. The notification tells
                // bindings that the player behind it may have changed.
                this.OnPropertyChanged("M_Transport");
                OnPropertyChanged("IsHardwareModeActive");
            }
        }

        private bool IsClosed
        {
            get { return _isClosed; }
            set { _isClosed = value; }
        }

        private ITrimPreviewModel TimelinePreviewModel
        {
            get { return _timelinePreviewModel; }
            set
            {
                // The comparison is by reference, so re-assigning the same preview does not rebind
                // the transport or raise M_Player.
                if (_timelinePreviewModel != value)
                {
                    _timelinePreviewModel = value;
                    UpdateTrimTransportModel();
                    OnPropertyChanged("M_Player");
                }
            }
        }

        //-----------------------------------------
        // IMediaPlayerModel
        //
        // mostly handled differently by different models
        //-----------------------------------------
        public bool IsSoloMode
        {
            get { return _isSoloMode; }
            set
            {
                if (_isSoloMode != value)
                {
                    _isSoloMode = value;
                    OnPropertyChanged("IsSoloMode");

                    // With no document attached, only the flag and its notification change.
                    // Activate later calls UpdateSoloState, which applies the stored value.
                    if (!IsClosed)
                    {
                        Update();
                        UpdateSoloState();
                    }
                }
            }
        }

        public ITrimPreviewModel LeftPreviewModel
        {
            get { return _leftPreviewModel; }
            private set
            {
                // The relay handler moves from the old preview to the new one. A replaced preview
                // therefore stops feeding notifications into this model.
                if (_leftPreviewModel != null)
                {
                    _leftPreviewModel.PropertyChanged -= OnChildPreviewModelPropertyChanged;
                }

                _leftPreviewModel = value;

                if (_leftPreviewModel != null)
                {
                    _leftPreviewModel.PropertyChanged += OnChildPreviewModelPropertyChanged;
                }

                // This notification is raised even when the same instance is assigned again,
                // because the setter has no equality check.
                OnPropertyChanged("LeftPreviewModel");
            }
        }

        public ITrimPreviewModel RightPreviewModel
        {
            get { return _rightPreviewModel; }
            private set
            {
                // The right preview setter matches the left one. Both previews share the same
                // relay handler, so a property that changes in both previews is re-raised twice
                // under the same name.
                if (_rightPreviewModel != null)
                {
                    _rightPreviewModel.PropertyChanged -= OnChildPreviewModelPropertyChanged;
                }

                _rightPreviewModel = value;

                if (_rightPreviewModel != null)
                {
                    _rightPreviewModel.PropertyChanged += OnChildPreviewModelPropertyChanged;
                }

                OnPropertyChanged("RightPreviewModel");
            }
        }

        void OnLeftPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Notifications from senders that are not IPlayer are ignored.
            IPlayer player = sender as IPlayer;
            if (player == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "IsSeeking":
                    // When the left player finishes seeking, the still-image mode for the left
                    // side is switched off. From then on the render handler stops copying left
                    // MultiPlayer samples.
                    if (!player.IsSeeking)
                    {
                        IsShowLeftImage = false;
                    }
                    break;
            }
        }

        void OnRightPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IPlayer player = sender as IPlayer;
            if (player == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "IsSeeking":
                    // The right-side equivalent switches IsShowRightImage off once the right
                    // player reports that seeking has ended.
                    if (!player.IsSeeking)
                    {
                        IsShowRightImage = false;
                    }
                    break;
            }
        }

        void OnChildPreviewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every preview property change is re-raised unchanged, so a binding on this model
            // sees the nested name, such as Position or IsPlaying.
            OnPropertyChanged(e.PropertyName);
        }

        //-----------------------------------------
        // IPreviewMediaPlayerModel
        //-----------------------------------------
        public void Activate(ISequence sequence, UInt32 referenceDocVersion)
        {
            // ClearImage closes all four native players and forgets the cached file and picture
            // names. The first refresh after activation therefore reopens its files instead of
            // reusing a stale player.
            ClearImage();

            _sequence = sequence;
            _referenceDocVersion = referenceDocVersion;

            // Both preview models must already hold a player here, because Player is dereferenced
            // without a null check. SetSeekMonitorCore below relies on the same thing.
            LeftPreviewModel.Player.FakeOverhang = new MTime(1.0);
            RightPreviewModel.Player.FakeOverhang = new MTime(1.0);

            SetSeekMonitorCore();

            // Without a document, all format and seek work is skipped. Solo state and the
            // transport binding are still refreshed at the end.
            if (_document != null)
            {
                UpdateVideoFormat();

                // The still-image path is taken when DragRect34Point is enabled and
                // IsMultiPlayerNotSupportedVideo returns false. Otherwise the previews seek on the
                // timeline.
                if (_sequence.DragRect34Point.Enable && !IsMultiPlayerNotSupportedVideo())
                {
                    // Both image flags are set before RefreshImage, so the render handler starts
                    // copying samples from the players that RefreshImage opens.
                    IsShowLeftImage = true;
                    IsShowRightImage = true;
                    RefreshImage();
                }
                else
                {
                    // Turning the flags off makes LeftImage and RightImage stop receiving
                    // render-loop copies. The previews then show their players' seek results.
                    IsShowLeftImage = false;
                    IsShowRightImage = false;

                    // In Rolling mode the two sides straddle the current position by one frame.
                    // For example, Position 10.00 with a frame length of 0.04 gives a left seek of
                    // 10.00 and a right seek of 10.04.
                    if (TimelineEditTool == TimelineEditTools.Rolling)
                    {
                        LeftPreviewModel.Seek(Position);
                        RightPreviewModel.Seek(Position + VideoFormat.FrameLength);
                    }

                    // Tracks are scanned in index order, and only the first selected clip on the
                    // first track that has one is used. isHit lets the outer loop stop once the
                    // inner loop has broken out.
                    uint trackCount = _sequence.GetTrackCount();
                    for (uint i = 0; i < trackCount; i++)
                    {
                        ITrack track = _sequence.GetTrack(i);
                        uint clipCount = track.GetClipCount();
                        bool isHit = false;

                        for (uint j = 0; j < clipCount; j++)
                        {
                            if (track.IsSelected(j))
                            {
                                isHit = true;
                                // GetClipTime index 0 is the clip's start on the timeline and
                                // index 1 its end.
                                MTime startTime = (MTime)track.GetClipTime(j, 0);
                                // endTime is the start of the clip's last frame. A clip spanning
                                // 5.00 to 8.00 with a frame length of 0.04 gives 7.96.
                                MTime endTime = (MTime)track.GetClipTime(j, 1) - VideoFormat.FrameLength;
                                // In Trim mode the previews show the frames just outside the clip,
                                // the one before its start on the left and the one after its end
                                // on the right.
                                if (TimelineEditTool == TimelineEditTools.Trim)
                                {
                                    // If stepping back one frame would go below zero, the left
                                    // preview stays on the clip's first frame. A start of 0.02
                                    // with frame length 0.04 seeks to 0.02, while a start of 5.00
                                    // seeks to 4.96.
                                    if (startTime - VideoFormat.FrameLength < 0)
                                    {
                                        LeftPreviewModel.Seek(startTime);
                                    }
                                    else
                                    {
                                        LeftPreviewModel.Seek(startTime - VideoFormat.FrameLength);
                                    }

                                    // endTime plus one frame is the clip's end boundary, for
                                    // example 7.96 + 0.04 = 8.00.
                                    RightPreviewModel.Seek(endTime + VideoFormat.FrameLength);
                                    // The top images show the selected clip's own first and last
                                    // source frames, beside the outside frames above.
                                    RefreshTopImageForSlideMode(j, track);
                                    break;
                                }
                                else
                                {
                                    // Outside Trim, the previews show the clip's first and last
                                    // frames. In Rolling mode these seeks replace the
                                    // position-based seeks above whenever a selected clip exists.
                                    LeftPreviewModel.Seek(startTime);
                                    RightPreviewModel.Seek(endTime);

                                    // The slip variant fills the top images with the neighbouring
                                    // clips' frames at the edit points, or with a new bitmap when
                                    // no neighbour abuts.
                                    RefreshTopImageForSlipMode(j, track);
                                    break;
                                }
                            }
                        }

                        if (isHit)
                        {
                            break;
                        }
                    }
                }
            }

            // Solo state and transport binding are refreshed on every activation, including one
            // without a document.
            UpdateSoloState();
            UpdateTrimTransportModel();
        }

        public System.Windows.Threading.Dispatcher UIDispatcher
        {
            // OnDocumentChanged queues work only when this dispatcher is non-null, so callers must
            // set it before changes are expected.
            get { return _uiDispatcher; }
            set { _uiDispatcher = value; }
        }

        public IEditorCanvasContentControlModel ContentControlModel
        {
            // This model has no canvas content control and returns null.
            get { return null; }
        }

        //-----------------------------------------
        // ISourceEditorModel
        //-----------------------------------------
        public bool IsClipDirty
        {
            // The getter reads the timeline preview while the setter writes both previews. Many
            // properties below follow this pattern, so a value set here is read back from the left
            // preview.
            get { return TimelinePreviewModel.IsClipDirty; }
            set
            {
                // Both sides get the same flag so that either preview can answer IsClipDirty.
                LeftPreviewModel.IsClipDirty = value;
                RightPreviewModel.IsClipDirty = value;
                OnPropertyChanged("IsClipDirty");
            }
        }

        public bool IsTrimMode
        {
            get { return LeftPreviewModel.IsTrimMode; }
            set
            {
                // Change detection uses the left preview's flag, so a right preview that differs
                // is not resynchronised when the requested value equals the left one.
                if (this.IsTrimMode != value)
                {
                    LeftPreviewModel.IsTrimMode = value;
                    RightPreviewModel.IsTrimMode = value;
                    // The trim transport is also switched, keeping its trim behaviour consistent
                    // with both previews.
                    this.M_Transport.IsTrimMode = value;
                    OnPropertyChanged("IsTrimMode");
                }
            }
        }

        public bool IsFocusedTrimPoint
        {
            get { return _isFocusedTrimPoint; }
            set
            {
                if (_isFocusedTrimPoint != value)
                {
                    _isFocusedTrimPoint = value;
                    OnPropertyChanged("IsFocusedTrimPoint");
                }
            }
        }

        public bool ShowTrimModeFrame
        {
            get { return _showTrimModeFrame; }
            set
            {
                if (_showTrimModeFrame != value)
                {
                    _showTrimModeFrame = value;
                    OnPropertyChanged("ShowTrimModeFrame");
                }
            }
        }

        public bool IsVideo
        {
            get { return TimelinePreviewModel.IsVideo; }
        }

        public bool HasAudio
        {
            get { return TimelinePreviewModel.HasAudio; }
        }

        public bool VideoMode
        {
            get { return TimelinePreviewModel.VideoMode; }
            set
            {
                // The left and right previews always receive the same VideoMode value, and the
                // getter reports the left one.
                LeftPreviewModel.VideoMode = value;
                RightPreviewModel.VideoMode = value;
                OnPropertyChanged("VideoMode");
            }
        }

        public bool IsDualMode
        {
            get { return _isDualMode; }
            set
            {
                if (_isDualMode != value)
                {
                    // IsDualMode is stored and announced only. Nothing else in this model reads
                    // it.
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                }
            }
        }

        public IPlayer Player
        {
            // With the constructor's setup, this returns the left preview's player, and it is the
            // player the transport is bound to.
            get { return TimelinePreviewModel.Player; }
        }

        public IBaseClip Clip
        {
            get { return TimelinePreviewModel.Clip; }
        }

        public double WantSeekPosition
        {
            get { return TimelinePreviewModel.WantSeekPosition; }
        }

        public bool EnableMarkInOut
        {
            // EnableMarkInOut is write-only. The value goes to both previews and to the trim
            // transport, so marks behave alike on all three.
            set
            {
                LeftPreviewModel.EnableMarkInOut = value;
                RightPreviewModel.EnableMarkInOut = value;
                this.M_Transport.EnableMarkInOut = value;
                OnPropertyChanged("EnableMarkInOut");
            }
        }

        public bool EnableWavePreviewScrubZoom
        {
            get { return TimelinePreviewModel.EnableWavePreviewScrubZoom; }
            set
            {
                LeftPreviewModel.EnableWavePreviewScrubZoom = value;
                RightPreviewModel.EnableWavePreviewScrubZoom = value;
                OnPropertyChanged("EnableWavePreviewScrubZoom");
            }
        }

        public ExecuteJumpDelegate OnExecuteJump
        {
            // The same jump delegate is installed on both previews and the transport, so a jump
            // started from any of them goes to one handler.
            set
            {
                LeftPreviewModel.OnExecuteJump = value;
                RightPreviewModel.OnExecuteJump = value;
                this.M_Transport.OnExecuteJump = value;
            }
        }

        public event TransPortGetStartEndEventHandler GetStartEnd
        {
            // Subscribers are attached to the preview instances present at the time of adding,
            // plus the trim transport. Removal needs the same delegate to detach from all three.
            add
            {
                LeftPreviewModel.GetStartEnd += value;
                RightPreviewModel.GetStartEnd += value;
                M_Transport.GetStartEnd += value;
            }
            remove
            {
                LeftPreviewModel.GetStartEnd -= value;
                RightPreviewModel.GetStartEnd -= value;
                M_Transport.GetStartEnd -= value;
            }
        }

        public PlaybackQuality PlaybackQualityMode
        {
            get { return TimelinePreviewModel.PlaybackQualityMode; }
            set
            {
                LeftPreviewModel.PlaybackQualityMode = value;
                RightPreviewModel.PlaybackQualityMode = value;
                OnPropertyChanged("PlaybackQualityMode");
            }
        }

        public bool EnableDoubleClick
        {
            get { return TimelinePreviewModel.EnableDoubleClick; }
            set
            {
                LeftPreviewModel.EnableDoubleClick = value;
                RightPreviewModel.EnableDoubleClick = value;
                OnPropertyChanged("EnableDoubleClick");
            }
        }

        public VideoFormat VideoFormat
        {
            get { return TimelinePreviewModel.VideoFormat; }
            set
            {
                LeftPreviewModel.VideoFormat = value;
                RightPreviewModel.VideoFormat = value;
                M_Transport.VideoFormat = value;
                OnPropertyChanged("VideoFormat");
            }
        }

        public float[] Peaks
        {
            get { return TimelinePreviewModel.Peaks; }
        }

        public void SuspendClose()
        {
            // SuspendClose and Resume are forwarded to both previews, so both sides pause and
            // resume together.
            LeftPreviewModel.SuspendClose();
            RightPreviewModel.SuspendClose();
        }

        public void Suspend()
        {
        }

        public void Resume()
        {
            LeftPreviewModel.Resume();
            RightPreviewModel.Resume();
        }

        public void Unload()
        {
            // A second Unload, or one made before any document is set, does nothing.
            if (IsClosed)
            {
                return;
            }

            // The previews are unloaded before the transport drops its players, so the transport
            // is not left pointing at players of an unloaded preview.
            LeftPreviewModel.Unload();
            RightPreviewModel.Unload();
            // The transport loses both nested players, and it gets them back through the next
            // SetDocument or SetClip.
            _trimEditorTransportModel.SetNestedPlayers(null, null);

            // Detaching the document unsubscribes its Changed event and sets IsClosed to true.
            SwitchDocument(null);

            // Clearing the dispatcher and the sequence makes OnDocumentChanged and Update return
            // early until the model is set up again.
            _uiDispatcher = null;
            _sequence = null;
        }

        public void SetPlayerStart(MTime startPos)
        {
            // Start and end bounds are applied to both previews so they share one playable range.
            LeftPreviewModel.SetPlayerStart(startPos);
            RightPreviewModel.SetPlayerStart(startPos);
        }

        public void SetPlayerEnd(MTime endPos)
        {
            LeftPreviewModel.SetPlayerEnd(endPos);
            RightPreviewModel.SetPlayerEnd(endPos);
        }

        private void SeekCore(MTime position, Int32 seekId, bool bFirstSeek)
        {
        }

        public void Seek(MTime position)
        {
        }

        public void Seek(MTime position, Int32 seekId, bool bFirstSeek)
        {
        }

        private void SetSeekMonitorCore()
        {
            // Both players monitor timeline seeks. Activate calls this before any of its seeks.
            LeftPreviewModel.Player.SeekMonitor = eSeekMonitor.Timeline;
            RightPreviewModel.Player.SeekMonitor = eSeekMonitor.Timeline;
        }

        public void SetSeekMonitor(eSeekMonitor seekMonitor = eSeekMonitor.Timeline)
        {
        }

        public void SetSimulateMode(eSimulateMode simulateMode)
        {
            // The simulate mode is applied to both previews.
            LeftPreviewModel.SetSimulateMode(simulateMode);
            RightPreviewModel.SetSimulateMode(simulateMode);
        }

        public IBasePlayerModel M_Player
        {
            // M_Player comes from the timeline preview and changes when TimelinePreviewModel is
            // reassigned, which raises M_Player.
            get { return TimelinePreviewModel.M_Player; }
        }

        public ITransportModel M_Transport
        {
            // M_Transport returns the trim transport created by this model, not the timeline
            // preview's own transport.
            get { return _trimEditorTransportModel; }
        }

        public void SetFile(string Filename)
        {
        }

        public void SetDocument(IDocument document)
        {
            // Each shorter overload fills in defaults and calls the next. They all end in the
            // five-argument form with customPlayerInfo null, bCloseDocument false and initialPos
            // Unassigned unless given.
            SetDocument(document, false);
        }
        
        public void SetDocument(IDocument document, object customPlayerInfo)
        {
            SetDocument(document, customPlayerInfo, false);
        }

        public void SetDocument(IDocument document, bool bCloseDocument)
        {
            SetDocument(document, null, bCloseDocument);
        }

        public void SetDocument(IDocument document, object customPlayerInfo, bool bCloseDocument)
        {
            SetDocument(document, customPlayerInfo, bCloseDocument, MTime.Unassigned);
        }

        public void SetDocument(IDocument document, object customPlayerInfo, bool bCloseDocument, MTime initialPos)
        {
            // A null document is treated as a request to unload.
            if (document == null)
            {
                Unload();
                return;
            }

            // The document is switched before the previews load it, so IsClosed is already false
            // and the Changed subscription is in place.
            SwitchDocument(document);

            // Both previews receive MTime.Unassigned as their start position. The initialPos
            // argument does not reach them.
            LeftPreviewModel.SetDocument(document, customPlayerInfo, bCloseDocument, MTime.Unassigned);
            RightPreviewModel.SetDocument(document, customPlayerInfo, bCloseDocument, MTime.Unassigned);

            // The transport is given both players only after both previews have been handed the
            // document.
            _trimEditorTransportModel.SetNestedPlayers(LeftPreviewModel.Player, RightPreviewModel.Player);
        }

        private void SwitchDocument(IDocument document)
        {
            // A new delegate instance is used to unsubscribe. C# delegate equality compares target
            // and method, so this removes the handler added earlier.
            if (_document != null)
            {
                _document.Changed -= new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
            }

            _document = document;

            // IsClosed mirrors whether a document is attached. SwitchDocument(null) therefore
            // marks the model closed.
            IsClosed = _document == null;

            if (_document != null)
            {
                // Subscribing after the assignment ensures that change events refer to the
                // document now stored in _document.
                _document.Changed += new EventHandler<DocumentChangedEventArgs>(OnDocumentChanged);
            }
        }

        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            // The current _document is queued, not the event sender, and the event is dropped when
            // no dispatcher is set, for example after Unload.
            if (UIDispatcher != null)
            {
                // Send is the highest dispatcher priority, so the refresh runs ahead of other
                // queued UI work.
                UIDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action<IDocument, DocumentChangedEventArgs>(OnDocumentChangedUIThread), _document, e);               
            }
        }

        private void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs e)
        {
            // A null argument is treated as Modified. Update then still runs if the document is
            // valid. The refresh comes before Update so Update reads the refreshed sequence.
            DocumentChangeType changeType = (e != null) ? e.ChangeType : DocumentChangeType.Modified;

            // if the doc is null or invalid then there is nothing to refresh
            if (Document == null || !Document.IsValid)
            {
                return;
            }

            // refresh the doc since it has changed
            Document.Refresh();

            // if the version changed then update
            if (changeType == DocumentChangeType.Modified || changeType == DocumentChangeType.ChildMoved)
            {
                Update();
            }
        }

        public void CloseDocument()
        {
            // Unlike Unload, this keeps _sequence and the dispatcher. Update stops anyway because
            // the document is gone.
            LeftPreviewModel.CloseDocument();
            RightPreviewModel.CloseDocument();
            // SwitchDocument(null) marks the model closed and unsubscribes the document's Changed
            // event.
            SwitchDocument(null);
        }

        private bool IsMultiPlayerNotSupportedVideo()
        {
            // _sequence must be non-null here. Callers reach this only after Activate or Update
            // has checked for it.
            UInt32 trackCount = _sequence.GetTrackCount();
            DragRect_34Point rect = _sequence.DragRect34Point;
            // An out-of-range DragRect34Point track or clip index counts as "not flagged", so the
            // caller may still take the still-image path.
            if (rect.TrackIndex >= trackCount)
            {
                return false;
            }

            ITrack track = _sequence.GetTrack(rect.TrackIndex);
            uint clipCount = track.GetClipCount();
            if (rect.ClipIndex >= clipCount)
            {
                return false;
            }

            // Clips without a DbFileRecord are also not flagged. Only file-backed clips are
            // checked.
            IBaseClip clip = track.GetClip(rect.ClipIndex);
            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return false;
            }
            Braveren.TaltaNia.AssetDb.DbFileRecord record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
            if (record == null)
            {
                return false;
            }

            // The Video type ID is looked up by name from the asset type registry on every call.
            var assetType = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
            if (record.AssetType != assetType.GetTypeIdByName("Video"))
            {
                return false;
            }

            // This returns true only when MultiPlayer.IsMultiPlayerSupported returns 0 for the
            // clip's file. Activate and Update then use the seek path instead of still images.
            return MultiPlayer.IsMultiPlayerSupported(record.FullPath) == 0;
        }

        /// <summary>
        /// Called when the document changes. It does nothing until a document is set and a
        /// sequence is activated.
        /// </summary>
        public void Update()
        {
            if (_document == null || _sequence == null)
            {
                return;
            }

            // The video format is refreshed first because every FrameLength step below reads it.
            UpdateVideoFormat();

            // Activate makes the same choice. On the seek path, UpdateModelPosition also covers
            // SmartTool and the sequence's last rolling hit.
            if (_sequence.DragRect34Point.Enable && !IsMultiPlayerNotSupportedVideo())
            {
                IsShowLeftImage = true;
                IsShowRightImage = true;
                RefreshImage();
            }
            else
            {
                // UpdateModelPosition returns after the first matching clip and leaves the
                // previews where they were if nothing matches.
                UpdateModelPosition();
            }
        }

        private void UpdateVideoFormat()
        {
            // Activate calls this only after storing the sequence. The null check still protects
            // direct calls from Update.
            if (_sequence == null)
            {
                return;
            }

            // The format is sampled at time zero of the sequence.
            MTime startTime = new MTime(0.0);
            VideoSourceInfo sInfo;
            ((IQueryInterface)_sequence).As<ISource>().GetVideoSourceInfo(startTime, out sInfo);
            // The VideoFormat setter copies the format to both previews and the trim transport,
            // which keeps FrameLength the same everywhere.
            VideoFormat = sInfo.VideoFormat;
        }

        private void UpdateSoloState()
        {
            // Solo mode restricts solo to the current track, and otherwise solo spans all tracks.
            SoloContextMode soloContextMode = IsSoloMode ? SoloContextMode.Track : SoloContextMode.All;
            // The same track ID is passed as both solo arguments, and both players get identical
            // settings. Each player must exist, as this runs from setters and Activate.
            LeftPreviewModel.Player.SetSolo(CurTrackID, CurTrackID, soloContextMode, true);
            RightPreviewModel.Player.SetSolo(CurTrackID, CurTrackID, soloContextMode, true);
        }

        private void UpdateModelPosition()
        {
            // The while loop acts as a breakable block. Each path ends in break or return, so it
            // runs at most once and a break falls through to the scan below.
            while (TimelineEditTool == TimelineEditTools.Rolling)
            {
                // The starting values of MaxValue and -1 fail the checks below if
                // Range_GetLastRolling leaves them unchanged.
                UInt32 hitTrackIndex = uint.MaxValue;
                UInt32 hitClipIndex = uint.MaxValue;
                Int32 hitRollingType = -1;
                // The sequence reports the track, clip and side of its most recent rolling hit
                // through the ref arguments.
                _sequence.Range_GetLastRolling(ref hitTrackIndex, ref hitClipIndex, ref hitRollingType);

                UInt32 trackCount = _sequence.GetTrackCount();
                // A missing or stale hit falls back to the position-based scan.
                if (hitTrackIndex >= trackCount)
                {
                    break;
                }

                ITrack track = _sequence.GetTrack(hitTrackIndex);
                if (track == null)
                {
                    break;
                }

                UInt32 clipCount = track.GetClipCount();
                // Only rolling types 0 and 1 are understood. Type 0 is the edit point before
                // hitClipIndex, and type 1 is the one after it.
                if (hitRollingType < 0 || hitRollingType > 1)
                {
                    break;
                }

                // Type 0 with hitClipIndex 3 gives the pair (2, 3), while type 1 gives (3, 4).
                // Type 0 with index 0 wraps the first index to uint.MaxValue, which the range
                // check rejects.
                UInt32 firstClipIndex = hitRollingType == 0 ? hitClipIndex - 1 : hitClipIndex;
                UInt32 secondClipIndex = hitRollingType == 0 ? hitClipIndex : hitClipIndex + 1;
                // Both clips of the pair must exist on the track.
                if (firstClipIndex >= clipCount || secondClipIndex >= clipCount)
                {
                    break;
                }

                // The pair must abut within one frame. For example, a first clip ending at 10.00
                // and a second starting at 10.02 with frame length 0.04 leave a gap of 0.02 and
                // pass.
                if ((MTime)(track.GetClipTime(secondClipIndex, 0) - track.GetClipTime(firstClipIndex, 1)) >= this.VideoFormat.FrameLength)
                {
                    break;
                }

                // Setting CurTrackID also re-applies the solo state to that track. The rolling
                // fields record which edit point the previews now show.
                CurTrackID = (track as IObjectSnapshot).ObjectId;
                CurRollingTrackIndex = hitTrackIndex; CurRollingClipIndex = hitClipIndex;
                CurRollingType = hitRollingType;
                // The left side seeks to the first clip's end boundary and the right side to one
                // frame after the second clip's start. Ends of 10.00 and 10.02 give 10.00 and
                // 10.06.
                MTime firstClipEndTime = (MTime)(track.GetClipTime(firstClipIndex, 1));
                MTime secondClipStartTime = (MTime)(track.GetClipTime(secondClipIndex, 0)) + VideoFormat.FrameLength;

                // A successful rolling hit skips the scan.
                LeftPreviewModel.Seek(firstClipEndTime);
                RightPreviewModel.Seek(secondClipStartTime);
                return;
            }

            // The fallback scans every clip of every track in order, and the first matching clip
            // ends the method.
            UInt32 referenceTrackCount = _sequence.GetTrackCount();
            for (UInt32 i = 0; i < referenceTrackCount; i++)
            {
                ITrack track = _sequence.GetTrack(i);
                UInt32 clipCount = track.GetClipCount();
                for (UInt32 j = 0; j < clipCount; j++)
                {
                    IBaseClip clip = track.GetClip(j);
                    // Trim and SmartTool use the first selected clip, and the Rolling branch uses
                    // the clip under Position instead. Other tools match nothing here.
                    if (this.TimelineEditTool == TimelineEditTools.Trim || this.TimelineEditTool == TimelineEditTools.SmartTool)
                    {
                        if (track.IsSelected(j))
                        {
                            // Selecting the clip's track updates the solo state through
                            // CurTrackID.
                            CurTrackID = (track as IObjectSnapshot).ObjectId;
                            MTime startTime = (MTime)(track.GetClipTime(j, 0));
                            // The right-side reference is the last frame's start. A clip from 5.00
                            // to 8.00 with frame 0.04 gives 7.96.
                            MTime endTime = (MTime)(track.GetClipTime(j, 1)) - VideoFormat.FrameLength;
                            // Both players are marked as seeking before the seek. When seeking
                            // ends, the IsSeeking handlers registered by SetClip turn the still
                            // images off.
                            LeftPreviewModel.Player.IsSeeking = true;
                            RightPreviewModel.Player.IsSeeking = true;

                            // Trim seeks as Activate does, to the frame before the clip start
                            // (clamped at zero) and the frame after its end.
                            if (TimelineEditTool == TimelineEditTools.Trim)
                            {
                                if (startTime - VideoFormat.FrameLength < 0)
                                {
                                    LeftPreviewModel.Seek(startTime);
                                }
                                else
                                {
                                    LeftPreviewModel.Seek(startTime - VideoFormat.FrameLength);
                                }

                                RightPreviewModel.Seek(endTime + VideoFormat.FrameLength);
                                RefreshTopImageForSlideMode(j, track);
                                return;
                            }

                            // SmartTool takes this path. The previews show the clip's first and
                            // last frames, and the top images come from the neighbouring clips.
                            LeftPreviewModel.Seek(startTime);
                            RightPreviewModel.Seek(endTime);

                            RefreshTopImageForSlipMode(j, track);
                            return;
                        }
                    }
                    else if (TimelineEditTool == TimelineEditTools.Rolling)
                    {
                        // For Rolling, the clip's start and end boundaries decide whether Position
                        // falls inside it.
                        MTime startTime = (MTime)(track.GetClipTime(j, 0));
                        MTime endTime = (MTime)(track.GetClipTime(j, 1));

                        // A clip matches if Position lies inside it, if Position is before the
                        // first clip, or if Position is at or after the last clip's end. For
                        // example, Position 12 in clip 2 spanning 11 to 15 matches j = 2.
                        if ((Position >= startTime && Position < endTime) || (Position < startTime && j == 0) || (Position >= endTime && j == clipCount - 1))
                        {
                            // The pair is the edit point before clip j, except that for clip 0 it
                            // is the one after it. j = 2 gives (1, 2), and j = 0 gives (0, 1).
                            UInt32 firstClipIndex = j;
                            UInt32 secondClipIndex = j + 1;
                            if (j != 0)
                            {
                                firstClipIndex--;
                                secondClipIndex--;
                            }

                            // If a track has a single clip, the pair falls out of range and the
                            // scan moves on to the next clip.
                            if (firstClipIndex >= clipCount || secondClipIndex >= clipCount)
                            {
                                continue;
                            }

                            // A pair that does not abut within one frame is skipped, and scanning
                            // continues instead of seeking across a gap.
                            if ((MTime)(track.GetClipTime(secondClipIndex, 0) - track.GetClipTime(firstClipIndex, 1)) >= this.VideoFormat.FrameLength)
                            {
                                continue;
                            }

                            CurTrackID = (track as IObjectSnapshot).ObjectId;
                            // The scan records the matched clip and type 1, even when the pair
                            // actually used is the one before clip j.
                            CurRollingTrackIndex = i; CurRollingClipIndex = j;
                            CurRollingType = 1;
                            MTime firstClipEndTime = (MTime)(track.GetClipTime(firstClipIndex, 1));
                            MTime secondClipStartTime = (MTime)(track.GetClipTime(secondClipIndex, 0)) + VideoFormat.FrameLength;

                            LeftPreviewModel.Seek(firstClipEndTime);
                            RightPreviewModel.Seek(secondClipStartTime);
                            return;
                        }
                    }
                }
            }
        }

        private void GetTrimFocusInfo(out uint trackIndex, out TrimType trimTypePrime, out TrimType trimTypeSecond, out MTime trimmedTimePrime, out MTime trimmedTimeSecond)
        {
            UInt32 firstClipIndex, secondClipIndex;
            Braveren.TaltaNia.TrimPosition trimPositionPrime, trimPositionSecond;

            // ISequence.GetTrimFocusInfo fills the track index and both trim types in every case,
            // and its result decides whether the trim amounts are looked up.
            if (_sequence.GetTrimFocusInfo(out trackIndex, out firstClipIndex, out secondClipIndex, out trimTypePrime, out trimTypeSecond, out trimPositionPrime, out trimPositionSecond))
            {
                ID trimmedIDPrime = ID.InvalidId;
                ID trimmedIDSecond = ID.InvalidId;
                ITrack track = _sequence.GetTrack(trackIndex);

                // A clip index of uint.MaxValue means that side has no clip. Its ID stays
                // InvalidId, and GetTrimmedAmount returns zero for it.
                if (firstClipIndex != uint.MaxValue)
                {
                    trimmedIDPrime = track.GetClipEntryId(firstClipIndex);
                }
                if (secondClipIndex != uint.MaxValue)
                {
                    trimmedIDSecond = track.GetClipEntryId(secondClipIndex);
                }

                // The primary amount is read for the primary clip's own trim type and position.
                trimmedTimePrime = GetTrimmedAmount(trimmedIDPrime, trimTypePrime, trimPositionPrime);

                // For an Omit second side, the amount is read as a ripple at the end opposite the
                // primary. A primary In edge reads the second clip's Out ripple amount, and a
                // primary Out edge reads its In amount.
                if (trimmedIDSecond != ID.InvalidId && trimTypeSecond == TrimType.Omit)
                {
                    TrimPosition oppositeTrimPosition = (trimPositionPrime == TrimPosition.In) ? TrimPosition.Out : TrimPosition.In;
                    trimmedTimeSecond = GetTrimmedAmount(trimmedIDSecond, TrimType.Ripple, oppositeTrimPosition);
                }
                else
                {
                    trimmedTimeSecond = GetTrimmedAmount(trimmedIDSecond, trimTypeSecond, trimPositionSecond);
                }
                return;
            }

            // When the sequence reports no trim focus, both amounts are zero.
            trimmedTimePrime = MTime.Zero;
            trimmedTimeSecond = MTime.Zero;
        }

        private MTime GetTrimmedAmount(ID trimmedId, TrimType trimType, TrimPosition trimPosition)
        {
            // An invalid ID returns zero at once, without querying the sequence.
            if (trimmedId == ID.InvalidId)
            {
                return MTime.Zero;
            }

            MTime startTrimRippleAmount;
            MTime startTrimSlipAmount;
            MTime startTrimRollAmount;
            MTime endTrimRippleAmount;
            MTime endTrimSlipAmount;
            MTime endTrimRollAmount;

            // The trim amounts are measured relative to the document version captured at Activate.
            // If the query fails, the result is zero.
            if (!_sequence.GetTrimmedAmounts(_referenceDocVersion, trimmedId, out startTrimRippleAmount, out startTrimSlipAmount, out endTrimRippleAmount, out endTrimSlipAmount, out endTrimRollAmount, out startTrimRollAmount))
            {
                return MTime.Zero;
            }

            switch (trimType)
            {
                // WorkspaceStop trims report the same ripple amount as Ripple, with In choosing
                // the start and otherwise the end.
                case TrimType.Ripple:
                case TrimType.WorkspaceStop:
                    return trimPosition == TrimPosition.In ? startTrimRippleAmount : endTrimRippleAmount;
                case TrimType.Slip:
                    return trimPosition == TrimPosition.In ? startTrimSlipAmount : endTrimSlipAmount;
                // Roll tests for Out, not In, but maps the same way: Out gives the end roll amount
                // and every other position gives the start amount.
                case TrimType.Roll:
                    return trimPosition == TrimPosition.Out ? endTrimRollAmount : startTrimRollAmount;
                // Any other trim type reports zero.
                default:
                    return new MTime(0.0);
            }
        }

        public void SetClip(IBaseClip clip)
        {
            // An unassigned position is passed, which the previews do not use. They seek from
            // their own TrimMonitorPosition.
            SetClip(clip, MTime.Unassigned);
        }

        public void TryEditAndPreviewPath(IDocument doc, ID id, MTime InitialPosition)
        { }

        public void SetClip(IBaseClip clip, MTime InitialPosition)
        {
            // Without a document manager, nothing changes, including the current document and
            // players.
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();

            if (docMgr == null)
            {
                return;
            }

            // if clip is null will return null
            IDocument doc = clip != null ? docMgr.GetDocument(clip.ObjectId) : null;
            // A null clip produces a null document here, which closes the model and unsubscribes
            // the previous document.
            SwitchDocument(doc);

            // Each preview reloads the clip at its own TrimMonitorPosition. The InitialPosition
            // argument is not passed on.
            LeftPreviewModel.SetClip(clip, LeftPreviewModel.TrimMonitorPosition);
            RightPreviewModel.SetClip(clip, RightPreviewModel.TrimMonitorPosition);

            // _clip is kept for this model, while the Clip property answers from the timeline
            // preview.
            _clip = clip;

            // Rebinding after SetClip gives the transport the players that now hold the clip.
            _trimEditorTransportModel.SetNestedPlayers(LeftPreviewModel.Player, RightPreviewModel.Player);

            // Removing before adding keeps a single subscription on each player, even when SetClip
            // is called repeatedly with the same players. These handlers clear the still-image
            // flags once seeking ends.
            LeftPreviewModel.Player.PropertyChanged -= OnLeftPlayerPropertyChanged;
            LeftPreviewModel.Player.PropertyChanged += OnLeftPlayerPropertyChanged;

            RightPreviewModel.Player.PropertyChanged -= OnRightPlayerPropertyChanged;
            RightPreviewModel.Player.PropertyChanged += OnRightPlayerPropertyChanged;
        }

        public void SetClip(Braveren.TaltaNia.AssetDb.IDbObject dbObject)
        {
        }

        //---------------------------------------------------------------------------------
        public void SetClip(ITrack track, IBaseClip clip, bool bEntireTrackToPlay)
        {
        }

        public void SetClip(ITrack track, IBaseClip clip, MTime firstSeekPos, bool bEntireTrackToPlay)
        {
        }

        //---------------------------------------------------------------------------------

        public void Play()
        {
            // Only the timeline preview plays. The other preview stays on its last seek.
            TimelinePreviewModel.Play();
        }

        public void Stop()
        {
            TimelinePreviewModel.Stop();
        }

        public bool IsPlaying
        {
            get { return TimelinePreviewModel.IsPlaying; }
        }

        public bool IsAssetLoaded
        {
            get { return TimelinePreviewModel.IsAssetLoaded; }
        }

        public bool IsPlayerAtStartPos
        {
            get { return TimelinePreviewModel.IsPlayerAtStartPos; }
        }

        public bool IsPlayerAtEndPos
        {
            get { return TimelinePreviewModel.IsPlayerAtEndPos; }
        }

        public bool IsScrubbing
        {
            get { return TimelinePreviewModel.IsScrubbing; }
            set
            {
                TimelinePreviewModel.IsScrubbing = value;
                OnPropertyChanged("IsScrubbing");
            }
        }

        public bool IsHardwareModeActive
        {
            get
            {
                // True only when the trim transport's PlaybackDisplayMode equals HardwareM. The
                // transport handler announces this property when that mode changes.
                return _trimEditorTransportModel.PlaybackDisplayMode == Braveren.TaltaNia.PlaybackDisplayMode.HardwareM;
            }
        }

        public bool IsFullScreen
        {
            get
            {
                return TimelinePreviewModel.IsFullScreen;
            }
            set
            {
                // Only the timeline preview switches to full screen, and the notification is
                // raised only on an actual change.
                if (TimelinePreviewModel.IsFullScreen != value)
                {
                    TimelinePreviewModel.IsFullScreen = value;
                    OnPropertyChanged("IsFullScreen");
                }
            }
        }

        public bool IsJumpToStartAllowed
        {
            get { return TimelinePreviewModel.IsJumpToStartAllowed; }
            set
            {
                LeftPreviewModel.IsJumpToStartAllowed = value;
                RightPreviewModel.IsJumpToStartAllowed = value;
                OnPropertyChanged("IsJumpToStartAllowed");
            }
        }

        public string SettingsSection
        {
            get { return TimelinePreviewModel.SettingsSection; }
            set
            {
                LeftPreviewModel.SettingsSection = value;
                RightPreviewModel.SettingsSection = value;
                OnPropertyChanged("SettingsSection");
            }
        }

        public Guid ClipGuid
        {
            get { return TimelinePreviewModel.ClipGuid; }
        }

        public MTime MarkIn
        {
            get { return TimelinePreviewModel.MarkIn; }
        }

        public MTime MarkOut
        {
            get { return TimelinePreviewModel.MarkOut; }
        }

        public System.Windows.Size OriginalSize
        {
            get { return TimelinePreviewModel.OriginalSize; }
        }

        public bool ShowDuration
        {
            get { return TimelinePreviewModel.ShowDuration; }
            set
            {
                LeftPreviewModel.ShowDuration = value;
                RightPreviewModel.ShowDuration = value;
                OnPropertyChanged("ShowDuration");
            }
        }

        public MTime Duration
        {
            get { return TimelinePreviewModel.Duration; }
        }

        public MTime Position
        {
            // An assigned trim monitor position overrides the timeline preview's position.
            // Frame-relative seeks in Activate's Rolling branch use whichever value this returns.
            get { return TrimMonitorPosition.IsAssigned ? TrimMonitorPosition : TimelinePreviewModel.Position; }
            set
            {
                // The setter compares and writes only the timeline preview's position. While a
                // trim monitor position is assigned, the getter keeps returning it after a set.
                if (TimelinePreviewModel.Position != value)
                {
                    TimelinePreviewModel.Position = value;
                    OnPropertyChanged("Position");
                }
            }
        }

        public MTime TrimMonitorPosition
        {
            get { return _trimMonitorPosition; }
            private set
            {
                // Position is announced as well, because its getter depends on this value.
                if (_trimMonitorPosition != value)
                {
                    _trimMonitorPosition = value;
                    OnPropertyChanged("TrimMonitorPosition");
                    OnPropertyChanged("Position");
                }
            }
        }
        

        public MTime StartPos
        {
            get { return TimelinePreviewModel.StartPos; }
            set
            {
                LeftPreviewModel.StartPos = value;
                RightPreviewModel.StartPos = value;
                OnPropertyChanged("StartPos");
            }
        }

        public MTime EndPos
        {
            get { return TimelinePreviewModel.EndPos; }
            set
            {
                LeftPreviewModel.EndPos = value;
                RightPreviewModel.EndPos = value;
                OnPropertyChanged("EndPos");
            }
        }

        public SourceCategories SourceCategoryMode
        {
            get { return TimelinePreviewModel.SourceCategoryMode; }
            set
            {
                LeftPreviewModel.SourceCategoryMode = value;
                RightPreviewModel.SourceCategoryMode = value;
                OnPropertyChanged("SourceCategoryMode");
            }
        }

        public string Name
        {
            get { return TimelinePreviewModel.Name; }
            set
            {
                LeftPreviewModel.Name = value;
                RightPreviewModel.Name = value;
                OnPropertyChanged("Name");
            }
        }
        
        public ID CurTrackID
        {
            get { return _curTrackID; }
            set
            {
                // Solo is re-applied only when the ID actually changes. Assigning the same track
                // again sends nothing to the players.
                if (_curTrackID != value)
                {
                    _curTrackID = value;
                    // Both players must exist at this point, because UpdateSoloState calls SetSolo
                    // on each without a null check.
                    UpdateSoloState();
                }
            }
        }

        public bool IsAudioScrubbing
        {
            get { return TimelinePreviewModel.IsAudioScrubbing; }
            set { TimelinePreviewModel.IsAudioScrubbing = value; }
        }

        /// <summary>
        /// The rolling index properties are written by UpdateModelPosition when it finds an
        /// abutting rolling pair.
        /// </summary>
        public UInt32 CurRollingTrackIndex { get; set; }

        public UInt32 CurRollingClipIndex { get; set; }

        /// <summary>
        /// CurRollingType holds 0 or 1 in the same sense as the sequence's rolling hit. The
        /// position-based scan always writes 1.
        /// </summary>
        public Int32 CurRollingType { get; set; }

        private TimelineEditTools _timelineEditTool;

        public TimelineEditTools TimelineEditTool
        {
            get { return _timelineEditTool; }
            set
            {
                // The value is stored without a change notification. The new tool takes effect at
                // the next Update, Activate or image read.
                _timelineEditTool = value;
                // Trim and SmartTool show the quad view with top images, and every other tool
                // hides it.
                if (_timelineEditTool == TimelineEditTools.Trim || _timelineEditTool == TimelineEditTools.SmartTool)
                {
                    IsShowQuadView = true;
                }
                else
                {
                    IsShowQuadView = false;
                }
            }
        }

        /// <summary>
        /// Each of the four image slots has a MultiPlayer handle (0 when none is open), a bitmap
        /// that the render handler fills from samples, a video format used for fill sizes, and a
        /// BitmapImage used when the source is a picture file.
        /// </summary>
        private UInt64 _leftImagePlayer;
        private IopBitmap _leftIopBitmap;
        private VideoFormat _leftVideoFormat;
        private BitmapImage _leftImageSource;

        private UInt64 _rightImagePlayer;
        private IopBitmap _rightIopBitmap;
        private VideoFormat _rightVideoFormat;
        private BitmapImage _rightImageSource;


        /// <summary>
        /// The top slots have no video format field of their own. Fill sizes come from
        /// LeftVideoFormat and RightVideoFormat.
        /// </summary>
        private UInt64 _leftTopImagePlayer;
        private IopBitmap _leftTopIopBitmap;
        private BitmapImage _leftTopImageSource;

        private UInt64 _rightTopImagePlayer;
        private IopBitmap _rightTopIopBitmap;
        private BitmapImage _rightTopImageSource;
        /// <summary>
        /// The render handler sets this flag when the right-top player yields a zero-sized sample
        /// and clears it on a valid one. In Trim mode it makes RightTopImage fall back to a
        /// thumbnail.
        /// </summary>
        private bool isNeedFillRightTopImage = false;

        public ImageSource LeftImage
        {
            get
            {
                // A loaded picture takes priority. RefreshLeftImage clears it when it switches the
                // slot to a video, so the bitmap copied from the player shows instead.
                if (_leftImageSource != null)
                {
                    return _leftImageSource;
                }

                if (_leftIopBitmap != null)
                {
                    return _leftIopBitmap.IoBitmap;
                }
                else
                {
                    return null;
                }
            }
        }

        public ImageSource RightImage
        {
            get
            {
                if (_rightImageSource != null)
                {
                    return _rightImageSource;
                }

                // In Trim mode, when the shifted clip reaches past every other clip on its track,
                // a thumbnail of its last frame replaces the player bitmap. This is recomputed on
                // every read.
                if (NeedFillRightImage() && TimelineEditTool == TimelineEditTools.Trim)
                {
                    return FillEndImage();
                }

                if (_rightIopBitmap != null)
                {
                    return _rightIopBitmap.IoBitmap;
                }
                else
                {
                    return null;
                }
            }
        }

        public ImageSource LeftTopImage
        {
            get
            {
                if (_leftTopImageSource != null)
                {
                    return _leftTopImageSource;
                }

                if (_leftTopIopBitmap != null)
                {
                    return _leftTopIopBitmap.IoBitmap;
                }
                else
                {
                    return null;
                }
            }
        }

        public ImageSource RightTopImage
        {
            get
            {
                // Priority matches RightImage: picture first, then the Trim-mode thumbnail
                // fallback, then the player bitmap.
                if (_rightTopImageSource != null)
                {
                    return _rightTopImageSource;
                }

                // FillEndTopImage takes its thumbnail from the first selected clip in the
                // sequence, not from the DragRect34Point clip.
                if (isNeedFillRightTopImage && TimelineEditTool == TimelineEditTools.Trim)
                {
                    return FillEndTopImage();
                }

                if (_rightTopIopBitmap != null)
                {
                    return _rightTopIopBitmap.IoBitmap;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The slide, slip and rolling refreshes set this before loading the left image.
        /// FillLeftImage and FillLeftTopImage size their bitmaps from it.
        /// </summary>
        public VideoFormat LeftVideoFormat
        {
            get { return _leftVideoFormat; }
            set
            {
                if (_leftVideoFormat != value)
                {
                    _leftVideoFormat = value;
                    OnPropertyChanged("LeftVideoFormat");
                }
            }
        }

        public VideoFormat RightVideoFormat
        {
            get { return _rightVideoFormat; }
            set
            {
                if (_rightVideoFormat != value)
                {
                    _rightVideoFormat = value;
                    OnPropertyChanged("RightVideoFormat");
                }
            }
        }

        private bool _isShowLeftImage;
        /// <summary>
        /// This flag gates the per-frame copy of left player samples. Activate and Update set it,
        /// and the left player's IsSeeking handler clears it.
        /// </summary>
        public bool IsShowLeftImage
        {
            get { return _isShowLeftImage; }
            set
            {
                if (_isShowLeftImage != value)
                {
                    _isShowLeftImage = value;
                    OnPropertyChanged("IsShowLeftImage");
                }
            }
        }

        private bool _isShowRightImage;
        public bool IsShowRightImage
        {
            get { return _isShowRightImage; }
            set
            {
                if (_isShowRightImage != value)
                {
                    _isShowRightImage = value;
                    OnPropertyChanged("IsShowRightImage");
                }
            }
        }

        private bool _isShowQuadView;
        /// <summary>
        /// Bindings use this to show the quad view. Only the TimelineEditTool setter changes it.
        /// </summary>
        public bool IsShowQuadView
        {
            get { return _isShowQuadView; }
            set
            {
                if (_isShowQuadView != value)
                {
                    _isShowQuadView = value;
                    OnPropertyChanged("IsShowQuadView");
                }
            }
        }

        private bool GetClipRecordFormat(ITrack track, double position, ref UInt32 clipIndex, 
            ref IBaseClip oClip, ref Braveren.TaltaNia.AssetDb.DbFileRecord oRec, 
            ref VideoSourceInfo oInfo)
        {
            // GetClipRecordFormat finds the clip on the track at one timeline position and returns
            // its file record and source video info. The ref outputs are written only when the
            // result is true.
            uint firstClipIndex = 0;
            uint secondClipIndex = 0;
            // A zero-length range at the position yields the clip indices around that point.
            if (!track.GetRange(position, position, out firstClipIndex, out secondClipIndex))
            {
                return false;
            }

            // Equal indices mean no clip covers the position. A gap reports failure, and the
            // caller fills a new bitmap.
            if (firstClipIndex == secondClipIndex)
            {
                // empty gap
                return false;
            }

            // The first index of the range is the clip that covers the position.
            IBaseClip clip = track.GetClip(firstClipIndex);
            Double markIn = track.GetMarkIn(firstClipIndex);
            Double clipStartTime = track.GetClipTime(firstClipIndex, 0);

            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return false;
            }
            Braveren.TaltaNia.AssetDb.DbFileRecord record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
            if (record == null)
            {
                return false;
            }

            // The clip must expose IResolution to provide its source format.
            IResolution res = ((IQueryInterface)clip).As<IResolution>();
            if (res == null)
            {
                return false;
            }

            VideoSourceInfo videoInfo;
            if (!res.GetVideoSourceInfo(new MTime(0), out videoInfo))
            {
                return false;
            }

            // Outputs are assigned together, only on success, so a caller's clip or format stays
            // unchanged on failure.
            oClip = clip;
            oRec = record;
            oInfo = videoInfo;
            clipIndex = firstClipIndex;
            return true;
        }

        //  <-----
        private void RefreshImage_SlideLeft(UInt32 uClipIndex, ITrack track, DragRect_34Point p)
        {
            // RefreshImage_SlideLeft handles a DragRect34Point Shift below zero. The right image
            // shows what now follows the shifted clip's end, and the left image shows the frame
            // before its shifted start.
            bool isNeedFillRightImage = true;
            // first
            if (uClipIndex + 1 < track.GetClipCount() && (MTime)(track.GetClipTime(uClipIndex+1, 0) - track.GetClipTime(uClipIndex, 1)) < VideoFormat.FrameLength)
            {
                // Need to reproduce time based on movie, from the last frame
                MTime clipStartTime = (MTime)track.GetClipTime(uClipIndex + 1, 0);
                // When the next clip abuts the shifted one within a frame, the right image is
                // taken from that next clip's source.
                MTime clipEndTime = (MTime)track.GetClipTime(uClipIndex + 1, 1);
                IBaseClip clip = track.GetClip(uClipIndex + 1);
                double markIn = track.GetMarkIn(uClipIndex + 1);

                // A shift smaller than the negative of the next clip's markIn needs more than its
                // source has before markIn. With markIn 2.0, a shift of -3.0 uses the timeline
                // position instead, while -0.5 stays in the source.
                if (p.Shift < -markIn)
                {
                    clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
                    clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);

                    // The requested point is one frame after the shifted end. A clip from 5.00 to
                    // 8.00 with shift -3.0 and frame 0.04 gives 5.04.
                    double requestPosition = clipEndTime + p.Shift + VideoFormat.FrameLength;
                    if (requestPosition >= clipStartTime && requestPosition <= clipEndTime)
                    {
                        // duplication of data from the same movie
                    }
                    else
                    {
                        UInt32 tmpClipIndex = 0;
                        Braveren.TaltaNia.AssetDb.DbFileRecord tmpRecord = null;
                        var tmpVideoInfo = new VideoSourceInfo();

                        // The covering clip's source position is markIn + (request − clipStart).
                        // With a clip starting at 2.0, markIn 1.0 and a request of 3.5, it is 2.5.
                        if (GetClipRecordFormat(track, requestPosition, ref tmpClipIndex, ref clip, ref tmpRecord, ref tmpVideoInfo))
                        {
                            markIn = track.GetMarkIn(tmpClipIndex);
                            var tmpClipStartTime = track.GetClipTime(tmpClipIndex, 0);

                            // The right format is updated before the image, so a later
                            // FillRightImage has the right size.
                            RightVideoFormat = tmpVideoInfo.VideoFormat;
                            RefreshRightImage(
                                tmpRecord.FullPath,
                                markIn + requestPosition - tmpClipStartTime);
                            isNeedFillRightImage = false;
                        }
                    }
                }
                else
                {
                    // Sliding left reveals source earlier than the next clip's markIn. MarkIn 2.0
                    // with shift -0.5 requests 1.5 in that file.
                    double requestPosition = markIn;
                    // before clip
                    requestPosition = requestPosition + p.Shift;

                    // Any missing record, resolution or format leaves isNeedFillRightImage true,
                    // and the right side then gets a new bitmap.
                    var clipObject = SequenceHelper.GetClipDbObject(clip);
                    if (clipObject != null)
                    {
                        Braveren.TaltaNia.AssetDb.DbFileRecord Record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                        if (Record != null)
                        {
                            IResolution res = ((IQueryInterface)clip).As<IResolution>();
                            if (res != null)
                            {
                                VideoSourceInfo videoInfo;
                                if (res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                                {
                                    // On success the next clip's own format and file drive the
                                    // right image.
                                    RightVideoFormat = videoInfo.VideoFormat;
                                    RefreshRightImage(
                                        Record.FullPath,
                                        requestPosition);
                                    isNeedFillRightImage = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no abutting next clip, the right image comes from whatever clip covers the
                // point one frame after the shifted end.
                MTime clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
                MTime clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);
                // A clip from 5.00 to 8.00 with shift -1.0 and frame 0.04 requests 7.04. That lies
                // within the clip's own span, so nothing is loaded and the side is filled.
                double requestPosition = clipEndTime + p.Shift + VideoFormat.FrameLength;
                if (requestPosition >= clipStartTime && requestPosition <= clipEndTime)
                {
                    // duplication of data from the same movie
                }
                else
                {
                    IBaseClip tmpClip = null;
                    UInt32 tmpClipIndex = 0;
                    Braveren.TaltaNia.AssetDb.DbFileRecord tmpRecord = null;
                    var tmpVideoInfo = new VideoSourceInfo();

                    // A gap or a clip without a file record also leaves the side to be filled.
                    if ( GetClipRecordFormat(track, requestPosition, ref tmpClipIndex, ref tmpClip, ref tmpRecord, ref tmpVideoInfo))
                    {
                        var tmpMarkIn = track.GetMarkIn(tmpClipIndex);
                        var tmpClipStartTime = track.GetClipTime(tmpClipIndex, 0);

                        RightVideoFormat = tmpVideoInfo.VideoFormat;
                        RefreshRightImage(
                            tmpRecord.FullPath,
                            tmpMarkIn + requestPosition - tmpClipStartTime);
                        isNeedFillRightImage = false;
                    }
                }
            }
            // FillRightImage creates a new right bitmap sized from RightVideoFormat, or from the
            // sequence format when that has no pixel size.
            if (isNeedFillRightImage)
            {
                FillRightImage();
            }

            // second
            bool isNeedFillLeftImage = true;
            // The left image is the frame one before the shifted start. A start of 5.00 with shift
            // -1.0 and frame 0.04 gives 3.96 on the timeline.
            MTime startRoot = (MTime)track.GetClipTime(uClipIndex, 0);
            MTime endRoot = (MTime)track.GetClipTime(uClipIndex, 1);
            // pos is a timeline time and is mapped into the covering clip's source below.
            var pos = startRoot + p.Shift - VideoFormat.FrameLength;
            UInt32 secondClipIndex, thirdClipIndex;
            // Equal indices mean a gap, and the left side is then filled.
            if (track.GetRange(pos, pos, out secondClipIndex, out thirdClipIndex) && secondClipIndex != thirdClipIndex)
            {
                IBaseClip tmpClip = track.GetClip(secondClipIndex);
                double markIn = track.GetMarkIn(secondClipIndex);
                double clipStartTime = track.GetClipTime(secondClipIndex, 0);
                var clipObject = SequenceHelper.GetClipDbObject(tmpClip);
                if (clipObject != null)
                {
                    Braveren.TaltaNia.AssetDb.DbFileRecord Record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                    if (Record != null)
                    {
                        IResolution res = ((IQueryInterface)tmpClip).As<IResolution>();
                        if (res != null)
                        {
                            VideoSourceInfo videoInfo;
                            if (res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                            {
                                LeftVideoFormat = videoInfo.VideoFormat;
                                // The source time is markIn + (pos − clipStart). A covering clip
                                // starting at 2.0 with markIn 0.5 turns pos 3.96 into 2.46.
                                RefreshLeftImage(
                                    Record.FullPath,
                                    markIn + pos - clipStartTime);
                                isNeedFillLeftImage = false;
                            }
                        }
                    }
                }
            }

            // A new left bitmap is created when no clip or source could be found.
            if (isNeedFillLeftImage)
            {
                FillLeftImage();
            }

            // Top image
            RefreshTopImageForSlideMode(uClipIndex, track);
        }

        //  ----->
        private void RefreshImage_SlideRight(UInt32 uClipIndex, ITrack track, DragRect_34Point p)
        {
            // RefreshImage_SlideRight handles a Shift of zero or more. The left image shows what
            // now precedes the shifted start, and the right image shows the frame after the
            // shifted end.
            bool isNeedFillLeftImage = true;
            if (uClipIndex > 0 && (MTime)(track.GetClipTime(uClipIndex, 0) - track.GetClipTime(uClipIndex - 1, 1)) < VideoFormat.FrameLength)
            {
                // Need to reproduce time based on movie, from the last frame
                MTime clipStartTime = (MTime)track.GetClipTime(uClipIndex - 1, 0);
                MTime clipEndTime = (MTime)track.GetClipTime(uClipIndex - 1, 1);
                IBaseClip clip = track.GetClip(uClipIndex - 1);
                double markIn = track.GetMarkIn(uClipIndex - 1);
                // When the previous clip abuts, its own source is extended by the shift. markIn is
                // the base of this request.
                double requestPosition = markIn;
                requestPosition = requestPosition + p.Shift;

                var clipObject = SequenceHelper.GetClipDbObject(clip);
                if (clipObject != null)
                {
                    Braveren.TaltaNia.AssetDb.DbFileRecord Record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                    if (Record != null)
                    {
                        IResolution res = ((IQueryInterface)clip).As<IResolution>();
                        if (res != null)
                        {
                            VideoSourceInfo videoInfo;
                            if (res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                            {
                                // clipDur minus the previous clip's markOut is the source left
                                // after its out point.
                                MTime clipDur = Record.Duration;
                                double clipOut = track.GetMarkOut(uClipIndex - 1);

                                // A shift longer than that remaining source uses the timeline
                                // position one frame before the shifted start. With a duration of
                                // 10.0 and markOut 9.0, any shift above 1.0 uses the timeline.
                                if (p.Shift > clipDur - clipOut)
                                {
                                    clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
                                    clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);

                                    // Here clipStartTime and clipEndTime refer to the shifted
                                    // clip. A start of 5.00 with shift 2.0 and frame 0.04 requests
                                    // 6.96, which lies inside the clip, so the left side is
                                    // filled.
                                    requestPosition = clipStartTime + p.Shift - VideoFormat.FrameLength;
                                    if (requestPosition >= clipStartTime && requestPosition <= clipEndTime)
                                    {
                                        // duplication of data from the same movie
                                    }
                                    else
                                    {
                                        uint tmpClipIndex = 0;
                                        Braveren.TaltaNia.AssetDb.DbFileRecord tmpRecord = null;

                                        // videoInfo and clip are overwritten by the lookup on
                                        // success. The covering clip's format then drives the left
                                        // image.
                                        if (GetClipRecordFormat(track, requestPosition, ref tmpClipIndex, ref clip, ref tmpRecord, ref videoInfo))
                                        {
                                            markIn = track.GetMarkIn(tmpClipIndex);
                                            var tmpClipStartTime = track.GetClipTime(tmpClipIndex, 0);

                                            LeftVideoFormat = videoInfo.VideoFormat;
                                            RefreshLeftImage(
                                                tmpRecord.FullPath,
                                                markIn + requestPosition - tmpClipStartTime);
                                            isNeedFillLeftImage = false;
                                        }
                                    }
                                }
                                else
                                {
                                    // The previous clip's last frame pushed later by the shift. A
                                    // previous clip from 2.0 to 5.0 with markIn 1.0, shift 0.5 and
                                    // frame 0.04 gives 1.0 + 0.5 + 3.0 − 0.04 = 4.46.
                                    LeftVideoFormat = videoInfo.VideoFormat;
                                    RefreshLeftImage(
                                        Record.FullPath,
                                        requestPosition + clipEndTime - clipStartTime - VideoFormat.FrameLength);
                                    isNeedFillLeftImage = false;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MTime clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
                MTime clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);
                // With no abutting previous clip, the request is the frame before the shifted
                // start. It is loaded only if it falls outside the clip's own span.
                double requestPosition = clipStartTime + p.Shift - VideoFormat.FrameLength;
                if (requestPosition >= clipStartTime && requestPosition <= clipEndTime)
                {
                    // duplication of data from the same movie
                }
                else
                {
                    IBaseClip tmpClip = null;
                    UInt32 tmpClipIndex = 0;
                    Braveren.TaltaNia.AssetDb.DbFileRecord tmpRecord = null;
                    var tmpVideoInfo = new VideoSourceInfo();
                    if (GetClipRecordFormat(track, requestPosition, ref tmpClipIndex, ref tmpClip, ref tmpRecord, ref tmpVideoInfo))
                    {
                        var tmpMarkIn = track.GetMarkIn(tmpClipIndex);
                        var tmpClipStartTime = track.GetClipTime(tmpClipIndex, 0);

                        LeftVideoFormat = tmpVideoInfo.VideoFormat;
                        RefreshLeftImage(
                            tmpRecord.FullPath,
                            tmpMarkIn + requestPosition - tmpClipStartTime);
                        isNeedFillLeftImage = false;
                    }
                }
            }
            if (isNeedFillLeftImage)
            {
                FillLeftImage();
            }

            // second
            bool isNeedFillRightImage = true;
            MTime startRoot = (MTime)track.GetClipTime(uClipIndex, 0);
            MTime endRoot = (MTime)track.GetClipTime(uClipIndex, 1);
            // The right image is the frame one past the shifted end. A clip ending at 8.00 with
            // shift 1.0 and frame 0.04 gives 9.04, mapped into whichever clip covers it.
            var pos = endRoot + p.Shift + VideoFormat.FrameLength;
            IBaseClip tmpClip1 = null;
            UInt32 tmpClipIndex1 = 0;
            Braveren.TaltaNia.AssetDb.DbFileRecord tmpRecord1 = null;
            var tmpVideoInfo1 = new VideoSourceInfo();

            // No same-clip check happens here. A gap or a clip without a record falls back to a
            // new right bitmap.
            if (GetClipRecordFormat(track, pos, ref tmpClipIndex1, ref tmpClip1, ref tmpRecord1, ref tmpVideoInfo1))
            {
                var tmpMarkIn1 = track.GetMarkIn(tmpClipIndex1);
                var tmpClipStartTime1 = track.GetClipTime(tmpClipIndex1, 0);

                RightVideoFormat = tmpVideoInfo1.VideoFormat;
                RefreshRightImage(
                    tmpRecord1.FullPath,
                    tmpMarkIn1 + pos - tmpClipStartTime1);
                isNeedFillRightImage = false;
            }

            if (isNeedFillRightImage)
            {
                FillRightImage();
            }

            // Top image
            RefreshTopImageForSlideMode(uClipIndex, track);
        }

        // Top image
        private void RefreshTopImageForSlideMode(UInt32 uClipIndex, ITrack track)
        {
            // The top pair shows the dragged clip's own first and last source frames, regardless
            // of the shift.
            MTime clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
            MTime clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);
            double markIn = track.GetMarkIn(uClipIndex);
            IBaseClip clip = track.GetClip(uClipIndex);
            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return;
            }
            Braveren.TaltaNia.AssetDb.DbFileRecord record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
            if (record != null)
            {
                // A negative markIn is clamped to zero for the first frame only.
                if (markIn < 0)
                {
                    RefreshLeftTopImage(record.FullPath, 0);
                }
                else
                {
                    RefreshLeftTopImage(record.FullPath, markIn);
                }

                // The last frame is markIn + duration − frame. MarkIn 1.0 on a clip from 5.00 to
                // 8.00 with frame 0.04 gives 3.96.
                RefreshRightTopImage(record.FullPath, markIn + clipEndTime - clipStartTime - VideoFormat.FrameLength);
            }
        }

        private void RefreshTopImageForSlipMode(UInt32 uClipIndex, ITrack track)
        {
            // The right top shows the next clip's first frame after the edit point, and the left
            // top shows the previous clip's last frame before it. Each falls back to a new bitmap
            // when no neighbour abuts within a frame.
            bool isNeedFill = true;
            var clipStartTime = (MTime)track.GetClipTime(uClipIndex, 0);
            var clipEndTime = (MTime)track.GetClipTime(uClipIndex, 1);

            // first
            if (uClipIndex + 1 < track.GetClipCount()
                && (MTime)(track.GetClipTime(uClipIndex + 1, 0) - track.GetClipTime(uClipIndex, 1)) < VideoFormat.FrameLength)
            {
                // The request is one frame after this clip's end, mapped into the next clip. An
                // end of 8.00 with the next clip starting at 8.00 and markIn 0.5 gives 0.5 + 8.04
                // − 8.00 = 0.54.
                var nextClipIndex = uClipIndex + 1;
                IBaseClip tmpClip = track.GetClip(nextClipIndex);

                if (tmpClip != null)
                {
                    var clipObject = SequenceHelper.GetClipDbObject(tmpClip);
                    if (clipObject != null)
                    {
                        var Record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                        if (Record != null)
                        {
                            double markIn = track.GetMarkIn(nextClipIndex);
                            double nextClipStartTime = track.GetClipTime(nextClipIndex, 0);
                            double requestPosition = clipEndTime + VideoFormat.FrameLength;
                            RefreshRightTopImage(
                                Record.FullPath,
                                markIn + requestPosition - nextClipStartTime);
                            isNeedFill = false;
                        }
                    }
                }
            }
            // Reached with the flag still set when there is no abutting next clip, or when it
            // lacks a clip object or file record.
            if (isNeedFill)
            {
                FillRightTopImage();
            }

            //second
            isNeedFill = true;
            // The left top needs a previous clip ending within one frame of this clip's start.
            if (uClipIndex > 0
                && (MTime)(track.GetClipTime(uClipIndex, 0) - track.GetClipTime(uClipIndex - 1, 1)) < VideoFormat.FrameLength)
            {
                var prevIndex = uClipIndex - 1;
                IBaseClip tmpClip = track.GetClip(prevIndex);

                if (tmpClip != null)
                {
                    var clipObject = SequenceHelper.GetClipDbObject(tmpClip);
                    if (clipObject != null)
                    {
                        var Record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                        if (Record != null)
                        {
                            // Only Picture or Video records are loaded for the left top. The right
                            // top applies no such asset-type check.
                            var assetType = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
                            if (Record.AssetType == assetType.GetTypeIdByName("Picture") || Record.AssetType == assetType.GetTypeIdByName("Video"))
                            {
                                double inVal = track.GetMarkIn(prevIndex);
                                double prevClipStartTime = track.GetClipTime(prevIndex, 0);
                                // The request is one frame before this clip's start. A start of
                                // 5.00 with the previous clip starting at 2.0, markIn 1.0 and
                                // frame 0.04 gives 1.0 + 4.96 − 2.0 = 3.96.
                                double requestPosition = clipStartTime - VideoFormat.FrameLength;
                                RefreshLeftTopImage(
                                    Record.FullPath,
                                    inVal + requestPosition - prevClipStartTime);
                                isNeedFill = false;
                            }
                        }
                    }
                }
            }

            if (isNeedFill)
            {
                FillLeftTopImage();
            }
        }

        private BitmapSource GetClipImage(UInt32 uTrackIndex, UInt32 uClipIndex, MTime mtPostion)
        {
            // The thumbnail comes from the sequence of the current document, which must provide
            // IImageSource.
            ISequence rSequence = SequenceHelper.GetSequence(_document);
            IImageSource imgSource = ((IQueryInterface)rSequence).As<IImageSource>();
            if (imgSource == null)
            {
                return null;
            }

            ImageParameters imageParameters = new ImageParameters();
            imageParameters.TrackIndex = uTrackIndex;
            imageParameters.Position = mtPostion;
            imageParameters.ClipIndex = uClipIndex;
            DelayLoadedMrThumbnail dth = new DelayLoadedMrThumbnail();
            // The request is for one frame of the given track and clip at the timeline position,
            // using default thumbnail options.
            var req = imgSource.GetImage(dth, imageParameters, default(ThumbnailRequestOptions), null);

            // Only a request that is already complete on return yields an image. A pending or
            // failed request returns null, so callers show nothing from this path on that read.
            if ((req.State == CacheRequestState.Complete))
            {
                return dth.BitmapSource;
            }

            return null;
        }

        private BitmapImage ConvertBitmapSourceToBitmapImage(BitmapSource bitmapSource)
        {
            // The bitmap is re-encoded as JPEG in memory and decoded as a BitmapImage, so the
            // result is lossy and has no alpha channel.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            MemoryStream memoryStream = new MemoryStream();
            BitmapImage bitmapImage = new BitmapImage();

            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            encoder.Save(memoryStream);

            // The stream is rewound so the BitmapImage decodes from the first byte that the
            // encoder wrote.
            memoryStream.Position = 0;
            bitmapImage.BeginInit();
            bitmapImage.StreamSource = memoryStream;
            bitmapImage.EndInit();

            memoryStream.Close();

            return bitmapImage;
        }

        private BitmapSource FillEndImage()
        {
            // FillEndImage takes a thumbnail of the DragRect34Point clip's last frame, and any
            // invalid index or missing clip object returns null.
            UInt32 trackCount = _sequence.GetTrackCount();
            DragRect_34Point rect = _sequence.DragRect34Point;
            if (rect.TrackIndex >= trackCount)
            {
                return null;
            }

            ITrack track = _sequence.GetTrack(rect.TrackIndex);
            uint clipCount = track.GetClipCount();
            if (rect.ClipIndex >= clipCount)
            {
                return null;
            }

            IBaseClip clip = track.GetClip(rect.ClipIndex);
            UInt32 clipIndex = rect.ClipIndex;

            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return null;
            }
            // A clip ending at 8.00 with frame 0.04 asks for the frame at 7.96.
            MTime endTime = (MTime)(track.GetClipTime(clipIndex, 1)) - VideoFormat.FrameLength;
            return GetClipImage(rect.TrackIndex, rect.ClipIndex, endTime);
        }

        private bool NeedFillRightImage()
        {
            // NeedFillRightImage returns true when the dragged clip's shifted end reaches at least
            // the latest end of any other clip on its track.
            if (_sequence == null)
            {
                return false;
            }
            uint trackCount = _sequence.GetTrackCount();
            DragRect_34Point rect = _sequence.DragRect34Point;
            if (rect.TrackIndex >= trackCount)
            {
                return false;
            }

            ITrack track = _sequence.GetTrack(rect.TrackIndex);
            uint clipCount = track.GetClipCount();
            if (rect.ClipIndex >= clipCount)
            {
                return false;
            }

            IBaseClip clip = track.GetClip(rect.ClipIndex);
            uint clipIndex = rect.ClipIndex;

            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return false;
            }

            // The shifted end is the clip's end plus Shift. An end of 10.0 with shift 2.5 gives
            // 12.5.
            MTime secondClipStartTime = (MTime)(track.GetClipTime(clipIndex, 1)) + rect.Shift;
            // maxTime starts at zero. On a track with only the dragged clip it stays zero, and any
            // non-negative shifted end returns true.
            MTime maxTime = (MTime)0;
            for (uint i = 0; i < clipCount; i++)
            {
                if (i != clipIndex)
                {
                    MTime clipOutTime = (MTime)(track.GetClipTime(i, 1));
                    if (clipOutTime > maxTime)
                    {
                        maxTime = clipOutTime;
                    }
                }
            }

            // With other clips ending at most at 12.0, a shifted end of 12.5 returns true, and
            // RightImage then shows the thumbnail.
            if (secondClipStartTime >= maxTime)
            {
                return true;
            }

            return false;
        }

        private void RefreshImage()
        {
            // RefreshImage is the still-image entry point used by Activate and Update. It
            // validates DragRect34Point, then dispatches on TimelineEditTool, and tools other than
            // SmartTool, Trim and Rolling load nothing.
            UInt32 trackCount = _sequence.GetTrackCount();
            DragRect_34Point rect = _sequence.DragRect34Point;
            if (rect.TrackIndex >= trackCount)
            {
                return;
            }

            ITrack track = _sequence.GetTrack(rect.TrackIndex);
            uint clipCount = track.GetClipCount();
            if (rect.ClipIndex >= clipCount)
            {
                return;
            }

            IBaseClip clip = track.GetClip(rect.ClipIndex);
            UInt32 clipIndex = rect.ClipIndex;

            var clipObject = SequenceHelper.GetClipDbObject(clip);
            if (clipObject == null)
            {
                return;
            }

            // SmartTool works as a slip: both images come from the same file, moved against the
            // shift.
            if (TimelineEditTool == TimelineEditTools.SmartTool)
            {
                CurTrackID = (track as IObjectSnapshot).ObjectId;
                MTime startTime = (MTime)(track.GetClipTime(clipIndex, 0));
                MTime endTime = (MTime)(track.GetClipTime(clipIndex, 1));
                double markIn = track.GetMarkIn(clipIndex);
                // MarkIn 2.0 with shift 0.5 gives a left source time of 1.5.
                double requestPosition = markIn;
                requestPosition = requestPosition - rect.Shift;

                Braveren.TaltaNia.AssetDb.DbFileRecord record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                if (record == null)
                {
                    return;
                }

                IResolution res = ((IQueryInterface)clip).As<IResolution>();
                if (res == null)
                {
                    return;
                }

                VideoSourceInfo videoInfo;
                if (!res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                {
                    return;
                }
                // Both sides share the clip's format because both images come from its source.
                LeftVideoFormat = videoInfo.VideoFormat;
                RightVideoFormat = videoInfo.VideoFormat;

                RefreshLeftImage(
                    record.FullPath,
                    requestPosition
                    );

                // The right side is the last frame of the slipped range. For a clip from 5.00 to
                // 8.00 this is 1.5 + 3.0 − 0.04 = 4.46.
                RefreshRightImage(
                    record.FullPath,
                    requestPosition + endTime - startTime - VideoFormat.FrameLength
                    );

                // The top images show the neighbouring clips at the edit points.
                RefreshTopImageForSlipMode(clipIndex, track);
            }
            else if (TimelineEditTool == TimelineEditTools.Trim)
            {
                CurTrackID = (track as IObjectSnapshot).ObjectId;
                // The sign of Shift picks the direction, and a zero shift is handled as a slide
                // right.
                if (rect.Shift >= 0)
                {
                    RefreshImage_SlideRight(clipIndex, track, rect);
                }
                else
                {
                    RefreshImage_SlideLeft(clipIndex, track, rect);
                }
            }
            else if (TimelineEditTool == TimelineEditTools.Rolling)
            {
                // Rolling moves the edit point after the dragged clip. The left image is its new
                // last frame and the right image is the next clip's new first frame.
                CurTrackID = (track as IObjectSnapshot).ObjectId;
                MTime startTime = (MTime)(track.GetClipTime(clipIndex, 0));
                MTime endTime = (MTime)(track.GetClipTime(clipIndex, 1));
                double markIn = track.GetMarkIn(clipIndex);
                // MarkIn 1.0 on a clip from 5.00 to 8.00 with shift 0.5 gives 4.5, and one frame
                // less (4.46 at frame 0.04) is then loaded on the left.
                double requestPosition = markIn + endTime - startTime + rect.Shift;

                Braveren.TaltaNia.AssetDb.DbFileRecord record = clipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                if (record == null)
                {
                    return;
                }

                IResolution res = ((IQueryInterface)clip).As<IResolution>();
                if (res == null)
                {
                    return;
                }

                VideoSourceInfo videoInfo;
                if (!res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                {
                    return;
                }

                LeftVideoFormat = videoInfo.VideoFormat;
                // The left side is loaded before the next clip is checked, so a failure below
                // leaves the left image updated and the right image unchanged.
                RefreshLeftImage(
                    record.FullPath,
                    requestPosition - VideoFormat.FrameLength);


                // The next clip's markIn 2.0 with shift 0.5 gives a right source time of 2.5.
                markIn = track.GetMarkIn(clipIndex + 1);
                requestPosition = markIn + rect.Shift;
                clip = track.GetClip(clipIndex + 1);
                var rightClipObject = SequenceHelper.GetClipDbObject(clip);
                if (rightClipObject == null)
                {
                    return;
                }

                record = rightClipObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
                if (record == null)
                {
                    return;
                }

                res = ((IQueryInterface)clip).As<IResolution>();
                if (res == null)
                {
                    return;
                }

                if (!res.GetVideoSourceInfo(new MTime(0), out videoInfo))
                {
                    return;
                }

                RightVideoFormat = videoInfo.VideoFormat;
                RefreshRightImage(
                    record.FullPath,
                    requestPosition);
            }
        }

        private void FillLeftImage()
        {
            int pixelX, pixelY;
            VideoFormat format = this.LeftVideoFormat;
            // If the left format has no pixel width, the sequence's format at time zero is stored
            // as LeftVideoFormat first. If that lookup fails, the method returns with the image
            // untouched.
            if (!format.PixelX.HasValue)
            {
                var resource = ((IQueryInterface)_sequence).As<IResolution>();
                if (resource == null)
                {
                    return;
                }

                VideoSourceInfo sInfo;
                if (!resource.GetVideoSourceInfo(new MTime(0.0), out sInfo))
                {
                    return;
                }
                LeftVideoFormat = sInfo.VideoFormat;
            }

            // The format is re-read because the property may have just been replaced above.
            format = this.LeftVideoFormat;
            pixelX = (int)format.PixelX.Value;
            pixelY = (int)format.PixelY.Value;

            // The previous bitmap is disposed and replaced by a new bitmap of the current pixel
            // size.
            if (_leftIopBitmap != null)
            {
                _leftIopBitmap.Dispose();
                _leftIopBitmap = null;
            }

            if (_leftIopBitmap == null)
            {
                _leftIopBitmap = new IopBitmap(pixelX, pixelY, false);
            }

            // LeftImage still prefers a loaded picture, so the new bitmap shows only when no
            // picture is cached for the left slot.
            OnPropertyChanged("LeftImage");
        }

        private void FillRightImage()
        {
            int pixelX, pixelY;
            // FillRightImage works like FillLeftImage, using RightVideoFormat and the right
            // bitmap.
            VideoFormat format = this.RightVideoFormat;
            if (!format.PixelX.HasValue)
            {
                var resource = ((IQueryInterface)_sequence).As<IResolution>();
                if (resource == null)
                {
                    return;
                }

                VideoSourceInfo sInfo;
                if (!resource.GetVideoSourceInfo(new MTime(0.0), out sInfo))
                {
                    return;
                }
                RightVideoFormat = sInfo.VideoFormat;
            }

            format = this.RightVideoFormat;
            pixelX = (int)format.PixelX.Value;
            pixelY = (int)format.PixelY.Value;

            if (_rightIopBitmap != null)
            {
                _rightIopBitmap.Dispose();
                _rightIopBitmap = null;
            }

            if (_rightIopBitmap == null)
            {
                _rightIopBitmap = new IopBitmap(pixelX, pixelY, false);
            }

            OnPropertyChanged("RightImage");
        }

        private void FillLeftTopImage()
        {
            int pixelX, pixelY;
            // The left top bitmap is sized from LeftVideoFormat, the same format as the left
            // bitmap.
            VideoFormat format = this.LeftVideoFormat;
            if (!format.PixelX.HasValue)
            {
                var resource = ((IQueryInterface)_sequence).As<IResolution>();
                if (resource == null)
                {
                    return;
                }

                VideoSourceInfo sInfo;
                if (!resource.GetVideoSourceInfo(new MTime(0.0), out sInfo))
                {
                    return;
                }
                LeftVideoFormat = sInfo.VideoFormat;
            }

            format = this.LeftVideoFormat;
            pixelX = (int)format.PixelX.Value;
            pixelY = (int)format.PixelY.Value;

            if (_leftTopIopBitmap != null)
            {
                _leftTopIopBitmap.Dispose();
                _leftTopIopBitmap = null;
            }

            if (_leftTopIopBitmap == null)
            {
                _leftTopIopBitmap = new IopBitmap(pixelX, pixelY, false);
            }

            OnPropertyChanged("LeftTopImage");
        }

        private void FillRightTopImage()
        {
            int pixelX, pixelY;
            // The right top bitmap is sized from RightVideoFormat.
            VideoFormat format = this.RightVideoFormat;
            if (!format.PixelX.HasValue)
            {
                var resource = ((IQueryInterface)_sequence).As<IResolution>();
                if (resource == null)
                {
                    return;
                }

                VideoSourceInfo sInfo;
                if (!resource.GetVideoSourceInfo(new MTime(0.0), out sInfo))
                {
                    return;
                }
                RightVideoFormat = sInfo.VideoFormat;
            }

            format = this.RightVideoFormat;
            pixelX = (int)format.PixelX.Value;
            pixelY = (int)format.PixelY.Value;

            if (_rightTopIopBitmap != null)
            {
                _rightTopIopBitmap.Dispose();
                _rightTopIopBitmap = null;
            }

            if (_rightTopIopBitmap == null)
            {
                _rightTopIopBitmap = new IopBitmap(pixelX, pixelY, false);
            }

            OnPropertyChanged("RightTopImage");
        }

        private BitmapSource FillEndTopImage()
        {
            // FillEndTopImage uses the first selected clip found scanning tracks and clips in
            // index order.
            if (_sequence == null)
            {
                return null;
            }

            uint trackCount = _sequence.GetTrackCount();
            for (uint i = 0; i < trackCount; i++)
            {
                ITrack track = _sequence.GetTrack(i);
                uint clipCount = track.GetClipCount();
                for (uint j = 0; j < clipCount; j++)
                {
                    if (track.IsSelected(j))
                    {
                        // This is the selected clip's last frame. A clip ending at 8.00 with frame
                        // 0.04 asks for 7.96.
                        MTime endTime = (MTime)(track.GetClipTime(j, 1)) - VideoFormat.FrameLength;

                        return GetClipImage(i, j, endTime);
                    }
                }
            }

            return null;
        }

        private void ClosePlayer(UInt64 id)
        {
            // An ID of 0 marks an empty slot and is skipped.
            if (id != 0)
            {
                // The lambda captures the id parameter, which is a copy. Zeroing the caller's
                // field afterwards does not affect which player is destroyed, and Start returns
                // without waiting for Destroy.
                System.Threading.Thread thread = new System.Threading.Thread(() =>
                {
                    MultiPlayer.Destroy(id);
                });
                thread.Start();
            }
        }

        private void OpenPlayer(ref UInt64 id, String fileName)
        {
            // Any player already in the slot is handed to ClosePlayer before a new one is created.
            // The ref parameter writes the new handle back into the slot's field.
            ClosePlayer(id);
            // The new player is opened on the file straight away, and callers seek it afterwards.
            id = MultiPlayer.Create();
            MultiPlayer.Open(id, fileName, 0, 0, 0.0);
        }

        /// <summary>
        /// For each slot, the *File field names the video open in its player and the *Path field
        /// names the picture loaded into its BitmapImage. An empty string means none, which forces
        /// a reload on the next request.
        /// </summary>
        private string _leftImageFile = string.Empty;
        private string _leftImagePath = string.Empty;

        private string _rightImageFile = string.Empty;
        private string _rightImagePath = string.Empty;

        private string _leftTopImageFile = string.Empty;
        private string _leftTopImagePath = string.Empty;

        private string _rightTopImageFile = string.Empty;
        private string _rightTopImagePath = string.Empty;

        private void RefreshLeftImage(String fileName, double position)
        {
            // The file name is resolved to an asset database record to decide between picture and
            // video handling.
            Braveren.TaltaNia.AssetDb.IAssetDbQuery assetDb = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
            Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern pattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(fileName);
            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry assetType = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

            Guid resultRecordId;
            // The FindRecord result is not checked, and an unresolved record shows up as a null
            // DbObject below.
            assetDb.FindRecord(pattern, out resultRecordId);
            var dbObject = assetDb.GetDbObject(resultRecordId);
            if (dbObject == null)
            {
                return;
            }

            // Files that are neither Picture nor Video leave the left slot unchanged.
            if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Picture"))
            {
                // A picture is loaded from the file path only when it differs from the cached one.
                // This branch leaves the left video player open and raises no notification.
                if (_leftImagePath != fileName)
                {
                    try
                    {
                        _leftImagePath = fileName;
                        _leftImageSource = new BitmapImage(new Uri(_leftImagePath));
                    }
                    catch
                    {
                        // A failed load clears both fields, so the same file is tried again on the
                        // next call.
                        _leftImagePath = string.Empty;
                        _leftImageSource = null;
                    }
                }
            }
            else if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Video"))
            {
                // Clearing the picture makes LeftImage fall through to the bitmap that the render
                // handler fills from this player.
                _leftImageSource = null;
                _leftImagePath = string.Empty;
                // The player is reopened only when the file changes, and repeated calls for the
                // same file only seek.
                if (_leftImageFile != fileName)
                {
                    OpenPlayer(ref _leftImagePlayer, fileName);
                    _leftImageFile = fileName;
                }

                // The position is multiplied by 10,000,000 before the seek, so 2.5 becomes
                // 25,000,000.
                MultiPlayer.Seek(_leftImagePlayer, (UInt64)(position * 10000000.0), -1, null);
            }
        }

        private void RefreshLeftTopImage(string fileName, double position)
        {
            Braveren.TaltaNia.AssetDb.IAssetDbQuery assetDb = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
            Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern pattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(fileName);
            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry assetType = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

            Guid resultRecordId;
            assetDb.FindRecord(pattern, out resultRecordId);
            var dbObject = assetDb.GetDbObject(resultRecordId);
            if (dbObject == null)
            {
                return;
            }

            if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Picture"))
            {
                // Switching to a picture closes the top video player and zeroes its id so the
                // render loop stops reading from it. The file name is cleared, so returning to the
                // same video later reopens it.
                ClosePlayer(_leftTopImagePlayer);
                _leftTopImagePlayer = 0;
                _leftTopImageFile = string.Empty;

                // The picture is reloaded and announced only when the path changes.
                if (_leftTopImagePath != fileName)
                {
                    try
                    {
                        _leftTopImagePath = fileName;
                        _leftTopImageSource = new BitmapImage(new Uri(_leftTopImagePath));
                    }
                    catch
                    {
                        _leftTopImagePath = string.Empty;
                        _leftTopImageSource = null;
                    }
                    // Unlike the left and right slots, the top picture branches announce the new
                    // picture immediately.
                    OnPropertyChanged("LeftTopImage");
                }
            }
            else if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Video"))
            {
                _leftTopImageSource = null;
                _leftTopImagePath = string.Empty;
                // The top video branch reuses the open player for the same file, the same as the
                // side slots.
                if (_leftTopImageFile != fileName)
                {
                    OpenPlayer(ref _leftTopImagePlayer, fileName);
                    _leftTopImageFile = fileName;
                }

                MultiPlayer.Seek(_leftTopImagePlayer, (UInt64)(position * 10000000.0), -1, null);
            }
        }

        private void RefreshRightImage(String fileName, double position)
        {
            // RefreshRightImage follows RefreshLeftImage for the right slot: resolve the record,
            // load a picture, or open and seek a video player.
            Braveren.TaltaNia.AssetDb.IAssetDbQuery assetDb = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
            Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern pattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(fileName);
            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry assetType = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

            Guid resultRecordId;
            assetDb.FindRecord(pattern, out resultRecordId);
            var dbObject = assetDb.GetDbObject(resultRecordId);
            if (dbObject == null)
            {
                return;
            }

            if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Picture"))
            {
                if (_rightImagePath != fileName)
                {
                    try
                    {
                        _rightImagePath = fileName;
                        _rightImageSource = new BitmapImage(new Uri(_rightImagePath));
                    }
                    catch
                    {
                        _rightImagePath = string.Empty;
                        _rightImageSource = null;
                    }
                }
            }
            else if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Video"))
            {
                _rightImageSource = null;
                _rightImagePath = string.Empty;
                if (_rightImageFile != fileName)
                {
                    OpenPlayer(ref _rightImagePlayer, fileName);
                    _rightImageFile = fileName;
                }

                MultiPlayer.Seek(_rightImagePlayer, (UInt64)(position * 10000000.0), -1, null);
            }
        }

        private void RefreshRightTopImage(String fileName, double position)
        {
            Braveren.TaltaNia.AssetDb.IAssetDbQuery assetDb = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
            Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern pattern = new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(fileName);
            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry assetType = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();

            Guid resultRecordId;
            assetDb.FindRecord(pattern, out resultRecordId);
            var dbObject = assetDb.GetDbObject(resultRecordId);
            if (dbObject == null)
            {
                return;
            }

            if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Picture"))
            {
                // Switching the right top to a picture closes its player and zeroes the handle, so
                // the render handler stops reading it.
                ClosePlayer(_rightTopImagePlayer);
                _rightTopImagePlayer = 0;
                _rightTopImageFile = string.Empty;

                if (_rightTopImagePath != fileName)
                {
                    try
                    {
                        _rightTopImagePath = fileName;
                        _rightTopImageSource = new BitmapImage(new Uri(_rightTopImagePath));
                    }
                    catch
                    {
                        _rightTopImagePath = string.Empty;
                        _rightTopImageSource = null;
                    }
                    OnPropertyChanged("RightTopImage");
                }
            }
            else if (dbObject.Record.AssetType == assetType.GetTypeIdByName("Video"))
            {
                _rightTopImageSource = null;
                _rightTopImagePath = string.Empty;
                if (_rightTopImageFile != fileName)
                {
                    OpenPlayer(ref _rightTopImagePlayer, fileName);
                    _rightTopImageFile = fileName;
                }

                MultiPlayer.Seek(_rightTopImagePlayer, (UInt64)(position * 10000000.0), -1, null);
            }
        }

        /// <summary>
        /// These IDs hold the last sample copied for each top slot, so the render handler skips a
        /// sample it has already copied.
        /// </summary>
        UInt64 _leftTopImageID = 0;
        UInt64 _rightTopImageID = 0;

        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // Side images are copied only while their show flag is set, and every frame's current
            // sample is copied again.
            if (IsShowLeftImage)
            {
                // A sample ID of 0 means the player has nothing to show.
                var sampleId = MultiPlayer.GetCurrentSample(_leftImagePlayer);
                if (sampleId != 0)
                {
                    MultiPlayerInlaySample iSample = new MultiPlayerInlaySample(sampleId);

                    int pixelX = iSample.GetWidth();
                    int pixelY = iSample.GetHeight();

                    // A zero-sized sample stops the player and leaves the bitmap as it was.
                    if (pixelX == 0 || pixelY == 0)
                    {
                        MultiPlayer.Stop(_leftImagePlayer);
                    }
                    else
                    {
                        // The bitmap is reallocated only when the sample size differs from it.
                        if (_leftIopBitmap != null)
                        {
                            if (_leftIopBitmap.Width != pixelX || _leftIopBitmap.Height != pixelY)
                            {
                                _leftIopBitmap.Dispose();
                                _leftIopBitmap = null;
                            }
                        }

                        if (_leftIopBitmap == null)
                        {
                            _leftIopBitmap = new IopBitmap(pixelX, pixelY, false);
                            // A new allocation raises ImageSource, which is separate from
                            // LeftImage.
                            OnPropertyChanged("ImageSource");
                        }

                        // The sample is copied into the bitmap's raw buffer, and the bitmap is
                        // then invalidated so WPF redraws it.
                        iSample.ReadBuffer(_leftIopBitmap.RawData);
                        OnPropertyChanged("LeftImage");
                        _leftIopBitmap.IoBitmap.Invalidate();
                    }

                    // The sample is released on both the zero-size path and the copy path.
                    iSample.Release();
                }
            }

            // The right slot repeats the same per-frame copy, gated by IsShowRightImage.
            if (IsShowRightImage)
            {
                var sampleId = MultiPlayer.GetCurrentSample(_rightImagePlayer);
                if (sampleId != 0)
                {
                    MultiPlayerInlaySample iSample = new MultiPlayerInlaySample(sampleId);

                    int pixelX = iSample.GetWidth();
                    int pixelY = iSample.GetHeight();

                    if (pixelX == 0 || pixelY == 0)
                    {
                        MultiPlayer.Stop(_rightImagePlayer);
                    }
                    else
                    {
                        if (_rightIopBitmap != null)
                        {
                            if (_rightIopBitmap.Width != pixelX || _rightIopBitmap.Height != pixelY)
                            {
                                _rightIopBitmap.Dispose();
                                _rightIopBitmap = null;
                            }
                        }

                        if (_rightIopBitmap == null)
                        {
                            _rightIopBitmap = new IopBitmap(pixelX, pixelY, false);
                            OnPropertyChanged("ImageSource");
                        }

                        iSample.ReadBuffer(_rightIopBitmap.RawData);
                        OnPropertyChanged("RightImage");
                        _rightIopBitmap.IoBitmap.Invalidate();
                    }

                    iSample.Release();
                }
            }

            // Top slots have no show flag. They read every frame but copy only when the sample ID
            // differs from the last copied one.
            var id1 = MultiPlayer.GetCurrentSample(_leftTopImagePlayer);
            // The ID is recorded before the size check, so a zero-sized sample is not examined
            // again on later frames.
            if (id1 != 0 && id1 != _leftTopImageID)
            {
                _leftTopImageID = id1;
                MultiPlayerInlaySample iSample = new MultiPlayerInlaySample(_leftTopImageID);

                int pixelX = iSample.GetWidth();
                int pixelY = iSample.GetHeight();

                // A zero-sized left-top sample stops the player and keeps the previous bitmap.
                if (pixelX == 0 || pixelY == 0)
                {
                    MultiPlayer.Stop(_leftTopImagePlayer);
                }
                else
                {
                    if (_leftTopIopBitmap != null)
                    {
                        if (_leftTopIopBitmap.Width != pixelX || _leftTopIopBitmap.Height != pixelY)
                        {
                            _leftTopIopBitmap.Dispose();
                            _leftTopIopBitmap = null;
                        }
                    }

                    if (_leftTopIopBitmap == null)
                    {
                        _leftTopIopBitmap = new IopBitmap(pixelX, pixelY, false);
                    }

                    iSample.ReadBuffer(_leftTopIopBitmap.RawData);
                    OnPropertyChanged("LeftTopImage");
                    _leftTopIopBitmap.IoBitmap.Invalidate();
                }

                iSample.Release();
            }

            // The right top uses the same copy-once logic with its own last-sample ID.
            var id2 = MultiPlayer.GetCurrentSample(_rightTopImagePlayer);
            if (id2 != 0 && id2 != _rightTopImageID)
            {
                _rightTopImageID = id2;
                MultiPlayerInlaySample iSample = new MultiPlayerInlaySample(_rightTopImageID);

                int pixelX = iSample.GetWidth();
                int pixelY = iSample.GetHeight();

                // A zero-sized right-top sample also sets the fill flag and raises RightTopImage.
                // In Trim mode the getter then returns the selected clip's last-frame thumbnail.
                if (pixelX == 0 || pixelY == 0)
                {
                    MultiPlayer.Stop(_rightTopImagePlayer);
                    isNeedFillRightTopImage = true;
                    OnPropertyChanged("RightTopImage");
                }
                else
                {
                    if (_rightTopIopBitmap != null)
                    {
                        if (_rightTopIopBitmap.Width != pixelX || _rightTopIopBitmap.Height != pixelY)
                        {
                            _rightTopIopBitmap.Dispose();
                            _rightTopIopBitmap = null;
                        }
                    }

                    if (_rightTopIopBitmap == null)
                    {
                        _rightTopIopBitmap = new IopBitmap(pixelX, pixelY, false);
                    }

                    // A valid sample clears the fill flag so the player bitmap is shown again.
                    isNeedFillRightTopImage = false;
                    iSample.ReadBuffer(_rightTopIopBitmap.RawData);
                    OnPropertyChanged("RightTopImage");
                    _rightTopIopBitmap.IoBitmap.Invalidate();
                }

                iSample.Release();
            }
        }

        private void ClearImage()
        {
            // Each slot's player is closed, its handle zeroed, and its cached file, path and
            // picture cleared. The bitmaps and last-sample IDs are kept.
            ClosePlayer(_leftImagePlayer);
            _leftImagePlayer = 0;
            _leftImageFile = string.Empty;
            _leftImagePath = string.Empty;
            _leftImageSource = null;

            ClosePlayer(_rightImagePlayer);
            _rightImagePlayer = 0;
            _rightImageFile = string.Empty;
            _rightImagePath = string.Empty;
            _rightImageSource = null;

            // The top slots are reset the same way, so the next top refresh reopens their files.
            ClosePlayer(_leftTopImagePlayer);
            _leftTopImagePlayer = 0;
            _leftTopImageFile = string.Empty;
            _leftTopImagePath = string.Empty;
            _leftTopImageSource = null;

            ClosePlayer(_rightTopImagePlayer);
            _rightTopImagePlayer = 0;
            _rightTopImageFile = string.Empty;
            _rightTopImagePath = string.Empty;
            _rightTopImageSource = null;
        }
    }
}
