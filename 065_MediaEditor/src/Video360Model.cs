/*
 * Edits the panorama effect of one clip inside a media editor. The model finds the clip in its
 * parent track, adds or switches the effect through registered commands, and mirrors the effect's
 * parameters into a property bag, a draggable circle-capture frame model and a keyframe list. Two
 * players run side by side, one on the clip and one on the parent sequence, and their positions
 * are kept in step while neither is playing. Edits leave as interpolation commands and come back
 * through document-change notifications, which refresh the mode, bag, frames and keyframes.
 * SetClip relies on the parent sequence and track already being set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.RenroTia.ElromexTools;
using System.Windows.Media.Imaging;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using ICommand = System.Windows.Input.ICommand;
using RD = Braveren.RenroTia.EditorComponents.ClipEditorComponents.RD;

namespace MediaEditor
{
    public class Video360Model : MediaEditorSubEditorModel, IPublicInterface, IVideo360Model
    {
        /// <summary>
        /// Member order matters: IsFishEyeMode and IsShowRightFishEye compare modes with
        /// greater-than. The values run from none = 0 up to EquirectangularToSphericalPanorama = 7,
        /// so inserting or reordering members changes which modes show the fisheye overlays.
        /// </summary>
        public enum PanoramaModeType
        {
            none = 0,
            InsertAs360,
            Convert360ToStandard,
            SingleFisheyeToStandard,
            SingleFisheyeToEquirectangular,
            DoubleFisheyeToStandard,
            DoubleFisheyeToEquirectangular,
            EquirectangularToSphericalPanorama
        }
        #region Members
        /// <summary>
        /// Operator identity for each mode. ConvertModeToOperatorID maps modes to these fields and
        /// UpdatePanoramaMode maps them back, so a new mode needs an entry in both places.
        /// </summary>
        private OperatorId InsertAs360ID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("050d0c35-b9db-40cd-97ca-7e14693a5109"), new Guid("25df2b66-e542-45cf-a600-9207213b9d84"));
        private OperatorId Convert360ToStandardID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("de117428-a3e9-4bc8-a446-1dd8db62b986"), new Guid("e03d2bc9-7917-4a85-be5d-c3cef5d0da6c"));
        private OperatorId SingleFisheyeToStandardID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("17b05c3a-82e5-4bc3-977c-250cf63b00ab"), new Guid("e03d2bc9-7917-4a85-be5d-c3cef5d0da6c"));
        private OperatorId DoubleFisheyeToStandardID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("9c932a64-d31a-4995-809a-a479964b2b6b"), new Guid("e03d2bc9-7917-4a85-be5d-c3cef5d0da6c"));
        private OperatorId SingleFisheyeToEquirectangularID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("a5c63242-8721-4c11-9c87-ff951e3420fe"), new Guid("25df2b66-e542-45cf-a600-9207213b9d84"));
        private OperatorId DoubleFisheyeToEquirectangularID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("9afaff53-c297-4314-8d7c-750f8cdf09f2"), new Guid("25df2b66-e542-45cf-a600-9207213b9d84"));
        private OperatorId EquirectangularToSphericalPanoramaID = new OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("7c61a739-44f5-4b7a-847d-ad1c28b8818e"), new Guid("79562a76-688b-4e71-8068-02bfc0e3543e"));

        /// <summary>
        /// Starts as none, so the first SetMode(InsertAs360) from InitPanorama is not skipped by
        /// SetMode's equality check.
        /// </summary>
        private PanoramaModeType _currentPanoramaMode = PanoramaModeType.none;
        /// <summary>
        /// Circle description at the current player position. UpdatePanoramaParameter rebuilds it
        /// from the operator property, and OnFrameModelPropertyChanged compares the frame model's
        /// description against it.
        /// </summary>
        private FrameControlDescribe_360 _panoramaParameter = new FrameControlDescribe_360();

        /// <summary>
        /// Bindable wrapper around _panoramaProperty. InitBag replaces it every time
        /// CurrentPanoramaMode changes, and it stays null until the first mode change.
        /// </summary>
        private OperatorPropertyBag _opbag;
        private BitmapSource _PreviewFrame = null;
        /// <summary>
        /// Operator property of the clip's panorama effect. Parameter reads, bag values and
        /// keyframes all come from it. It stays null until InitPanorama or UpdatePanorama finds an
        /// effect with a property.
        /// </summary>
        private IOperatorProperty _panoramaProperty;
        private StateModelCommand _insertAs360ModeCommand;
        private StateModelCommand _convert360ToStandardModeCommand;
        private StateModelCommand _singleFisheyeToStandardModeCommand;
        private StateModelCommand _doubleFisheyeToStandardModeCommand;
        private StateModelCommand _equirectangularToSphericalPanoramaModeCommand;
        private StateModelCommand _singleFisheyeToEquirectangularModeCommand;
        private StateModelCommand _doubleFisheyeToEquirectangularModeCommand;
        private ITransportModel _TransportModel;
        private double _VisibleTimespan;
        private double _VisibleStartTime;
        private VideoFormat _SequenceVideoFormat;
        private ICommandRegistry _cmdRegistry;
        /// <summary>
        /// Value 1 shows the fisheye overlays. The CurrentPanoramaMode setter resets it to 1 on
        /// every mode change.
        /// </summary>
        private int _isShowCapture = 1;
        /// <summary>
        /// Id of the panorama effect being edited. It stays invalid until InitPanorama reads it or
        /// OnDocumentChangedUIThread adopts a newly added effect. Document changes to this id
        /// trigger UpdatePanorama, and the keyframe lists use it as their EffectID.
        /// </summary>
        private ID _panoramaID = ID.InvalidId;
        /// <summary>
        /// Mirrors whether the "Circle Control" group of the bag is expanded.
        /// IsShowFishEyeCaptrueButton reads it.
        /// </summary>
        public bool _IsCircleControlExpanded = true;
        /// <summary>
        /// Receives the circle description through SetParameters. It reports user changes back by
        /// raising a "Parameters" property change.
        /// </summary>
        private Video360FrameModel _leftCaptureModel = new Video360FrameModel();
        /// <summary>
        /// True while the transport is scrubbing or a circle is being dragged. Interpolation
        /// commands are sent with this value as their simulate flag.
        /// </summary>
        private bool _Dragging = false;
        private ITransportModel _PreviewTransportModel;
        /// <summary>
        /// VisibleStartTime minus the transport's Range_Start. It is updated only while Range_Start
        /// is assigned.
        /// </summary>
        private MTime _VisibleStartTimeInClip = 0.0;
        /// <summary>
        /// Keyframe list shown on the timeline. The transport handler keeps its PlayerPos current,
        /// and the VisibleStartTime setter keeps its SeekOffset current.
        /// </summary>
        public KeyframedParametersList _keyframes = new KeyframedParametersList();
        private ModelCommand _NextKeyframeCommand;
        private ModelCommand _PrevKeyframeCommand;
        private ModelCommand _AddKeyframeCommand;
        private ModelCommand _DelKeyframeCommand;
        private ModelCommand _ExpandAllCommand;
        private ModelCommand _ToggleKeyframeCommand;

        private PanoramaSettings settings = new PanoramaSettings();

        #endregion //Members

        #region IMasterControlModel implementation

        /// <summary>
        /// gets the description of the model.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get { return "Media Video360 Editor Model"; } }

        #endregion IPublicInterface implementation

        /// <summary>
        /// Creates the players, transport models and commands of the editor.
        /// </summary>
        public Video360Model()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Video360Model()"))
            {
                ResDebug.wPrintf(RD.User, RD.ImgModelMessage, "Video360Model::Video360Model\n");
                // Dispatcher.CurrentDispatcher returns the dispatcher of the calling thread, so
                // _uiDispatcher belongs to whichever thread constructs the model.
                _uiDispatcher = Dispatcher.CurrentDispatcher;

                AddNestedModel(new AssetInspectorModel());

                // The clip player. Both players have IgnoreClipInOut set, and UpdateRange assigns
                // their Start and End explicitly instead.
                M_BaseCE = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                M_BaseCE.IgnoreClipInOut = true;
                M_BaseCE.PlaybackQualityMode = PlaybackQuality.Best;
                AddNestedModel(M_BaseCE as Model);
                M_BaseCE.PropertyChanged += BasePlayerChanged;

                // The preview player. SetClip hands it the parent sequence rather than the clip,
                // and it is forced into DX mode.
                M_PreviewBaseCE = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                M_PreviewBaseCE.IgnoreClipInOut = true;
                M_PreviewBaseCE.ForceDXMode = true;
                M_PreviewBaseCE.PlaybackQualityMode = PlaybackQuality.Best;
                AddNestedModel(M_PreviewBaseCE as Model);

                // Main transport. Its Position and IsScrubbing changes reach
                // OnTransportPropertyChanged, which feeds the effect editor, the bag, the
                // keyframes and the frames.
                _TransportModel = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
                AddNestedModel(_TransportModel);
                _TransportModel.PropertyChanged += OnTransportPropertyChanged;

                // Preview transport. UpdateRange binds it to the preview player, and no handler is
                // attached here.
                _PreviewTransportModel = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
                AddNestedModel(_PreviewTransportModel);

                // Thickness order is left, top, right, bottom: 260 is reserved at both sides, 10
                // at the top and 110 at the bottom when fitting content.
                M_PanZoomModel.FitMargin = new Thickness(260.0, 10.0, 260.0, 110.0);
                // Pan/zoom calibration changes re-run UpdateFrames once the calibration reports it
                // is initialized.
                M_PanZoomModel.PnZCal.PropertyChanged += OnPnZChanged;

                // Placeholder format used until SetParentSequence reads the real one. Until then,
                // a frame length of 1.0 serves as the key snap tolerance and as the Align grid in
                // CreateAction.
                _SequenceVideoFormat.FrameLength = (MTime)1.0;
                _SequenceVideoFormat.PixelX = 0u;
                _SequenceVideoFormat.PixelY = 0u;
                _SequenceVideoFormat.PixelAspect = 1.0;
                _SequenceVideoFormat.InterlacedType = InterlacedType.Progressive;

                // Every edit command is created from this registry.
                // ModifyPanoramaInterpolationGALROZA returns false when it is null.
                _cmdRegistry = PublicInterface.Get<ICommandRegistry>();

                // Each mode command is a toggle whose State UpdatePanoramaMode sets true only for
                // the current mode. InsertAs360 has no can-execute predicate. Each of the other
                // six commands is gated by the matching Is*Enabled property.
                _insertAs360ModeCommand = new StateModelCommand(InsertAs360ModeCommandExecute, null, false);
                _convert360ToStandardModeCommand = new StateModelCommand(Convert360ToStandardModeCommandExecute, CanConvert360ToStandardModeCommandExecute, false);
                _singleFisheyeToStandardModeCommand = new StateModelCommand(SingleFisheyeToStandardModeCommandExecute, CanSingleFisheyeToStandardModeCommandExecute, false);
                _doubleFisheyeToStandardModeCommand = new StateModelCommand(DoubleFisheyeToStandardModeCommandExecute, CanDoubleFisheyeToStandardModeCommandExecute, false);
                _singleFisheyeToEquirectangularModeCommand = new StateModelCommand(SingleFisheyeToEquirectangularModeCommandExecute, CanSingleFisheyeToEquirectangularModeCommandExecute, false);
                _doubleFisheyeToEquirectangularModeCommand = new StateModelCommand(DoubleFisheyeToEquirectangularModeCommandExecute, CanDoubleFisheyeToEquirectangularModeCommandExecute, false);
                _equirectangularToSphericalPanoramaModeCommand = new StateModelCommand(EquirectangularToSphericalPanoramaModeCommandExecute, CanEquirectangularToSphericalPanoramaModeCommandExecute, false);

                // The keyframe commands have no can-execute predicate and are always enabled.
                _AddKeyframeCommand = new ModelCommand(AddKeyframeCommandExecute, null);
                _DelKeyframeCommand = new ModelCommand(DelKeyframeCommandExecute, null);
                _NextKeyframeCommand = new ModelCommand(NextKeyframeCommandExecute, null);
                _PrevKeyframeCommand = new ModelCommand(PrevKeyframeCommandExecute, null);
                _ExpandAllCommand = new ModelCommand(ExpandAllCommandExecute, null);
                _ToggleKeyframeCommand = new ModelCommand(ToggleKeyframeCommandExecute, null);

                // Reassigned after the field initializer. The list seeks through the concrete
                // TransportModel's SeekCommand, so the cast requires _TransportModel to be that
                // class. The list's create and delete key requests reuse this model's add and
                // delete commands.
                _keyframes = new KeyframedParametersList();
                _keyframes.SeekCommand = (_TransportModel as Braveren.RenroTia.EditorComponents.ClipEditorComponents.TransportModel).SeekCommand;
                _keyframes.CreateKeyCommand = AddKeyframeCommand;
                _keyframes.DeleteKeyCommand = DelKeyframeCommand;

                // Effect editor. InitPanorama and UpdatePanorama set its Duration, TheEffect and
                // KeyframesEnabled, and the transport handler sets its CurrentPos.
                M_EffectEditor = ClassTypeImplementingInterface.CreateInstance<IEffectModel>() as EffectModel;
                AddNestedModel(M_EffectEditor);
            }
        }

        /// <summary>
        /// The finalizer only logs. Shutdown is where handlers are detached.
        /// </summary>
        ~Video360Model()
        {
            ResDebug.wPrintf(RD.User, RD.ImgModelMessage, "Video360Model::~Video360Model\n");
        }

        /// <summary>
        /// Initializes the model.
        /// </summary>
        /// <param name="info">The info.</param>
        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// Shutdowns this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Shutdown()
        {
            // Detaches the handler and drops the player models. Later calls through _player then
            // see null.
            if (M_BaseCE != null)
            {
                M_BaseCE.PropertyChanged -= BasePlayerChanged;
                M_BaseCE = null;
            }
            if (M_PreviewBaseCE != null)
            {
                M_PreviewBaseCE.PropertyChanged -= BasePlayerChanged;
                M_PreviewBaseCE = null;
            }

            MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubModel_Video360");

            // Runs after the players are released. The method returns true whatever the base call
            // does.
            base.Shutdown();

            return true;
        }

        public override event Action<object> ViewModeChanged;
        /// <summary>
        /// Raises ViewModeChanged with this model as the argument when any handler is attached.
        /// </summary>
        protected void OnViewModeChanged()
        {
            if (ViewModeChanged != null)
                ViewModeChanged(this);
        }

        /// <summary>
        /// Gets the preview frame
        /// </summary>
        public override BitmapSource PreviewFrame { get { return _PreviewFrame; } }

        #region Sub client related methods

        /// <summary>
        /// Sets the clip-snapshot for all commands
        /// </summary>
        /// <param name="clip">Clip-Snapshot</param>
        public override void SetClip(IBaseClip clip)
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Video360Model.SetClip()"))
            {
                // The clip is stored before the players are set up. Source is derived from the
                // same clip a few steps later.
                _iClip = clip;
                // The preview player plays the whole parent sequence. The synchronisation handlers
                // compare positions relative to each player's own Start.
                M_PreviewBaseCE.SetClip(_ParentSequence);

                M_BaseCE.SetClip(clip);

                // Removing before adding keeps exactly one subscription when SetClip runs again on
                // the same player. _player resolves to M_BaseCE.Player, so this follows
                // M_BaseCE.SetClip.
                _player.PropertyChanged -= OnPlayerPropertyChanged;
                _player.PropertyChanged += OnPlayerPropertyChanged;

                M_PreviewBaseCE.Player.PropertyChanged -= OnPreviewPlayerPropertyChanged;
                M_PreviewBaseCE.Player.PropertyChanged += OnPreviewPlayerPropertyChanged;

                // A null clip gives a null Source. UpdateRange and CreatePreviewFrame then return
                // early, and SetClip returns before InitPanorama.
                Source = clip == null ? null : clip.As<ISource>();
                OnPropertyChanged("Source");

                // Must run before InitPanorama, which sizes the effect and keyframes from
                // _player.End - _player.Start.
                UpdateRange();

                CreatePreviewFrame();
                // Without a preview frame the panorama is not initialised and the pan/zoom content
                // size is left as it was.
                if (_PreviewFrame == null) return;

                // update view.
                InitPanorama();
                // set original size for movement.
                M_PanZoomModel.OriginalContentSize = new System.Windows.Size(_PreviewFrame.PixelWidth, _PreviewFrame.PixelHeight);
            }
        }

        public override bool AllowZooming { get { return base.AllowZooming; } }

        /// <summary>
        /// This editor offers only image-category effects.
        /// </summary>
        public override SourceCategories EffectCategories
        {
            get
            {
                return SourceCategories.Image;
            }
        }

        /// <summary>
        /// Adding effects through this override does nothing. The panorama effect is added by
        /// SetMode instead.
        /// </summary>
        protected override void AddEffect(OperatorId effectId, int presetid, bool bCommit)
        {
        }

        protected override void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            // Nothing is processed when the document cannot be refreshed or no clip is loaded.
            if (Document.Refresh() == null || Source == null)
                return;

            foreach (ObjectChangedInfo changedInfo in changedArgs.ChangedObjectIds)
            {
                IObjectSnapshot changedObject = Document.GetObject(changedInfo.ObjectId);
                if (changedObject == null)
                    continue;

                // A newly added effect is adopted only while no panorama id is known and only if
                // it is the current clip's panorama effect. This is how the effect added by
                // SetMode in InitPanorama gets picked up.
                if (changedInfo.ChangeType == ObjectChangeType.Added)
                {
                    IEffect effect = changedObject.As<IEffect>();
                    if (effect != null && _panoramaID.IsInvalid() && IsCurrentClipEffect(effect))
                        _panoramaID = changedObject.ObjectId;
                }

                // Any change to the adopted effect, including the one just adopted, refreshes
                // mode, parameters, bag, frames and keyframes.
                if (changedObject.ObjectId == _panoramaID)
                    UpdatePanorama();
            }
        }

        /// <summary>
        /// Builds the bitmap shown under the circles. It first asks the image source for a
        /// full-resolution image. If that does not complete, it decodes the media file with WPF,
        /// downscales large pictures and applies the clip's corrections. PreviewFrame is raised
        /// only when a frame results.
        /// </summary>
        private void CreatePreviewFrame()
        {
            const int MaxPreviewPixels = 10000000;

            // Cleared first, so any failure leaves null, which SetClip checks.
            _PreviewFrame = null;
            if (Source == null)
                return;

            try
            {
                IImageSource imageSource = Source.As<IImageSource>();
                if (imageSource != null)
                {
                    ImageParameters imageParameters = default(ImageParameters);
                    CImageCacheTarget cacheTarget = new CImageCacheTarget();
                    // Only a Completed request is accepted. Any other state leaves the frame null
                    // and falls through to file decoding.
                    if (imageSource.GetImage(cacheTarget, imageParameters, ThumbnailRequestOptions.FullResolution, null).State == CacheRequestState.Completed)
                        _PreviewFrame = cacheTarget.ResultImage;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged to the console and also fall through to file decoding.
                Console.WriteLine("Exception in Video360Model.CreatePreviewFrame (via RT): " + ex.Message);
            }

            if (_PreviewFrame == null)
            {
                IMediaExtern mediaExtern = Source.As<IMediaExtern>();
                if (mediaExtern == null)
                    return;

                // The image-category media object's TargetPath is loaded as a file URI.
                IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Image);
                if (mediaObject == null)
                    return;

                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.UriSource = new Uri(mediaObject.TargetPath);
                    image.EndInit();
                    // Freeze makes the bitmap immutable so WPF can share it across threads.
                    image.Freeze();

                    // decode large pictures at a reduced size
                    if (image.PixelWidth * image.PixelHeight > MaxPreviewPixels)
                    {
                        int width = image.PixelWidth;
                        int height = image.PixelHeight;
                        // Both sides are halved until the area fits. Example: 8000 x 6000 is
                        // 48,000,000 pixels, then 4000 x 3000 is 12,000,000, then 2000 x 1500 is
                        // 3,000,000. The file is decoded at 2000 x 1500.
                        while (width * height > MaxPreviewPixels)
                        {
                            width /= 2;
                            height /= 2;
                        }

                        // Halving can reach zero. Example: 1 x 30,000,000 becomes 0 x 15,000,000,
                        // whose area is 0. The loop ends and the full-size image is kept.
                        if (width > 0 && height > 0)
                        {
                            image = new BitmapImage();
                            image.BeginInit();
                            image.UriSource = new Uri(mediaObject.TargetPath);
                            image.DecodePixelWidth = width;
                            image.DecodePixelHeight = height;
                            image.EndInit();
                            image.Freeze();
                        }
                    }

                    // Images of 2 pixels or fewer in either dimension are rejected, which leaves
                    // the frame null.
                    if (image.PixelWidth > 2 && image.PixelHeight > 2)
                        _PreviewFrame = image;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception in Video360Model.CreatePreviewFrame (via WPF): " + ex.Message);
                }

                if (_PreviewFrame == null)
                    return;

                // apply the clip's corrections to the preview
                ICorrections corrections = Source.As<ICorrections>();
                // Corrections are applied only on this file-decoding path. An image obtained from
                // the image source is used as it is.
                IImageOperatorManager operatorManager = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();
                ImageOperations operations = new ImageOperations();

                if (corrections != null && operatorManager != null && _PreviewFrame != null)
                {
                    IEffectCollection correctionEffects = corrections.Corrections;
                    if (correctionEffects != null)
                    {
                        foreach (IEffect correction in correctionEffects)
                        {
                            IOperatorProperty correctionProperty = correction.GetProperty(SourceCategories.Image);
                            if (correctionProperty == null)
                                continue;

                            // A combined 2D geometry correction is split against the preview size
                            // and added as rotate, then straighten, then crop. Any other
                            // correction is looked up as an operator by its ID.
                            if (correctionProperty.ID == ImageOperator.Image2dID)
                            {
                                ImageCrop crop = new ImageCrop();
                                ImageRotate rotate = new ImageRotate();
                                ImageStraighten straighten = new ImageStraighten();
                                GeometricProcessingHelper.SplitCombinedGeometry(new System.Windows.Size(_PreviewFrame.PixelWidth, _PreviewFrame.PixelHeight), correctionProperty, crop, rotate, straighten);
                                operations.Add(rotate);
                                operations.Add(straighten);
                                operations.Add(crop);
                            }
                            else
                            {
                                IImageOperator imageOperator = operatorManager.GetImageOperator(correctionProperty.ID);
                                if (imageOperator != null)
                                {
                                    // RTFx operators get the correction property assigned so they
                                    // render with the clip's values.
                                    if (imageOperator is RTFxImageOperator)
                                        (imageOperator as RTFxImageOperator).EffectProperty = correctionProperty;

                                    operations.Add(imageOperator);
                                }
                            }
                        }
                    }

                    // The viewer renders all collected operations in list order. Its result
                    // replaces the preview frame, and the viewer is cleaned afterwards.
                    if (operations.Count > 0)
                    {
                        ImageViewer viewer = new ImageViewer();
                        viewer.Source = _PreviewFrame;
                        viewer.UserOperations = operations;
                        viewer.TransformPreview();
                        _PreviewFrame = viewer.ResultImage;
                        viewer.Clean();
                    }
                }
            }

            // Bindings are notified only when a frame exists.
            if (_PreviewFrame == null)
                return;

            OnPropertyChanged("PreviewFrame");
        }

        #endregion Sub client related methods

        #region Panorama related

        public PanoramaModeType CurrentPanoramaMode
        {
            get { return _currentPanoramaMode; }
            // On a real change, InitBag rebuilds the bag from the current _panoramaProperty.
            // Callers must therefore assign the new effect's property before assigning the mode,
            // as UpdatePanorama and InitPanorama do.
            set
            {
                if (_currentPanoramaMode != value)
                {
                    _currentPanoramaMode = value;
                    InitBag();

                    IsShowCapture = 1;

                    OnPropertyChanged("CurrentPanoramaMode");
                }
            }
        }

        public FrameControlDescribe_360 PanoramaParameter
        {
            get { return _panoramaParameter; }
            set
            {
                // Compared with != and replaced on inequality. Assigning the same instance raises
                // nothing.
                if (_panoramaParameter != value)
                {
                    _panoramaParameter = value;
                    OnPropertyChanged("PanoramaParameter");
                }
            }
        }

        public string EffectName
        {
            // Name of the current clip's panorama effect, or an empty string when there is none.
            // The setter ignores its value.
            get
            {
                IEffect eff = GetPanoramaEffect();
                if (eff != null)
                    return eff.Name;
                else
                    return string.Empty;
            }
            set { ;}
        }

        /// <summary>
        /// Builds an IEffectInterpolationCommand for the clip's panorama effect. It snaps keys
        /// within one frame length and uses the clip player's range as effect duration. It returns
        /// false when registry, sequence, track or player is missing, when the clip is not found,
        /// or when the context lock fails; otherwise it returns DoCommandExecute's result. Callers
        /// pass true for simulate while a drag or bag change is in progress, and false to commit.
        /// </summary>
        public bool ModifyPanoramaInterpolationGALROZA(OperatorInterpolationAction[] actions, bool IsSimulate)
        {
            if ((_cmdRegistry == null) || (_ParentSequence == null) || (_ParentTrack == null) || (_player == null)) return false;
            uint trackIndex;
            uint clipIndex;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex)) return false;

            // Assumes the clip already has a panorama effect, because its ObjectId is read
            // directly.
            IEffect effect = _ParentTrack.GetClipPanoramaEffect(clipIndex);
            IEffectInterpolationCommand modifyEffectCmd = _cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
            modifyEffectCmd.EffectId = effect.ObjectId;
            modifyEffectCmd.KeySnapTolerance = _SequenceVideoFormat.FrameLength;

            modifyEffectCmd.SetActions(actions);

            // The same span is assigned to _panoramaProperty.Duration, so key times share one
            // timebase.
            modifyEffectCmd.EffectDuration = _player.End - _player.Start;
            modifyEffectCmd.Simulate = IsSimulate;
            if (!CommandSequence.TryLockContext(modifyEffectCmd)) return false;

            return (DoCommandExecute(modifyEffectCmd, IsSimulate));
        }

        /// <summary>
        /// Creates an Add action for one parameter. The key time is the transport position relative
        /// to VisibleStartTime, aligned to the frame length. Example: position 12.52,
        /// VisibleStartTime 10 and frame length 0.04 give 2.52, which is 63 frames and already on
        /// the grid. The key uses spline value interpolation and the given time interpolation.
        /// </summary>
        private OperatorInterpolationAction CreateAction(int paramID, double value, TimeInterpolation ti)
        {
            OperatorInterpolationAction action =
                new OperatorInterpolationAction
                {
                    type = OperatorInterpolationActionType.Add,
                    ParameterID = paramID,
                    key = new Keyframe
                        (
                            new ParameterPoint(new TypedParameterValue<double>(ParameterType.Float, value), (double)(_TransportModel.Position - (MTime)VisibleStartTime).Align(_SequenceVideoFormat.FrameLength)),
                            null,
                            InterpolationTypes.spline,
                            ti
                        )
                };
            return action;
        }

        /// <summary>
        /// One action per parameter, in list order. All actions share the same key time because the
        /// position is read afresh for each.
        /// </summary>
        private OperatorInterpolationAction[] CreateActionArray(List<ActionParameter> parameters, TimeInterpolation ti)
        {
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();

            for (int i = 0; i < parameters.Count; i++)
            {
                actions.Add(CreateAction(parameters[i].paramID, parameters[i].value, ti));
            }

            return actions.ToArray();
        }
        #endregion

        #region PanoramaBag related

        /// <summary>
        /// All six Is*Enabled properties use this same rule. The rule holds only when the
        /// Assist360Enabled feature is on and the source is a VideoClip or AV_Clip. Any missing
        /// handler or source gives false.
        /// </summary>
        public bool Is360ToStandardEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rule as Is360ToStandardEnabled.
        /// </summary>
        public bool IsSingleFisheyeToStandardEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rule as Is360ToStandardEnabled.
        /// </summary>
        public bool IsSingleFisheyeToEquirectangularEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rule as Is360ToStandardEnabled.
        /// </summary>
        public bool IsEquirectangularToSphericalPanoramaEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rule as Is360ToStandardEnabled.
        /// </summary>
        public bool IsDualFisheyeToEquirectangularEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Same rule as Is360ToStandardEnabled.
        /// </summary>
        public bool IsDualFisheyeToStandardEnabled
        {
            get
            {
                IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
                IBaseClip bclip = Source == null ? null : Source.As<IBaseClip>();

                if (pixie == null || bclip == null) return false;

                var type = bclip.ObjectType;
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Assist360Enabled) && (type == ObjectType.VideoClip || type == ObjectType.AV_Clip))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool IsFishEyeMode
        {
            // Values above Convert360ToStandard (2) other than EquirectangularToSphericalPanorama
            // (7) are 3 to 6. These are exactly the four fisheye modes.
            get { return CurrentPanoramaMode > PanoramaModeType.Convert360ToStandard && CurrentPanoramaMode != PanoramaModeType.EquirectangularToSphericalPanorama; }
        }

        public bool IsShowFishEyeCaptrueButton
        {
            // The capture button shows only in a fisheye mode while the bag's "Circle Control"
            // group is expanded.
            get { return IsFishEyeMode && _IsCircleControlExpanded; }
        }

        public int IsShowCapture
        {
            get { return _isShowCapture; }
            set
            {
                // Also notifies both eye properties, which depend on this value.
                if (_isShowCapture != value)
                {
                    _isShowCapture = value;
                    OnPropertyChanged("IsShowCapture");

                    OnPropertyChanged("IsShowLeftFishEye");
                    OnPropertyChanged("IsShowRightFishEye");
                }
            }
        }

        public bool IsShowLeftFishEye
        {
            // Shows the left circle in all four fisheye modes while capture is shown.
            get { return IsFishEyeMode && (IsShowCapture == 1); }
        }

        public bool IsShowRightFishEye
        {
            // Values above SingleFisheyeToEquirectangular (4) other than 7 are 5 and 6. These are
            // the two double-fisheye modes, the only ones with a second circle.
            get { return (CurrentPanoramaMode > PanoramaModeType.SingleFisheyeToEquirectangular) && (IsShowCapture == 1) && CurrentPanoramaMode != PanoramaModeType.EquirectangularToSphericalPanorama; }
        }

        /// <summary>
        /// Property Bag for the panorama properties of the selected clip
        /// </summary>
        public ValuePropertyBag PanoramaBag
        {
            get
            {
                // Null until the first mode change has run InitBag.
                if (_opbag == null)
                    return null;

                return _opbag.TheBag;
            }
        }

        /// <summary>
        /// Turns a bag edit into an interpolation command. The bag supplies the modify actions for
        /// the changed property.
        /// </summary>
        private void OnPanoramaBagChanged(ValuePropertyBase sender, string propertyName)
        {
            if (_opbag == null)
                return;

            // Three cases are acted on: a changed Value, a changed SelectedItem, or Changing
            // turning false, which marks the end of an interactive edit.
            if ((propertyName == "Value") ||
                (propertyName == "SelectedItem") ||
                ((propertyName == "Changing") && (!sender.Changing)))
            {
                object outModifyAction;
                object outUndoAction;
                _opbag.GetActionsForModifiedProperty(sender, out outModifyAction, out outUndoAction);

                if (outModifyAction is OperatorInterpolationAction[])
                {
                    OperatorInterpolationAction[] iacts = outModifyAction as OperatorInterpolationAction[];
                    // sender.Changing is passed as the simulate flag. Intermediate values are
                    // previewed, and the final value is committed once Changing turns false.
                    ModifyPanoramaInterpolationGALROZA(iacts, sender.Changing);
                }
            }

            // Tracks the circle group's expansion so the capture button can hide when the group is
            // collapsed.
            if (sender.Name == "Circle Control" && propertyName == "IsExpanded")
            {
                _IsCircleControlExpanded = (sender as ValuePropertyBag).IsExpanded;
                OnPropertyChanged("IsShowFishEyeCaptrueButton");
            }
        }
        #endregion // PanoramaBag related

        #region Update panorama

        private void InitBag()
        {
            if (_opbag != null)
            {
                // The handler is detached and the old bag cleared before replacement, so the old
                // bag can no longer send commands.
                _opbag.BagChanged -= OnPanoramaBagChanged;
                _opbag.TheBag.Clear();
                _opbag = null;
            }

            _opbag = new OperatorPropertyBag();
            // When Init fails, the new bag stays assigned but unhooked and unexpanded, and no
            // notifications are raised.
            if (!_opbag.Init(_panoramaProperty, 0, false, false))
                return;

            _opbag.BagChanged += OnPanoramaBagChanged;
            _opbag.TheBag.IsExpanded = true;

            // Expands the bag's first level of nested groups. Deeper groups keep their own state.
            foreach (ValuePropertyBase controlProperty in _opbag.TheBag)
            {
                ValuePropertyBag controlPropertyBag = controlProperty as ValuePropertyBag;
                if (controlPropertyBag != null)
                    controlPropertyBag.IsExpanded = true;

            }
            // The fresh bag's groups are all expanded, so the mirrored circle-group flag is reset
            // to match.
            _IsCircleControlExpanded = true;
            OnPropertyChanged("IsShowFishEyeCaptrueButton");
            OnPropertyChanged("PanoramaBag");
        }

        private void UpdateBag()
        {
            // Pushes the property's current values into the existing bag. It needs _opbag to be
            // non-null, which holds after any mode change.
            _opbag.UpdateValues(_panoramaProperty, false);
            OnPropertyChanged("PanoramaBag");
        }

        /// <summary>
        /// Derives the mode from the effect's operator ID; the setter may rebuild the bag. It then
        /// notifies the overlay properties and sets each mode command's State.
        /// </summary>
        private void UpdatePanoramaMode()
        {
            OperatorId opID = _panoramaProperty.ID;
            if (opID.Equals(InsertAs360ID))
                CurrentPanoramaMode = PanoramaModeType.InsertAs360;
            else if (opID.Equals(Convert360ToStandardID))
                CurrentPanoramaMode = PanoramaModeType.Convert360ToStandard;
            // A second if chain starts here. An ID that matches neither chain leaves the mode
            // unchanged.
            if (opID.Equals(SingleFisheyeToStandardID))
                CurrentPanoramaMode = PanoramaModeType.SingleFisheyeToStandard;
            else if (opID.Equals(DoubleFisheyeToStandardID))
                CurrentPanoramaMode = PanoramaModeType.DoubleFisheyeToStandard;
            else if (opID.Equals(SingleFisheyeToEquirectangularID))
                CurrentPanoramaMode = PanoramaModeType.SingleFisheyeToEquirectangular;
            else if (opID.Equals(DoubleFisheyeToEquirectangularID))
                CurrentPanoramaMode = PanoramaModeType.DoubleFisheyeToEquirectangular;
            else if (opID.Equals(EquirectangularToSphericalPanoramaID))
                CurrentPanoramaMode = PanoramaModeType.EquirectangularToSphericalPanorama;

            OnPropertyChanged("IsShowLeftFishEye");
            OnPropertyChanged("IsShowRightFishEye");
            OnPropertyChanged("IsShowFishEyeCaptrueButton");

            // At most one command State ends up true: the one equal to CurrentPanoramaMode.
            _insertAs360ModeCommand.State = CurrentPanoramaMode == PanoramaModeType.InsertAs360;
            _convert360ToStandardModeCommand.State = CurrentPanoramaMode == PanoramaModeType.Convert360ToStandard;
            _singleFisheyeToStandardModeCommand.State = CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToStandard;
            _doubleFisheyeToStandardModeCommand.State = CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToStandard;
            _singleFisheyeToEquirectangularModeCommand.State = CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToEquirectangular;
            _doubleFisheyeToEquirectangularModeCommand.State = CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToEquirectangular;
            _equirectangularToSphericalPanoramaModeCommand.State = CurrentPanoramaMode == PanoramaModeType.EquirectangularToSphericalPanorama;
        }

        /// <summary>
        /// Reads the circle description at _keyframes.PlayerPos. Each mode uses fixed parameter
        /// indices, which must match CreateActionParametersForDescribe. Example:
        /// DoubleFisheyeToEquirectangular reads first centre X from 2 and Y from 1, second centre X
        /// from 4 and Y from 3, and radius from 5. Each parameter must hold a double. Modes without
        /// circles get EyeCount 0.
        /// </summary>
        private FrameControlDescribe_360 ParameterFromIOperatorProperty()
        {
            FrameControlDescribe_360 describe = new FrameControlDescribe_360();
            // Returns an empty description, not null, when no effect or player exists.
            if (_panoramaProperty == null || _player == null) return describe;

            if (CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToStandard)
            {
                describe.EyeCount = 1;
                describe.CenterPoint[0].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(6).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[0].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(5).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.Radius = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(7).InterpolatedValue(_keyframes.PlayerPos)).Value;
            }
            else if (CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToStandard)
            {
                describe.EyeCount = 2;
                describe.CenterPoint[0].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(5).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[0].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(4).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[1].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(7).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[1].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(6).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.Radius = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(8).InterpolatedValue(_keyframes.PlayerPos)).Value;
            }
            else if (CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToEquirectangular)
            {
                describe.EyeCount = 1;
                describe.CenterPoint[0].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(2).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[0].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(1).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.Radius = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(3).InterpolatedValue(_keyframes.PlayerPos)).Value;
            }
            else if (CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToEquirectangular)
            {
                describe.EyeCount = 2;
                describe.CenterPoint[0].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(2).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[0].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(1).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[1].X = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(4).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.CenterPoint[1].Y = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(3).InterpolatedValue(_keyframes.PlayerPos)).Value;
                describe.Radius = ((TypedParameterValue<double>)_panoramaProperty.GetParameter(5).InterpolatedValue(_keyframes.PlayerPos)).Value;
            }
            else
            {
                describe.EyeCount = 0;
            }

            return describe;
        }

        private void UpdatePanoramaParameter()
        {
            // A new description object is built on each call, so bound views receive fresh values.
            PanoramaParameter = ParameterFromIOperatorProperty();
        }
        #endregion // Update

        #region Switch Panorama Mode
        private IEffect GetPanoramaEffect()
        {
            IEffect effect = null;

            // Returns null when source, track, transport or command sequence is missing, or when
            // the clip cannot be found in the parent sequence.
            if (Source == null || _ParentTrack == null ||
                _TransportModel == null || CommandSequence == null)
                return effect;

            uint trackIndex;
            uint clipIndex;
            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex)) return effect;

            effect = _ParentTrack.GetClipPanoramaEffect(clipIndex);

            return effect;
        }

        private bool IsCurrentClipEffect(IEffect effect)
        {
            IEffect panoramaEffect = GetPanoramaEffect();
            // Two effects match when their object ids are equal.
            if (panoramaEffect != null && panoramaEffect.ObjectId == effect.ObjectId)
                return true;

            return false;
        }

        private OperatorId ConvertModeToOperatorID(PanoramaModeType mode)
        {
            // none and any unlisted value yield OperatorId.Empty, which SetMode rejects.
            OperatorId opId = OperatorId.Empty;

            switch (mode)
            {
                case PanoramaModeType.InsertAs360:
                    opId = InsertAs360ID;
                    break;
                case PanoramaModeType.Convert360ToStandard:
                    opId = Convert360ToStandardID;
                    break;
                case PanoramaModeType.SingleFisheyeToStandard:
                    opId = SingleFisheyeToStandardID;
                    break;
                case PanoramaModeType.DoubleFisheyeToStandard:
                    opId = DoubleFisheyeToStandardID;
                    break;
                case PanoramaModeType.SingleFisheyeToEquirectangular:
                    opId = SingleFisheyeToEquirectangularID;
                    break;
                case PanoramaModeType.DoubleFisheyeToEquirectangular:
                    opId = DoubleFisheyeToEquirectangularID;
                    break;
                case PanoramaModeType.EquirectangularToSphericalPanorama:
                    opId = EquirectangularToSphericalPanoramaID;
                    break;
                default:
                    break;
            }
            return opId;
        }

        /// <summary>
        /// Adds the panorama effect for a mode through an IPanoramaAddEffect command in overwrite
        /// mode on the clip's track and index. CurrentPanoramaMode is not changed here. It follows
        /// when the new effect is read back through UpdatePanoramaMode.
        /// </summary>
        private void SetMode(PanoramaModeType mode)
        {
            // Re-selecting the current mode sends no command.
            if (CurrentPanoramaMode == mode) return;

            OperatorId opId = ConvertModeToOperatorID(mode);
            if (opId == Braveren.TaltaNia.OperatorId.Empty)
            {
                ResDebug.wPrintf(808u, 4u, "Video360 Model::Set Mode::Operator Id is empty");
                return;
            }

            uint trackIndex;
            uint clipIndex;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex)) return;
            IPanoramaAddEffect InsertAs360EffectCmd = _cmdRegistry.CreateCommand<IPanoramaAddEffect>();
            InsertAs360EffectCmd.SetEditMode(SequenceEditMode.Overwrite);
            InsertAs360EffectCmd.SetSequence(_ParentSequence.ObjectId);
            InsertAs360EffectCmd.TrackIndex = trackIndex;
            InsertAs360EffectCmd.ClipIndex = clipIndex;
            InsertAs360EffectCmd.Simulate = false;
            InsertAs360EffectCmd.EffectOperatorId = opId;
            // When the command context cannot be locked, nothing is executed.
            if (!CommandSequence.TryLockContext(InsertAs360EffectCmd)) return;
            DoCommandExecute(InsertAs360EffectCmd);
        }

        private void InitCircleCaptureMode()
        {
            // Removing before adding keeps one subscription across repeated InitPanorama calls.
            _leftCaptureModel.Init(this);
            _leftCaptureModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _leftCaptureModel.PropertyChanged += OnFrameModelPropertyChanged;
        }

        /// <summary>
        /// Prepares the editor for the current clip's effect. It binds the capture model, points
        /// the effect editor at the effect and disables editor keyframes. When no effect exists it
        /// requests an InsertAs360 effect and stops; the rest arrives later through
        /// OnDocumentChangedUIThread.
        /// </summary>
        private void InitPanorama()
        {
            InitCircleCaptureMode();
            IEffect eff = GetPanoramaEffect();
            M_EffectEditor.Duration = _player.End - _player.Start;
            M_EffectEditor.TheEffect = eff;
            M_EffectEditor.KeyframesEnabled = false;

            if (eff == null)
            {
                SetMode(PanoramaModeType.InsertAs360); // For add new panorama
                return;
            }
            _panoramaID = eff.ObjectId;

            if (_panoramaID.IsInvalid()) return;

            // The property is fetched for the effect's own categories.
            _panoramaProperty = eff.GetProperty(eff.Categories);
            if (_panoramaProperty == null) return;

            // Sets the property duration from the clip player range before any interpolated value
            // is read.
            _panoramaProperty.Duration = _player.End - _player.Start;

            // The order matters. The mode must be set first, because its setter rebuilds the bag
            // that UpdateBag fills. Parameters and frames are then read at the current keyframe
            // position.
            UpdatePanoramaMode();
            UpdatePanoramaParameter();
            UpdateBag();
            UpdateFrames();
            UpdateKeyFrames();

            OnPropertyChanged("Keyframes");
            OnPropertyChanged("KeyframesEnabled");

            OnPropertyChanged("EffectName");
            OnPropertyChanged("IsExpanded");
        }

        /// <summary>
        /// Refresh path used after document changes. Unlike InitPanorama it adds no effect when
        /// none exists; it only disables keyframes and keeps the previous _panoramaProperty.
        /// </summary>
        private void UpdatePanorama()
        {
            IEffect eff = GetPanoramaEffect();
            M_EffectEditor.Duration = _player.End - _player.Start;
            M_EffectEditor.TheEffect = eff;

            if (eff == null)
            {
                M_EffectEditor.KeyframesEnabled = false;
            }

            else
            {
                _panoramaProperty = eff.GetProperty(eff.Categories);
                if (_panoramaProperty != null)
                {
                    _panoramaProperty.Duration = _player.End - _player.Start;

                    UpdatePanoramaMode();

                    UpdatePanoramaParameter();
                    UpdateBag();
                    UpdateFrames();
                    UpdateKeyFrames();
                }
            }

            OnPropertyChanged("Keyframes");
            OnPropertyChanged("KeyframesEnabled");

            OnPropertyChanged("EffectName");
            OnPropertyChanged("IsExpanded");
        }

        /// <summary>
        /// Switches the panorama mode to insert as 360
        /// </summary>
        public ICommand InsertAs360ModeCommand
        {
            get
            {
                return _insertAs360ModeCommand;
            }
        }

        /// <summary>
        /// Sends the add command for InsertAs360 unless that is already the mode.
        /// </summary>
        private void InsertAs360ModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.InsertAs360);
        }

        /// <summary>
        /// Switches the panorama mode to convert 360 to standard
        /// </summary>
        public ICommand Convert360ToStandardModeCommand
        {
            get
            {
                return _convert360ToStandardModeCommand;
            }
        }

        /// <summary>
        /// Enabled under the shared Assist360 rule.
        /// </summary>
        private bool CanConvert360ToStandardModeCommandExecute(object p)
        {
            return Is360ToStandardEnabled;
        }

        private void Convert360ToStandardModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.Convert360ToStandard);
        }

        public ICommand SingleFisheyeToStandardModeCommand
        {
            get { return _singleFisheyeToStandardModeCommand; }
        }

        private bool CanSingleFisheyeToStandardModeCommandExecute(object Parameter)
        {
            return IsSingleFisheyeToStandardEnabled;
        }

        private void SingleFisheyeToStandardModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.SingleFisheyeToStandard);
        }

        public ICommand DoubleFisheyeToStandardModeCommand
        {
            get { return _doubleFisheyeToStandardModeCommand; }
        }

        private bool CanDoubleFisheyeToStandardModeCommandExecute(object Parameter)
        {
            return IsDualFisheyeToStandardEnabled;
        }

        private void DoubleFisheyeToStandardModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.DoubleFisheyeToStandard);
        }

        public ICommand EquirectangularToSphericalPanoramaModeCommand
        {
            get { return _equirectangularToSphericalPanoramaModeCommand; }
        }

        private bool CanEquirectangularToSphericalPanoramaModeCommandExecute(object Parameter)
        {
            return IsEquirectangularToSphericalPanoramaEnabled;
        }

        private void EquirectangularToSphericalPanoramaModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.EquirectangularToSphericalPanorama);
        }

        public ICommand SingleFisheyeToEquirectangularModeCommand
        {
            get { return _singleFisheyeToEquirectangularModeCommand; }
        }

        private bool CanSingleFisheyeToEquirectangularModeCommandExecute(object Parameter)
        {
            return IsSingleFisheyeToEquirectangularEnabled;
        }

        private void SingleFisheyeToEquirectangularModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.SingleFisheyeToEquirectangular);
        }

        public ICommand DoubleFisheyeToEquirectangularModeCommand
        {
            get { return _doubleFisheyeToEquirectangularModeCommand; }
        }

        private bool CanDoubleFisheyeToEquirectangularModeCommandExecute(object Parameter)
        {
            return IsDualFisheyeToEquirectangularEnabled;
        }

        private void DoubleFisheyeToEquirectangularModeCommandExecute(object Parameter)
        {
            SetMode(PanoramaModeType.DoubleFisheyeToEquirectangular);
        }

        public bool FullScreen
        {
            get
            {
                // Full-screen state lives in FullscreenCommand's State. The setter notifies only
                // on a real change.
                return FullscreenCommand.State;
            }
            set
            {
                if (FullscreenCommand.State != value)
                {
                    FullscreenCommand.State = value;
                    OnPropertyChanged("FullScreen");
                }
            }
        }

        /// <summary>
        /// Executing the command only switches full screen on. Leaving full screen goes through the
        /// FullScreen setter.
        /// </summary>
        protected override void FullScreenCommandExecute(object Parameter)
        {
            FullScreen = true;
        }
        #endregion // Panorama Mode

        #region TransportModel
        /// <summary>
        /// Gets a player command for current sound timeline
        /// </summary>
        public ITransportModel TransportModel
        {
            get
            {
                return _TransportModel;
            }
        }

        /// <summary>
        /// Player
        /// </summary>
        private IPlayer _player
        {
            // Null whenever the clip player model is missing, including after Shutdown.
            get
            {
                if (M_BaseCE != null)
                    return M_BaseCE.Player;
                else
                    return null;
            }
        }

        /// <summary>
        /// Command handler to handle sequence preview player property changes
        /// </summary>
        private void OnPreviewPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((M_PreviewBaseCE == null) || (M_PreviewBaseCE.Player == null) ||
                           (M_BaseCE == null) || (M_BaseCE.Player == null)) return;

            if (e.PropertyName == "State")
            {
                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && !ComparePositionTime())
                {
                    M_BaseCE.Player.Seek(GetSeekTime(false), false);
                }
            }

            else if (e.PropertyName == "Position")
            {
                if (M_PreviewBaseCE.Player == null) return;

                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && !ComparePositionTime())
                {
                    M_BaseCE.Player.Seek(GetSeekTime(false), false);
                }
                OnPropertyChanged("PreviewPosition");
            }
        }

        /// <summary>
        /// The positions match when both players are the same distance past their Start. Example:
        /// clip player Start 10 at 15 and preview player Start 100 at 105 are both 5 in, so they
        /// are equal.
        /// </summary>
        private bool ComparePositionTime()
        {
            bool ret = false;
            if (M_BaseCE.Position - M_BaseCE.Player.Start == (M_PreviewBaseCE.Position - M_PreviewBaseCE.Player.Start))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Maps one player's offset onto the other. Example: clip player Start 10 at 15 and preview
        /// Start 100 give preview seek time 105 when isPreview is true. Preview at 108 gives clip
        /// seek time 18 when it is false.
        /// </summary>
        private MTime GetSeekTime(bool isPreview)
        {
            MTime time;
            if (isPreview)
            {
                time = M_PreviewBaseCE.Player.Start + M_BaseCE.Position - M_BaseCE.Player.Start;
            }
            else
            {
                time = M_BaseCE.Player.Start + M_PreviewBaseCE.Position - M_PreviewBaseCE.Player.Start;
            }
            return time;
        }
        /// <summary>
        /// Command handler to handle preview window player state-property changes
        /// </summary>
        private void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                if (_player == null) return;

                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && !ComparePositionTime())
                {
                    M_PreviewBaseCE.Player.Seek(GetSeekTime(true), false);
                }
                OnPropertyChanged("Position");
                OnPropertyChanged("PositionInClip");
            }
            else if (e.PropertyName == "State")
            {
                if ((M_PreviewBaseCE == null) || (M_PreviewBaseCE.Player == null) ||
                           (M_BaseCE == null) || (M_BaseCE.Player == null)) return;

                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && !ComparePositionTime())
                {
                    M_PreviewBaseCE.Player.Seek(GetSeekTime(true), false);
                }
            }
        }

        /// <summary>
        /// Command handler to handle preview window transport state-property changes
        /// </summary>
        private void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsScrubbing")
                Dragging = _TransportModel.IsScrubbing;

            if (e.PropertyName == "Position")
            {
                // Effect time is the transport position minus VisibleStartTime. Example: position
                // 12.5 with VisibleStartTime 10 gives 2.5.
                EffectEditor.CurrentPos = _TransportModel.Position - (MTime)VisibleStartTime;

                if (_opbag != null)
                    _opbag.CurrentPos = _TransportModel.Position - (MTime)VisibleStartTime;

                // PlayerPos must be updated before the two calls below, because both read
                // interpolated values at _keyframes.PlayerPos.
                _keyframes.PlayerPos = _TransportModel.Position - (MTime)VisibleStartTime;

                UpdatePanoramaParameter();
                UpdateFrames();
            }
        }

        public MTime PreviewPosition
        {
            get
            {
                // Falls back to 0.0 when the preview player is missing.
                if ((M_PreviewBaseCE != null) && (M_PreviewBaseCE.Player != null))
                {
                    return M_PreviewBaseCE.Player.Position;
                }
                else return 0.0;
            }
        }

        public MTime Position
        {
            get
            {
                if (_player != null)
                {
                    return _player.Position;
                }
                else return 0.0;
            }
        }

        public MTime PositionInClip
        {
            get
            {
                if (_player != null)
                {
                    // Offset of the clip player from its Start. Example: Start 10 and Position 13
                    // give 3.
                    return _player.Position - _player.Start;
                }
                else return 0.0;
            }
        }

        public MTime DisplayDuration
        {
            get
            {
                if (_TransportModel != null)
                {
                    // Length of the main transport's range, or 0.0 without a transport.
                    return _TransportModel.Range_End - _TransportModel.Range_Start;
                }
                else return 0.0;
            }
        }

        public double VisibleTimespan
        {
            get { return _VisibleTimespan; }
            set
            {
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        public double VisibleStartTime
        {
            get { return _VisibleStartTime; }
            // Setting the start also updates VisibleStartTimeInClip and the keyframe list's
            // SeekOffset. UpdateRange sets it to the player start, which makes transport positions
            // minus this value effect-relative.
            set
            {
                if (_VisibleStartTime != value)
                {
                    _VisibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                    // The in-clip offset is left unchanged while the transport range has no
                    // assigned start.
                    if (_TransportModel.Range_Start.IsAssigned)
                    {
                        _VisibleStartTimeInClip = (MTime)_VisibleStartTime - _TransportModel.Range_Start;
                        OnPropertyChanged("VisibleStartTimeInClip");
                    }

                    _keyframes.SeekOffset = (MTime)VisibleStartTime;
                }
            }
        }

        public MTime VisibleStartTimeInClip
        {
            get { return _VisibleStartTimeInClip; }
        }

        public bool PositionCloserToStart
        {
            // True without a player. Example: Start 0, End 10, Position 4 gives 4 < 6, so true.
            // Position 5 gives false.
            get { return (_player == null) || ((_player.Position - _player.Start) < (_player.End - _player.Position)); }
        }

        public bool PositionAtStartOrEnd
        {
            // Exact equality only. A position one tick inside either end gives false.
            get { return ((_player != null) && ((_player.Position == _player.Start) || (_player.Position == _player.End))); }
        }

        /// <summary>
        /// Computes the playable ranges of both players and transports. Pictures use the record
        /// range widened by the clip's overlaps. Other media use mark in and mark out widened by
        /// the overlaps and clamped to [0, ClipDuration]. The visible start becomes the clip player
        /// start.
        /// </summary>
        private void UpdateRange()
        {
            if (Source == null || _ParentTrack == null || _TransportModel == null)
                return;

            uint trackIndex, clipIndex;
            _ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex);

            IBaseClip bClip = _ParentTrack.GetClip(clipIndex);
            if (bClip == null)
                return;

            IDbObject bClipDbObj = SequenceHelper.GetClipDbObject(bClip);
            if (bClipDbObj == null)
                return;

            IAssetTypeRegistry regAssets = PublicInterface.Get<IAssetTypeRegistry>();
            if (regAssets == null)
                return;

            MTime trackOverlapIn = _ParentTrack.GetOverlapIn(clipIndex);
            MTime overlapOut = _ParentTrack.GetOverlapOut(clipIndex);
            MTime markIn = _ParentTrack.GetMarkIn(clipIndex) - trackOverlapIn;
            MTime markOut = _ParentTrack.GetMarkOut(clipIndex) + overlapOut;
            MTime dispStart = _ParentTrack.GetRecIn(clipIndex) - trackOverlapIn;
            MTime recDuration = _ParentTrack.GetDuration(clipIndex);
            // Example: RecIn 10, overlap in 1, duration 5, overlap out 2 gives dispStart 9 and
            // dispEnd 9 + 5 + 1 + 2 = 17.
            MTime dispEnd = dispStart + recDuration + trackOverlapIn + overlapOut;
            MTime start = 0.0;
            MTime end = 0.0;

            if (bClipDbObj.Record.AssetType == regAssets.GetTypeIdByName("Picture"))
            {
                start = dispStart;
                end = dispEnd;
            }
            else
            {
                // Example: mark in 0.5 with overlap in 1 gives -0.5, clamped to 0. Mark out 19
                // with overlap out 2 on a 20-long clip gives 21, clamped to 20.
                start = Math.Max(0.0, markIn);
                end = Math.Min(bClip.ClipDuration, markOut);
            }

            // Range before position, so the start position falls inside the new range. Refresh
            // then applies the settings.
            M_BaseCE.Player.Start = start;
            M_BaseCE.Player.End = end;
            M_BaseCE.Player.Position = start;
            M_BaseCE.Player.Refresh(true);

            // The preview player's range comes from the track's clip times for this clip index.
            M_PreviewBaseCE.Player.Start = _ParentSequence.GetTrack(trackIndex).GetClipTime(clipIndex, 0);
            M_PreviewBaseCE.Player.End = _ParentSequence.GetTrack(trackIndex).GetClipTime(clipIndex, 1);
            M_PreviewBaseCE.Player.Position = _ParentSequence.GetTrack(trackIndex).GetClipTime(clipIndex, 0);
            M_PreviewBaseCE.Player.Refresh(true);

            // The main transport drives the clip player and takes its marks from the clip player's
            // range. The preview transport takes its marks from the preview player's range.
            _TransportModel.SetPlayer(M_BaseCE.Player, true);
            _TransportModel.VideoFormat = _SequenceVideoFormat;

            _TransportModel.MarkIn = start;
            _TransportModel.MarkOut = end;
            _TransportModel.Position = start;

            _PreviewTransportModel.SetPlayer(M_PreviewBaseCE.Player, true);
            _PreviewTransportModel.VideoFormat = _SequenceVideoFormat;
            _PreviewTransportModel.MarkIn = M_PreviewBaseCE.Player.Start;
            _PreviewTransportModel.MarkOut = M_PreviewBaseCE.Player.End;
            _PreviewTransportModel.Position = M_PreviewBaseCE.Player.Start;

            // Visible span and start follow the clip player range. The start setter propagates to
            // VisibleStartTimeInClip and the keyframe seek offset.
            VisibleTimespan = (double)(end - start);
            VisibleStartTime = (double)start;
        }

        /// <summary>
        /// Sets the parent sequence-snapshot
        /// </summary>
        /// <param name="Sequence">Sequence-Snapshot</param>
        public override void SetParentSequence(ISequence Sequence)
        {
            // Reads the sequence's video format at time 0.0. Any missing piece or a failed query
            // keeps the previous format.
            base.SetParentSequence(Sequence);

            if (_ParentSequence == null)
                return;

            ISource SecSource = _ParentSequence.As<ISource>();
            if (SecSource == null)
                return;

            VideoSourceInfo VideoInfo;
            if (!SecSource.GetVideoSourceInfo(0.0, out VideoInfo))
                return;

            _SequenceVideoFormat = VideoInfo.VideoFormat;

            // Keyframe snapping uses the sequence frame length from here on.
            _keyframes.FrameLength = _SequenceVideoFormat.FrameLength;
        }

        public VideoFormat SequenceVideoFormat
        {
            get { return _SequenceVideoFormat; }
        }

        #endregion // TransportModel

        #region Panorama Parameter Related Methods

        public Video360FrameModel LeftCaptureModel
        {
            get { return _leftCaptureModel; }
        }

        private void OnPnZChanged(object sender, PropertyChangedEventArgs e)
        {
            // Frames are recomputed only after pan/zoom calibration exists, since the circles are
            // placed through it.
            if (M_PanZoomModel.PnZCal.IsInitialized)
                UpdateFrames();
        }

        private void UpdateFrames()
        {
            // Needs both an effect property and a player. Otherwise the capture model keeps its
            // last circles.
            if (_panoramaProperty == null || _player == null)
                return;

            FrameControlDescribe_360 Panoramamparameter = ParameterFromIOperatorProperty();
            _leftCaptureModel.SetParameters(Panoramamparameter, false);
        }

        /// <summary>
        /// Inverse of ParameterFromIOperatorProperty: it maps each circle value back to the same
        /// parameter index. Modes without circles yield an empty list, which sends no command.
        /// </summary>
        private List<ActionParameter> CreateActionParametersForDescribe(FrameControlDescribe_360 Describe)
        {
            List<ActionParameter> ret = new List<ActionParameter>();
            if (CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToStandard)
            {
                ret.Add(new ActionParameter(6, Describe.CenterPoint[0].X));
                ret.Add(new ActionParameter(5, Describe.CenterPoint[0].Y));
                ret.Add(new ActionParameter(7, Describe.Radius));
            }
            else if (CurrentPanoramaMode == PanoramaModeType.SingleFisheyeToEquirectangular)
            {
                ret.Add(new ActionParameter(2, Describe.CenterPoint[0].X));
                ret.Add(new ActionParameter(1, Describe.CenterPoint[0].Y));
                ret.Add(new ActionParameter(3, Describe.Radius));
            }
            else if (CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToStandard)
            {
                ret.Add(new ActionParameter(5, Describe.CenterPoint[0].X));
                ret.Add(new ActionParameter(4, Describe.CenterPoint[0].Y));
                ret.Add(new ActionParameter(7, Describe.CenterPoint[1].X));
                ret.Add(new ActionParameter(6, Describe.CenterPoint[1].Y));
                ret.Add(new ActionParameter(8, Describe.Radius));
            }
            else if (CurrentPanoramaMode == PanoramaModeType.DoubleFisheyeToEquirectangular)
            {
                ret.Add(new ActionParameter(2, Describe.CenterPoint[0].X));
                ret.Add(new ActionParameter(1, Describe.CenterPoint[0].Y));
                ret.Add(new ActionParameter(4, Describe.CenterPoint[1].X));
                ret.Add(new ActionParameter(3, Describe.CenterPoint[1].Y));
                ret.Add(new ActionParameter(5, Describe.Radius));
            }

            return ret;
        }

        private void OnFrameModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Parameters") return;

            Video360FrameModel model = sender as Video360FrameModel;

            // A missing model sends nothing. A description equal to PanoramaParameter under ==
            // sends nothing either.
            if (model == null || model.Describe == PanoramaParameter)
                return;

            List<ActionParameter> parameters = CreateActionParametersForDescribe(model.Describe);

            if (parameters.Count > 0)
            {
                // Circle keys use linear time interpolation.
                OperatorInterpolationAction[] actions = CreateActionArray(parameters, TimeInterpolation.Linear);

                // Dragging is taken from the frame model before sending, so values during a drag
                // are simulated and the release commits.
                Dragging = model.Dragging;
                ModifyPanoramaInterpolationGALROZA(actions, Dragging);
            }
        }

        public Brush StaticBrush
        {
            get
            {
                // Uses the skin resource when present and falls back to white.
                Brush ret = Application.Current.Resources["Skin02_panoramaFrameColor_Brush"] as Brush;
                if (ret != null)
                    return ret;

                return Brushes.White;
            }
        }

        public bool Dragging
        {
            get { return _Dragging; }

            set
            {
                if (_Dragging != value)
                {
                    _Dragging = value;
                    // A change in Dragging makes bindings re-read StaticBrush.
                    OnPropertyChanged("StaticBrush");
                }
            }
        }
        #endregion

        #region TransportBar-related methods

        /// <summary>
        /// Gets the ToolTip for TransportBar position buttons "Left"
        /// </summary>
        public string PART_DownButtonToolTipText
        {
            // Localized tooltip text.
            get { return StringTranslator.GetString("MediaEditor.SubEditors.AV.ClipEditor.LeftKeyframeToolTip"); }
        }

        /// <summary>
        /// Gets the ToolTip for TransportBar position buttons "Right"
        /// </summary>
        public string PART_UpButtonToolTipText
        {
            get { return StringTranslator.GetString("MediaEditor.SubEditors.AV.ClipEditor.RightKeyframeToolTip"); }
        }

        #endregion // TransportBar-related methods

        #region Player Related

        /// <summary>
        /// Player models set in the constructor and cleared by Shutdown. Most members check them
        /// for null.
        /// </summary>
        public IBasePlayerModel M_BaseCE { get; set; }
        public IBasePlayerModel M_PreviewBaseCE { get; set; }
        public ITransportModel PreviewTransportModel
        {
            get
            {
                return _PreviewTransportModel;
            }
        }

        private void BasePlayerChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Position":
                    break;
                case "StartPos":
                    break;
                case "EndPos":
                    break;
                case "IsPlaying":
                    break;
                case "IsFullScreen":
                    break;
            }
        }
        #endregion // Player Related

        #region Keyframe Operation
        /// <summary>
        /// Alias for the current panorama operator property.
        /// </summary>
        private IOperatorProperty Property
        {
            get
            {
                return _panoramaProperty;
            }
        }

        public KeyframedParametersList Keyframes
        {
            get { return _keyframes; }
        }

        /// <summary>
        /// Exposes the effect editor's keyframe switch as 1 or 0. Without an effect editor the
        /// getter gives 0 and the setter does nothing.
        /// </summary>
        public int KeyframesEnabled
        {
            get
            {
                if (EffectEditor != null)
                {
                    if (!EffectEditor.KeyframesEnabled)
                        return 0;
                    return 1;
                }
                return 0;
            }

            set
            {
                if (KeyframesEnabled != value)
                {
                    if (EffectEditor != null)
                    {
                        EffectEditor.KeyframesEnabled = (value == 1);
                        OnPropertyChanged("KeyframesEnabled");
                    }
                }
            }
        }


        public ICommand NextKeyframeCommand
        {
            get
            {
                return _NextKeyframeCommand;
            }
        }

        private void NextKeyframeCommandExecute(object Parameter)
        {
            // Moves through _keyframes. The list seeks through the transport's SeekCommand and
            // offsets by SeekOffset.
            _keyframes.NextKeyframe();
        }

        public ICommand PrevKeyframeCommand
        {
            get
            {
                return _PrevKeyframeCommand;
            }
        }

        private void PrevKeyframeCommandExecute(object Parameter)
        {
            _keyframes.PrevKeyframe();
        }

        public ICommand AddKeyframeCommand
        {
            get { return _AddKeyframeCommand; }
        }

        /// <summary>
        /// Adds a key at the current keyframe position for every parameter. A separate list is
        /// loaded with all parameters, because _keyframes holds only the first.
        /// </summary>
        private void AddKeyframeCommandExecute(object Parameter)
        {

            var tmpKFPList = GetTempKFPList();
            RefreshKeyframeList(ref tmpKFPList, false);

            tmpKFPList.AddKeyframeAtPosForAll(_keyframes.PlayerPos, Property as IOperatorProperty);
        }

        public ICommand DelKeyframeCommand
        {
            get { return _DelKeyframeCommand; }
        }

        private void DelKeyframeCommandExecute(object Parameter)
        {
            // Nothing is deleted unless a keyframe is selected.
            var selectedKeyframeList = Keyframes.Properties.SelectedKeyframeList;
            if (selectedKeyframeList == null || selectedKeyframeList.Properties.SelectedKeyframe == null)
                return;

            var tmpKFPList = GetTempKFPList();
            RefreshKeyframeList(ref tmpKFPList, false);

            // Deletes the keys of all parameters at the selected keyframe's time.
            tmpKFPList.DeleteKeyframeAtPosForAll(selectedKeyframeList.Properties.SelectedKeyframe.Time);
        }

        public ICommand ExpandAllCommand
        {
            get { return _ExpandAllCommand; }
        }

        private void ExpandAllCommandExecute(object Parameter)
        {
            // Toggles only when a bag exists. The IsExpanded setter reads _opbag.TheBag without a
            // check.
            if (_opbag == null || _opbag.TheBag == null)
                return;

            IsExpanded = !IsExpanded;
        }

        public ICommand ToggleKeyframeCommand
        {
            get { return _ToggleKeyframeCommand; }
        }

        private void ToggleKeyframeCommandExecute(object parameter)
        {
            // Adds a key when none is selected and otherwise deletes the selected time.
            if (Keyframes.Properties.SelectedKeyframeList == null || Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe == null)
                AddKeyframeCommandExecute(parameter);
            else DelKeyframeCommandExecute(parameter);
        }

        /// <summary>
        /// Is all Parameter expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                // True only when the bag and every nested bag are expanded. This makes ExpandAll
                // expand everything whenever any group is collapsed.
                return _opbag != null ? GetIsExpand(_opbag.TheBag) : false;
            }
            set
            {
                ExpandBag(_opbag.TheBag, value);

                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Recursive check. Example: top bag expanded with one child collapsed gives false; once
        /// every level is expanded, it gives true.
        /// </summary>
        private bool GetIsExpand(ValuePropertyBag thebag)
        {
            if (thebag == null)
                return false;

            if (thebag.IsExpanded == false)
                return false;

            foreach (var prop in thebag.ValuePropertyList)
            {
                if (prop is ValuePropertyBag)
                {
                    if (GetIsExpand(prop as ValuePropertyBag) == false)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Applies the same state to the bag and every nested bag, at any depth.
        /// </summary>
        private void ExpandBag(ValuePropertyBag thebag, bool isExpand)
        {
            thebag.IsExpanded = isExpand;

            foreach (var prop in thebag.ValuePropertyList)
            {
                if (prop is ValuePropertyBag)
                {
                    ExpandBag(prop as ValuePropertyBag, isExpand);
                }
            }
        }

        /// <summary>
        /// Fresh list that copies effect id, duration, command sequence, seek command, seek offset
        /// and frame length. Edits run on it without touching the displayed list's contents.
        /// </summary>
        private KeyframedParametersList GetTempKFPList()
        {
            var tmpKFPList = new KeyframedParametersList
            {
                EffectID = _panoramaID,
                EffectDuration = (_player.End - _player.Start),
                CommandSequence = CommandSequence,
                SeekCommand = Keyframes.SeekCommand,
                SeekOffset = Keyframes.SeekOffset,
                FrameLength = Keyframes.FrameLength,
            };

            return tmpKFPList;
        }

        /// <summary>
        /// Loads one KeyframeList per parameter, with one item per keyframe plus one item per
        /// anchor point. It then replaces the target's contents through LoadNewList. With
        /// onlyFirstParameter only the first parameter is loaded.
        /// </summary>
        private void RefreshKeyframeList(ref KeyframedParametersList list, bool onlyFirstParameter)
        {
            var newlist = new KeyframedParametersList();
            newlist.FrameLength = _SequenceVideoFormat.FrameLength;

            foreach (var param in Property.Parameters)
            {
                var paramKeyframes = new KeyframeList();
                paramKeyframes.Properties.ParameterColor = Colors.White;
                paramKeyframes.ParameterID = param.ID;
                foreach (var keyframe in param.Keyframes)
                {
                    var kfli = new KeyframeListItem(keyframe);
                    paramKeyframes.Add(kfli);
                    if (keyframe.AnchorPoints != null)
                    {
                        foreach (var anchor in keyframe.AnchorPoints)
                        {
                            kfli = new KeyframeListItem(keyframe, anchor);
                            paramKeyframes.Add(kfli);
                        }
                    }
                }
                newlist.Add(paramKeyframes);

                if (onlyFirstParameter)
                    break;
            }
            list.LoadNewList(newlist);
        }

        /// <summary>
        /// Update Keyframedata for Timeline and Transport.
        /// </summary>
        public void UpdateKeyFrames()
        {
            // Does nothing before a panorama property is known.
            if (Property == null)
                return;

            bool enableEffectKeyframes = false;

            foreach (IParameter param in Property.Parameters)
            {
                if (param.KeyframesEnabled)
                {
                    IList<Keyframe> keyframesList = param.Keyframes;
                    if (keyframesList != null && keyframesList.Count > 0)
                    {
                        enableEffectKeyframes = true;
                        break;
                    }
                }
            }

            EffectEditor.KeyframesEnabled = enableEffectKeyframes;

            // Fill UI
            RefreshKeyframeList(ref _keyframes, true);

            _keyframes.CommandSequence = CommandSequence;
            _keyframes.EffectID = _panoramaID;
            _keyframes.EffectDuration = _player.End - _player.Start;
        }
        #endregion
    }
}
