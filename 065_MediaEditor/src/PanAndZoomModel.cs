/*
 * Drives a pan-and-zoom editor for one clip. It owns a main player and a preview player, each with
 * its own transport model, reads the clip's custom formatter property from the parent track, and
 * turns edits into undoable sequence commands; those edits come from the frame overlays, the
 * parameter bag, the keyframe list and the buttons. The formatter property holds four parameters
 * in the order zoom, x, y and rotation. The editing mode (static, start/end or keyframed) is
 * derived from the zoom parameter's keyframe switch and the x parameter's first keyframe. SetClip
 * needs the parent sequence and track already set: it fixes the play range, builds a preview
 * image, and binds the formatter through InitFormatter only when that image exists. Commands
 * change the document, and change notifications for the bound formatter's ID run UpdateFormatter,
 * which re-reads the property and refreshes mode, frames, keyframes, path and velocity from it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.ElromexTools;
using MediaEditor;
using ICommand = System.Windows.Input.ICommand;
using RD = Braveren.RenroTia.EditorComponents.ClipEditorComponents.RD;

namespace MediaEditor
{
    /// <summary>
    /// Provides the model for the Pan And Zoom formatter editor UI.
    /// </summary>
    public class PanAndZoomModel : MediaEditorSubEditorModel, IPublicInterface
    {
        #region Head
        /// <summary>
        /// Still image of the clip that the frame overlays and the formatter maths are sized
        /// against; it stays null when no image could be produced, and SetClip then stops before
        /// the formatter is bound.
        /// </summary>
        private BitmapSource _PreviewFrame;
        /// <summary>
        /// Object ID of the formatter on the clip's track; OnDocumentChangedUIThread only reacts to
        /// changed objects carrying this ID, so edits are reflected only after InitFormatter has
        /// set it.
        /// </summary>
        private ID _formatterID = ID.InvalidId;

        /// <summary>
        /// While true, assignments to CurrentFormatterPreset are not stored and only re-announced;
        /// SetClip raises it around InitFormatter.
        /// </summary>
        private bool _isUpdate = false;

        /// <summary>
        /// Index into the velocity list; GetCurTimeInterpolation maps it to the time interpolation
        /// used for new and modified keyframes.
        /// </summary>
        private int _velocitySelectIndex;
        private List<String> _velocityList = new List<string>();

        /// <summary>
        /// Last formatter property seen in keyframed (hold) mode; KeyframedModeCommandExecute uses
        /// it to bring the animation back after a switch to static mode. It is cleared in
        /// InitFormatter and Shutdown.
        /// </summary>
        private IOperatorProperty _LastSavedAnimatedFormatterProperty;
        private ICommandRegistry _cmdRegistry;
        /// <summary>
        /// Transport bound to the preview player, kept separate from the main transport so both can
        /// be positioned over the same range.
        /// </summary>
        private ITransportModel _PreviewTransportModel;
        #endregion

        #region Init and Shutdown

        /// <summary>
        /// Builds the nested models: a main player model whose changes are observed, and a preview
        /// player model with ForceDXMode set. Both ignore clip in/out and play at best quality. The
        /// constructor then creates two transports, hooks the pan-zoom calculator, and sets a
        /// placeholder video format. It finishes with the command registry and the keyframe list
        /// with its commands. The placeholder format gives PixelX, PixelY and PixelAspect values
        /// until SetParentSequence replaces it with the sequence's own format.
        /// </summary>
        public PanAndZoomModel()
        {
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "PanAndZoomModel()"))
            {
                ResDebug.wPrintf(RD.User, RD.ImgModelMessage, "PanAndZoomModel::PanAndZoomModel\n");
                _uiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                AddNestedModel(new AssetInspectorModel());

                M_BaseCE = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                M_BaseCE.IgnoreClipInOut = true;
                M_BaseCE.PlaybackQualityMode = PlaybackQuality.Best;
                AddNestedModel(M_BaseCE as Model);
                M_BaseCE.PropertyChanged += new PropertyChangedEventHandler(BasePlayerChanged);

                // The preview player is a second player over the same clip; the two player
                // handlers below mirror each one's position onto the other whenever neither is
                // playing.
                M_PreviewBaseCE = ClassTypeImplementingInterface.CreateInstance<IBasePlayerModel>();
                M_PreviewBaseCE.IgnoreClipInOut = true;
                M_PreviewBaseCE.ForceDXMode = true;
                M_PreviewBaseCE.PlaybackQualityMode = PlaybackQuality.Best;
                AddNestedModel(M_PreviewBaseCE as Model);

                _TransportModel = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
                AddNestedModel((IModel)_TransportModel);
                _TransportModel.PropertyChanged += new PropertyChangedEventHandler(OnTransportPropertyChanged);

                _PreviewTransportModel = ClassTypeImplementingInterface.CreateInstance<ITransportModel>();
                AddNestedModel((IModel)_PreviewTransportModel);

                // Whenever the pan-zoom calculator reports a change after it is initialised,
                // OnPnZChanged redraws the frame overlays.
                M_PanZoomModel.FitMargin = new Thickness(260, 10, 260, 110);
                M_PanZoomModel.PnZCal.PropertyChanged += new PropertyChangedEventHandler(OnPnZChanged);

                _SequenceVideoFormat.FrameLength = new MTime(1.0);
                _SequenceVideoFormat.PixelX = 0u;
                _SequenceVideoFormat.PixelY = 0u;
                _SequenceVideoFormat.PixelAspect = 1.0;
                _SequenceVideoFormat.InterlacedType = default(InterlacedType);

                _cmdRegistry = PublicInterface.Get<ICommandRegistry>();

                _Keyframes = new KeyframedParametersList();
                _Keyframes.Properties.PropertyChanged += new PropertyChangedEventHandler(OnKeyframesPropertiesChanged);
                _Keyframes.ChangeRequest += new KeyframedParametersListChangeRequestHandler(OnKeyframeChangeRequest);
                // The seek command can only be taken from the concrete transport class; with any
                // other ITransportModel implementation the keyframe list gets no seek command.
                Braveren.RenroTia.EditorComponents.ClipEditorComponents.TransportModel transport = _TransportModel as Braveren.RenroTia.EditorComponents.ClipEditorComponents.TransportModel;
                if (transport != null)
                {
                    _Keyframes.SeekCommand = transport.SeekCommand;
                }

                // The three mode commands carry a State flag that UpdateMode sets so that only the
                // active mode shows as on. The other commands are plain commands whose CanExecute
                // is refreshed on position and mode changes.
                _StaticModeCommand = new StateModelCommand(StaticModeCommandExecute, null, false);
                _KeyframesStartEndModeCommand = new StateModelCommand(KeyframesStartEndModeCommandExecute, null, false);
                _KeyframedModeCommand = new StateModelCommand(KeyframedModeCommandExecute, null, false);
                _PZAutoCommand = new ModelCommand(PZAutoCommandCommandExecute, PZAutoCommandCommandCanExecute);
                _PZAddKeyframeCommand = new ModelCommand(PZAddKeyframeCommandExecute, PZAddKeyframeCommandCanExecute);
                _PZDeleteKeyframeCommand = new ModelCommand(PZDeleteKeyframeCommandExecute, PZDeleteKeyframeCommandCanExecute);
                _PZCopyKeyframeCommand = new ModelCommand(PZCopyKeyframeCommandExecute, null);
                _PZPasteKeyframeCommand = new ModelCommand(PZPasteKeyframeCommandExecute, PZPasteKeyframeCommandCanExecute);
                _PZToggleKeyframeCommand = new ModelCommand(PZToggleKeyframeCommandExecute, null);

                // The keyframe list's own add, delete, copy and paste entries run the same command
                // objects as the editor buttons, so both paths pass through the same CanExecute
                // checks.
                _Keyframes.CreateKeyCommand = _PZAddKeyframeCommand;
                _Keyframes.DeleteKeyCommand = _PZDeleteKeyframeCommand;
                _Keyframes.CopyKeyCommand = _PZCopyKeyframeCommand;
                _Keyframes.PasteKeyCommand = _PZPasteKeyframeCommand;

                _PZPrevKeyframeCommand = new ModelCommand(PZPrevKeyframeCommandExecute, PZPrevKeyframeCommandCanExecute);
                _PZNextKeyframeCommand = new ModelCommand(PZNextKeyframeCommandExecute, PZNextKeyframeCommandCanExecute);
            }
        }

        /// <summary>
        /// Only logs; handler release and dropping the player models happen in Shutdown.
        /// </summary>
        ~PanAndZoomModel()
        {
            ResDebug.wPrintf(RD.User, RD.ImgModelMessage, "PanAndZoomModel::~PanAndZoomModel\n");
        }

        public String Description
        {
            get { return "Media Pan&Zoom Editor Model"; }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        /// <summary>
        /// Detaches the player handlers and drops both player models and the saved animated
        /// property before the base shutdown, then tells the memory checker to expect this model to
        /// be collected. It returns true whatever the base shutdown reports.
        /// </summary>
        public override bool Shutdown()
        {
            if (M_BaseCE != null) { M_BaseCE.PropertyChanged -= new PropertyChangedEventHandler(BasePlayerChanged); M_BaseCE = null; }
            if (M_PreviewBaseCE != null) { M_PreviewBaseCE.PropertyChanged -= new PropertyChangedEventHandler(BasePlayerChanged); M_PreviewBaseCE = null; }

            _LastSavedAnimatedFormatterProperty = null;

            MemDebug.ShouldCollect(this, typeof(MediaEditorModel).Name, "SubModel_PanZoom");

            base.Shutdown();
            return true;
        }

        public IBasePlayerModel M_BaseCE { get; set; }

        public IBasePlayerModel M_PreviewBaseCE { get; set; }

        /// <summary>
        /// Subscribed to the main player model in the constructor; it does nothing, so player-model
        /// property changes have no effect here.
        /// </summary>
        void BasePlayerChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        #endregion Init and Shutdown

        #region ViewMode Command
        public override event Action<Object> ViewModeChanged;

        /// <summary>
        /// Raises ViewModeChanged with this model as the argument when there is at least one
        /// listener.
        /// </summary>
        protected void OnViewModeChanged()
        {
            if (ViewModeChanged != null)
            {
                ViewModeChanged(this);
            }
        }
        #endregion ViewMode Command

        #region SetClip

        public override BitmapSource PreviewFrame { get { return _PreviewFrame; } }
        //图片属性

        public override void SetClip(IBaseClip clip)
        {
            #region Perf
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "PanAndZoomModel.SetClip()"))
            {
                #endregion
                // Both player models receive the same clip. The player handlers are removed before
                // being added, so repeated SetClip calls on the same players leave a single
                // subscription each.
                M_PreviewBaseCE.SetClip(clip);
                M_BaseCE.SetClip(clip);
                _player.PropertyChanged -= new PropertyChangedEventHandler(OnPlayerPropertyChanged);
                _player.PropertyChanged += new PropertyChangedEventHandler(OnPlayerPropertyChanged);

                M_PreviewBaseCE.Player.PropertyChanged -= new PropertyChangedEventHandler(OnPreviewPlayerPropertyChanged);
                M_PreviewBaseCE.Player.PropertyChanged += new PropertyChangedEventHandler(OnPreviewPlayerPropertyChanged);

                // Source is the clip seen as a source object, or null when there is no clip; every
                // later step returns early on a null Source.
                Source = (clip == null) ? null : clip.As<ISource>();
                OnPropertyChanged("Source");

                // Order matters here. UpdateRange sets the players' start and end, which
                // InitFormatter reads for the formatter duration. CreatePreviewFrame must produce
                // an image before InitFormatter, because InitFormatterMaths reads its pixel size.
                UpdateRange();

                CreatePreviewFrame();

                if (_PreviewFrame == null)
                {
                    return;
                }
                // IsUpdate is raised around InitFormatter so that any preset assignment made while
                // binding the formatter is only re-announced, not turned into a preset command.
                IsUpdate = true;
                InitFormatter();
                IsUpdate = false;
                // The content size takes the larger of the preview's pixel size and Size0 in each
                // dimension: for an 800x600 preview and a Size0 of 1920x1080 it becomes 1920x1080.
                // Without formatter support Size0 is Size.Empty, whose negative-infinity sides
                // lose every comparison, so the preview size is used.
                M_PanZoomModel.OriginalContentSize = new Size(Math.Max(_PreviewFrame.PixelWidth, Size0.Width), Math.Max(_PreviewFrame.PixelHeight, Size0.Height));
                #region Perf
            }
            #endregion
        }

        public override bool AllowZooming { get { return base.AllowZooming; } }

        /// <summary>
        /// Only image effects are offered in this editor.
        /// </summary>
        public override SourceCategories EffectCategories { get { return SourceCategories.Image; } }

        protected override void AddEffect(OperatorId effectId, int presetid, bool bCommit)
        {
            // Nothing to do since you cannot add or remove Pan And Zoom effects
        }
        #endregion SetClip

        #region Document Code

        /// <summary>
        /// Re-reads the formatter only when a changed object is the formatter bound by
        /// InitFormatter. When refreshing the document returns null, or there is no source, the
        /// handler returns before reading any object. Preset matching is recomputed only for
        /// Modified changes, because a parameter edit may make the property match a stored preset
        /// or stop matching one. An ID listed twice in the change set causes two updates.
        /// </summary>
        protected override void OnDocumentChangedUIThread(IDocument Document, DocumentChangedEventArgs changedArgs)
        {
            if (Document.Refresh() == null)
            {//number:611 在media editor中打开pan and zoom，然后右键删除pan and zoom的effect，崩溃
                return;
            }
            if (Source == null)
            {
                return;
            }
            foreach (ObjectChangedInfo info in changedArgs.ChangedObjectIds)
            {
                IObjectSnapshot objectById = Document.GetObject(info.ObjectId);
                if (objectById == null || objectById.ObjectId != _formatterID)
                {
                    continue;
                }
                UpdateFormatter();
                if (changedArgs.ChangeType == DocumentChangeType.Modified)
                {
                    CurrentFormatterPresetFromParameters();
                }
            }
        }
        #endregion Document Code

        #region Format Handling

        /// <summary>
        /// Four overlay frames: one for static mode, the start and end frames, and the frame at the
        /// current position in keyframed mode. InitFormatter binds each to this model with a brush,
        /// and their Parameter changes return through OnFrameModelPropertyChanged.
        /// </summary>
        PanAndZoomFrameModel _staticFrameModel = new PanAndZoomFrameModel();
        PanAndZoomFrameModel _startFrameModel = new PanAndZoomFrameModel();
        PanAndZoomFrameModel _endFrameModel = new PanAndZoomFrameModel();
        PanAndZoomFrameModel _keyframesFrameModel = new PanAndZoomFrameModel();

        /// <summary>
        /// First tries the image cache; if that yields nothing, it decodes the file at the media
        /// object's target path with WPF. Corrections stored on the source are applied only in the
        /// decode branch, and an image from the cache is used as returned. PreviewFrame is
        /// announced only when a frame was produced. Each exception is written to the console and
        /// treated as no image.
        /// </summary>
        private void CreatePreviewFrame()
        {
            _PreviewFrame = null;
            if (Source == null)
            {
                return;
            }
            try
            {
                IImageSource imageSource = Source.As<IImageSource>();
                if (imageSource != null)
                {
                    ImageParameters imp = new ImageParameters();
                    CImageCacheTarget ict = new CImageCacheTarget();
                    // Only a request that reports Success is used; any other state leaves the
                    // frame null and falls through to the direct decode.
                    if (imageSource.GetImage(ict, imp, ThumbnailRequestOptions.None, null).State == CacheRequestState.Success)
                    {
                        _PreviewFrame = ict.ResultImage;
                    }
                }

            }
            catch (Exception ex) { Console.WriteLine("Exception in PanAndZoomModel.CreatePreviewFrame (via RT): " + ex.Message); }

            if (_PreviewFrame == null)
            {
                // Did not get a preview via cache (RT may not have been enabled), so let's do a direct decode instead.
                IMediaExtern mediaExtern = Source.As<IMediaExtern>();
                if (mediaExtern == null)
                {
                    return;
                }
                IMediaObject mediaObject = mediaExtern.GetMediaObject(SourceCategories.Image);
                if (mediaObject == null)
                {
                    return;
                }
                try
                {
                    // The first decode is at full size and frozen; when the image is large it only
                    // supplies the pixel size for a second, smaller decode.
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = new Uri(mediaObject.TargetPath);
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();

                    #region Optimize memory
                    // Images above ten million pixels are decoded again at a reduced size, halving
                    // both sides until the product is at most ten million. A 5000x4000 image
                    // (20,000,000 pixels) becomes 2500x2000 (5,000,000). In a very thin image one
                    // side can reach 0 while halving, which also ends the loop; the positive-size
                    // check then keeps the full-size decode.
                    if (bitmapImage.PixelWidth * bitmapImage.PixelHeight > 1000 * 1000 * 10)        // Open other's similar processing 
                    {
                        int pixelWidth = bitmapImage.PixelWidth;
                        int pixelHeight = bitmapImage.PixelHeight;
                        while (pixelWidth * pixelHeight > 1000 * 1000 * 10)
                        {
                            pixelWidth = pixelWidth / 2;
                            pixelHeight = pixelHeight / 2;
                        }
                        if (pixelWidth > 0 && pixelHeight > 0)
                        {
                            bitmapImage = new BitmapImage();
                            bitmapImage.BeginInit();
                            bitmapImage.UriSource = new Uri(mediaObject.TargetPath);
                            // Setting both decode dimensions fixes the result to these sides;
                            // because both were halved together, the aspect ratio is kept up to
                            // integer rounding.
                            bitmapImage.DecodePixelWidth = pixelWidth;
                            bitmapImage.DecodePixelHeight = pixelHeight;
                            bitmapImage.EndInit();
                            bitmapImage.Freeze();
                        }
                    }
                    #endregion
                    // The F# engine will throw an InvalidOperationException if the image is too small (e.g., 1x1). Let's just
                    // reject images that are that small and move along.
                    if ((bitmapImage.PixelWidth > 2) && (bitmapImage.PixelHeight > 2))
                    {
                        // The smallest accepted image is 3x3; with a side of 2 or less
                        // _PreviewFrame stays null and the method returns just below.
                        _PreviewFrame = bitmapImage;
                    }
                    bitmapImage = null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Exception in PanAndZoomModel.CreatePreviewFrame (via WPF): " + ex.Message);
                }
                if (_PreviewFrame == null)
                {   // no image.
                    return;
                }
                // Start apply effect processing
                ICorrections iFileCorrection = Source.As<ICorrections>();
                // The source's stored corrections are rebuilt as image operations in collection
                // order, so the preview shows them.
                IImageOperatorManager imageOperatorManager = ClassTypeImplementingInterface.CreateInstance<IImageOperatorManager>();
                ImageOperations currentOps = new ImageOperations();
                if (iFileCorrection != null && imageOperatorManager != null && _PreviewFrame != null)
                {
                    IEffectCollection currentCorrections = iFileCorrection.Corrections;
                    if (currentCorrections != null)
                    {
                        foreach (IEffect currentEffect in currentCorrections)
                        {
                            IOperatorProperty currentOperatorProperty = currentEffect.GetProperty(SourceCategories.Image);
                            if (currentOperatorProperty == null)
                            {
                                continue;
                            }
                            // The combined geometry effect is split against the preview's pixel
                            // size into rotate, straighten and crop, added in that order. Any
                            // other effect is looked up by ID in the operator manager and skipped
                            // if none is found.
                            if (currentOperatorProperty.ID == ImageOperator.Image2dID)
                            {
                                ImageCrop crop = new ImageCrop();
                                ImageRotate rotate = new ImageRotate();
                                ImageStraighten straightEn = new ImageStraighten();
                                GeometricProcessingHelper.SplitCombinedGeometry(new Size(_PreviewFrame.PixelWidth, _PreviewFrame.PixelHeight), currentOperatorProperty, crop, rotate, straightEn);
                                currentOps.Add(rotate);
                                currentOps.Add(straightEn);
                                currentOps.Add(crop);
                            }
                            else
                            {
                                IImageOperator currentFx = imageOperatorManager.GetImageOperator(currentOperatorProperty.ID);
                                if (currentFx != null)
                                {
                                    // Runtime effect operators receive the stored property, so
                                    // they render with the saved settings.
                                    if (currentFx is RTFxImageOperator)
                                    {
                                        (currentFx as RTFxImageOperator).EffectProperty = currentOperatorProperty;
                                    }
                                    currentOps.Add(currentFx);
                                }
                            }
                        }
                    }

                    // The viewer renders the operations onto the preview, and its result replaces
                    // _PreviewFrame; Clean runs only after the result has been taken.
                    if (currentOps.Count > 0)
                    {
                        ImageViewer imageViewer = new ImageViewer();
                        imageViewer.Source = _PreviewFrame;
                        imageViewer.UserOperations = currentOps;
                        imageViewer.TransformPreview();
                        _PreviewFrame = imageViewer.ResultImage;
                        imageViewer.Clean();
                    }
                }
                // End apply effect processing
            }
            if (_PreviewFrame == null)
            {
                return;
            }
            OnPropertyChanged("PreviewFrame");
        }

        /// <summary>
        /// Frames are redrawn only once the calculator reports it is initialised, so changes raised
        /// during its setup are ignored.
        /// </summary>
        private void OnPnZChanged(object sender, PropertyChangedEventArgs e)
        {
            if (M_PanZoomModel != null && M_PanZoomModel.PnZCal != null && M_PanZoomModel.PnZCal.IsInitialized)
            {
                UpdateFrames();
            }
        }

        /// <summary>
        /// Start of the visible timeline window, measured from the transport's range start; the
        /// VisibleStartTime setter writes it and the handle-visibility properties read it.
        /// </summary>
        Braveren.TaltaNia.MTime _VisibleStartTimeInClip = 0;
        #region PerformformEditCommand Support Functions

        /// <summary>
        /// Re-reads the clip's custom formatter property from the track after a document change and
        /// refreshes everything derived from it. The bag is updated first, then the current values
        /// are computed. UpdateMode must set _mode before UpdateFrames chooses which frames to
        /// fill, and the keyframe list, path and velocity index follow. A missing source, sequence,
        /// track or clip position ends the update without change.
        /// </summary>
        void UpdateFormatter()
        {
            if (Source == null)
            {
                return;
            }
            if (_ParentSequence == null)
            {
                return;
            }
            if (_ParentTrack == null)
            {
                return;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            // The clip's track and index within the sequence are found by the source's object ID;
            // a clip that is no longer in the sequence ends the update here.
            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return;
            }
            _FormatterProperty = _ParentTrack.GetFormatterCustomProperty(ClipTrackIndax);

            if (_FormatterProperty != null)
            {
                // The property's duration is the player range length, End minus Start, which is
                // the same span that all in-clip times are measured against.
                _FormatterProperty.Duration = _player.End - _player.Start;
                _opbag.UpdateValues(_FormatterProperty, false); // After calling UpdateValues, _FormatterProperty may have changed!
                UpdateFormatterParameter();
                UpdateMode();
                UpdateFrames();
                UpdateKeyFrames();
                UpdatePath();
                UpdateSmoothInterpolation();
            }
        }

        public bool IsUpdate { get { return _isUpdate; } set { _isUpdate = value; } }

        /// <summary>
        /// Binds this model to the clip's formatter. If the clip's scaler mode lacks the Custom
        /// flag and no custom property exists yet, a command first adds Custom, and the mode is
        /// read again because that command changed it. With the formatter ID and property found, it
        /// builds the bag and lists the presets. It then initialises the coordinate maths, the
        /// frame models and the path model. The same refresh chain as UpdateFormatter follows, then
        /// preset matching and the velocity list. A failed step returns and leaves the later state
        /// unset.
        /// </summary>
        void InitFormatter()
        {
            if (Source == null)
            {
                return;
            }
            if (_ParentTrack == null)
            {
                return;
            }
            if (_TransportModel == null)
            {
                return;
            }
            if (this.CommandSequence == null)
            {
                return;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return;
            }

            _FormatterMode = _ParentTrack.GetFormatterScalerMode(ClipTrackIndax);

            // A clip whose mode lacks the Custom bit but already has a custom property skips the
            // command; a clip that has neither gets Custom added before going on.
            if ((_FormatterMode & FormatterScalerModes.Custom) != FormatterScalerModes.Custom && _ParentTrack.GetFormatterCustomProperty(ClipTrackIndax) == null)
            {
                if (!SetFormatterModeCustomGALROZA(TrackSequenceIndax, ClipTrackIndax))
                {
                    return;
                }
            }
            // Update after SetFormatterModeCustomGALROZA
            _FormatterMode = _ParentTrack.GetFormatterScalerMode(ClipTrackIndax);
            OnPropertyChanged("FormatterMode");

            // A valid formatter ID is required, because document changes are matched against it.
            _formatterID = _ParentTrack.GetFormatter(ClipTrackIndax);
            if (_formatterID.IsInvalid())
            {
                return;
            }

            _FormatterProperty = _ParentTrack.GetFormatterCustomProperty(ClipTrackIndax);
            if (_FormatterProperty == null)
            {
                return;
            }
            _FormatterProperty.Duration = _player.End - _player.Start;

            // A new bag is built on each bind; its handler is removed before being added, so it is
            // attached once.
            _opbag = new OperatorPropertyBag();
            if (!_opbag.Init(_FormatterProperty, 0, false, false))
            {
                return;
            }
            _opbag.BagChanged -= OnFormatterBagChanged;
            _opbag.BagChanged += OnFormatterBagChanged;
            OnPropertyChanged("FormatterBag");

            _FormatterPresets = _opbag.Presets;
            OnPropertyChanged("FormatterPresets");

            // InitFormatterMaths reads _PreviewFrame's pixel size, which SetClip has already
            // checked is non-null before calling here.
            InitFormatterMaths();

            // Each frame model is initialised with its active brush from the application
            // resources, and its handler is re-attached without duplication. The path model uses
            // the same brush as the keyframes frame.
            _staticFrameModel.Init(this, Application.Current.Resources["Skin02_PZFrameColor1active_Brush"] as Brush);
            _staticFrameModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _staticFrameModel.PropertyChanged += OnFrameModelPropertyChanged;
            _startFrameModel.Init(this, Application.Current.Resources["Skin02_PZFrameColor2active_Brush"] as Brush);
            _startFrameModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _startFrameModel.PropertyChanged += OnFrameModelPropertyChanged;
            _endFrameModel.Init(this, Application.Current.Resources["Skin02_PZFrameColor3active_Brush"] as Brush);
            _endFrameModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _endFrameModel.PropertyChanged += OnFrameModelPropertyChanged;
            _keyframesFrameModel.Init(this, Application.Current.Resources["Skin02_PZKeyCurveactive_Brush"] as Brush);
            _keyframesFrameModel.PropertyChanged -= OnFrameModelPropertyChanged;
            _keyframesFrameModel.PropertyChanged += OnFrameModelPropertyChanged;
            _keyframesPathModel.Init(this, Application.Current.Resources["Skin02_PZKeyCurveactive_Brush"] as Brush);
            // The saved animated property is cleared so that one belonging to a previous clip
            // cannot be restored; UpdateMode below sets it again if this formatter is keyframed.
            _LastSavedAnimatedFormatterProperty = null;

            UpdateFormatterParameter();
            UpdateMode();
            UpdateFrames();
            UpdateKeyFrames();
            UpdatePath();
            UpdateSmoothInterpolation();

            CurrentFormatterPresetFromParameters();

            InitVelocityList();
        }

        #endregion PerformformEditCommand Support Functions

        public List<String> VelocityList { get { return _velocityList; } }

        /// <summary>
        /// A new index checks the x parameter's first keyframe, which requires more than two
        /// parameters. UpdateTimeInterpolation is issued only when that keyframe's time
        /// interpolation differs from the one the index maps to. When UpdateSmoothInterpolation
        /// sets the index from the document, the values already match, so no command is sent back.
        /// </summary>
        public int VelocitySelectIndex
        {
            get
            {
                return _velocitySelectIndex;
            }
            set
            {
                if (_velocitySelectIndex != value)
                {
                    _velocitySelectIndex = value;
                    OnPropertyChanged("VelocitySelectIndex");

                    if (_FormatterProperty != null && _FormatterProperty.Parameters != null && _FormatterProperty.Parameters.Count > 2)
                    {
                        IList<Keyframe> Keyframes = _FormatterProperty.Parameters[1].Keyframes;

                        if (Keyframes != null && Keyframes.Count != 0)
                        {
                            if (Keyframes[0].TimeInterpolation != GetCurTimeInterpolation())
                            {
                                UpdateTimeInterpolation();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the four labels and selects index 3, which GetCurTimeInterpolation maps to
        /// linear. The field is written directly, bypassing the setter, so no interpolation command
        /// is sent.
        /// </summary>
        private void InitVelocityList()
        {
            _velocityList.Clear();
            _velocityList.Add(StringTranslator.GetString("MediaEditor.PanAndZoom.EaseIn"));
            _velocityList.Add(StringTranslator.GetString("MediaEditor.PanAndZoom.EaseOut"));
            _velocityList.Add(StringTranslator.GetString("MediaEditor.PanAndZoom.Smooth"));
            _velocityList.Add(StringTranslator.GetString("MediaEditor.PanAndZoom.Linear"));
            _velocitySelectIndex = 3;
            OnPropertyChanged("VelocityList");
            OnPropertyChanged("VelocitySelectIndex");
        }

        FormatterScalerModes _FormatterMode;
        public FormatterScalerModes FormatterMode { get { return _FormatterMode; } }

        /// <summary>
        /// The clip's custom formatter property, with parameters 0 to 3 being zoom, x, y and
        /// rotation. UpdateFormatter, InitFormatter and SetNewPanAndZoomProperty replace it.
        /// </summary>
        IOperatorProperty _FormatterProperty;
        public IOperatorProperty CurrentFormatterProperty { get { return _FormatterProperty; } }

        /// <summary>
        /// Parameter bag built from the formatter property. Its current position follows the main
        /// player, and its edits arrive through OnFormatterBagChanged.
        /// </summary>
        OperatorPropertyBag _opbag;

        /// <summary>
        /// 构建Formatter的参数面板
        /// </summary>
        public ValuePropertyBag FormatterBag { get { return (_opbag == null) ? null : _opbag.TheBag; } }

        /// <summary>
        /// 当Formatter的参数面板发生变化会触发此函数
        /// </summary>
        void OnFormatterBagChanged(ValuePropertyBase sender, String propertyName)
        {
            // The bag translates the edited value into actions, and only interpolation action
            // arrays are handled. Their keys first receive the selected velocity; in keyframed
            // mode they are then rewritten as keyframe or anchor actions at the current position.
            // The bag's Changing flag becomes Dragging, so in-progress edits are simulated and the
            // final value is committed.
            object temp, temp1;
            _opbag.GetActionsForModifiedProperty(sender, out temp, out temp1);

            if (temp is OperatorInterpolationAction[])
            {
                OperatorInterpolationAction[] InterpolationActions = temp as OperatorInterpolationAction[];

                CheckOperatorInterpolationActionsForSmooth(InterpolationActions);
                ChangeOperatorInterpolationActionsForKeyframsMode(ref InterpolationActions);

                Dragging = sender.Changing;
                ModifyFormatterInterpolationGALROZA(InterpolationActions);
            }
        }

        /// <summary>
        /// Formatter values at the current player position, refreshed on each position change; the
        /// add-keyframe command stores these values as an anchor.
        /// </summary>
        Braveren.TaltaNia.PZParameter _FormatterParameter;
        public Braveren.TaltaNia.PZParameter CurrentFormatterParameter { get { return _FormatterParameter; } }

        /// <summary>
        /// Evaluates the four values at the main player's position, or at the preview player's when
        /// isPreviewPlay is true. FormatterParameter is raised only if zoom, x, y or r changed. The
        /// main player's Start is subtracted in both cases, and UpdateRange gives both players the
        /// same Start.
        /// </summary>
        void UpdateFormatterParameter(bool isPreviewPlay = false)
        {//number:1023有可能崩溃，暂时无法找到原因
            if (!isPreviewPlay && (_player == null)) { return; }
            if (isPreviewPlay && (M_PreviewBaseCE.Player == null)) { return; }
            Braveren.TaltaNia.PZParameter oldValue = _FormatterParameter;
            _FormatterParameter = PZParameterFromIOperatorProperty(isPreviewPlay ? M_PreviewBaseCE.Player.Position : _player.Position);
            if (!(oldValue.x == _FormatterParameter.x && oldValue.y == _FormatterParameter.y && oldValue.zoom == _FormatterParameter.zoom && oldValue.r == _FormatterParameter.r))
            {
                OnPropertyChanged("FormatterParameter");
            }
        }

        /// <summary>
        /// Converts an absolute player time into in-clip time and interpolates each parameter
        /// there: 0 is zoom, 1 is x, 2 is y and 3 is r. With Start at 4 and pos at 6, the
        /// parameters are evaluated at 2. Without a property or a player it returns a default
        /// PZParameter.
        /// </summary>
        Braveren.TaltaNia.PZParameter PZParameterFromIOperatorProperty(MTime pos)
        {
            Braveren.TaltaNia.PZParameter Result = new Braveren.TaltaNia.PZParameter();
            if (_FormatterProperty == null || _player == null)
            {
                return Result;
            }
            pos = pos - _player.Start;
            Result.zoom = (_FormatterProperty.Parameters[0].InterpolatedValue(pos) as TypedParameterValue<double>).Value;
            Result.x = (_FormatterProperty.Parameters[1].InterpolatedValue(pos) as TypedParameterValue<double>).Value;
            Result.y = (_FormatterProperty.Parameters[2].InterpolatedValue(pos) as TypedParameterValue<double>).Value;
            Result.r = (_FormatterProperty.Parameters[3].InterpolatedValue(pos) as TypedParameterValue<double>).Value;
            return Result;
        }
        #endregion Format Handling

        #region Formatter Presets

        /// <summary>
        /// Presets offered by the bag for this formatter; CurrentFormatterPresetFromParameters
        /// treats entry 0 as the default preset.
        /// </summary>
        IList<IOperatorPreset> _FormatterPresets;
        public IList<IOperatorPreset> FormatterPresets { get { return _FormatterPresets; } }

        IOperatorPreset _CurrentFormatterPreset;
        public IOperatorPreset CurrentFormatterPreset
        {
            get
            {
                return _CurrentFormatterPreset;
            }
            set
            {
                // SetFormatterPresetGALROZA would feed back into this setter through document change
                // notifications. During IsUpdate the value is not stored, and only the change is
                // re-announced.
                if (IsUpdate)
                {//因为SetFormatterPresetGALROZA(); 会产生回环
                    OnPropertyChanged("CurrentFormatterPreset");
                    return;
                }
                // A new non-null preset is applied by command, while setting null only clears the
                // selection; edits that change parameters by hand do that.
                if (_CurrentFormatterPreset != value)
                {
                    _CurrentFormatterPreset = value;
                    if (_CurrentFormatterPreset != null)
                    {
                        SetFormatterPresetGALROZA();
                    }
                    OnPropertyChanged("CurrentFormatterPreset");
                }
            }
        }

        /// <summary>
        /// Asks the effect manager which preset the property matches. A result of 0 selects the
        /// first preset, any other result selects the preset with that ID, and no match leaves the
        /// selection null. The field is written directly, bypassing the setter, so no preset
        /// command is issued. If two presets share the ID, the later one wins.
        /// </summary>
        private void CurrentFormatterPresetFromParameters()
        {
            if (_FormatterProperty == null || _FormatterPresets == null)
            {
                return;
            }
            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            if (effectManager == null)
            {
                return;
            }
            _CurrentFormatterPreset = null;
            int presetOrDefault = effectManager.IsPresetOrDefault(_FormatterProperty, null);
            if (presetOrDefault == 0)
            {
                _CurrentFormatterPreset = _FormatterPresets[0];
            }
            else
            {
                foreach (IOperatorPreset operatorPreset in _FormatterPresets)
                {
                    if (operatorPreset.PresetID == presetOrDefault)
                    {
                        _CurrentFormatterPreset = operatorPreset;
                    }
                }
            }
            OnPropertyChanged("CurrentFormatterPreset");
        }

        /// <summary>
        /// Adds the Custom flag to the clip's current scaler mode with a committed command and
        /// keeps the other flags, so a mode of A becomes A | Custom. It returns false if the
        /// command can't be created or done, the context can't be locked, or execution fails. After
        /// success the document is refreshed, so InitFormatter's next read of the scaler mode sees
        /// the new flag.
        /// </summary>
        private bool SetFormatterModeCustomGALROZA(uint TrackSequenceIndax, uint ClipTrackIndax)
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (CommandSequence == null || _document == null)
            {
                return false;
            }

            FormatterScalerModes CurrentScalerMode = _ParentTrack.GetFormatterScalerMode(ClipTrackIndax);

            ISetFormatterModesCommand cmd = _cmdRegistry.CreateCommand<ISetFormatterModesCommand>();
            if (cmd == null) { return false; }

            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;

            cmd.Simulate = false;

            FormatterScalerModes formatMode = CurrentScalerMode;
            formatMode |= FormatterScalerModes.Custom;

            cmd.ScalerMode = formatMode;

            if (!cmd.CanDo())
            {
                return false;
            }

            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            if (!DoCommandExecute(cmd))
            {
                return false;
            }
            _document.Refresh();
            return true;
        }


        /// <summary>
        /// Modifies the specified formatter interpolation actions.  This command is undoable and the edit mode is smart-tr.
        /// If the Dragging property is set to true (or sender.Changing = true for the OperatorBag) the Simulate flag will be true
        /// and the sequence tracks will not be updated for performance reasons.  If a drag operation is not going on the sequence
        /// will be updated.
        /// </summary>
        /// <param name="actions">The changes that should be made to the selected formatter property</param>
        /// <returns>True if the edit command was successful</returns>
        bool ModifyFormatterInterpolationGALROZA(OperatorInterpolationAction[] actions)
        {
            if ((_cmdRegistry == null) || (_ParentSequence == null) || (_ParentTrack == null) || (_player == null))
            {
                return false;
            }
            uint trackIndex;
            uint clipIndex;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out trackIndex, out clipIndex))
            {
                return false;
            }
            IFormatterInterpolationCommand cmd = _cmdRegistry.CreateCommand<IFormatterInterpolationCommand>();
            if (cmd == null) { return false; }
            // Every interpolation edit clears the preset selection (under IsUpdate this only
            // re-announces it). While dragging, a player that is searching is paused before the
            // command runs.
            CurrentFormatterPreset = null;
            if (_Dragging && _player != null && _player.State == PlayerStates.Searching)
            {
                _player.Pause();
            }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = trackIndex;
            cmd.ClipIndex = clipIndex;
            cmd.SetActions(actions);

            cmd.Simulate = Dragging;                // 拖拽时无需刷新Sequence
            // EffectDuration is the player range length, matching the duration that was given to
            // the property.
            cmd.EffectDuration = _player.End - _player.Start;
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd, Dragging);
        }

        /// <summary>
        /// Applies the selected preset to the clip's formatter by name as a committed command; the
        /// resulting document change then refreshes this model through UpdateFormatter.
        /// </summary>
        private bool SetFormatterPresetGALROZA()
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (_ParentSequence == null)
            {
                return false;
            }
            if (_ParentTrack == null)
            {
                return false;
            }
            if (_player == null)
            {
                return false;
            }
            if (_CurrentFormatterPreset == null)
            {
                return false;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return false;
            }

            IFormatterPropertyPresetCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertyPresetCommand>();
            if (cmd == null) { return false; }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;
            cmd.Simulate = false;
            cmd.EffectDuration = _player.End - _player.Start;
            cmd.SetPresetName(_CurrentFormatterPreset.PresetName);
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd);
        }

        /// <summary>
        /// Sends one parameter action for the given parameter IDs as a single committed command,
        /// targeting the sequence, track and clip the same way as the other formatter commands.
        /// </summary>
        private bool ModifyFormatterParametersGALROZA(OperatorParameterAction action, int[] ParamIDs)
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (_ParentSequence == null)
            {
                return false;
            }
            if (_ParentTrack == null)
            {
                return false;
            }
            if (_player == null)
            {
                return false;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return false;
            }

            IFormatterPropertyParameterCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertyParameterCommand>();
            if (cmd == null) { return false; }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;
            cmd.Simulate = false;
            cmd.EffectDuration = _player.End - _player.Start;
            cmd.SetAction(action);
            cmd.SetParameterIDs(ParamIDs);
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd);
        }

        /// <summary>
        /// Switches the formatter between static, start/end and keyframed interpolation with a
        /// committed command; _mode itself changes later, when the document change reaches
        /// UpdateMode.
        /// </summary>
        private bool ModifyFormatterInterpolationModeGALROZA(FormatterInterpolationMode mode)
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (_ParentSequence == null)
            {
                return false;
            }
            if (_ParentTrack == null)
            {
                return false;
            }
            if (_player == null)
            {
                return false;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return false;
            }

            IFormatterPropertyInterpolationModeCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertyInterpolationModeCommand>();
            if (cmd == null) { return false; }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;
            cmd.Simulate = false;
            cmd.EffectDuration = _player.End - _player.Start;
            cmd.InterpolationMode = mode;
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd);
        }

        /// <summary>
        /// Replaces the whole formatter property with NewProp in one committed command, clearing
        /// the preset selection first. The ROI start/end frames and the restore of a saved
        /// animation both go through it.
        /// </summary>
        private bool SetPropertyGALROZA(IOperatorProperty NewProp)
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (_ParentSequence == null)
            {
                return false;
            }
            if (_ParentTrack == null)
            {
                return false;
            }
            if (_player == null)
            {
                return false;
            }
            if (NewProp == null)
            {
                return false;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return false;
            }
            CurrentFormatterPreset = null;

            IFormatterPropertySetCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertySetCommand>();
            if (cmd == null) { return false; }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;
            cmd.Simulate = false;
            cmd.EffectDuration = _player.End - _player.Start;
            cmd.SetNewProp(NewProp);
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd);
        }

        /// <summary>
        /// Asks the command to build a property for the given mode and the selected velocity from
        /// the current property. It stores that property in _FormatterProperty at once, then
        /// commits it. Callers use it when parameter 3 (rotation) is missing, and code that runs
        /// after the call in the same flow already sees the new property.
        /// </summary>
        private bool SetNewPanAndZoomProperty(FormatterInterpolationMode mode)
        {
            if (_cmdRegistry == null)
            {
                return false;
            }
            if (_ParentSequence == null)
            {
                return false;
            }
            if (_ParentTrack == null)
            {
                return false;
            }
            if (_player == null)
            {
                return false;
            }

            uint TrackSequenceIndax;
            uint ClipTrackIndax;

            if (!_ParentSequence.GetTrackAndIndex(Source.ObjectId, out TrackSequenceIndax, out ClipTrackIndax))
            {
                return false;
            }

            IFormatterPropertySetCommand cmd = _cmdRegistry.CreateCommand<IFormatterPropertySetCommand>();
            if (cmd == null) { return false; }
            cmd.SetEditMode(SequenceEditMode.BeforeRates);
            cmd.SetSequence(_ParentSequence.ObjectId);
            cmd.TrackIndex = TrackSequenceIndax;
            cmd.ClipIndex = ClipTrackIndax;
            cmd.Simulate = false;
            cmd.EffectDuration = _player.End - _player.Start;
            IOperatorProperty NewProp = cmd.GetPanAndZoomProperty(_FormatterProperty, mode, GetCurTimeInterpolation());
            _FormatterProperty = NewProp;
            cmd.SetNewProp(_FormatterProperty);
            if (!CommandSequence.TryLockContext(cmd))
            {
                return false;
            }
            return DoCommandExecute(cmd);
        }
        #endregion Formatter Presets

        #region Static Mode

        StateModelCommand _StaticModeCommand;
        public ICommand StaticModeCommand { get { return _StaticModeCommand; } }
        /// <summary>
        /// Clears the preset selection and requests static mode; SetMode does nothing when the mode
        /// is already static.
        /// </summary>
        private void StaticModeCommandExecute(Object Parameter)
        {
            CurrentFormatterPreset = null;
            SetMode(FormatterInterpolationMode.Static);
        }

        #endregion Static Mode

        #region Keyframes Mode

        StateModelCommand _KeyframesStartEndModeCommand;
        public ICommand KeyframesStartEndModeCommand { get { return _KeyframesStartEndModeCommand; } }

        /// <summary>
        /// From static mode, when an ROI detector is available, the start/end animation is
        /// generated by PZAutoCommandCommandExecute instead of a plain mode switch; in every other
        /// case the mode is switched.
        /// </summary>
        private void KeyframesStartEndModeCommandExecute(Object Parameter)
        {
            if (_mode == FormatterInterpolationMode.Static && PZAutoCommandCommandCanExecute(Parameter))
            {
                PZAutoCommandCommandExecute(Parameter);
            }
            else
            {
                SetMode(FormatterInterpolationMode.StartEnd);
            }
        }

        StateModelCommand _KeyframedModeCommand;
        public ICommand KeyframedModeCommand { get { return _KeyframedModeCommand; } }

        /// <summary>
        /// From static mode, a previously seen keyframed property is brought back and committed.
        /// Without one, an available ROI detector leads to the automatic start/end frames.
        /// Otherwise the mode is switched.
        /// </summary>
        private void KeyframedModeCommandExecute(Object Parameter)
        {
            if (_mode == FormatterInterpolationMode.Static && _LastSavedAnimatedFormatterProperty != null)
            {
                // UpdateAnimatedFormatterProperty combines the saved animation with the current
                // property, and the result is kept as the new saved property before being
                // committed.
                _LastSavedAnimatedFormatterProperty = iCFS.UpdateAnimatedFormatterProperty(_LastSavedAnimatedFormatterProperty, _FormatterProperty);
                SetPropertyGALROZA(_LastSavedAnimatedFormatterProperty);
            }
            else if (_mode == FormatterInterpolationMode.Static && PZAutoCommandCommandCanExecute(Parameter))
            {
                PZAutoCommandCommandExecute(Parameter);
            }
            else
            {
                SetMode(FormatterInterpolationMode.Keyframes);
            }
        }

        ModelCommand _PZAutoCommand;
        public ICommand PZAutoCommand { get { return _PZAutoCommand; } }

        /// <summary>
        /// Builds two normalised rectangles with GetRects and writes them as start frame (first)
        /// and end frame (second) with the selected velocity. A missing rotation parameter is first
        /// added through SetNewPanAndZoomProperty, which replaces _FormatterProperty before
        /// SetStartEndFrame reads it. Fewer than two rectangles ends the command.
        /// </summary>
        private void PZAutoCommandCommandExecute(Object Parameter)
        {
            Rect[] rcPZ = GetRects();

            if (rcPZ == null || rcPZ.Length < 2)
            {
                return;
            }

            if (_FormatterProperty.GetParameter(3) == null)
            {
                SetNewPanAndZoomProperty(_mode);
            }

            IOperatorProperty NewProp = iCFS.SetStartEndFrame(_FormatterProperty, rcPZ[0], rcPZ[1], 0, 0, GetCurTimeInterpolation());
            if (NewProp != null)
            {
                SetPropertyGALROZA(NewProp);
            }
        }

        /// <summary>
        /// 获取视频中ROI区域，然后将计算出来的两个矩形区域进行平移缩放
        /// </summary>
        /// <returns>返回两个矩形，一个是由起始区域移动到终止区域，另外一个反之</returns>
        private System.Windows.Rect[] GetRects()
        {
            // The canvas is a fixed 640x480 for standard-definition sources and 1280x720
            // otherwise. The source's first-frame pixel size only decides between the portrait
            // branch (height greater than width) and the landscape one. Rectangles are built in
            // canvas pixels and divided by the canvas size at the end, so the results are
            // fractions of the frame.
            IResolution iresoultion = Source.As<IResolution>();
            if (null == iresoultion) { return null; }


            VideoSourceInfo vsourceInfo;
            if (!iresoultion.GetVideoSourceInfo(new MTime(0), out vsourceInfo))
            { return null; }
            if (!vsourceInfo.VideoFormat.PixelX.HasValue || !vsourceInfo.VideoFormat.PixelY.HasValue) { return null; }

            double nWidth;
            double nHeight;
            bool bVertical = vsourceInfo.VideoFormat.PixelY > vsourceInfo.VideoFormat.PixelX;
            bool bSDEnable = VideoFormatPresets.IsStandard(vsourceInfo.VideoFormat);
            if (bSDEnable)
            {
                nWidth = 640;
                nHeight = 480;
            }
            else
            {
                nWidth = 1280;
                nHeight = 720;
            }
            // Center and AnimationCenter are both the canvas centre, for example (640, 360) on the
            // 1280x720 canvas.
            Point Center = new Point((double)nWidth / 2, (double)nHeight / 2);
            Point AnimationCenter = new Point(Center.X, Center.Y);
            Rect rcVisibleArea = new Rect(0, 0, Convert.ToDouble(nWidth), Convert.ToDouble(nHeight));
            // With nZoomMin at 10, the branches for values below 8 and 6 are not entered:
            // ROIInMin.Left keeps two fifths of ROIInMax.Left, and fMed stays 28.
            double nZoomMin = 10;

            double fExpectAspectRatio = bSDEnable ? 4.0 / 3 : 16.0 / 9;
            MRect ROIInMax = new MRect(); ;
            MRect ROIInMin = new MRect(); ;

            // In the portrait branch the visible aspect ratio is the canvas ratio, so
            // RoiWidthOfRoiHeight100 equals nWidth and ROIInMax.Left works out to 0. ROIInMin then
            // follows from ROIInMax.Left and is moved back inside the canvas height when it would
            // extend past the top or bottom.
            if (bVertical)
            {
                double Width1100 = nWidth;
                double VisibleAspectRatio = 1.0 * (rcVisibleArea.Right - rcVisibleArea.Left) / (rcVisibleArea.Bottom - rcVisibleArea.Top);

                double Height1100 = nHeight;
                double RoiWidthOfRoiHeight100 = 1.0 * Height1100 * VisibleAspectRatio;

                ROIInMax.Left = (Width1100 - RoiWidthOfRoiHeight100) / 2;
                ROIInMax.Right = Width1100 - ROIInMax.Left;
                ROIInMax.Top = 0;
                ROIInMax.Bottom = Height1100;

                ROIInMin.Left = ROIInMax.Left * 2 / 5;
                if (nZoomMin < 8)
                {
                    if (nZoomMin < 6)
                    {
                        ROIInMin.Left = ROIInMax.Left * 4 / 5;
                    }
                    else
                    {
                        ROIInMin.Left = ROIInMax.Left * 3 / 5;
                    }
                }

                ROIInMin.Right = Width1100 - ROIInMin.Left;
                ROIInMin.Top = AnimationCenter.Y - Center.Y;
                ROIInMin.Bottom = (ROIInMin.Right - ROIInMin.Left) / VisibleAspectRatio;
                ROIInMin.Bottom += AnimationCenter.Y - Center.Y;
                if (ROIInMin.Top < 0)
                {
                    ROIInMin.Bottom -= ROIInMin.Top;
                    ROIInMin.Top = 0;
                }
                else if (ROIInMin.Bottom > Height1100)
                {
                    ROIInMin.Top -= (ROIInMin.Bottom - Height1100);
                    ROIInMin.Bottom = Height1100;
                }
            }
            else
            {
                // ROIInMin is the largest centred rectangle with the expected aspect ratio, and a
                // canvas within 0.05 of that ratio uses the whole canvas. Both fixed canvases
                // match their expected ratio (640/480 is 4/3 and 1280/720 is 16/9), so the first
                // case applies.
                double VisibleAspectRatioEx = 1.0 * nWidth / nHeight;

                if ((fExpectAspectRatio - VisibleAspectRatioEx <= 0.05) && (fExpectAspectRatio - VisibleAspectRatioEx >= -0.05))
                {
                    ROIInMin.Left = 0;
                    ROIInMin.Right = nWidth;
                    ROIInMin.Top = 0;
                    ROIInMin.Bottom = nHeight;
                }//宽高比等于预期的情况

                else if (fExpectAspectRatio > VisibleAspectRatioEx)//宽高比小于预期的情况
                {
                    double TempWid = nWidth;
                    double TempHei = nHeight;

                    double TempRoiHei = 1.0 * TempWid / fExpectAspectRatio;

                    ROIInMin.Top = (TempHei - TempRoiHei) / 2;
                    ROIInMin.Bottom = TempHei - ROIInMin.Top;
                    ROIInMin.Left = 0;
                    ROIInMin.Right = TempWid;
                }
                else//宽高比大于预期的情况
                {
                    double TempWidth = nWidth;
                    double TempHeight = nHeight;

                    double TempRoiWid = TempHeight * fExpectAspectRatio;

                    ROIInMin.Left = (TempWidth - TempRoiWid) / 2;
                    ROIInMin.Right = TempWidth - ROIInMin.Left;
                    ROIInMin.Top = 0;
                    ROIInMin.Bottom = TempHeight;
                }
                // fMed is a percentage trimmed from ROIInMin, half of it on each side, so with 28
                // each edge loses 14%. On the 1280x720 canvas, ROIInMax spans 179.2 to 1100.8
                // horizontally and 100.8 to 619.2 vertically before alignment.
                double fMed = 28;

                if (nZoomMin < 8)
                {
                    if (nZoomMin < 6)
                    {
                        fMed = 8;
                    }
                    else
                    {
                        fMed = 16;
                    }
                }

                //第二步：计算range中央公共的区域ROIMax
                Point PtMax = new Point(AnimationCenter.X, AnimationCenter.Y);
                // The trimmed rectangle is computed from 0 and then shifted by the difference
                // between AnimationCenter and ROIInMin's centre, which centres it on the animation
                // centre; on the HD canvas both are (640, 360), so the shift is zero.
                double TotalHeight = ROIInMin.Bottom - ROIInMin.Top;
                double TotalWidth = ROIInMin.Right - ROIInMin.Left;
                Point PtCenter = new Point((ROIInMin.Left + TotalWidth / 2), (ROIInMin.Top + TotalHeight / 2));

                ROIInMax.Left = (TotalWidth * fMed / 2) / 100;
                ROIInMax.Top = (TotalHeight * fMed / 2) / 100;
                ROIInMax.Right = (TotalWidth * (100 - fMed / 2)) / 100;
                ROIInMax.Bottom = (TotalHeight * (100 - fMed / 2)) / 100;

                ROIInMax.Left += (PtMax.X - PtCenter.X);
                ROIInMax.Top += (PtMax.Y - PtCenter.Y);
                ROIInMax.Right += (PtMax.X - PtCenter.X);
                ROIInMax.Bottom += (PtMax.Y - PtCenter.Y);

                //第三步：起始范围限制
                if (ROIInMax.Left < rcVisibleArea.Left)
                {
                    ROIInMax.Right -= (ROIInMax.Left - rcVisibleArea.Left);
                    ROIInMax.Left = rcVisibleArea.Left;
                }
                else if (ROIInMax.Right > rcVisibleArea.Right)
                {
                    ROIInMax.Left -= (ROIInMax.Right - rcVisibleArea.Right);
                    ROIInMax.Right = rcVisibleArea.Right;
                }
                // On each axis the rectangle is first pushed back inside the visible area and then
                // inside ROIInMin. This moves it without resizing, and only one side per axis is
                // corrected by each check. Top and bottom follow the same two steps.
                if (ROIInMax.Left < ROIInMin.Left)
                {
                    ROIInMax.Right -= (ROIInMax.Left - ROIInMin.Left);
                    ROIInMax.Left = ROIInMin.Left;
                }
                else if (ROIInMax.Right > ROIInMin.Right)
                {
                    ROIInMax.Left -= (ROIInMax.Right - ROIInMin.Right);
                    ROIInMax.Right = ROIInMin.Right;
                }
                if (ROIInMax.Top < rcVisibleArea.Top)
                {
                    ROIInMax.Bottom -= (ROIInMax.Top - rcVisibleArea.Top);
                    ROIInMax.Top = rcVisibleArea.Top;
                }
                else if (ROIInMax.Bottom > rcVisibleArea.Bottom)
                {
                    ROIInMax.Top -= (ROIInMax.Bottom - rcVisibleArea.Bottom);
                    ROIInMax.Bottom = rcVisibleArea.Bottom;
                }
                if (ROIInMax.Top < ROIInMin.Top)
                {
                    ROIInMax.Bottom -= (ROIInMax.Top - ROIInMin.Top);
                    ROIInMax.Top = ROIInMin.Top;
                }
                else if (ROIInMax.Bottom > ROIInMin.Bottom)
                {
                    ROIInMax.Top -= (ROIInMax.Bottom - ROIInMin.Bottom);
                    ROIInMax.Bottom = ROIInMin.Bottom;
                }
            }

            //第四步：检查动画范围和t_range是否没有对齐，如果没有就强制对齐，否则推流程会崩溃
            ROIInMax.Left -= ROIInMax.Left % 4;
            // Worked numbers on the HD canvas: 179.2 becomes 176, 1100.8 becomes 1100, 100.8
            // becomes 100 and 619.2 becomes 618. Horizontal edges go down to multiples of 4 and
            // vertical ones to multiples of 2, using the floating-point remainder.
            ROIInMax.Right -= ROIInMax.Right % 4;
            ROIInMax.Top -= ROIInMax.Top % 2;
            ROIInMax.Bottom -= ROIInMax.Bottom % 2;

            ROIInMin.Left -= ROIInMin.Left % 4;
            ROIInMin.Right -= ROIInMin.Right % 4;
            ROIInMin.Top -= ROIInMin.Top % 2;
            ROIInMin.Bottom -= ROIInMin.Bottom % 2;

            // A fresh Random picks the direction. For an odd value ret[0] is the tighter ROIInMax,
            // so the animation starts zoomed in and ends on ROIInMin; for an even value it is the
            // reverse. On the HD canvas ROIInMax is about (0.1375, 0.1389, 0.7219, 0.7194) and
            // ROIInMin is (0, 0, 1, 1).
            bool bDr = new Random().Next() % 2 == 1;

            Rect[] ret = new Rect[2];
            if (bDr)
            {
                ret[0] = new Rect(ROIInMax.Left / nWidth,
                  ROIInMax.Top / nHeight,
                  (ROIInMax.Right - ROIInMax.Left) / nWidth,
                  (ROIInMax.Bottom - ROIInMax.Top) / nHeight);

                ret[1] = new Rect(ROIInMin.Left / nWidth,
                 ROIInMin.Top / nHeight,
                 (ROIInMin.Right - ROIInMin.Left) / nWidth,
                 (ROIInMin.Bottom - ROIInMin.Top) / nHeight);
            }
            else
            {
                ret[0] = new Rect(ROIInMin.Left / nWidth,
                  ROIInMin.Top / nHeight,
                  (ROIInMin.Right - ROIInMin.Left) / nWidth,
                  (ROIInMin.Bottom - ROIInMin.Top) / nHeight);

                ret[1] = new Rect(ROIInMax.Left / nWidth,
                 ROIInMax.Top / nHeight,
                 (ROIInMax.Right - ROIInMax.Left) / nWidth,
                 (ROIInMax.Bottom - ROIInMax.Top) / nHeight);
            }
            return ret;
        }

        /// <summary>
        /// The automatic command is offered only when the content-analysis service provides an
        /// image ROI detector; GetRects builds the rectangles from the canvas sizes.
        /// </summary>
        private bool PZAutoCommandCommandCanExecute(Object Parameter)
        {
            return GetROIDetector() != null;
        }

        /// <summary>
        /// Returns null when the service or the analyzer is missing, or when the analyzer is not an
        /// IImageROIDetector.
        /// </summary>
        private IImageROIDetector GetROIDetector()
        {
            IContentAnalysisService iCAS = PublicInterface.Get<IContentAnalysisService>();
            if (iCAS == null)
            {
                return null;
            }
            IContentAnalyzer AnalyzerIR = iCAS.GetAnalyzer(ContentAnalyzerIdentifier.ImageROIDetector);
            if (AnalyzerIR == null)
            {
                return null;
            }
            return AnalyzerIR as IImageROIDetector;
        }
        #endregion Keyframes Mode

        #region KeyframeButton

        ModelCommand _PZToggleKeyframeCommand;
        public ICommand PZToggleKeyframeCommand { get { return _PZToggleKeyframeCommand; } }

        /// <summary>
        /// Adds a keyframe when nothing is selected in the keyframe list, and otherwise deletes the
        /// selected one; each branch still runs its own CanExecute check.
        /// </summary>
        private void PZToggleKeyframeCommandExecute(Object parameter)
        {
            if (_Keyframes.Properties.SelectedKeyframeList == null || _Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe == null)
            {
                PZAddKeyframeCommandExecute(parameter);
            }
            else
            {
                PZDeleteKeyframeCommandExecute(parameter);
            }
        }

        ModelCommand _PZAddKeyframeCommand;
        public ICommand PZAddKeyframeCommand { get { return _PZAddKeyframeCommand; } }

        /// <summary>
        /// Stores the current formatter values as an anchor at the player's in-clip time on the
        /// first keyframe of every parameter. This is allowed only in keyframed mode and away from
        /// the range ends, where the start and end keyframes themselves hold the values.
        /// </summary>
        private void PZAddKeyframeCommandExecute(Object Parameter)
        {
            if (!PZAddKeyframeCommandCanExecute(Parameter))
            {
                return;
            }
            OperatorInterpolationAction[] actions = CreateAnchorInterpolationActions(_player.Position - _player.Start, _FormatterParameter);
            ModifyFormatterInterpolationGALROZA(actions);
        }

        private bool PZAddKeyframeCommandCanExecute(Object Parameter)
        {
            return (_mode == FormatterInterpolationMode.Keyframes) && !PositionAtStartOrEnd;
        }

        ModelCommand _PZDeleteKeyframeCommand;
        public ICommand PZDeleteKeyframeCommand { get { return _PZDeleteKeyframeCommand; } }

        /// <summary>
        /// Removes the anchor at the selected keyframe's time from each of the four parameters; the
        /// check guarantees that a selected keyframe exists.
        /// </summary>
        private void PZDeleteKeyframeCommandExecute(Object Parameter)
        {
            if (!PZDeleteKeyframeCommandCanExecute(Parameter))
            {
                return;
            }
            OperatorInterpolationAction[] actions = CreateDeleteAnchorInterpolationActions(_Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe.Time);
            ModifyFormatterInterpolationGALROZA(actions);
        }

        private bool PZDeleteKeyframeCommandCanExecute(Object Parameter)
        {
            return (_mode == FormatterInterpolationMode.Keyframes) &&
                (_Keyframes != null) &&
                    (_Keyframes.Properties.SelectedKeyframeList != null) &&
                        (_Keyframes.Properties.SelectedKeyframeList.Properties.SelectedKeyframe != null) &&
                            !PositionAtStartOrEnd;
        }

        ModelCommand _PZCopyKeyframeCommand;
        public ICommand CopyKeyframeCommand { get { return _PZCopyKeyframeCommand; } }

        /// <summary>
        /// Puts the formatter property's XML on the clipboard, with a CopyTime attribute holding
        /// the in-clip position and the operator ID appended as a child element. Paste relies on
        /// both: the ID to reject other formatters and the time to evaluate the copied values.
        /// </summary>
        private void PZCopyKeyframeCommandExecute(Object Parameter)
        {
            IOperatorProperty prop = _FormatterProperty;

            XmlDocument temp = prop.XML;
            MTime copytime = PositionInClip;
            temp.DocumentElement.SetAttribute("CopyTime", copytime.ToString());
            XmlDocument temp1 = prop.ID.XML;
            XmlNode importnode = temp.ImportNode(temp1.DocumentElement, true);
            temp.DocumentElement.AppendChild(importnode);
            ClipboardWrapper.SetText(temp.DocumentElement.OuterXml);
        }

        ModelCommand _PZPasteKeyframeCommand;
        public ICommand PasteKeyframeCommand { get { return _PZPasteKeyframeCommand; } }

        /// <summary>
        /// Gives the copied property the current duration and evaluates its four parameters at the
        /// copy time. At the range start or end the values are written as an inserted keyframe with
        /// the selected velocity. Anywhere else they become anchors at the current in-clip
        /// position.
        /// </summary>
        private void PZPasteKeyframeCommandExecute(Object Parameter)
        {
            IOperatorProperty prop;
            MTime copytime;
            if (!GetPropFromClipboard(out prop, out copytime))
            {
                return;
            }
            prop.Duration = _FormatterProperty.Duration;
            IList<IParameter> Parameters = prop.Parameters;
            if (Parameters == null || Parameters.Count == 0)
            {
                return;
            }
            Braveren.TaltaNia.PZParameter PZParaCopy;
            {
                double zoomCopy = (Parameters[0].InterpolatedValue(copytime) as TypedParameterValue<double>).Value;
                double xCopy = (Parameters[1].InterpolatedValue(copytime) as TypedParameterValue<double>).Value;
                double yCopy = (Parameters[2].InterpolatedValue(copytime) as TypedParameterValue<double>).Value;
                double rCopy = (Parameters[3].InterpolatedValue(copytime) as TypedParameterValue<double>).Value;
                PZParaCopy = new Braveren.TaltaNia.PZParameter(zoomCopy, xCopy, yCopy, rCopy);
            }
            OperatorInterpolationAction[] InterpolationActions;
            if (PositionAtStartOrEnd)
            {
                InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.InsertKeyFrame, PZParaCopy, GetCurTimeInterpolation());
            }
            else
            {
                InterpolationActions = CreateAnchorInterpolationActions(_player.Position - _player.Start, PZParaCopy);
            }
            ModifyFormatterInterpolationGALROZA(InterpolationActions);
        }

        /// <summary>
        /// Parses the clipboard on every query, so the paste command's enabled state follows the
        /// clipboard content.
        /// </summary>
        private bool PZPasteKeyframeCommandCanExecute(Object Parameter)
        {
            IOperatorProperty prop;
            MTime copytime;
            return GetPropFromClipboard(out prop, out copytime);
        }

        /// <summary>
        /// Accepts the clipboard only if it holds XML whose root has a CopyTime attribute and
        /// contains an operator ID element equal to the current formatter's ID. Text that is not
        /// XML leaves the document empty and is rejected. Both out values are reset first, so on
        /// false prop is null and copytime is unassigned.
        /// </summary>
        private bool GetPropFromClipboard(out IOperatorProperty prop, out MTime copytime)
        {
            prop = null;
            copytime = MTime.Unassigned;
            if (_FormatterProperty == null)
            {
                return false;
            }
            IOperatorManager opm = PublicInterface.Get<IOperatorManager>();
            if (opm == null)
            {
                return false;
            }
            string text = ClipboardWrapper.GetText();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            XmlDocument xmlDocument = new XmlDocument();
            try
            {
                xmlDocument.LoadXml(text);
            }
            catch (XmlException)
            {
            }
            if (xmlDocument.DocumentElement == null)
            {
                return false;
            }
            if (!xmlDocument.DocumentElement.HasAttribute("CopyTime"))
            {
                return false;
            }
            XmlNodeList elementsByTagName = xmlDocument.DocumentElement.GetElementsByTagName(OperatorIdXMLTags.ID_NodeName);
            if (elementsByTagName == null || elementsByTagName.Count == 0)
            {
                return false;
            }
            // OperatorId equality decides the match, so a copy taken from a different formatter
            // type is rejected.
            if (new OperatorId(elementsByTagName[0] as XmlElement) != _FormatterProperty.ID)
            {
                return false;
            }
            copytime = new MTime(double.Parse(xmlDocument.DocumentElement.GetAttribute("CopyTime")));
            prop = opm.GetOperatorProperties(xmlDocument, false);
            if (prop == null)
            {
                return false;
            }
            return true;
        }

        ModelCommand _PZPrevKeyframeCommand;
        public ICommand PrevKeyframeCommand { get { return _PZPrevKeyframeCommand; } }

        private void PZPrevKeyframeCommandExecute(Object Parameter)
        {
            if (!PZPrevKeyframeCommandCanExecute(Parameter))
            {
                return;
            }
            _Keyframes.PrevKeyframe();
        }

        /// <summary>
        /// Stepping is enabled only in keyframed mode, and only while the player is after the start
        /// (previous) or before the end (next).
        /// </summary>
        private bool PZPrevKeyframeCommandCanExecute(Object Parameter)
        {
            return (_mode == FormatterInterpolationMode.Keyframes) && (_player.Position > _player.Start);
        }

        ModelCommand _PZNextKeyframeCommand;
        public ICommand NextKeyframeCommand { get { return _PZNextKeyframeCommand; } }

        private void PZNextKeyframeCommandExecute(Object Parameter)
        {
            if (!PZNextKeyframeCommandCanExecute(Parameter))
            {
                return;
            }
            _Keyframes.NextKeyframe();
        }

        private bool PZNextKeyframeCommandCanExecute(Object Parameter)
        {
            return (_mode == FormatterInterpolationMode.Keyframes) && (_player.Position < _player.End);
        }

        #endregion KeyframeButton

        #region FullScreen

        /// <summary>
        /// Mirrors the fullscreen command's State; the execute handler below only ever switches it
        /// on.
        /// </summary>
        public bool FullScreen
        {
            get
            {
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

        protected override void FullScreenCommandExecute(Object Parameter)
        {
            FullScreen = true;
        }
        #endregion FullScreen

        #region Transport
        ITransportModel _TransportModel;
        public ITransportModel TransportModel { get { return _TransportModel; } }

        public ITransportModel PreviewTransportModel { get { return _PreviewTransportModel; } }

        /// <summary>
        /// The main player, or null once Shutdown has dropped the player model or when the model
        /// has no player.
        /// </summary>
        private IPlayer _player
        {
            get
            {
                return M_BaseCE != null ? M_BaseCE.Player : null;
            }
        }

        /// <summary>
        /// Keeps the main player at the preview player's position while neither is playing. The
        /// seek changes the main player's position, and its handler then finds both positions equal
        /// and does not seek back, so the players don't keep seeking each other. On preview
        /// position changes the formatter values are taken at the preview position.
        /// </summary>
        void OnPreviewPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (M_PreviewBaseCE == null || M_PreviewBaseCE.Player == null || M_BaseCE == null || M_BaseCE.Player == null)
            {
                return;
            }
            switch (e.PropertyName)
            {
                case "State":
                    {
                        if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && M_BaseCE.Position != M_PreviewBaseCE.Position)
                        {
                            M_BaseCE.Player.Seek(M_PreviewBaseCE.Position, false);
                        }
                        break;
                    }
                case "Position":
                    {
                        if (M_PreviewBaseCE.Player == null)
                        {
                            return;
                        }
                        UpdateFormatterParameter(true);
                        if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && M_BaseCE.Position != M_PreviewBaseCE.Position)
                        {
                            M_BaseCE.Player.Seek(M_PreviewBaseCE.Position, false);
                        }
                        OnPropertyChanged("PreviewPosition");
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// When the main player's position changes, the bag and keyframe list receive the in-clip
        /// position (position minus Start) and the current values are re-evaluated. In keyframed
        /// mode the frames and the add, previous and next commands are refreshed as well. The
        /// position is then mirrored onto the preview player under the same not-playing rule. State
        /// changes only do the mirroring.
        /// </summary>
        void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Position")
            {
                if (_player == null)
                {
                    return;
                }
                if (_opbag != null)
                {
                    _opbag.CurrentPos = _player.Position - _player.Start;
                }
                if (_Keyframes != null)
                {
                    _Keyframes.PlayerPos = _player.Position - _player.Start;
                }
                UpdateFormatterParameter();
                if (_mode == FormatterInterpolationMode.Keyframes)
                {
                    UpdateFrames();

                    _PZAddKeyframeCommand.OnCanExecuteChanged();
                    _PZPrevKeyframeCommand.OnCanExecuteChanged();
                    _PZNextKeyframeCommand.OnCanExecuteChanged();
                }

                // The seek is skipped while either player plays, so playback is not interrupted by
                // the other player's position.
                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && M_BaseCE.Position != M_PreviewBaseCE.Position)
                {
                    M_PreviewBaseCE.Player.Seek(M_BaseCE.Position, false);
                }

                OnPropertyChanged("Position");
                OnPropertyChanged("PositionInClip");
            }
            else if (e.PropertyName == "State")
            {
                if (M_PreviewBaseCE == null || M_PreviewBaseCE.Player == null || M_BaseCE == null || M_BaseCE.Player == null)
                {
                    return;
                }
                if (!M_PreviewBaseCE.IsPlaying && !M_BaseCE.IsPlaying && M_BaseCE.Position != M_PreviewBaseCE.Position)
                {
                    M_PreviewBaseCE.Player.Seek(M_BaseCE.Position, false);
                }
            }
        }

        /// <summary>
        /// Scrubbing on the transport counts as dragging, so formatter commands issued during a
        /// scrub are simulated.
        /// </summary>
        void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsScrubbing")
            {
                Dragging = _TransportModel.IsScrubbing;
            }
        }

        public MTime PreviewPosition
        {
            get { return (M_PreviewBaseCE != null && M_PreviewBaseCE.Player != null) ? M_PreviewBaseCE.Player.Position : 0; }
        }
        public MTime Position { get { return (_player != null) ? _player.Position : 0; } }
        /// <summary>
        /// Zero without a player; with Start at 4 and Position at 6 it is 2.
        /// </summary>
        public MTime PositionInClip { get { return (_player != null) ? _player.Position - _player.Start : 0; } }

        /// <summary>
        /// Visible in keyframed mode when the visible window starts at the beginning of the range.
        /// </summary>
        public Visibility ShowStartHandle
        {
            get { return (IsKeyframesMode != 0 && VisibleStartTimeInClip == MTime.Zero) ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Visible in keyframed mode when window start plus width reaches DisplayDuration: with
        /// DisplayDuration 10, start 0 and width 10 the handle shows, and with width 8 it does not.
        /// </summary>
        public Visibility ShowEndHandle
        {
            get { return (IsKeyframesMode != 0 && VisibleStartTimeInClip + (MTime)VisibleTimespan == DisplayDuration) ? Visibility.Visible : Visibility.Hidden; }
        }

        /// <summary>
        /// Length of the transport range, or zero without a transport.
        /// </summary>
        public MTime DisplayDuration { get { return (_TransportModel != null) ? _TransportModel.Range_End - _TransportModel.Range_Start : 0; } }

        double _VisibleTimespan;
        public double VisibleTimespan
        {
            get { return _VisibleTimespan; }
            // The handles depend on the window width, so they are re-announced whenever it
            // changes.
            set
            {
                if (_VisibleTimespan != value)
                {
                    _VisibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");

                    OnPropertyChanged("ShowStartHandle");
                    OnPropertyChanged("ShowEndHandle");
                }
            }
        }

        double _VisibleStartTime;
        public double VisibleStartTime
        {
            get { return _VisibleStartTime; }
            set
            {
                if (_VisibleStartTime != value)
                {
                    _VisibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                    // The in-clip start is recomputed only once the transport range has a start;
                    // before that, _VisibleStartTimeInClip keeps its previous value.
                    if (_TransportModel.Range_Start.IsAssigned)
                    {
                        _VisibleStartTimeInClip = (MTime)_VisibleStartTime - _TransportModel.Range_Start;
                        OnPropertyChanged("VisibleStartTimeInClip");
                        OnPropertyChanged("ShowStartHandle");
                        OnPropertyChanged("ShowEndHandle");
                    }
                }
            }
        }

        public MTime VisibleStartTimeInClip { get { return _VisibleStartTimeInClip; } }

        /// <summary>
        /// True when the position is strictly nearer the start. With Start 0 and End 10, Position 4
        /// gives 4 &lt; 6 and so true, while Position 5 gives false. Without a player it returns
        /// true. The start and end brushes use it to pick which frame is shown as active.
        /// </summary>
        public bool PositionCloserToStart
        {
            get
            {
                if (_player == null)
                {
                    return true;
                }
                return _player.Position - _player.Start < _player.End - _player.Position;
            }
        }

        /// <summary>
        /// Exact equality with Start or End; frame and paste edits there insert keyframes, and
        /// elsewhere they set anchors.
        /// </summary>
        public bool PositionAtStartOrEnd
        {
            get
            {
                if (_player == null)
                {
                    return false;
                }
                return (_player.Position == _player.Start || _player.Position == _player.End);
            }
        }
        #endregion Transport

        /// <summary>
        /// Computes the clip's play range and hands it to both players, both transports and the
        /// keyframe list, then makes the timeline window cover the whole range. For a Picture asset
        /// the range is the record span widened by the overlaps: recIn 10, overlapIn 1, duration 4
        /// and overlapOut 1 give 9 to 15. Otherwise it runs from markIn minus overlapIn (clamped to
        /// 0) to the smaller of start plus clip duration and markOut plus overlapOut; markIn 2,
        /// overlapIn 1, duration 5 and markOut 7 give 1 to 6.
        /// </summary>
        void UpdateRange()
        {
            if (Source == null || _ParentTrack == null || _TransportModel == null)
            {
                return;
            }
            uint clipIndex = _ParentTrack.GetClipIndex(Source.ObjectId);
            IBaseClip clip = _ParentTrack.GetClip(clipIndex);
            if (clip == null)
            {
                return;
            }
            Braveren.TaltaNia.AssetDb.IDbObject clipDbObject = SequenceHelper.GetClipDbObject(clip);
            if (clipDbObject == null)
            {
                return;
            }
            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
            if (assetTypeRegistry == null)
            {
                return;
            }
            MTime overlapIn = _ParentTrack.GetOverlapIn(clipIndex);
            MTime overlapOut = _ParentTrack.GetOverlapOut(clipIndex);
            MTime markIn = _ParentTrack.GetMarkIn(clipIndex) - overlapIn;
            MTime markOut = _ParentTrack.GetMarkOut(clipIndex) + overlapOut;
            MTime recIn = _ParentTrack.GetRecIn(clipIndex) - overlapIn;
            MTime duration = _ParentTrack.GetDuration(clipIndex);
            MTime recOut = recIn + duration + overlapIn + overlapOut;
            MTime rangeStart = 0;
            MTime rangeEnd = 0;
            if (clipDbObject.Record.AssetType == assetTypeRegistry.GetTypeIdByName("Picture"))
            {
                rangeStart = recIn;
                rangeEnd = recOut;
            }
            else
            {
                rangeStart = (MTime)Math.Max(0.0, (double)markIn);
                rangeEnd = (MTime)Math.Min((double)(rangeStart + clip.ClipDuration), (double)markOut);
            }

            // Each player is moved to the range start and refreshed before the transports are
            // bound to it, so the transports see players that already carry the range.
            M_BaseCE.Player.Start = rangeStart;
            M_BaseCE.Player.End = rangeEnd;
            M_BaseCE.Player.Position = rangeStart;
            M_BaseCE.Player.Refresh(true);

            M_PreviewBaseCE.Player.Start = rangeStart;
            M_PreviewBaseCE.Player.End = rangeEnd;
            M_PreviewBaseCE.Player.Position = rangeStart;
            M_PreviewBaseCE.Player.Refresh(true);

            _TransportModel.SetPlayer(M_BaseCE.Player, true);
            _TransportModel.VideoFormat = _SequenceVideoFormat;
            _TransportModel.MarkIn = rangeStart;
            _TransportModel.MarkOut = rangeEnd;
            _TransportModel.Position = rangeStart;

            _PreviewTransportModel.SetPlayer(M_PreviewBaseCE.Player, true);
            _PreviewTransportModel.VideoFormat = _SequenceVideoFormat;
            _PreviewTransportModel.MarkIn = rangeStart;
            _PreviewTransportModel.MarkOut = rangeEnd;
            _PreviewTransportModel.Position = rangeStart;
            _Keyframes.SeekOffset = rangeStart;
            _Keyframes.FrameLength = _SequenceVideoFormat.FrameLength;
            // VisibleTimespan is set before VisibleStartTime, so when the start setter
            // re-announces both handle visibilities the new width is already in place.
            VisibleTimespan = (double)(rangeEnd - rangeStart);
            VisibleStartTime = (double)rangeStart;
        }

        /// <summary>
        /// Replaces the placeholder video format with the sequence's own format at time 0; if any
        /// piece is missing, the previous format stays.
        /// </summary>
        public override void SetParentSequence(ISequence Sequence)
        {
            base.SetParentSequence(Sequence);
            if (_ParentSequence == null)
            {
                return;
            }
            ISource source = _ParentSequence.As<ISource>();

            if (source == null)
            {
                return;
            }
            VideoSourceInfo videoSourceInfo;

            if (!source.GetVideoSourceInfo(new MTime(0), out videoSourceInfo))
            {
                return;
            }
            _SequenceVideoFormat = videoSourceInfo.VideoFormat;
        }

        VideoFormat _SequenceVideoFormat;
        public VideoFormat SequenceVideoFormat { get { return _SequenceVideoFormat; } }

        /// <summary>
        /// Current editing mode. Only UpdateMode writes it, from the document, and commands read it
        /// to decide what an edit means.
        /// </summary>
        FormatterInterpolationMode _mode;

        /// <summary>
        /// Derives the mode: if the zoom parameter has keyframes disabled, the formatter is static.
        /// Otherwise the x parameter's first keyframe decides: Linear interpolation means start/end
        /// and hold means keyframed. Any other interpolation, or no keyframes at all, returns
        /// without touching the mode or raising notifications.
        /// </summary>
        void UpdateMode()
        {
            if (_FormatterProperty == null)
            {
                return;
            }
            if (_FormatterProperty.Parameters[0] == null)
            {
                return;
            }

            if (!_FormatterProperty.Parameters[0].KeyframesEnabled)
            {
                _mode = FormatterInterpolationMode.Static;
            }
            else
            {
                IList<Keyframe> Keyframes = _FormatterProperty.Parameters[1].Keyframes;

                if (Keyframes == null || Keyframes.Count == 0)
                {
                    return;
                }

                if (Keyframes[0].Interpolation == InterpolationTypes.Linear)
                {
                    _mode = FormatterInterpolationMode.StartEnd;
                }
                else if (Keyframes[0].Interpolation == InterpolationTypes.hold)
                {
                    _mode = FormatterInterpolationMode.Keyframes;
                    // A keyframed property lacking the rotation parameter is rebuilt with four
                    // parameters, and the resulting property is remembered for restoring after a
                    // switch to static mode.
                    if (_FormatterProperty.GetParameter(3) == null)
                    {
                        SetNewPanAndZoomProperty(_mode);
                    }
                    _LastSavedAnimatedFormatterProperty = _FormatterProperty;
                }
                else
                {
                    return;
                }
            }

            // The mode flags, the command states and the CanExecute of add, previous and next are
            // refreshed together, so the UI shows a single active mode.
            OnPropertyChanged("IsStaticMode");
            OnPropertyChanged("IsKeyframesStartEndMode");
            OnPropertyChanged("IsKeyframesMode");
            OnPropertyChanged("ShowKeyFramesFrame");
            _StaticModeCommand.State = (_mode == FormatterInterpolationMode.Static);
            _KeyframesStartEndModeCommand.State = (_mode == FormatterInterpolationMode.StartEnd);
            _KeyframedModeCommand.State = (_mode == FormatterInterpolationMode.Keyframes);
            _PZAddKeyframeCommand.OnCanExecuteChanged();
            _PZPrevKeyframeCommand.OnCanExecuteChanged();
            _PZNextKeyframeCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Requests the change by command and returns; _mode is updated later by UpdateMode. The
        /// old mode is kept in Temp so that going from static to keyframed also moves the transport
        /// to the range start.
        /// </summary>
        public void SetMode(FormatterInterpolationMode mode)
        {
            if (mode == _mode)
            {
                return;
            }
            FormatterInterpolationMode Temp = _mode;
            ModifyFormatterInterpolationModeGALROZA(mode);

            if (Temp == FormatterInterpolationMode.Static && mode == FormatterInterpolationMode.Keyframes)
            {
                _TransportModel.Position = _TransportModel.Range_Start;
            }
        }

        public int IsStaticMode { get { return (_mode == FormatterInterpolationMode.Static) ? 1 : 0; } }
        public int IsKeyframesStartEndMode { get { return (_mode == FormatterInterpolationMode.StartEnd) ? 1 : 0; } }
        public int IsKeyframesMode { get { return (_mode == FormatterInterpolationMode.Keyframes) ? 1 : 0; } }

        public PanAndZoomFrameModel StaticFrameModel { get { return _staticFrameModel; } }
        public PanAndZoomFrameModel StartFrameModel { get { return _startFrameModel; } }
        public PanAndZoomFrameModel EndFrameModel { get { return _endFrameModel; } }
        public PanAndZoomFrameModel KeyframesFrameModel { get { return _keyframesFrameModel; } }

        /// <summary>
        /// Fills the frame models for the current mode from the formatter values. Static uses the
        /// current position and fits the inner grab rectangle to the frame. Start/end uses the
        /// values at Start and End, that is at in-clip 0 and at the range length. Keyframed fills
        /// all three frames.
        /// </summary>
        void UpdateFrames()
        {
            if (_FormatterProperty == null)
            {
                return;
            }
            if (_player == null)
            {
                return;
            }

            switch (_mode)
            {
                case FormatterInterpolationMode.Static:
                    if (_staticFrameModel != null)
                    {
                        Braveren.TaltaNia.PZParameter PZ = PZParameterFromIOperatorProperty(_player.Position);
                        _staticFrameModel.SetParameters(PZ);
                        _staticFrameModel.InnerGrabRect = InnerGrabCalculator.SetMaxInnerRect(_staticFrameModel);
                        OnPropertyChanged("StaticFrameModel");
                    }
                    break;
                case FormatterInterpolationMode.StartEnd:
                    if ((_startFrameModel != null) && (_endFrameModel != null))
                    {
                        Braveren.TaltaNia.PZParameter PZ1 = PZParameterFromIOperatorProperty(_player.Start);
                        _startFrameModel.SetParameters(PZ1);
                        OnPropertyChanged("StartFrameModel");

                        Braveren.TaltaNia.PZParameter PZ2 = PZParameterFromIOperatorProperty(_player.End);
                        _endFrameModel.SetParameters(PZ2);
                        OnPropertyChanged("EndFrameModel");
                    }
                    break;
                case FormatterInterpolationMode.Keyframes:
                    if (_keyframesFrameModel != null)
                    {
                        Braveren.TaltaNia.PZParameter PZ = PZParameterFromIOperatorProperty(_player.Position);
                        _keyframesFrameModel.SetParameters(PZ);
                        OnPropertyChanged("KeyFramesFrameModel");
                    }
                    if ((_startFrameModel != null) && (_endFrameModel != null))
                    {
                        Braveren.TaltaNia.PZParameter PZ = PZParameterFromIOperatorProperty(_player.Start);
                        _startFrameModel.SetParameters(PZ);
                        OnPropertyChanged("StartFrameModel");

                        Braveren.TaltaNia.PZParameter PZ1 = PZParameterFromIOperatorProperty(_player.End);
                        _endFrameModel.SetParameters(PZ1);
                        OnPropertyChanged("EndFrameModel");
                    }
                    // The frame that matches the current position is passed first to the
                    // inner-grab calculation: the start frame at in-clip time 0, the end frame at
                    // DisplayDuration, and the keyframes frame in between.
                    if (PositionInClip == MTime.Zero)
                    {
                        InnerGrabCalculator.CalculateInnerGrabRects(_startFrameModel, _endFrameModel, _keyframesFrameModel);
                    }
                    else if (PositionInClip == DisplayDuration)
                    {
                        InnerGrabCalculator.CalculateInnerGrabRects(_endFrameModel, _startFrameModel, _keyframesFrameModel);
                    }
                    else
                    {
                        InnerGrabCalculator.CalculateInnerGrabRects(_keyframesFrameModel, _endFrameModel, _startFrameModel);
                    }
                    break;
            }
        }

        /// <summary>
        /// Hidden while the start or end frame is being dragged, and in every mode other than
        /// keyframed.
        /// </summary>
        public Visibility ShowKeyFramesFrame
        {
            get
            {
                if (_mode != FormatterInterpolationMode.Keyframes || _startFrameModel.Dragging || _endFrameModel.Dragging)
                {
                    return Visibility.Hidden;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Turns a frame model's new parameters into formatter actions. In static mode the static
        /// frame sets constant values. In keyframed mode the start and end frames first move the
        /// transport to their end of the range before the keyframe is built. The start frame uses
        /// the selected velocity and the end frame uses linear. The keyframes frame inserts a
        /// keyframe at a range end and an anchor elsewhere. Each branch passes the frame's Dragging
        /// on, so drags in progress are simulated.
        /// </summary>
        void OnFrameModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Parameter")
            {
                return;
            }
            PanAndZoomFrameModel PZFrameModel = sender as PanAndZoomFrameModel;
            if (PZFrameModel == null)
            {
                return;
            }

            if (_mode == FormatterInterpolationMode.Static && PZFrameModel == _staticFrameModel)
            {
                // Static values are written as constant values with linear time interpolation,
                // whatever the velocity selection.
                OperatorInterpolationAction[] InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.SetConstantValue, PZFrameModel.Parameters, TimeInterpolation.LINEAR);
                Dragging = PZFrameModel.Dragging;
                ModifyFormatterInterpolationGALROZA(InterpolationActions);
            }
            else if (_mode == FormatterInterpolationMode.Keyframes && PZFrameModel == _startFrameModel)
            {
                if (_TransportModel.Position != _player.Start)
                {
                    _TransportModel.Position = _player.Start;
                }
                OperatorInterpolationAction[] InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.InsertKeyFrame, PZFrameModel.Parameters, GetCurTimeInterpolation());
                Dragging = PZFrameModel.Dragging;
                ModifyFormatterInterpolationGALROZA(InterpolationActions);
            }
            else if (_mode == FormatterInterpolationMode.Keyframes && PZFrameModel == _endFrameModel)
            {
                if (_TransportModel.Position != _player.End)
                {
                    _TransportModel.Position = _player.End;
                }
                OperatorInterpolationAction[] InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.InsertKeyFrame, PZFrameModel.Parameters, TimeInterpolation.LINEAR);
                Dragging = PZFrameModel.Dragging;
                ModifyFormatterInterpolationGALROZA(InterpolationActions);
            }
            else if (_mode == FormatterInterpolationMode.Keyframes && PZFrameModel == _keyframesFrameModel)
            {
                TimeInterpolation SelectedInterpolation = GetCurTimeInterpolation();
                OperatorInterpolationAction[] InterpolationActions;

                if (PositionAtStartOrEnd)
                {
                    InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.InsertKeyFrame, PZFrameModel.Parameters, SelectedInterpolation);
                }
                else
                {
                    InterpolationActions = CreateAnchorInterpolationActions(_player.Position - _player.Start, PZFrameModel.Parameters);
                }

                Dragging = PZFrameModel.Dragging;
                ModifyFormatterInterpolationGALROZA(InterpolationActions);
            }
        }

        /// <summary>
        /// Builds one action per parameter, all of the given type. Each holds a hold keyframe whose
        /// value comes from param (zoom, x, y, r) and whose time is the player's in-clip position.
        /// At in-clip time 0, the anchors of the parameter's existing first keyframe are carried
        /// into the new key. AlignAnchors then drops anchors lying inside the frame after that
        /// time.
        /// </summary>
        private OperatorInterpolationAction[] CreateKeyframeActions(OperatorInterpolationActionType type, Braveren.TaltaNia.PZParameter param, TimeInterpolation ti)
        {
            OperatorInterpolationAction[] InterpolationActions = new OperatorInterpolationAction[4];
            double[] values = new double[] { param.zoom, param.x, param.y, param.r };
            ParameterPoint[] AnchorPoints = null;

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                InterpolationActions[i].type = type;
            }

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                InterpolationActions[i].ParameterID = i;
                MTime time = _player.Position - _player.Start;
                IParameter parameter = _FormatterProperty.GetParameter(i);
                if (time == MTime.Zero && parameter != null && parameter.Keyframes.Count > 0)
                {
                    AnchorPoints = parameter.Keyframes[0].AnchorPoints;
                }
                AlignAnchors(time, ref AnchorPoints);
                InterpolationActions[i].key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, values[i]), time), AnchorPoints, InterpolationTypes.hold, ti);
            }
            return InterpolationActions;
        }

        #region Brushes

        /// <summary>
        /// Normal brush when idle and active brush while dragging, falling back to white if the
        /// resource is missing.
        /// </summary>
        public Brush StaticBrush
        {
            get
            {
                Brush br;
                if (!Dragging)
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor1normal_Brush"] as Brush;
                }
                else
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor1active_Brush"] as Brush;
                }
                return br == null ? Brushes.White : br;
            }
        }

        /// <summary>
        /// Active only while dragging with the position nearer the start; falls back to green if
        /// the resource is missing.
        /// </summary>
        public Brush StartBrush
        {
            get
            {
                Brush br;
                if (!Dragging || _player == null || !PositionCloserToStart)
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor2normal_Brush"] as Brush;
                }
                else
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor2active_Brush"] as Brush;
                }
                return br == null ? Brushes.Green : br;
            }
        }

        /// <summary>
        /// Active only while dragging with the position at or past the midpoint; falls back to red
        /// if the resource is missing.
        /// </summary>
        public Brush EndBrush
        {
            get
            {
                Brush br;
                if (!Dragging || _player == null || PositionCloserToStart)
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor3normal_Brush"] as Brush;
                }
                else
                {
                    br = Application.Current.Resources["Skin02_PZFrameColor3active_Brush"] as Brush;
                }
                return br == null ? Brushes.Red : br;
            }
        }

        public Brush KeyframesBrush
        {
            get
            {
                Brush br;
                if (!Dragging)
                {
                    br = Application.Current.Resources["Skin02_PZKeyCurvenormal_Brush"] as Brush;
                }
                else
                {
                    br = Application.Current.Resources["Skin02_PZKeyCurveactive_Brush"] as Brush;
                }
                return br == null ? Brushes.White : br;
            }
        }

        bool _Dragging;
        /// <summary>
        /// Shared drag flag, set from the transport's scrub state, the bag's Changing flag, the
        /// frame models and keyframe moves. It feeds the Simulate flag of interpolation commands.
        /// Every change re-announces the four brushes and the keyframes frame's visibility.
        /// </summary>
        public bool Dragging
        {
            get { return _Dragging; }
            set
            {
                if (_Dragging != value)
                {
                    _Dragging = value;

                    OnPropertyChanged("StaticBrush");
                    OnPropertyChanged("StartBrush");
                    OnPropertyChanged("EndBrush");
                    OnPropertyChanged("KeyframesBrush");
                    OnPropertyChanged("ShowKeyFramesFrame");
                }
            }
        }
        #endregion

        PanAndZoomPathModel _keyframesPathModel = new PanAndZoomPathModel();
        public PanAndZoomPathModel KeyframesPathModel { get { return _keyframesPathModel; } }

        /// <summary>
        /// The path overlay is given the current formatter property, including null when none is
        /// bound.
        /// </summary>
        void UpdatePath()
        {
            if (_keyframesPathModel != null)
            {
                _keyframesPathModel.SetProperty(_FormatterProperty);
            }
        }

        public KeyframedParametersList Keyframes { get { return _Keyframes; } }
        public KeyframedParametersList _Keyframes;

        /// <summary>
        /// Rebuilds the timeline's keyframe list from the zoom parameter only. Each keyframe adds
        /// one item and each of its anchors one more, all in the keyframes brush colour. The whole
        /// list is replaced through LoadNewList. The colour cast needs KeyframesBrush to be a
        /// SolidColorBrush.
        /// </summary>
        void UpdateKeyFrames()
        {
            if (_FormatterProperty == null)
            {
                return;
            }
            IParameter pPar = _FormatterProperty.Parameters[0];
            if (pPar == null)
            {
                return;
            }
            KeyframedParametersList pl = new KeyframedParametersList();
            pl.FrameLength = _SequenceVideoFormat.FrameLength;

            KeyframeList l = new KeyframeList();
            l.Properties.ParameterColor = ((Color)((SolidColorBrush)KeyframesBrush).Color);
            if (pPar == null)
            {
                return;
            }
            foreach (Keyframe key in pPar.Keyframes)
            {
                KeyframeListItem kli = new KeyframeListItem(key);
                l.Add(kli);

                ParameterPoint[] AnchorPoints = key.AnchorPoints;
                if (AnchorPoints != null)
                {
                    foreach (ParameterPoint pt in AnchorPoints)
                    {
                        kli = new KeyframeListItem(key, pt);
                        l.Add(kli);
                    }
                }
            }
            pl.Add(l);

            _Keyframes.LoadNewList(pl);
            OnPropertyChanged("Keyframes");
        }

        /// <summary>
        /// When a new keyframe list is selected, the handler also subscribes to that list's
        /// properties. Selecting a keyframe inside the list then re-evaluates whether delete is
        /// allowed.
        /// </summary>
        void OnKeyframesPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedKeyframeList")
            {
                _PZDeleteKeyframeCommand.OnCanExecuteChanged();
                if (_Keyframes.Properties.SelectedKeyframeList != null)
                {
                    _Keyframes.Properties.SelectedKeyframeList.Properties.PropertyChanged += OnKeyframesPropertiesChanged;
                }
            }
            if (e.PropertyName == "SelectedKeyframe")
            {
                _PZDeleteKeyframeCommand.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Anchors captured on the first change request of a keyframe drag. Moves are computed from
        /// them rather than from the already-moved anchors, and they are cleared on commit.
        /// </summary>
        List<Keyframe> _dragstartkeys;
        ParameterPoint[] _dragstartanchors;

        /// <summary>
        /// Turns a drag in the keyframe list into anchor moves on all four parameters. Each anchor
        /// whose captured time matches a dragged item moves by MoveOffset and is aligned to the
        /// frame length: an anchor captured at 2.0 with an offset of 0.5 goes to 2.5 before
        /// alignment. In the first item's pass, the other anchors are reset to their current
        /// values. The captured array is taken once, from parameter 0, and used for all four. A
        /// commit clears it, and the request is marked handled only when the command succeeds.
        /// </summary>
        void OnKeyframeChangeRequest(object sender, KeyframedParametersListChangeRequestArgs a)
        {
            if (a.Items == null)
            {
                return;
            }
            OperatorInterpolationAction[] InterpolationActions = new OperatorInterpolationAction[4];

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                Keyframe key = _FormatterProperty.Parameters[i].Keyframes[0];

                if (_dragstartanchors == null) //The drag started
                {
                    _dragstartanchors = key.AnchorPoints;
                }
                if (_dragstartanchors != null && _dragstartanchors.Length > 0)
                {
                    List<ParameterPoint> newpoints = new List<ParameterPoint>(_dragstartanchors);
                    for (int j = 0; j < a.Items.Count; j++)
                    {
                        for (int k = 0; k < _dragstartanchors.Length; k++)
                        {
                            if (a.Items[j].Time == _dragstartanchors[k].Time)
                            {
                                MTime t = _dragstartanchors[k].Time + a.MoveOffset;
                                t.Align((double)_SequenceVideoFormat.FrameLength);
                                newpoints[k] = new ParameterPoint(key.AnchorPoints[k].Value, t);
                            }
                            else if (j == 0)
                            {
                                newpoints[k] = key.AnchorPoints[k];
                            }
                        }
                    }
                    InterpolationActions[i].type = OperatorInterpolationActionType.ModifyKeyframe;
                    InterpolationActions[i].key = key;
                    InterpolationActions[i].ModifiedKey = new Keyframe(key.key, newpoints.ToArray(), key.Interpolation, key.TimeInterpolation);
                    InterpolationActions[i].ParameterID = i;
                }
            }

            Dragging = !a.Commit;                                                           // If Dragging is false, not the drag operation sequence, just remove the drag start record.
            if (!Dragging)
            {
                _dragstartanchors = null;
                _dragstartkeys = null;
            }

            if (ModifyFormatterInterpolationGALROZA(InterpolationActions))
            {
                a.Handled = true;
            }
        }

        /// <summary>
        /// In keyframed mode, and away from the range end, bag edits are rewritten: the current
        /// values are overlaid with each action's key value by parameter ID (0 zoom, 1 x, 2 y, 3
        /// r). PosAtStartOrEnd is true when the position is not the start; the result then becomes
        /// anchors at the first action's key time. At the start it becomes an inserted keyframe
        /// with the selected velocity. At the end, or in other modes, the actions stay as the bag
        /// produced them.
        /// </summary>
        private void ChangeOperatorInterpolationActionsForKeyframsMode(ref OperatorInterpolationAction[] InterpolationActions)
        {
            if (_mode != FormatterInterpolationMode.Keyframes || _player.Position == _player.End)
            {
                return;
            }

            MTime MarkPosition = _player.Position;
            bool PosAtStartOrEnd = MarkPosition != _player.Start;

            Braveren.TaltaNia.PZParameter PZParaCopy = _FormatterParameter;
            bool found = false;

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                int ParameterID = InterpolationActions[i].ParameterID;
                if (ParameterID == 0)
                {
                    PZParaCopy.zoom = (InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value;
                    found = true;
                }
                else if (ParameterID == 1)
                {
                    PZParaCopy.x = (InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value;
                    found = true;
                }
                else if (ParameterID == 2)
                {
                    PZParaCopy.y = (InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value;
                    found = true;
                }
                else if (ParameterID == 3)
                {
                    PZParaCopy.r = (InterpolationActions[i].key.key.Value as TypedParameterValue<double>).Value;
                    found = true;
                }
            }
            if (found)
            {
                if (PosAtStartOrEnd)
                {
                    InterpolationActions = CreateAnchorInterpolationActions(InterpolationActions[0].key.key.Time, PZParaCopy);
                }
                else
                {
                    InterpolationActions = CreateKeyframeActions(OperatorInterpolationActionType.InsertKeyFrame, PZParaCopy, GetCurTimeInterpolation());
                }
            }
        }

        /// <summary>
        /// For each parameter, copies the first keyframe's anchors, removes the first one at
        /// exactly the given time, and drops anchors inside the frame after that time. It returns a
        /// modify action that keeps the key, its interpolation and its time interpolation. When no
        /// anchor sits at that time, only the alignment step can change the list.
        /// </summary>
        private OperatorInterpolationAction[] CreateDeleteAnchorInterpolationActions(MTime time)
        {
            OperatorInterpolationAction[] InterpolationActions = new OperatorInterpolationAction[4];

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                Keyframe key = _FormatterProperty.Parameters[i].Keyframes[0];

                ParameterPoint[] AnchorPoints = key.AnchorPoints;
                List<ParameterPoint> points = new List<ParameterPoint>();
                if (AnchorPoints != null && AnchorPoints.Length > 0)
                {
                    points = new List<ParameterPoint>(AnchorPoints);
                }
                for (int j = 0; j < points.Count; j++)
                {
                    if (points[j].Time == time)
                    {
                        points.RemoveAt(j);
                        break;
                    }
                }
                AlignAnchors(time, ref points);
                InterpolationActions[i].type = OperatorInterpolationActionType.ModifyKeyframe;
                InterpolationActions[i].key = key;
                InterpolationActions[i].ModifiedKey = new Keyframe(key.key, points.ToArray(), key.Interpolation, key.TimeInterpolation);
                InterpolationActions[i].ParameterID = i;
            }
            return InterpolationActions;
        }

        private OperatorInterpolationAction[] CreateAnchorInterpolationActions(MTime time, Braveren.TaltaNia.PZParameter PZ)
        {
            return new OperatorInterpolationAction[]
            {
                CreateAnchorInterpolationAction(0,time,PZ.zoom),
                CreateAnchorInterpolationAction(1,time,PZ.x),
                CreateAnchorInterpolationAction(2,time,PZ.y),
                CreateAnchorInterpolationAction(3,time,PZ.r)
            };
        }

        /// <summary>
        /// Sets an anchor on the parameter's first keyframe at the given time. An anchor already at
        /// that time is replaced; otherwise the new one goes before the first later anchor, or at
        /// the end. With anchors at 1, 3 and 5, time 4 gives 1, 3, 4, 5, and time 3 replaces the
        /// value at 3. Time order is kept when the anchors were already sorted.
        /// </summary>
        private OperatorInterpolationAction CreateAnchorInterpolationAction(int ParameterID, MTime time, double value)
        {
            ParameterPoint newpoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), time);

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            Keyframe key = _FormatterProperty.Parameters[ParameterID].Keyframes[0];

            ParameterPoint[] PooPoints = key.AnchorPoints;
            List<ParameterPoint> AnchorPoints = new List<ParameterPoint>();
            if (PooPoints != null && PooPoints.Length > 0)
            {
                AnchorPoints = new List<ParameterPoint>(PooPoints);
            }
            int pos = AnchorPoints.Count;
            int exist = -1;
            foreach (ParameterPoint p in AnchorPoints)
            {
                if (p.Time == time)
                {
                    exist = AnchorPoints.IndexOf(p);
                    break;
                }
                else if (p.Time > time)
                {
                    pos = AnchorPoints.IndexOf(p);
                    break;
                }
            }
            if (exist != -1)
            {
                AnchorPoints[exist] = newpoint;
            }
            else
            {
                AnchorPoints.Insert(pos, newpoint);
            }
            AlignAnchors(time, ref AnchorPoints);

            action.type = OperatorInterpolationActionType.ModifyKeyframe;
            action.key = key;
            action.ModifiedKey = new Keyframe(key.key, AnchorPoints.ToArray(), key.Interpolation, key.TimeInterpolation);
            action.ParameterID = ParameterID;

            return action;
        }

        /// <summary>
        /// Uses the keyframe list's frame length to remove anchors lying strictly between the frame
        /// start that Trunc gives for the time and the next frame start; anchors on either boundary
        /// stay. With no change it returns false, which happens when the frame length is unassigned
        /// or infinite or the list is empty. The index steps back after each removal, so the
        /// element that moved into that place is checked too.
        /// </summary>
        private bool AlignAnchors(MTime time, ref List<ParameterPoint> anchors)
        {
            MTime duration = Keyframes.FrameLength;
            if (duration.IsUnassigned || duration.IsInfinity || anchors == null || anchors.Count == 0)
            {
                return false;
            }

            MTime timeinframe = time.Trunc((double)duration);
            MTime nexttimeinframe = timeinframe + duration;
            bool modified = false;

            for (int i = 0; i < anchors.Count; i++)
            {
                MTime anchortime = anchors[i].Time;
                if (anchortime > timeinframe && anchortime < nexttimeinframe)
                {
                    anchors.RemoveAt(i--);
                    modified = true;
                }
            }
            return modified;
        }

        /// <summary>
        /// Array form of the same rule: the array is replaced only when something was removed, and
        /// a null array stays null.
        /// </summary>
        private bool AlignAnchors(MTime time, ref ParameterPoint[] anchors)
        {
            if (anchors == null)
            {
                return false;
            }
            List<ParameterPoint> P = new List<ParameterPoint>(anchors);
            if (!AlignAnchors(time, ref P))
            {
                return false;
            }
            anchors = P.ToArray();
            return true;
        }

        #region ToolTips

        public string PART_DownButtonToolTipText { get { return StringTranslator.GetString("MediaEditor.SubEditors.AV.ClipEditor.LeftKeyframeToolTip"); } }

        public string PART_UpButtonToolTipText { get { return StringTranslator.GetString("MediaEditor.SubEditors.AV.ClipEditor.RightKeyframeToolTip"); } }

        #endregion

        #region Smooth

        /// <summary>
        /// Velocity choices apply only to the animated modes.
        /// </summary>
        public bool CanSmoothInterpolation
        {
            get
            {
                return _mode != FormatterInterpolationMode.Static;
            }
        }

        /// <summary>
        /// Maps the velocity index to a time interpolation. Index 2 gives an ease at the key in
        /// start/end mode and Bezier otherwise, and any index outside 0 to 3 gives linear.
        /// UpdateSmoothInterpolation applies the inverse mapping.
        /// </summary>
        private TimeInterpolation GetCurTimeInterpolation()
        {
            switch (VelocitySelectIndex)
            {
                case 0:
                    return TimeInterpolation.EaseOut;

                case 1:
                    return TimeInterpolation.EaseIn;

                case 2:
                    {
                        if (_mode == FormatterInterpolationMode.StartEnd)
                        {
                            return TimeInterpolation.EaseInOutAtKey;
                        }
                        return TimeInterpolation.BEZIER;
                    }

                case 3:
                    return TimeInterpolation.LINEAR;

                default:
                    return TimeInterpolation.LINEAR;
            }
        }

        /// <summary>
        /// Sets the selected time interpolation on the first keyframe of each of the four
        /// parameters that has keyframes enabled and at least one keyframe. Values and anchors are
        /// kept, and all changes go out in a single interpolation command.
        /// </summary>
        private void UpdateTimeInterpolation()
        {
            TimeInterpolation SelectedInterpolation = GetCurTimeInterpolation();

            List<OperatorInterpolationAction> InterpolationActions = new List<OperatorInterpolationAction>();
            if (_FormatterProperty != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    IParameter param = _FormatterProperty.Parameters[i];
                    if (param != null)
                    {
                        if (param.KeyframesEnabled)
                        {
                            if (param.Keyframes.Count > 0)
                            {
                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.ParameterID = i;
                                Keyframe key = param.Keyframes[0];
                                action.key = key;
                                action.ModifiedKey = new Keyframe(key.key, key.AnchorPoints, key.Interpolation, SelectedInterpolation);
                                action.type = OperatorInterpolationActionType.ModifyKeyframe;
                                InterpolationActions.Add(action);
                            }
                        }
                    }
                }
            }
            ModifyFormatterInterpolationGALROZA(InterpolationActions.ToArray());
        }

        /// <summary>
        /// Reads the x parameter's first keyframe and sets the velocity index through the setter.
        /// That setter compares against the same keyframe, so the values already match and no
        /// command is issued. Any interpolation outside the four handled cases leaves the index
        /// unchanged.
        /// </summary>
        private void UpdateSmoothInterpolation()
        {
            OnPropertyChanged("CanSmoothInterpolation");

            if (_FormatterProperty == null || _FormatterProperty.Parameters[0] == null)
            {
                return;
            }

            IList<Keyframe> Keyframes = _FormatterProperty.Parameters[1].Keyframes;

            if (Keyframes == null || Keyframes.Count == 0)
            {
                return;
            }

            switch (Keyframes[0].TimeInterpolation)
            {
                case TimeInterpolation.EaseOut:
                    VelocitySelectIndex = 0;
                    break;

                case TimeInterpolation.EaseIn:
                    VelocitySelectIndex = 1;
                    break;

                case TimeInterpolation.BEZIER:
                case TimeInterpolation.EaseInOutAtKey:
                    VelocitySelectIndex = 2;
                    break;

                case TimeInterpolation.LINEAR:
                    VelocitySelectIndex = 3;
                    break;
            }
        }

        /// <summary>
        /// For each action on parameters 0 to 3, replaces the key with a copy that uses the
        /// selected time interpolation and keeps the value, anchors and interpolation type. The
        /// array is changed in place.
        /// </summary>
        private void CheckOperatorInterpolationActionsForSmooth(OperatorInterpolationAction[] InterpolationActions)
        {
            TimeInterpolation SelectedInterpolation = GetCurTimeInterpolation();

            for (int i = 0; i < InterpolationActions.Length; i++)
            {
                if (IsPZMainParameter(InterpolationActions[i].ParameterID))
                {
                    Keyframe k = InterpolationActions[i].key;
                    Keyframe kk = new Keyframe(k.key, k.AnchorPoints, k.Interpolation, SelectedInterpolation);

                    InterpolationActions[i].key = kk;
                }
            }
        }

        private bool IsPZMainParameter(int ParameterID)
        {
            return ParameterID >= 0 && ParameterID <= 3;
        }

        /// <summary>
        /// IDs 1 and 2 are the x and y parameters.
        /// </summary>
        private bool IsPZPositionParameter(int ParameterID)
        {
            return ParameterID >= 1 && ParameterID <= 2;
        }

        #endregion

        #region CorelitionTranslation

        public Size Size0 { get { return (iCFS == null) ? Size.Empty : iCFS.Size0; } }

        /// <summary>
        /// Initialises the formatter support service with the sequence's pixel size and aspect, the
        /// preview image's pixel size and the scaler mode. Without the service, iCFS stays null and
        /// the conversions below return empty defaults.
        /// </summary>
        private void InitFormatterMaths()
        {
            iCFS = PublicInterface.Get<ICustomFormatterSupport>();
            if (iCFS == null)
            {
                return;
            }
            iCFS.Init(_SequenceVideoFormat.PixelX.Value, _SequenceVideoFormat.PixelY.Value, _SequenceVideoFormat.PixelAspect.Value, _PreviewFrame.PixelWidth, _PreviewFrame.PixelHeight, _FormatterMode);
        }

        /// <summary>
        /// These conversions fall back to an empty size, a zero vector or 0 when no formatter
        /// support service exists.
        /// </summary>
        public Size ZoomToSize(double zoom)
        {
            return (iCFS == null) ? Size.Empty : iCFS.ZoomToSize(zoom);
        }

        public Vector XYToShift(double x, double y)
        {
            return (iCFS == null) ? new Vector() : iCFS.XYToShift(x, y);
        }

        public double WidthToZoom(double Width)
        {
            return (iCFS == null) ? 0 : iCFS.WidthToZoom(Width);
        }

        public void ShiftToXY(Vector v, out double x, out double y)
        {
            x = y = 0;
            if (iCFS != null)
            {
                iCFS.ShiftToXY(v, out x, out y);
            }
        }

        /// <summary>
        /// Formatter support service fetched by InitFormatterMaths and null until then. Besides the
        /// conversions, the automatic start/end frames and the restore of a saved animation use it.
        /// </summary>
        ICustomFormatterSupport iCFS;
        #endregion
    }
}
