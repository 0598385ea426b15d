/*
 * Editor model for a morphing transition on a timeline clip. Setting objData with an
 * ObjectsInDocument finds the parent sequence, track and transition in the document, works out
 * whether the transition is the clip's fade-in or fade-out, and reads the sequence's video format.
 * SetDocument then subscribes to document changes and loads the preview range, the two
 * adjust-point lists and the start and end frames, in that order. Point edits from the view come
 * back through OnAdjustPointListChanged as interpolation commands, and fade drags come through
 * UpdateTransition as adjust-fade commands. Document changes are replayed on the UI dispatcher,
 * which re-reads points, ranges and frames and feeds the Tl* values behind the intro, emphasis and
 * extro timing properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;


using System.Windows.Threading;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using System.ComponentModel;

using Braveren.TaltaNia.Commands.Sequence;
using PinnacleServices = Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;



namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
    /// <summary>
    /// Owns three nested models (pan-zoom, bottom bar, preview player) and keeps per-transition
    /// state that stays valid only while a document is set.
    /// </summary>
    class MorphingTransitionEditorModel : EditorModel, IMorphingTransitionEditorModel
    {

        public string Description
        {
            get { return "MorphingTransition Editor Model"; }
        }

        public virtual string EditorWindowName
        {
            get
            {
                return StringTranslator.GetString("MorphingTransitionEditorModel.EditorWindowName");
            }
        }

        /// <summary>
        /// Dispatcher of the thread that constructs the model. OnDocumentChanged re-posts every
        /// document notification to it, so all handling runs on that thread.
        /// </summary>
        private Dispatcher _uiDispatcher;
        private IEditorBottomBarModel _editorBBModel;
        private IPanZoomModel _panZoomModel;
        private IPreviewMediaPlayerModel _previewModel;

        private ITrack _parentTrack;
        private ISequence _parentSequence;
        private ISequence _rootSequence;

        /// <summary>
        /// Filled by GetTrackAndIndex only when sequence, track and transition were all resolved;
        /// otherwise they keep their previous values (zero on a new model).
        /// </summary>
        private uint _trackIndex;
        private uint _clipIndex;

        public VideoFormat VideoFormat { get; set; }

        private ITransition _transition;
        private ID _sourceID;
        private IDocument _document;

        private List<System.Windows.Point> _startFrameAdjustPointList;
        private List<System.Windows.Point> _endFrameAdjustPointList;
        private double _visibleTimespan;
        private double _visibleStartTime;
        private System.Windows.Media.ImageSource _startFrame;
        private System.Windows.Media.ImageSource _endFrame;
        /// <summary>
        /// Set to FadeIn or FadeOut only when the transition matches one of the clip's fades. Every
        /// branch below treats any value other than FadeIn as the fade-out case.
        /// </summary>
        private Braveren.TaltaNia.Commands.Sequence.TransitionType _transitionType;
        private bool _hasOverlapIn;
        private bool _hasOverlapOut;

        /// <summary>
        /// uint.MaxValue marks "no document open". SetDocument replaces it with the document's
        /// version and CloseDocument restores it.
        /// </summary>
        private uint _initialDocumentVersion = uint.MaxValue;

        public MorphingTransitionEditorModel()
        {
            UEIPCS.UEIPAdapter.Trace("MorphingTransitionEditor", "Open");
            using (GBMess gb = new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorModel()"))
            {
                // Captured here rather than later, so the model must be constructed on the UI
                // thread for the marshalling in OnDocumentChanged to reach it.
                _uiDispatcher = Dispatcher.CurrentDispatcher;

                _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
                AddNestedModel(_panZoomModel);

                _editorBBModel = ClassTypeImplementingInterface.CreateInstance<IEditorBottomBarModel>();
                // The pan-zoom model is handed to the bottom bar before its state is set. The null
                // check covers CreateInstance returning no pan-zoom model.
                _editorBBModel.PanZoomModel = _panZoomModel;
                if (_editorBBModel.PanZoomModel != null)
                {
                    _editorBBModel.PanZoomModel.PanZoomState = PanZoomStates.FullImage;
                }
                // The bottom bar shows only the pan/zoom control and the view mode cluster.
                _editorBBModel.Elements = EditorBottomBarElements.PanZoom | EditorBottomBarElements.ViewModeCluster;
                AddNestedModel(_editorBBModel);

                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                if (_previewModel != null)
                {
                    // Preview renders at render quality. The subscription forwards the preview's
                    // original size into the pan-zoom model and is removed again in Shutdown.
                    _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Render;
                    _previewModel.PropertyChanged += OnPreviewModelChanged;
                }
                AddNestedModel(_previewModel);
            }
        }

        /// <summary>
        /// Base initialization runs first, then the bottom bar is initialized with this model as
        /// its owner.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            var timing = new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorModel::Initialize");
            try
            {
                base.Initialize(info);

                if (_editorBBModel != null)
                {
                    _editorBBModel.Initialize(this);
                }
            }
            finally
            {
                // Disposing in finally ensures the GBMess instance is disposed even when
                // base.Initialize or the bottom bar throws.
                if (timing != null)
                {
                    timing.Dispose();
                }
            }
        }

        /// <summary>
        /// Unhooks the preview handler, shuts down the base model, then drops the document
        /// subscription through CloseDocument. It always reports success.
        /// </summary>
        public override bool Shutdown()
        {
            UEIPCS.UEIPAdapter.Trace("MorphingTransitionEditor", "Close");

            if (_previewModel != null)
            {
                _previewModel.PropertyChanged -= OnPreviewModelChanged;
            }
            base.Shutdown();
            CloseDocument();
            return true;
        }

        public override object objData
        {
            set
            {
                using (GBMess gb = new GBMess(DebugUser.Perf.Misc.OpenEditor, "MorphingTransitionEditorModel::objData::set"))
                {
                    // The value is stored through the base setter and read back through the
                    // getter. A null value returns early and leaves all resolved fields as they
                    // were.
                    base.objData = value;

                    if (objData == null)
                    {
                        return;
                    }

                    // Track and sequence are cleared before resolving, but _transition is not, so
                    // it keeps its earlier value when the new object path contains no transition.
                    _parentTrack = null;
                    _parentSequence = null;

                    if(objData is ObjectsInDocument)
                    {
                        ObjectsInDocument info = objData as ObjectsInDocument;

                        IDocumentManager dManager = PublicInterface.Get<IDocumentManager>();
                        IDocument document = dManager.GetDocument(info.Document.DocumentId);

                        if (document != null)
                        {
                            _rootSequence = document.GetObject(document.RootObjectId).As<ISequence>();

                            // Index 0 is skipped. Each remaining entry is tried as track, sequence
                            // and transition, and later matches overwrite earlier ones, so the
                            // last of each kind wins; for a path like [root, sequence, track,
                            // transition] all three get set.
                            for (int i = 1; i < info.AllObjects.Length; i++)
                            {
                                ITrack track = document.GetObject(info.AllObjects[i]).As<ITrack>();
                                if (track != null)
                                {
                                    _parentTrack = track;
                                }
                                ISequence sequence = document.GetObject(info.AllObjects[i]).As<ISequence>();
                                if (sequence != null)
                                {
                                    _parentSequence = sequence;
                                }
                                ITransition transition = document.GetObject(info.AllObjects[i]).As<ITransition>();
                                if (transition != null)
                                {
                                    _transition = transition;
                                }
                            }

                            // When no sequence appears in the path, the document's root sequence
                            // is used as the parent.
                            if (_parentSequence == null)
                            {
                                ISequence sequence = _rootSequence;
                                if (sequence != null)
                                {
                                    _parentSequence = sequence;
                                }
                            }

                            if (_parentSequence != null && _parentTrack != null && _transition != null)
                            {
                                // Track and clip indices are looked up for the edited object, and
                                // the transition is matched by ObjectId against that clip's
                                // fade-in and fade-out. If it matched both, FadeOut wins because
                                // it is checked second.
                                _parentSequence.GetTrackAndIndex(info.ObjectID, out _trackIndex, out _clipIndex);
                                ITransition fadeIn = _parentTrack.GetFadeIn(_clipIndex);
                                if (fadeIn != null && fadeIn.ObjectId == _transition.ObjectId)
                                {
                                    _transitionType = PinnacleServices.Commands.Sequence.TransitionType.FadeIn;
                                }
                                ITransition fadeOut = _parentTrack.GetFadeOut(_clipIndex);
                                if (fadeOut != null && fadeOut.ObjectId == _transition.ObjectId)
                                {
                                    _transitionType = PinnacleServices.Commands.Sequence.TransitionType.FadeOut;
                                }
                            }

                            //解析出VideoFormat
                            if (_parentSequence != null)
                            {
                                ISource sourceFromSeq = _parentSequence.As<ISource>();
                                // Fallback format with a frame length of 1/30 s and zero pixel
                                // size. It is kept only if reading the sequence's video info at
                                // time 0 fails.
                                VideoFormat videoFormatFromSeq = new VideoFormat()
                                {
                                    FrameLength = 1 / 30.0,
                                    PixelX = 0,
                                    PixelY = 0,
                                    PixelAspect = 1.0,
                                    InterlacedType = Braveren.TaltaNia.InterlacedType.Progressive,
                                    StereoscopicType = Braveren.TaltaNia.StereoscopicType.None,
                                    Bitrate = 0
                                };
                                VideoSourceInfo videoSourceInfo;
                                if (sourceFromSeq.GetVideoSourceInfo(new MTime(0.0), out videoSourceInfo))
                                {
                                    videoFormatFromSeq = videoSourceInfo.VideoFormat;
                                }
                                this.VideoFormat = videoFormatFromSeq;
                            }

                            // Opens the document even when track or transition could not be
                            // resolved. The later steps then return early on their own null
                            // checks.
                            SetDocument(document, info.ObjectID);
                        }
                    }
                }
            }
        }

        public IEditorBottomBarModel EditorBottomBarModel
        {
            get { return _editorBBModel; }
        }

        public IPanZoomModel PanZoomModel
        {
            get { return _panZoomModel; }
        }

        public IPreviewMediaPlayerModel PreviewModel
        {
            get { return _previewModel; }
        }

        /// <summary>
        /// Setting the ID also copies the clip's Name into the model, which works only if _document
        /// is already set; SetDocument assigns it in that order.
        /// </summary>
        private ID SourceID
        {
            get { return _sourceID; }
            set
            {
                _sourceID = value;

                if (_document != null)
                {
                    IObjectSnapshot instance = _document.GetObject(_sourceID);
                    if (instance != null && instance.Is<IBaseClip>())
                    {
                        IBaseClip info = instance.As<IBaseClip>();
                        Name = info.Name;
                    }
                }
            }
        }

        public IDocument Document
        {
            get { return _document; }
        }

        /// <summary>
        /// Unsubscribes and resets the version sentinel. With no document open it only resets the
        /// fields, so it can run before every SetDocument and again in Shutdown.
        /// </summary>
        private void CloseDocument()
        {
            if (_document != null)
            {
                _document.Changed -= OnDocumentChanged;
            }
            _document = null;

            _initialDocumentVersion = uint.MaxValue;
        }

        /// <summary>
        /// The order matters: the old document is released first, then the new one is refreshed and
        /// subscribed. SourceID must be set before UpdatePreviewRange, which looks the clip up by
        /// _sourceID. UpdatePreviewRange sets the Tl* values that LoadStartAndEndframe reads. A
        /// null document leaves the model with no document.
        /// </summary>
        public void SetDocument(IDocument document, ID sourceID)
        {
            CloseDocument();
            if (document == null)
                return;

            _document = document;
            _document.Refresh();
            _document.Changed += OnDocumentChanged;
            _initialDocumentVersion = _document.DocumentVersion;

            SourceID = sourceID;

            UpdatePreviewRange();
            SetAdjustPointListFromTransition();
            LoadStartAndEndframe();
        }

        /// <summary>
        /// May be raised on any thread. Events from other documents, or arriving after
        /// CloseDocument, are ignored; the rest are posted at Send priority to the captured
        /// dispatcher.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            IDocument document = sender as IDocument;

            if (_document != null && _document == document && _uiDispatcher != null)
            {
                // BeginInvoke passes the document as the first argument and the event args in the
                // array, matching OnDocumentChangedDelegate.
                _uiDispatcher.BeginInvoke(DispatcherPriority.Send,
                        new OnDocumentChangedDelegate(OnDocumentChangedUIThread), document, new object[] { e });
            }
        }

        private void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            // Checked again because the document can be closed or replaced between posting and
            // running.
            if (_document == null || _document != Document)
            {
                return;
            }

            // Refreshed before reading objects so the snapshots reflect the change being handled.
            Document.Refresh();

            if (changedArgs.ChangedObjectIds == null || changedArgs.ChangedObjectIds.Count == 0)
            {
                return;
            }

            // Only Modified entries are handled. A modified transition replaces _transition when
            // the IDs match and reloads both point lists; this reload happens for any modified
            // transition. A modified track recomputes the ranges, and reloads frames only when the
            // whole change is a modification.
            foreach (ObjectChangedInfo changedInfo in changedArgs.ChangedObjectIds)
            {
                IObjectSnapshot changedObject = Document.GetObject(changedInfo.ObjectId);

                ITransition transition = null;
                ITrack track = null;
                if (changedObject != null)
                {
                    transition = changedObject.As<ITransition>();
                    track = changedObject.As<ITrack>();
                }

                ObjectChangeType changeType = changedInfo.ChangeType;
                switch (changeType)
                {
                    case ObjectChangeType.Modified:
                        if (transition != null)
                        {
                            if (_transition != null && transition.ObjectId == _transition.ObjectId)
                            {
                                _transition = transition;
                            }
                            SetAdjustPointListFromTransition();
                        }
                        else if (track != null)
                        {
                            UpdatePreviewRange();
                            if (changedArgs.ChangeType == DocumentChangeType.Modified)
                            {
                                LoadStartAndEndframe();
                            }
                        }
                        break;
                }
            }

            // "Dirty" is raised once after all entries, and not at all when the change list was
            // empty.
            OnPropertyChanged("Dirty");
        }

        /// <summary>
        /// Setters compare by reference, so a changed list must be a new instance to notify. Both
        /// lists raise the shared "AdjustPointList" name.
        /// </summary>
        public List<System.Windows.Point> StartFrameAdjustPointList
        {
            get { return _startFrameAdjustPointList; }
            set
            {
                if (_startFrameAdjustPointList != value)
                {
                    _startFrameAdjustPointList = value;
                    OnPropertyChanged("AdjustPointList");
                }
            }
        }

        public List<System.Windows.Point> EndFrameAdjustPointList
        {
            get { return _endFrameAdjustPointList; }
            set
            {
                if (_endFrameAdjustPointList != value)
                {
                    _endFrameAdjustPointList = value;
                    OnPropertyChanged("AdjustPointList");
                }
            }
        }

        /// <summary>
        /// Canvas names are compared case-insensitively, and unknown names are ignored. The list is
        /// stored first so DoAdjustPointListCmd reads the new points.
        /// </summary>
        public void OnAdjustPointListChanged(List<System.Windows.Point> adjustPointList, string canvasName)
        {
            if (canvasName.ToLower().Equals("startframeadjustpointcanvas"))
            {
                StartFrameAdjustPointList = adjustPointList;
                DoAdjustPointListCmd(MorphingTransitionHelper.StartFrameAdjustPointListParameterIDX, MorphingTransitionHelper.StartFrameAdjustPointListParameterIDY);
            }
            else if (canvasName.ToLower().Equals("endframeadjustpointcanvas"))
            {
                EndFrameAdjustPointList = adjustPointList;
                DoAdjustPointListCmd(MorphingTransitionHelper.EndFrameAdjustPointListParameterIDX, MorphingTransitionHelper.EndFrameAdjustPointListParameterIDY);
            }
        }

        /// <summary>
        /// The parameter ID pair selects which stored list to write, and any other pair returns
        /// without a command. Executing the command changes the document, which comes back through
        /// OnDocumentChanged and reloads both lists from the transition.
        /// </summary>
        private void DoAdjustPointListCmd(int parameterIDX, int parameterIDY)
        {
            IEffectInterpolationCommand cmd = null;
            if (parameterIDX == MorphingTransitionHelper.StartFrameAdjustPointListParameterIDX && 
                    parameterIDY == MorphingTransitionHelper.StartFrameAdjustPointListParameterIDY)
            {
                // The frame length from VideoFormat is passed to the helper together with the
                // points and the transition.
                cmd = MorphingTransitionHelper.GetAdjustPointListCmd(StartFrameAdjustPointList, _transition, parameterIDX, parameterIDY, VideoFormat.FrameLength);
            }
            else if (parameterIDX == MorphingTransitionHelper.EndFrameAdjustPointListParameterIDX && 
                    parameterIDY == MorphingTransitionHelper.EndFrameAdjustPointListParameterIDY)
            {
                cmd = MorphingTransitionHelper.GetAdjustPointListCmd(EndFrameAdjustPointList, _transition, parameterIDX, parameterIDY, VideoFormat.FrameLength);
            }
            else
            {
                return;
            }

            if (cmd != null)
            {
                CommandSequence.Execute(cmd);
            }
        }

        public double VisibleTimespan
        {
            get { return _visibleTimespan; }
            set
            {
                // Notifies only on a real value change. VisibleStartTime and the frame properties
                // below follow the same rule.
                if (_visibleTimespan != value)
                {
                    _visibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        public double VisibleStartTime
        {
            get { return _visibleStartTime; }
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        public System.Windows.Media.ImageSource StartFrame
        {
            get { return _startFrame; }
            set
            {
                if (_startFrame != value)
                {
                    _startFrame = value;
                    OnPropertyChanged("StartFrame");
                }
            }
        }

        public System.Windows.Media.ImageSource EndFrame
        {
            get { return _endFrame; }
            set
            {
                if (_endFrame != value)
                {
                    _endFrame = value;
                    OnPropertyChanged("EndFrame");
                }
            }
        }

        /// <summary>
        /// Writes the fields directly rather than through the setters, then raises a single
        /// "AdjustPointList" notification. A list with fewer than two points is replaced by the
        /// default five-point list.
        /// </summary>
        private void SetAdjustPointListFromTransition()
        {
            _startFrameAdjustPointList = LoadAdjustPointListFromTransition(MorphingTransitionHelper.StartFrameAdjustPointListParameterIDX, MorphingTransitionHelper.StartFrameAdjustPointListParameterIDY);
            _endFrameAdjustPointList = LoadAdjustPointListFromTransition(MorphingTransitionHelper.EndFrameAdjustPointListParameterIDX, MorphingTransitionHelper.EndFrameAdjustPointListParameterIDY);
            if (_startFrameAdjustPointList.Count < 2)
            {
                _startFrameAdjustPointList = GetInitAdjustPointList();
            }
            if (_endFrameAdjustPointList.Count < 2)
            {
                _endFrameAdjustPointList = GetInitAdjustPointList();
            }

            OnPropertyChanged("AdjustPointList");
        }

        /// <summary>
        /// Returns an empty list when there is no transition, no video property, or when the X and
        /// Y keyframe counts differ or are zero. Otherwise the i-th X keyframe is paired with the
        /// i-th Y keyframe, and each value is read from its own parameter at that keyframe's time.
        /// </summary>
        private List<System.Windows.Point> LoadAdjustPointListFromTransition(int parameterIDX, int parameterIDY)
        {
            List<System.Windows.Point> adjustPointList = new List<System.Windows.Point>();
            if (_transition == null)
            {
                return adjustPointList;
            }

            IOperatorProperty property = _transition.GetProperty(SourceCategories.Video);
            if(property != null)
            {
                IParameter parameterX = property.GetParameter(parameterIDX);
                IParameter parameterY = property.GetParameter(parameterIDY);

                IList<Keyframe> parameterKeyframesX = parameterX == null ? null : parameterX.Keyframes;
                IList<Keyframe> parameterKeyframesY = parameterY == null ? null : parameterY.Keyframes;
                if (parameterKeyframesX != null && parameterKeyframesY != null && 
                        parameterKeyframesX.Count == parameterKeyframesY.Count && parameterKeyframesX.Count > 0)
                {
                    for (int i = 0; i < parameterKeyframesX.Count; i++)
                    {
                        double timeX = parameterKeyframesX[i].key.Time;
                        double timeY = parameterKeyframesY[i].key.Time;
                        double valueX = (parameterX.InterpolatedValue(timeX) as TypedParameterValue<double>).Value;
                        double valueY = (parameterY.InterpolatedValue(timeY) as TypedParameterValue<double>).Value;
                        adjustPointList.Add(new System.Windows.Point(valueX, valueY));
                    }
                }
            }

            return adjustPointList;
        }

        /// <summary>
        /// Five points evenly spaced along x from 0 to 1, all at y 0.5.
        /// </summary>
        private List<System.Windows.Point> GetInitAdjustPointList()
        {
            List<System.Windows.Point> adjustPointList = new List<System.Windows.Point>();
            adjustPointList.Add(new System.Windows.Point(0, 0.5));
            adjustPointList.Add(new System.Windows.Point(0.25, 0.5));
            adjustPointList.Add(new System.Windows.Point(0.5, 0.5));
            adjustPointList.Add(new System.Windows.Point(0.75, 0.5));
            adjustPointList.Add(new System.Windows.Point(1, 0.5));

            return adjustPointList;
        }

        /// <summary>
        /// The helper derives the two frame times from the transition type, Tl* values and frame
        /// length. Both frames are then taken from the parent sequence on _trackIndex.
        /// </summary>
        private void LoadStartAndEndframe()
        {
            if (_parentSequence == null)
            {
                return;
            }

            MTime startTime = new MTime(0.0);
            MTime endTime = new MTime(0.0);
            MorphingTransitionHelper.GetStartFrameAndEndFramePosition(_transitionType, TlRecIn, TlRecOut, TlDur, TlCT, VideoFormat.FrameLength, ref startTime, ref endTime);

            StartFrame = MorphingTransitionHelper.GetFrameFromSeqence(_parentSequence, _trackIndex, startTime);
            EndFrame = MorphingTransitionHelper.GetFrameFromSeqence(_parentSequence, _trackIndex, endTime);

            if (StartFrame == null || EndFrame == null)
            {
                // If either frame is missing, a frame from the middle of the range is used as a
                // template: TlRecIn 9 and TlRecOut 14.5 sample at 11.75. If that frame is also
                // missing, the null frames stay.
                var randomFrame = MorphingTransitionHelper.GetFrameFromSeqence(_parentSequence, _trackIndex, (TlRecIn + TlRecOut) / 2);
                if (randomFrame == null)
                    return;

                // One black frame in the template's format and size replaces whichever of the two
                // frames is missing.
                var blackFrame = MorphingTransitionHelper.GetBlackFrameWithSameFormatAndSize(randomFrame);
                if (StartFrame == null)
                    StartFrame = blackFrame;
                if (EndFrame == null)
                    EndFrame = blackFrame;
            }
        }

        private void UpdatePreviewRange()
        {
            // Returns early when track, sequence or player is missing. In that case the Tl* values
            // and timing properties are not updated either.
            if (_parentTrack == null || _parentSequence == null || _previewModel == null || _previewModel.M_Player == null)
            {
                return;
            }

            // The clip is located by _sourceID here, while UpdateTransitionRange uses _clipIndex.
            uint clipIndex = _parentTrack.GetClipIndex(_sourceID);
            MTime clipStart = _parentTrack.GetRecIn(clipIndex);
            MTime clipDuration = _parentTrack.GetDuration(clipIndex);
            MTime clipEnd = clipStart + clipDuration;

            if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn && clipIndex > 0)
            {
                // 当fadein时，上一段没有overlap的时候，需要将上一段clip包含在内。因为transition把两段media覆盖了
                MTime preClipEnd = _parentTrack.GetRecIn(clipIndex - 1) + _parentTrack.GetDuration(clipIndex - 1);
                // Extends only when the previous clip ends exactly where this one starts. With a
                // previous clip at 2 to 5 and this clip at 5 to 9, the range becomes 2 to 9 with
                // duration 7.
                if (preClipEnd == clipStart)
                {
                    clipStart = _parentTrack.GetRecIn(clipIndex - 1);
                    clipDuration = clipEnd - clipStart;
                }
            }
            else if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeOut && clipIndex < _parentTrack.GetClipCount() - 1)
            {
                // 当fadeout时，下一段没有overlap的时候，需要将下一段clip包含在内。因为transition把两段media覆盖了
                MTime nextClipStart = _parentTrack.GetRecIn(clipIndex + 1);
                // Extends only when the next clip starts exactly at this clip's end. With this
                // clip at 5 to 9 and the next at 9 to 12, the range becomes 5 to 12 with duration
                // 7.
                if (clipEnd == nextClipStart)
                {
                    clipEnd = _parentTrack.GetRecIn(clipIndex + 1) + _parentTrack.GetDuration(clipIndex + 1);
                    clipDuration = clipEnd - clipStart;
                }
            }

            if (!_previewModel.IsAssetLoaded)
            {
                // The sequence is loaded into the preview only once. Later calls just move the
                // range.
                _previewModel.SetClip(_parentSequence, clipStart);
            }

            // The visible range, the player's positions and the transport marks are all set to the
            // same span.
            VisibleStartTime = clipStart;
            VisibleTimespan = clipDuration;

            _previewModel.M_Player.StartPos = clipStart;
            _previewModel.M_Player.EndPos = clipEnd;
            _previewModel.M_Player.Player.Start = clipStart;
            _previewModel.M_Player.Player.End = clipEnd;
            _previewModel.M_Transport.MarkIn = clipStart;
            _previewModel.M_Transport.MarkOut = clipEnd;

            UpdateTransitionRange();
        }

        /// <summary>
        /// The local clipIndex holds the overlap-in time, not an index. TlRecIn is record-in minus
        /// overlap-in and TlRecOut is record-out plus overlap-out: record-in 10, duration 4,
        /// overlap-in 1 and overlap-out 0.5 give 9 and 14.5.
        /// </summary>
        private void UpdateTransitionRange()
        {
            MTime clipIndex = _parentTrack.GetOverlapIn(_clipIndex);
            MTime OutMargin = _parentTrack.GetOverlapOut(_clipIndex);

            MTime clipStart = _parentTrack.GetRecIn(_clipIndex);
            MTime clipEnd = _parentTrack.GetRecIn(_clipIndex) + _parentTrack.GetDuration(_clipIndex);

            MTime clipStartExcludingHandle = clipStart - clipIndex;
            MTime clipEndExcludingHandle = clipEnd + OutMargin;

            MTime fadeInStart = _parentTrack.GetRecFadeIn(_clipIndex) - clipIndex;
            MTime fadeInEnd = _parentTrack.GetRecFadeOut(_clipIndex) + OutMargin;

            TlRecIn = clipStartExcludingHandle;
            TlRecOut = clipEndExcludingHandle;

            double inHandle = 0;
            double outHandle = 0;
            double duration = 0;
            bool preserveRange = false;

            // FadeIn reads the clip's incoming transition, and every other type reads the outgoing
            // one. TlDur takes the duration and TlCT the in-handle; the out-handle and preserve
            // flag are not used.
            if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn)
            {
                _parentTrack.GetClipTransitionIn(_clipIndex, ref inHandle, ref outHandle, ref duration, ref preserveRange);
                TlDur = duration;
                TlCT = inHandle;
            }
            else
            {
                _parentTrack.GetClipTransitionOut(_clipIndex, ref inHandle, ref outHandle, ref duration, ref preserveRange);
                TlDur = duration;
                TlCT = inHandle;
            }

            // These notifications make bindings re-read every timing and opacity property derived
            // from the Tl* values and the transition type.
            OnPropertyChanged("IntroStartTime");
            OnPropertyChanged("IntroDuration");
            OnPropertyChanged("EmphasisStartTime");
            OnPropertyChanged("EmphasisDuration");
            OnPropertyChanged("ExtroStartTime");
            OnPropertyChanged("ExtroDuration");

            OnPropertyChanged("OpacityFadeIn");
            OnPropertyChanged("OpacityFadeOut");
        }

        /// <summary>
        /// Written by UpdateTransitionRange and read by LoadStartAndEndframe and the timing
        /// properties. MTime converts to double in those getters.
        /// </summary>
        public MTime TlRecIn { get; set; }
        public MTime TlRecOut { get; set; }
        public MTime TlDur { get; set; }
        public MTime TlCT { get; set; }

        public double IntroStartTime
        {
            get { return TlRecIn; }
        }

        /// <summary>
        /// FadeIn only: in-handle plus half the duration, so TlCT 0.5 and TlDur 2 give 1.5. Any
        /// other type gives 0.
        /// </summary>
        public double IntroDuration
        {
            get
            {
                if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn)
                {
                    return TlCT + TlDur / 2;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// FadeIn: intro start plus intro duration, so 9 + 0.5 + 1 gives 10.5, where the intro
        /// ends. Any other type gives 0.
        /// </summary>
        public double EmphasisStartTime
        {
            get
            {
                if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn)
                {
                    return TlRecIn + TlCT + TlDur / 2;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// FadeIn: from emphasis start to TlRecOut, so 14.5 − 10.5 gives 4. Otherwise emphasis
        /// start is 0, so this equals ExtroStartTime.
        /// </summary>
        public double EmphasisDuration
        {
            get
            {
                if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn)
                {
                    return TlRecOut - EmphasisStartTime;
                }
                else
                {
                    return ExtroStartTime - EmphasisStartTime;
                }
            }
        }

        /// <summary>
        /// FadeIn starts the extro at TlRecOut, which makes ExtroDuration 0. Otherwise it is
        /// TlRecOut + TlCT − TlDur/2: 14.5 + 0.5 − 1 gives 14, leaving an extro duration of 0.5.
        /// </summary>
        public double ExtroStartTime
        {
            get
            {
                if (_transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn)
                {
                    return (double)TlRecOut;
                }
                return TlRecOut + TlCT - TlDur / 2;
            }
        }

        public double ExtroDuration
        {
            get
            {
                return TlRecOut - ExtroStartTime;
            }
        }

        /// <summary>
        /// True only for a fade-in whose overlap-in flag is false. AdjustFadeOut mirrors this for
        /// fade-out.
        /// </summary>
        public bool AdjustFadeIn
        {
            get
            {
                return _transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeIn && _hasOverlapIn == false;
            }
        }

        public bool AdjustFadeOut
        {
            get
            {
                return _transitionType == PinnacleServices.Commands.Sequence.TransitionType.FadeOut && _hasOverlapOut == false;
            }
        }

        /// <summary>
        /// Fully opaque when the matching fade can be adjusted, otherwise dimmed to 0.6.
        /// </summary>
        public double OpacityFadeIn
        {
            get
            {
                return AdjustFadeIn ? 1.0 : 0.6;
            }
        }

        public double OpacityFadeOut
        {
            get
            {
                return AdjustFadeOut ? 1.0 : 0.6;
            }
        }

        private void OnPreviewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only OriginalSize is forwarded, becoming the pan-zoom model's content size.
            if (e.PropertyName == "OriginalSize")
            {
                _panZoomModel.OriginalContentSize = _previewModel.OriginalSize;
            }
        }

        public void UpdateTransition(MTime from, MTime to, bool bChanging)
        {
            InvokeTransitionUpdate(from, to, bChanging);
        }

        /// <summary>
        /// Returns silently when no command registry or adjust-fade command is available. IsOverlap
        /// comes from the project settings panel model and is false when that model is missing.
        /// </summary>
        void InvokeTransitionUpdate(MTime from, MTime to, bool bChanging)
        {
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            if (registry == null)
                return;

            IProjectSettingsInspectorControlPanelModel obj = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();

            ISequenceAdjustFadeCommand isequenceAdjustFadeCommand = registry.CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequenceAdjustFadeCommand>();
            if (isequenceAdjustFadeCommand == null)
                return;

            // The shift is the signed distance dragged: from 10 to 10.5 gives +0.5, and dragging
            // back gives a negative shift.
            MTime mTime = to - from;

            isequenceAdjustFadeCommand.Position = from;
            isequenceAdjustFadeCommand.Shift = mTime;
            isequenceAdjustFadeCommand.TrackIndex = _trackIndex;
            isequenceAdjustFadeCommand.SetEditMode(SequenceEditMode.Overwrite);
            isequenceAdjustFadeCommand.SetSequence(_parentSequence.ObjectId);
            isequenceAdjustFadeCommand.SnapFrames = 1;
            // While a drag is in progress the command is only simulated. The final call with
            // bChanging false performs the actual edit.
            isequenceAdjustFadeCommand.Simulate = bChanging;
            isequenceAdjustFadeCommand.IsOverlap = (obj != null) && obj.IsOverLapOrMaintainTimeline;

            try
            {
                // Any exception from executing the command is caught and discarded, so the caller
                // gets no indication of failure.
                base.CommandSequence.Execute(isequenceAdjustFadeCommand);
            }
            catch { }
        }

        /// <summary>
        /// Matches OnDocumentChangedUIThread so it can be posted through Dispatcher.BeginInvoke.
        /// </summary>
        protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);
    }
}
