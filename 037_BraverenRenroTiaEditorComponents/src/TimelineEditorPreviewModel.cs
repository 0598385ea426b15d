/*
 * Preview model for a timeline editor that can show normal timeline playback, a title rendered by
 * a nested title player, or an image-crop preview of a clip. TimelineEditType records what is
 * being edited and TimelinePreviewType what the preview currently shows. OpenPlayer and
 * EditImgCrop set both, while a transport play, via DealTitlePlay, drops the preview back to
 * Timeline and PlayerPropertyChanged restores it when the main player stops. The titler arrives
 * through the title player's status event, and this model is then passed as adapter to nested
 * title editor models. The titler's change events are re-dispatched to the application dispatcher
 * to update duration, safe areas and the flat flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;

using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelineEditorPreviewModel : GenericPreviewModel, ITimelineEditorPreviewModel, IIMGAdapterModel
    {
        #region Constructor & Destructor
        /// <summary>
        /// Creates the title player model, the title transport model and the crop model, nests each
        /// and wires their events; the title transport model is nested only if an implementation
        /// was found.
        /// </summary>
        public TimelineEditorPreviewModel()
        {
            _titlePlayerModel = ClassTypeImplementingInterface.CreateInstance<ITitlePlayerModel>();
            AddNestedModel(_titlePlayerModel as Braveren.AppFramework.WPF.Model);
            _titlePlayerModel.PropertyChanged += OnTitlePlayerChanged;
            _titlePlayerModel.PlayerStatusChanged += OnTitlePlayerModelStatusChanged;
            _titlePlayerModel.PreDealPointEvent += new PreDealPointDelegate(PreDealPoint);
            _titleTransportModel = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
            if (_titleTransportModel != null)
            {
                AddNestedModel(_titleTransportModel as Braveren.AppFramework.WPF.Model);
            }
            _imgCropModel = new ImgCropPreviewModel();
            _imgCropModel.PropertyChanged += ImgCropModel_PropertyChanged;
            AddNestedModel(_imgCropModel);
        }

        #region Shutdown
        public override bool Shutdown()
        {
            // Closes the title player before detaching its handlers; removing with a new
            // PreDealPointDelegate works because delegate equality compares target and method.
            if (_titlePlayerModel != null)
            {
                _titlePlayerModel.ClosePlayer();
                _titlePlayerModel.PropertyChanged -= OnTitlePlayerChanged;
                _titlePlayerModel.PlayerStatusChanged -= OnTitlePlayerModelStatusChanged;
                _titlePlayerModel.PreDealPointEvent -= new PreDealPointDelegate(PreDealPoint);
                _titlePlayerModel = null;
            }

            return base.Shutdown();
        }
        #endregion
        #endregion

        #region callbacks

        private void OnTitlePlayerChanged(object sender, PropertyChangedEventArgs e)
        { }
        private delegate void OnTitleChangedDelegate(object sender, TitleChangedEventArgs changedArgs);
        private void OnTitlerChanged(object sender, TitleChangedEventArgs e)
        {
            // BeginInvoke queues the handler at Send priority and returns at once, so the titler's
            // event call does not wait for the UI update; sender and args are passed through as
            // the delegate's arguments.
            AppDispatcher.BeginInvoke(DispatcherPriority.Send, new OnTitleChangedDelegate(OnTitleChangedUIThread), sender, new Object[] { e });
        }
        private void OnTitleChangedUIThread(object sender, TitleChangedEventArgs e)
        {
            // Each SceneChange entry rereads the whole scene duration from the titler and pushes
            // it to the title player; other notification types are ignored, and the refreshes
            // below run once per notification batch, even an empty one.
            foreach (TitleChangedInfo info in e.ChangedObjectIds)
            {
                switch (info.type)
                {
                    case TitlerNotificationTypes.SceneChange:
                        if (Titler != null)
                        {
                            MTime totalDuration = new MTime(Titler.GetSceneDuration());
                            if (_titlePlayerModel != null)
                                _titlePlayerModel.SetDuration(totalDuration);
                        }
                        break;
                    default:
                        break;
                }
            }

            RefreshTitleSafe();
            RefreshIsCurDivisionFlat();
        }

        #endregion

        #region Overrides
        #endregion

        #region Private Method
        private void UpdateAdapterOnNestedModels(IModel Model, IIMGAdapterModel NewAdapterValue)
        {
            // Only direct children are visited, not their own nested models, and children that are
            // not IBaseTitleEditorModel are left alone.
            if (Model.HasNestedModels)
            {
                IEnumerable<IModel> nestedModels = Model.NestedModels;
                foreach (IModel nestedModel in nestedModels)
                {
                    if (nestedModel is IBaseTitleEditorModel)
                    {
                        IBaseTitleEditorModel editorModel = nestedModel as IBaseTitleEditorModel;
                        editorModel.Adapter = NewAdapterValue;
                    }
                }
            }
        }

        private void OnTitlePlayerModelStatusChanged(object sender, Boolean IsReady, Braveren.TaltaNia.ITitler titler)
        {
            // On ready, the old titler's Changed handler is removed before the new titler is
            // stored, so at most one titler feeds OnTitlerChanged; a null titler returns early and
            // leaves the nested adapters as they were. On not-ready, the adapters are cleared
            // before Titler is set to null.
            if (IsReady)
            {
                //  Free the old titler (if any).
                if (Titler != null)
                {
                    Titler.Changed -= OnTitlerChanged;
                }
                Titler = titler;
                if (Titler == null)
                {
                    return;
                }
                IIMGAdapterModel Adapter = this;
                if (Titler != null)
                {
                    //  Hook up event code.
                    Titler.Changed += OnTitlerChanged;
                }
                //  Pass the new value around to all the nested models that use it.
                UpdateAdapterOnNestedModels(this, Adapter);
            }
            else
            {
                //  The titler went away.
                if (Titler != null)
                {
                    Titler.Changed -= OnTitlerChanged;
                }
                //  Pass around null values to all the nested models that use this.
                UpdateAdapterOnNestedModels(this, null);

                Titler = null;
            }
        }

        /// <summary>
        /// Passed to the title player's PreDealPointEvent; it leaves the point unchanged and always
        /// answers true.
        /// </summary>
        public bool PreDealPoint(ref System.Windows.Point pt)
        {
            return true;
        }
        #endregion

        #region Public Method


        public void OpenPlayer(uint DocumentId, ID EditID, ID ViewID, ID SoloNodeID, SoloContextMode defaultMode, IMGMode Mode, TitleEditorType Type, MTime start, MTime end, bool isForceOpen)
        {
            // Removing before adding keeps exactly one DealPlay subscription however often
            // OpenPlayer is called, since removing an absent handler does nothing.
            if (M_Transport != null)
            {
                M_Transport.DealPlay -= DealTitlePlay;
                M_Transport.DealPlay += DealTitlePlay;
            }

            _titleEditType = Type;

            // For the same document, edit and view IDs and range with no force, there are two
            // outcomes. If only the mode differs, the mode is updated and the full open below
            // still runs. If nothing differs, the call just refreshes safe areas and the flat flag
            // and returns.
            if (_titler != null &&
                _titleDoc != null &&
                _titleDoc.DocumentId == DocumentId &&
                _sourceID == EditID &&
                _viewID == ViewID &&
                _titleStart == start &&
                _titleEnd == end &&
                !isForceOpen)
            {
                if (_mode != Mode)
                {
                    _mode = Mode;
                }
                else
                {
                    RefreshTitleSafe();
                    RefreshIsCurDivisionFlat();
                    return;
                }
            }

            //  Check to determine if we are going to shut down the titler.
            if (DocumentId == uint.MaxValue)
            {
                //  Check if we actually have to close anything.

                //  We may have an invalid or not open view and source, so we explicitly check for that case.
                if (_titleDoc != null || _viewID != Braveren.TaltaNia.ID.InvalidId || _sourceID != Braveren.TaltaNia.ID.InvalidId
                    || _titlePlayerModel.Document != null || TimelineEditType == TimelinePreviewType.Title)
                {
                    // A DocumentId of uint.MaxValue means close, and this branch runs only when
                    // something title-related is still open or the edit type is Title. It clears
                    // the document and IDs, closes the title player, returns both types to
                    // Timeline and moves the main player to the timeline scrubber time.
                    _titleDoc = null;
                    _viewID = Braveren.TaltaNia.ID.InvalidId; ;
                    _sourceID = Braveren.TaltaNia.ID.InvalidId; ;

                    _titlePlayerModel.Document = null;

                    _titlePlayerModel.ClosePlayer();

                    TimelineEditType = TimelinePreviewType.Timeline;

                    RefreshTitleSafe();
                    RefreshIsCurDivisionFlat();

                    TimelinePreviewType = TimelinePreviewType.Timeline;

                    if (_M_Player != null && _M_Player.Player != null)
                    {
                        _M_Player.Player.Position = new MTime(TimelineModel.ScrubberTime);
                    }

                    ResetScale();
                }
                return;
            }

            // The document is looked up only when it changes; if the document manager or the
            // document is missing, the method returns with all earlier state untouched apart from
            // the DealPlay subscription.
            if (_titleDoc == null || _titleDoc.DocumentId != DocumentId)
            {
                var documentManager = Braveren.AppFramework.PublicInterface.Get<IDocumentManager>();
                if (documentManager == null)
                {
                    return;
                }
                var Doc = documentManager.GetDocument(DocumentId);
                if (Doc == null)
                {
                    return;
                }
                _titleDoc = Doc;
            }

            // Stop any playing.
            if (IsPlaying)
            {
                Stop();
            }

            _titleStart = start;
            _titleEnd = end;
            _mode = Mode;
            _viewID = ViewID;
            _sourceID = EditID;

            _titlePlayerModel.Document = _titleDoc;

            _titlePlayerModel.TransportModel = _titleTransportModel;

            // The start position comes from the timeline scrubber, and the title player opens at
            // that position within the stored start and end range.
            Position = new MTime(TimelineModel.ScrubberTime);

            _titlePlayerModel.OpenPlayer(EditID, ViewID, SoloNodeID, defaultMode, Mode, _titleStart, _titleEnd, Position);

            // Both types become Title here; from now on Position, Seek and player position changes
            // are also routed to the title player.
            TimelineEditType = TimelinePreviewType.Title;
            TimelinePreviewType = TimelinePreviewType.Title;
        }

        private void DealTitlePlay(object sender, RoutedEventArgs e)
        {
            // Runs when the transport deals a play: the preview switches to Timeline so playback
            // is shown from the main player, while TimelineEditType stays Title, which lets
            // PlayerPropertyChanged reopen the title when playback stops.
            TimelinePreviewType = TimelinePreviewType.Timeline;
        }

        protected override void PlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                // Work is done only when the main player's position differs from the cached
                // _position, so repeated notifications of the same time do nothing here.
                MTime tempPosition = _position;
                if (tempPosition != _M_Player.Position)
                {
                    // Preventing MTime exception
                    if (_M_Player.Position.Seconds < -10000000.0 || _M_Player.Position.Seconds > 10000000.0)
                    {
                        // Positions beyond ten million seconds either way are treated as 0. For
                        // example, a reported 2e7 s becomes 0, and if the cache already holds 0
                        // the method returns before the base handler runs.
                        if (tempPosition == 0)
                        {
                            return;
                        }
                        tempPosition = new MTime(0);
                    }
                    else
                    {
                        tempPosition = _M_Player.Position;
                    }
                    if (TimelineEditType == TimelinePreviewType.Title && TimelinePreviewType == TimelinePreviewType.Title)
                    {
                        TitlePlayerModel.Seek(tempPosition);
                    }
                    _position = tempPosition;
                    OnPropertyChanged("Position");

                    //  Update scroll position if we need to.
                    double adjustScroll = tempPosition.Seconds - (PreviewTimeSpan / 2.0).Seconds;
                    // The preview window is centred on the new position and then clamped. With
                    // position 30 s and a 10 s span it starts at 25 s, and with position 2 s and
                    // StartPos 0 the raw -3 s is raised to 0. The upper clamp is applied last, so
                    // it wins when the range is shorter than the span.
                    if (adjustScroll < StartPos.Seconds)
                        adjustScroll = StartPos.Seconds;
                    if (adjustScroll > EndPos.Seconds - PreviewTimeSpan)
                        adjustScroll = EndPos.Seconds - PreviewTimeSpan;
                    PreviewPosition = new MTime(adjustScroll);
                }

                // Outside title editing, a Position notification ends here, so the base handler
                // only sees Position changes while a title is edited.
                if (TimelineEditType != TimelinePreviewType.Title)
                {
                    return;
                }
            }
            else if (e.PropertyName == "IsPlaying")
            {
                // When playback stops while a title is edited but the preview shows the timeline,
                // the title inlay is reset and the title player is reopened at the main player's
                // position with SoloContextMode.All. The preview then returns to Title. A stop
                // during clip ingest just switches the preview back to ClipMediaIngest.
                if (TimelineEditType == TimelinePreviewType.Title && TimelinePreviewType == TimelinePreviewType.Timeline && !_M_Player.IsPlaying)
                {
                    OnPropertyChanged("ResetTitleInlay");

                    _titlePlayerModel.OpenPlayer(_sourceID, ViewID, _sourceID, SoloContextMode.All, _mode, _titleStart, _titleEnd, Player.Position);
                    TimelinePreviewType = TimelinePreviewType.Title;
                }
                if (TimelineEditType == TimelinePreviewType.ClipMediaIngest && TimelinePreviewType == TimelinePreviewType.Timeline && !_M_Player.IsPlaying)
                {
                    TimelinePreviewType = TimelinePreviewType.ClipMediaIngest;
                }
            }
            else if (e.PropertyName == "Player")
            {
                // Each newly assigned player gets its cache switched on.
                if (_M_Player != null && _M_Player.Player != null){
                    this._M_Player.Player.UseCache = true;
                }
            }

            base.PlayerPropertyChanged(sender, e);
        }
        private void ImgCropModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two crop properties are relayed, under the same names, to listeners of
            // this model.
            if (e.PropertyName == "ValuePropertyBagParameter")
            {
                OnPropertyChanged(e.PropertyName);
            }
            else if (e.PropertyName == "ApplyCrop")
            {
                OnPropertyChanged("ApplyCrop");
            }
        }

        public void TryReOpen()
        {
            // Does nothing unless the title player is already open; the reopen keeps the stored
            // IDs and mode but passes no start, end or position.
            if (!_titlePlayerModel.IsPlayerOpen)
            {
                return;
            }
            _titlePlayerModel.OpenPlayer(_sourceID, _viewID, _sourceID, SoloContextMode.All, _mode);
        }
        public void RefreshTitleSafe()
        {
            ISettings setting = PublicInterface.Get<ISettings>();
            if (setting != null && Titler != null)
            {
                //SafeAreaType 1, Title Safe, ActionSafe=2; 3, Graphics Safe;4, Center Cut
                SafeAreaType savedSafeType = (SafeAreaType)setting.ReadSettingInt("Runtime", "TitleSafe", (int)SafeAreaType.HDTV);
                // The stored setting, defaulting to HDTV, is applied only when it differs from
                // what the titler currently shows, and nothing happens without settings or a
                // titler.
                SafeAreaType oldSafeType = Titler.AreSafeAreasShown();
                if (savedSafeType != oldSafeType)
                {
                    Titler.ShowSafeAreas(savedSafeType);
                }
            }
        }

        /// <summary>
        /// Refresh title is flat property.
        /// </summary>
        public void RefreshIsCurDivisionFlat()
        {
            // Stays false unless a text title is being edited in title mode with a titler present
            // and SequenceHelper reports a selected text layer other than -1.
            bool isFlat = false;
            if (_titleEditType == TitleEditorType.TextEditor &&
                TimelineEditType == TimelinePreviewType.Title &&
                Titler != null)
            {
                int selectLayer = SequenceHelper.GetSelectTextLayer(this);
                if (selectLayer != -1)
                {
                    Motion3DSelectType selectType = Titler.GetMotion3DSelectType(selectLayer);
                    isFlat = Titler.GetIsFlat(selectLayer, selectType);
                }
            }
            IsCurDivisionFlat = isFlat;
        }

        public override void Seek(MTime pos)
        {
            // To prevent jerky scrubbing.
            if (TimelineEditType == TimelinePreviewType.Title && TimelinePreviewType == TimelinePreviewType.Title)
            {
                // While the title player is opening or closed, a seek reopens it at the target
                // position instead of seeking; the main player is sought in every case.
                if (_titlePlayerModel.IsPlayerOpen && !_titlePlayerModel.IsPlayerOpening)
                {
                    _titlePlayerModel.Seek(pos);
                }
                else
                {
                    // Reopen the player and see.
                    _titlePlayerModel.OpenPlayer(_sourceID, _viewID, _sourceID, SoloContextMode.All, _mode, _titleStart, _titleEnd, pos);
                }
            }

            base.Seek(pos);
        }
        public override void Stop()
        {
            base.Stop();
        }

        public bool EditImgCrop(OpenImgCropParameter p)
        {
            // A null parameter ends cropping: the clip is cleared, both types return to Timeline
            // and the main player redraws one frame. Otherwise the clip is loaded and both types
            // switch to ClipMediaIngest. The types change whatever RefreshClip returns, and its
            // result becomes the method's result.
            bool ret = false;
            if (p == null)
            {
                ret = _imgCropModel.RefreshClip(null, ImgCorrectionEditType.ImgCrop);
                this.TimelinePreviewType = TimelinePreviewType.Timeline;
                this.TimelineEditType = TimelinePreviewType.Timeline;
                M_Player.ForceUpdateOneFrame();
            }
            else
            {
                ret = _imgCropModel.RefreshClip(p.Clip, p.Type);
                this.TimelinePreviewType = TimelinePreviewType.ClipMediaIngest;
                this.TimelineEditType = TimelinePreviewType.ClipMediaIngest;
            }
            return ret;
        }

        #region TimelineEditType

        /// <summary>
        /// Gets or sets the timeline edit type.
        /// </summary>
        /// <value>The type of the timeline edit.</value>
        public TimelinePreviewType TimelineEditType
        {
            // Notifies only on an actual change; together with TimelinePreviewType it decides
            // whether positions and seeks are routed to the title player.
            get { return _timelineEditType; }
            set
            {
                if (_timelineEditType != value)
                {
                    _timelineEditType = value;
                    OnPropertyChanged("TimelineEditType");
                }
            }
        }

        #endregion

        #region TimelinePreviewType

        /// <summary>
        /// Gets or sets the Timeline Preview Type.
        /// </summary>
        /// <value>The type of the Timeline Preview.</value>
        public TimelinePreviewType TimelinePreviewType
        {
            get { return _TimelinePreviewType; }
            set
            {
                if (_TimelinePreviewType != value)
                {
                    _TimelinePreviewType = value;
                    OnPropertyChanged("TimelinePreviewType");
                }
            }
        }

        #endregion

        #region Public Props
        public IIMGPlayerModel TitlePlayerModel
        {
            get
            {
                return _titlePlayerModel;
            }
        }

        public ITitler Titler
        {
            get
            {
                return _titler;
            }
            set
            {
                if (_titler != value)
                {
                    // PropertyChanging is raised before the field changes, then safe areas and the
                    // flat flag are refreshed against the new titler before PropertyChanged.
                    PropertyChanging?.Invoke(this, new PropertyChangingEventArgs("Titler"));
                    _titler = value;
                    RefreshTitleSafe();
                    RefreshIsCurDivisionFlat();
                    this.OnPropertyChanged("Titler");
                }
            }
        }

        public int IMGInstanceID
        {
            get
            {
                if (Titler == null)
                {
                    return -1;
                }
                return Titler.GetTitlerID();
            }
        }

        public override Boolean IsPlaying
        {
            get
            {
                if (this.Player != null)
                {
                    // With a player present, Loaded and Recording count as playing as well as
                    // PlayFwd; the base value is used only when there is no player.
                    return this.Player.State == PlayerStates.Loaded
                        || this.Player.State == PlayerStates.PlayFwd
                        || this.Player.State == PlayerStates.Recording;
                }
                return base.IsPlaying;
            }

            set
            {
                base.IsPlaying = value;
            }
        }

        public override MTime Position
        {
            get
            {
                return base.Position;
            }
            set
            {
                // The title transport is kept in step only in full title mode; the base position
                // is set in every case.
                if (TimelineEditType == TimelinePreviewType.Title && TimelinePreviewType == TimelinePreviewType.Title && _titleTransportModel != null)
                {
                    _titleTransportModel.Position = value;
                }
                base.Position = value;
            }
        }

        public ID SourceID
        {
            get { return _sourceID; }
        }

        public ID ViewID
        {
            get { return _viewID; }
        }

        public ICommandSequence CommandSequence
        {
            get { return _commandSequence; }
            set
            {
                _commandSequence = value;
                // The sequence is also handed to the title player and the crop model when they are
                // CommandEnabledModel instances.
                if (_titlePlayerModel is ElromexTools.CommandEnabledModel)
                {
                    (_titlePlayerModel as ElromexTools.CommandEnabledModel).CommandSequence = value;
                }
                var ImgCropCommand = (_imgCropModel as ElromexTools.CommandEnabledModel);
                if (ImgCropCommand != null)
                {
                    ImgCropCommand.CommandSequence = value;
                }
            }
        }
        public override TimelineMediaEditorModel TimelineMediaModel
        {
            get
            {
                return _TimelineMediaModel;
            }
            set
            {
                if (_TimelineMediaModel != value)
                {
                    _TimelineMediaModel = value;
                    OnPropertyChanged("TimelineMediaModel");
                }
            }
        }

        public bool IsCurDivisionFlat
        {
            get
            {
                return _isCurDivisionFlat;
            }
            set
            {
                if (_isCurDivisionFlat != value)
                {
                    _isCurDivisionFlat = value;
                    OnPropertyChanged("IsCurDivisionFlat");
                }
            }
        }
        private System.Windows.Threading.Dispatcher AppDispatcher
        {
            get
            {
                // Application.Current.Dispatcher is captured on first use and reused afterwards.
                if (_appDispatcher == null)
                {
                    _appDispatcher = System.Windows.Application.Current.Dispatcher;
                }
                return _appDispatcher;
            }
        }

        public IImgCropPreviewModel ImgCropModel
        {
            get
            {
                return _imgCropModel;
            }
        }

        #endregion

        #endregion

        public event PropertyChangingEventHandler PropertyChanging;
        
        #region Private Member

        private TimelineMediaEditorModel _TimelineMediaModel;

        private ImgCropPreviewModel _imgCropModel;

        #region Title private member
        /// <summary>
        /// The Title Transport Model
        /// </summary>
        private ITransportModel _titleTransportModel;
        private ITitler _titler;
        private ID _sourceID;
        private ID _viewID;
        private IMGMode _mode;
        private TitleEditorType _titleEditType;
        private IIMGPlayerModel _titlePlayerModel;
        /// <summary>
        /// The default range runs from 0 to positive infinity; OpenPlayer compares the stored range
        /// with its arguments to detect an unchanged open.
        /// </summary>
        private MTime _titleStart = new MTime(0.0);
        private MTime _titleEnd = MTime.PInfinity;
        private Dispatcher _appDispatcher = null;
        private ICommandSequence _commandSequence = null;
        #endregion

        private IDocument _titleDoc = null;
        private bool _isCurDivisionFlat = false;
        private TimelinePreviewType _TimelinePreviewType;

        private TimelinePreviewType _timelineEditType;
        #endregion
    }
}
