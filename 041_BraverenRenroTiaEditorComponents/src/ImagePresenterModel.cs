/*
 * A WPF view model that keeps an original bitmap and two ordered lists of image operators. One
 * list holds the committed user operations; the other holds the operations currently being edited.
 * Changes to either list, or to an operator's properties, lead to TriggerResizeOrRerender. It
 * recomputes the pan-and-zoom content size and then renders in one of three ways: a synchronous
 * scaled preview, a background preview with one pending slot, or a synchronous full-size render
 * through PreviewGeometryChanged. Loading a new original image clears both lists and every derived
 * image. The fields _CurrentRequest, _NextRequest, _FullSizeDisplayImage and the two bool flags
 * are shared between the edit, apply and render paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Threading;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF ;
using Braveren.RenroTia.EditorComponents.Util;
using System.Windows.Media.Effects;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Except for TransformPreviewAsync, which runs on a thread-pool thread, members are used on
    /// the dispatcher thread captured in _myDispatcher; results from the pool thread are marshalled
    /// back through that dispatcher.
    /// </summary>
    public class ImagePresenterModel : Braveren.AppFramework.WPF.Model,IImageOperatorOvelayControlHost
    {
        /// <summary>
        /// Builds the processing order used to place newly committed operators, subscribes to both
        /// operator lists, and creates the commands. It also registers the red-eye effect, but only
        /// for the first instance constructed in the process.
        /// </summary>
        public ImagePresenterModel()
            : base()
        {
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel::ImagePresenterModel\n");

            // AddOperatorToUserOperations reads this order when placing an operator. For example,
            // a crop is inserted after any existing red-eye, rotate or straighten entries, so an
            // image correction already in the list ends up after it.
            ProcessingOrder = new ImageOperatorIDList();
            ProcessingOrder.Add(ImageOperator.RedEyeID);
            ProcessingOrder.Add(ImageOperator.RotateID);
            ProcessingOrder.Add(ImageOperator.StraightenID);
            ProcessingOrder.Add(ImageOperator.CropID);
            ProcessingOrder.Add(ImageOperator.ImageCorrectionID);
            ProcessingOrder.Add(ImageOperator.LensCorrectionID);

            // create user operations
            _UserOperations = new ImageOperations ();
            _UserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);

            // create current user operations
            _CurrentUserOperations = new ImageOperations ();
            _CurrentUserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCurrentUserOperationsChanged);

            // create commands
            _RotateRightCommand = new StateModelCommand(RotateRightCommandExecute, DefaultCommandCanExecute, false);
            // Every command except Split uses DefaultCommandCanExecute, so it is enabled only
            // while an original image is loaded.
            _RotateLeftCommand = new StateModelCommand(RotateLeftCommandExecute, DefaultCommandCanExecute, false);
            _ResetAllCommand = new ModelCommand(ResetAllCommandExecute, DefaultCommandCanExecute);
            _NoSplitCommand = new ModelCommand(NoSplitCommandExecute, DefaultCommandCanExecute);
            _SplitCommand = new StateModelCommand(SplitCommandExecute, SplitCommandCanExecute, false);

            // create timer that triggers further rendering of DisplayImage
            _FullSizeDisplayImageRenderTimer = new DispatcherTimer(TimeSpan.FromSeconds(1), DispatcherPriority.Background, new EventHandler(FullSizeDisplayImageRenderTimerCallback), _myDispatcher);
            _FullSizeDisplayImageRenderTimer.IsEnabled = false;

            // The flag is static, so this block runs once per process rather than once per
            // instance.
            if (!bRTFx2Initialized)
            {

                // register effects
                Braveren.TaltaNia.RTFx2Wrapper rtfx2 = new Braveren.TaltaNia.RTFx2Wrapper();
                rtfx2.RegisterEffect(Braveren.TaltaNia.ModuleDef.RedEye);
                rtfx2.CleanJob();
                bRTFx2Initialized = true;

            }
        }

        /// <summary>
        /// Stops and detaches the timer. Setting OriginalImage to null goes through
        /// InitWithNewOriginalImage, which clears both lists and all images, and then turns split
        /// off. Setting PnZ to null removes this model's PropertyChanged handler from the
        /// calculator.
        /// </summary>
        public override bool Shutdown()
        {
            base.Shutdown();

            _FullSizeDisplayImageRenderTimer.IsEnabled = false;
            _FullSizeDisplayImageRenderTimer.Tick -= new EventHandler(FullSizeDisplayImageRenderTimerCallback);
            OriginalImage = null;
            PnZ = null;
            return true;
        }
        private static bool bRTFx2Initialized = false;

        #region commands

        /// <summary>
        /// Moves every operator being edited into the committed list first, so the rotation is
        /// applied on top of the edits. It then adds delta to the latest committed ImageRotate, or
        /// creates a new one, and commits it. Finally it refills the current list with the
        /// committed instances of the moved IDs. For example, if a Crop is being edited, it is
        /// removed from the current list, committed, the rotation is updated, and the committed
        /// Crop is put back into the current list.
        /// </summary>
        private void Rotate(int delta)
        {
            if (_OriginalImage == null)
            {
                return;
            }
            bool bLastState = WantFinalClipping();

            ImageOperations tmp;
            tmp = new ImageOperations();
            // Always taking index 0 keeps the original order in tmp. Each RemoveAt raises a Remove
            // change on the current list.
            while (0 < _CurrentUserOperations.Count)
            {
                IImageOperator op = _CurrentUserOperations[0];
                tmp.Add(op);
                _CurrentUserOperations.RemoveAt(0);
                AddOperatorToUserOperations(op);
            }

            // A result of -1 means no ImageRotate has been committed yet.
            int n = _UserOperations.GetLatestInstanceIndex<ImageRotate>();
            if (n == -1)
            {
                ImageRotate ro = new ImageRotate();
                ro.Rotate += delta;
                AddOperatorToUserOperations(ro);
            }
            else
            {
                ImageRotate ro = (ImageRotate)(_UserOperations[n]);
                // Committing the same instance again takes the replace path, so the rotation stays
                // at its existing position.
                ro.Rotate = ro.Rotate + delta;
                AddOperatorToUserOperations(ro);
            }

            // The ID is looked up again because the committed instance, not the edited one, must
            // go back into the current list.
            for (int k = 0; k < tmp.Count; k++)
            {
                int m = _UserOperations.GetLatestInstanceIndex(tmp[k].ID);
                _CurrentUserOperations.Add(_UserOperations[m]);
            }
            tmp.Clear();
            tmp = null;
            // Listeners are told through a "Rotate" notification, because no property with that
            // name exists.
            OnPropertyChanged("Rotate");
        }

        private bool DefaultCommandCanExecute (Object Parameter)
        {
            return _OriginalImage != null;
        }

        private StateModelCommand _RotateRightCommand;
        public ICommand RotateRightCommand { get { return _RotateRightCommand; } }
        void RotateRightCommandExecute (Object Parameter)
        {
            Rotate(90);
        }

        private StateModelCommand _RotateLeftCommand;
        public ICommand RotateLeftCommand { get { return _RotateLeftCommand; } }
        void RotateLeftCommandExecute(Object Parameter)
        {
            Rotate(-90);
        }

        private ModelCommand _ResetAllCommand;
        public ICommand ResetAllCommand { get { return _ResetAllCommand; } }
        /// <summary>
        /// Leaves the operator lists untouched; it only raises a "ResetAll" notification.
        /// </summary>
        void ResetAllCommandExecute(Object Parameter)
        {
            OnPropertyChanged("ResetAll");
        }

        private ModelCommand _NoSplitCommand;
        public ICommand NoSplitCommand { get { return _NoSplitCommand; } }
        /// <summary>
        /// Also called after every new original image, and whenever the current list no longer
        /// allows a split.
        /// </summary>
        void NoSplitCommandExecute(Object Parameter)
        {
            SplitActive = false;
            _SplitCommand.State = false;
        }

        private StateModelCommand _SplitCommand;
        public ICommand SplitCommand { get { return _SplitCommand; } }
        /// <summary>
        /// Toggling the state on goes through SplitActive, which renders a before image if none is
        /// cached.
        /// </summary>
        void SplitCommandExecute(Object Parameter)
        {
            _SplitCommand.State = !_SplitCommand.State;
            SplitActive = _SplitCommand.State;
        }

        /// <summary>
        /// Split is allowed only while an image is loaded and the current list holds no
        /// IImageGeometryOperator and no IImageOperatorOverlay.
        /// </summary>
        bool SplitCommandCanExecute(Object Parameter)
        {
            return DefaultCommandCanExecute(Parameter)
                && -1 == _CurrentUserOperations.GetLatestInstanceIndex<IImageGeometryOperator>()
                && -1 == _CurrentUserOperations.GetLatestInstanceIndex<IImageOperatorOverlay>()
                ;
        }

        #endregion //commands


        #region OriginalImage

        /// <summary>
        /// When not null, this is always a frozen 96 dpi Bgr32 WriteableBitmap, because
        /// InitWithNewOriginalImage is the only place that assigns a non-null value.
        /// </summary>
        private WriteableBitmap _OriginalImage;

        /// <summary>
        /// Returns a 0 by 0 size, not Size.Empty, when no image is loaded.
        /// </summary>
        public Size OriginalImageSize
        {
            get
            {
                if (_OriginalImage == null)
                {
                    return new Size();
                }
                else
                {
                    return new Size((double)_OriginalImage.PixelWidth, (double)_OriginalImage.PixelHeight);
                }
            }
        }

        /// <summary>
        /// The getter returns the converted copy, so it can differ in format, dpi or type from the
        /// value that was assigned. Assigning resets all operations and turns split off.
        /// </summary>
        public BitmapSource OriginalImage
        {
            get { return _OriginalImage; }
            set 
            {
                InitWithNewOriginalImage (value);
                NoSplitCommandExecute(null);
            }
        }

        /// <summary>
        /// Only the file name part is stored and announced, but the value is used as a full path or
        /// URI. new Uri throws for a relative path or null, after the name has already been
        /// changed.
        /// </summary>
        public string OriginalFileName
        {
            get
            { 
                return _OriginalFileName;
            }
            set
            {
                _OriginalFileName = Path.GetFileName (value);
                OnPropertyChanged ("OriginalFileName");

                // fileName is a full path
                BitmapImage bmp = new BitmapImage();

                bmp.BeginInit();                
                bmp.UriSource = new Uri(value);
                bmp.EndInit();
                bmp.Freeze(); // without this, crop operator crashes (Exception: "Collection was modified...")

                InitWithNewOriginalImage (bmp);
                // A failed load leaves _OriginalImage null, so the image is decoded again at half
                // width and height. For example, 4000x3000 (12,000,000 pixels) fails, then
                // 2000x1500 is tried, then 1000x750. At 750,000 pixels the loop stops whether or
                // not that attempt succeeded.
                while (_OriginalImage == null && bmp.PixelWidth * bmp.PixelHeight > 1000 * 1000)
                {
                    // half image size and try again
                    int w = bmp.PixelWidth / 2;
                    int h = bmp.PixelHeight / 2;
                    bmp = null;

                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.DecodePixelWidth = w;
                    bmp.DecodePixelHeight = h;
                    bmp.UriSource = new Uri(value);
                    bmp.EndInit();
                    bmp.Freeze();

                    InitWithNewOriginalImage(bmp);
                };
                bmp = null;
                NoSplitCommandExecute(null);
            }
        }

        /// <summary>
        /// Detaching the handlers while clearing keeps the clears from raising notifications or
        /// starting renders. Every cached image is then dropped and the PnZ content size is reset
        /// before the new bitmap is converted.
        /// </summary>
        private void InitWithNewOriginalImage (BitmapSource bitMap)
        {
            // wipe out all existing operations
            _CurrentUserOperations.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnCurrentUserOperationsChanged);
            _CurrentUserOperations.Clear();
            _CurrentUserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnCurrentUserOperationsChanged);
            _UserOperations.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);
            _UserOperations.Clear();
            _UserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);

            // clean up
            _PreviewSizedImage = null;
            _DisplayImage = null;
            OnPropertyChanged("DisplayImage");
            _UserImage = null;
            OnPropertyChanged("UserImage");
            _OriginalImage = null;
            _FullSizeDisplayImage = null;
            DisplaySplitImage = null;
            if (_PnZ != null)
            {
                _PnZ.OriginalContentSize = Size.Empty; // will trigger some re-rendering of FullSizeDisplayImage
            }

            // A null bitmap leaves the model with no image, and no OriginalImage notification is
            // raised.
            if (bitMap == null)
            {
                _OriginalImage = null;
                return;
            }

            try
            {
                // After this conversion every pixel is 4 bytes, which the stride below relies on.
                if (bitMap.Format != PixelFormats.Bgr32)
                {
                    // WriteableBitmap crashes if source image fmt is not Bgr32
                    bitMap = new FormatConvertedBitmap(bitMap, PixelFormats.Bgr32, null, 0);
                }
                // The pixels are copied through a buffer. For example, a 1000x750 image has a
                // stride of 4000 and needs a 3,000,000 byte buffer.
                if (bitMap.DpiX != 96.0 || bitMap.DpiY != 96.0)
                {
                    // WriteableBitmap cannot create from pixels with a dpi, so be safe and copy pixels over
                    int Stride = bitMap.PixelWidth * 4;
                    byte[] pixels = new byte[Stride * bitMap.PixelHeight];
                    bitMap.CopyPixels(pixels, Stride, 0);
                    _OriginalImage = new WriteableBitmap(bitMap.PixelWidth, bitMap.PixelHeight, 96, 96, PixelFormats.Bgr32, null);
                    _OriginalImage.WritePixels(new Int32Rect(0, 0, bitMap.PixelWidth, bitMap.PixelHeight), pixels, Stride, 0);
                }
                else
                {
                    if (!(bitMap is WriteableBitmap))
                    {
                        // without a writeable bitmap there are interfaces to the imagedisplay that we cannot use
                        _OriginalImage = new WriteableBitmap(bitMap);
                    }
                    else
                    {
                        _OriginalImage = bitMap as WriteableBitmap;
                    }
                }
                // A frozen bitmap cannot be modified, and WPF lets frozen objects be read from
                // other threads, such as the pool thread that runs the preview.
                _OriginalImage.Freeze();
            }
            catch (Exception ex)
            {
                _OriginalImage = null;
                ResDebug.wPrintf(RD.User, RD.Error, "ImagepresenterModel.InitWithNewOriginalImage Exception  " + ex.Message + "\n");
                return;
            }
            OnPropertyChanged("OriginalImage");
            if (_PnZ != null)
            {
                // Shows the new image fitted to the canvas, with its full pixel size as the
                // content size.
                _PnZ.OriginalContentSize = new Size((double)_OriginalImage.PixelWidth, (double)_OriginalImage.PixelHeight); // will trigger some re-rendering of FullSizeDisplayImage
                _PnZ.ZoomMode = ZoomModes.Fit;
            }

        }
        private string _OriginalFileName = "";

        private string _OriginalXMLFileName = "";
        /// <summary>
        /// Reads the whole file and parses it into a fresh list. Only if parsing succeeds does that
        /// list replace _UserOperations, with the change handler moved across. The content size is
        /// recomputed and UserOperations is announced even when parsing fails, but no render is
        /// started.
        /// </summary>
        private void LoadXML ()
        {
            if (File.Exists (_OriginalXMLFileName))
            {
                try
                {                    
                    StreamReader sr = File.OpenText (_OriginalXMLFileName);
                    string ops = sr.ReadToEnd();
                    sr.Close();

                    ImageOperations newops = new ImageOperations();
                    if (newops.FromString (ops, XMLVersion))
                    {
                        _UserOperations.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);
                        _UserOperations = newops;
                        _UserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);
                    }

                    SetPreviewCalculationStartRect();

                    OnPropertyChanged("UserOperations");
                }
                catch (Exception ex)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "ImagepresenterModel.OriginalFileName.set Exception reading " + _OriginalXMLFileName + " " + ex.Message + "\n");
                }
            }

        }

        /// <summary>
        /// Serializes the committed operations as UTF-16 text, overwriting the file; it does
        /// nothing when no file name is set. Write errors are only logged.
        /// </summary>
        private void SaveXML ()
        {
            if (_OriginalXMLFileName != "")
            {
                try
                {
                    string ops = UserOperations.ToString (XMLVersion);
                    StreamWriter sw = new StreamWriter (_OriginalXMLFileName,false,System.Text.UnicodeEncoding.Unicode );
                    sw.Write (ops);
                    sw.Flush(); sw.Close();
                }
                catch (Exception ex)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "ImagepresenterModel.OnUserOperationsHistoryChanged Exception writing " + _OriginalXMLFileName + " " + ex.Message+ "\n");
                }
            }
        }

        /// <summary>
        /// The same version is passed to both ToString and FromString.
        /// </summary>
        readonly double XMLVersion = 0.1;

        #endregion //OriginalImage

        #region PanAndZoom
        private PanAndZoomCalculator _PnZ;
        /// <summary>
        /// Moves the PropertyChanged subscription from the old calculator to the new one and
        /// recomputes the preview geometry at once. Assigning the instance already held does
        /// nothing.
        /// </summary>
        public PanAndZoomCalculator PnZ
        {
            get { return _PnZ; }
            set
            {
                if (value != _PnZ)
                {
                    if (_PnZ != null)
                    {
                        _PnZ.PropertyChanged -= new PropertyChangedEventHandler(PnZChanged);
                    }
                    _PnZ = value;
                    if (_PnZ != null)
                    {
                        _PnZ.PropertyChanged += new PropertyChangedEventHandler(PnZChanged);
                    }
                    PreviewGeometryChanged();
                    OnPropertyChanged("PnZ");
                }
            }
        }

        /// <summary>
        /// Only changes to ContentRect or OriginalContentSize lead to a recomputation; every other
        /// calculator property is ignored here.
        /// </summary>
        void PnZChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ContentRect"
                || e.PropertyName == "OriginalContentSize")
            {
                PreviewGeometryChanged();
            }
        }

        private Rect _PreviewCropRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Reports no crop while the displayed image is the same object as the full-size render;
        /// otherwise it reports the crop computed in PreviewGeometryChanged. Both images start as
        /// null, so the initial value is also the empty rect.
        /// </summary>
        public Rect PreviewCropRect
        {
            get
            {
                if (_FullSizeDisplayImage == _DisplayImage)
                {
                    return new Rect(0, 0, 0, 0);
                }
                return _PreviewCropRect;
            }
        }

        #endregion //PnZ

        #region UserOperations
        private ImageOperations _UserOperations;
        /// <summary>
        /// Swapping the list rerenders from the committed-operations stage.
        /// </summary>
        public ImageOperations UserOperations
        {
            get { return _UserOperations; }
            set
            {
                _UserOperations.CollectionChanged -= new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);
                _UserOperations = value;
                _UserOperations.CollectionChanged += new NotifyCollectionChangedEventHandler(OnUserOperationsChanged);

                TriggerResizeOrRerender(ImageViewerStartPoint.StartAtUserOperations);
                OnPropertyChanged("UserOperations");
            }
        }

        /// <summary>
        /// Set only by TransformPreviewPerformed and passed into each new request, so a later
        /// request can reuse it.
        /// </summary>
        public BitmapSource UserImage // store the result of the user operation.
        {
            get { return _UserImage; }
        }
        private BitmapSource _UserImage;

        /// <summary>
        /// Sends the original pixel size and the whole committed list to every operator that
        /// consumes geometry. Requires _OriginalImage to be set.
        /// </summary>
        private void UpdateGeometricConsumers()
        {
            Size size = new Size((double)_OriginalImage.PixelWidth, (double)_OriginalImage.PixelHeight);
            foreach (IImageOperator op in _UserOperations)
            {
                if (op is IImageGeometryConsumer)
                {
                    (op as IImageGeometryConsumer).UpdateGeometry(size, _UserOperations);
                }
            }

        }

        /// <summary>
        /// User operations changed
        /// </summary>
        private void OnUserOperationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only raises a notification; renders are started by the add paths and by operator
            // property changes.
            OnPropertyChanged("UserOperations");
        }

        /// <summary>
        /// UserOperation sub properties changed
        /// </summary>
        private void OnUserOperationsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Only these three property names cause the geometry to be updated and the image
            // rerendered.
            if (e.PropertyName == "XML"
                || e.PropertyName == "EffectProperty"
                || e.PropertyName == "IsUserDisabled"
                )
            {                   
                UpdateGeometricConsumers();
                TriggerResizeOrRerender(ImageViewerStartPoint.StartAtUserOperations);
            }
        }

        /// <summary>
        /// Keeps at most one instance per ID in ops. An existing ID is replaced in place, and its
        /// property subscription moves to the new object. Otherwise an ID not in procorder is
        /// appended. An ID in procorder goes right after the latest instance of the nearest earlier
        /// ID present, or at index 0 if none is present. For example, with [Rotate,
        /// ImageCorrection], adding Crop skips Straighten, finds Rotate at 0, and inserts at 1.
        /// </summary>
        void AddOperatorToUserOperations(ImageOperations ops, IImageOperator op, ImageOperatorIDList procorder)
        {
            int o = ops.GetLatestInstanceIndex(op.ID);
            if (o != -1)
            {
                // already in list
                // replace
                (ops[o] as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(OnUserOperationsPropertyChanged);
                ops[o] = op;
                (ops[o] as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnUserOperationsPropertyChanged);
                return;
            }

            (op as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnUserOperationsPropertyChanged);

            int n = procorder.IndexOf (op.ID);  // the position of op in processing order
            if (n == -1)
            {
                // op not in processing order -> add at the end
                ops.Add(op);
                return;
            }
            // find next op in order that is in list (running down from op in processing order)
            o = 0;
            // The test o == 0 stops the scan at the first hit, because k + 1 is never 0. When i
            // starts below 0, for example for the first ID in the order, the loop does not run and
            // the operator goes to the front.
            for (int i = n - 1; i >= 0 && o == 0; i--)
            {
                int k = ops.GetLatestInstanceIndex (procorder[i]);
                if (k != -1)
                {
                    // just after this operator
                    o = k + 1;
                }
            }
            // insert in right position after existing ops
            ops.Insert (o,op);
        }
        /// <summary>
        /// Does nothing while no image or list exists. After placing the operator it refreshes the
        /// geometry consumers and rerenders from the committed stage.
        /// </summary>
        public void AddOperatorToUserOperations(IImageOperator op)
        {
            if (_UserOperations == null || _OriginalImage == null)
            {
                return;
            }
            AddOperatorToUserOperations(_UserOperations, op, ProcessingOrder);
            if (op is IImageGeometryOperator)
            {
                RenderBeforeImage(); // because geometric transformation measurements now differ
            }
            UpdateGeometricConsumers();
            TriggerResizeOrRerender(ImageViewerStartPoint.StartAtUserOperations);
        }
        /// <summary>
        /// Like the single-operator overload, but it renders the before image and rerenders only
        /// once for the whole batch.
        /// </summary>
        public void AddOperatorToUserOperations(ImageOperations ops)
        {
            if (_UserOperations == null || _OriginalImage == null)
            {
                return;
            }
            bool bGeometryChanged = false;
            foreach (IImageOperator op in ops)
            {
                AddOperatorToUserOperations(_UserOperations, op, ProcessingOrder);
                bGeometryChanged |= op is IImageGeometryOperator;
            }
            if (bGeometryChanged)
            {
                RenderBeforeImage(); // because geometric transformation measurements now differ
            }
            UpdateGeometricConsumers();
            TriggerResizeOrRerender(ImageViewerStartPoint.StartAtUserOperations);
        }
        /// <summary>
        /// Drops the cached full-size image and recomputes the content size. If that makes PnZ
        /// raise an OriginalContentSize change, PnZChanged renders a new full-size image
        /// synchronously, and then nothing more is done here. Otherwise a speed-optimized preview
        /// is rendered synchronously or queued, or a full-size render runs through
        /// PreviewGeometryChanged.
        /// </summary>
        void TriggerResizeOrRerender(ImageViewerStartPoint rerenderstart)
        {
            if (_OriginalImage == null)
            {
                return;
            }
            _FullSizeDisplayImage = null;
            SetPreviewCalculationStartRect();
            if (_FullSizeDisplayImage == null)
            {
                // full size version is outdated
                if (WantOptimizedPreview())
                {
                    if (NoThreading())
                    {
                        DoPreview(rerenderstart);
                    }
                    else
                    {
                        AddAsyncPreviewRequest(rerenderstart);
                    }
                }
                else
                {
                    PreviewGeometryChanged();
                }
            }
        }
        /// <summary>
        /// Moves property subscriptions along with added, removed and replaced operators and
        /// decides whether the change needs a new render. Reset and Move changes are not handled,
        /// so a Clear only reaches the common steps after the switch.
        /// </summary>
        void OnCurrentUserOperationsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool bDoPreview = false;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (IImageOperator op in e.NewItems)
                        {
                            (op as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnCurrentUserOperationsPropertyChanged);
                            if (op is IImageOperatorOverlay)
                            {
                                // An added overlay that wants the uncropped preview changes what
                                // WantFinalClipping returns, so the output geometry must be
                                // rendered again.
                                bDoPreview |= ((op as IImageOperatorOverlay).OverlayFlags & ImageOperatorOverlayFlags.WantUncroppedPreviewImage) == ImageOperatorOverlayFlags.WantUncroppedPreviewImage;
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        foreach (IImageOperator op in e.OldItems)
                        {
                            (op as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(OnCurrentUserOperationsPropertyChanged);
                            // apply works by 
                            // - first changing a geometry operator stored in current user operations(which triggers an preview update, that should reflect the new state of the geometry operator)
                            // - changing user operations so that the geometry operator will be cloned propr there which will have no effect on the actioni that is being done since the same values are copied
                            // to get a correct preview for that processing we need a update call. This flag 
                            // 1. indecates that we use apply
                            // 2. ensures that we do the update only once since we wind up here two times ( once as result of a user operation, one as result of an internal operation)
                            bDoPreview |= (_bCurrentUserOperationsPropertyChanged || op.IsActive) && !_bApplyWillFollow;
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        foreach (IImageOperator op in e.NewItems)
                        {
                            (op as INotifyPropertyChanged).PropertyChanged += new PropertyChangedEventHandler(OnCurrentUserOperationsPropertyChanged);
                            // A replaced operator needs a render when the new one is active.
                            bDoPreview |= op.IsActive;
                            if (op is IImageOperatorOverlay)
                            {
                                bDoPreview |= ((op as IImageOperatorOverlay).OverlayFlags & ImageOperatorOverlayFlags.WantUncroppedPreviewImage) == ImageOperatorOverlayFlags.WantUncroppedPreviewImage;
                            }
                        }
                        foreach (IImageOperator op in e.OldItems)
                        {
                            (op as INotifyPropertyChanged).PropertyChanged -= new PropertyChangedEventHandler(OnCurrentUserOperationsPropertyChanged);
                        }
                        break;
                    }
            }
            // if wie  cant split the preview, release the "split active" button - no matter what happens
            if (!SplitCommandCanExecute(this))
            {
                NoSplitCommandExecute(this);
            }
            if (bDoPreview)
            {
                TriggerResizeOrRerender(ImageViewerStartPoint.StartAtUserOperations); // this is even true after removing something..        
            }
            OnPropertyChanged("CurrentUserOperations");
            _SplitCommand.OnCanExecuteChanged(); // require do split button requery
            // Clearing this here means the flag only records property edits made since the last
            // change to the list.
            _bCurrentUserOperationsPropertyChanged = false;
        }
        /// <summary>
        /// Operators added to or removed from the returned collection go through
        /// OnCurrentUserOperationsChanged.
        /// </summary>
        public ImageOperations CurrentUserOperations
        {
            get { return _CurrentUserOperations; }
        }

        /// <summary>
        /// Commits op from the edit list to the committed list. The edit flag is read before Remove
        /// clears it. For example, after a crop handle is dragged, the flag is true: Remove starts
        /// no render because _bApplyWillFollow is set, and committing then renders once. An
        /// inactive, unedited operator is only removed, and bModified comes back false.
        /// </summary>
        public void ApplyCurrentUserOperation (IImageOperator op,ref bool bModified)
        {
            if (op == null)
            {
                return;
            }
            bool bLastState = _bCurrentUserOperationsPropertyChanged;
            _bApplyWillFollow = true;
            _CurrentUserOperations.Remove(op);              
            if (op.IsActive || bLastState)
            {
                AddOperatorToUserOperations(op);
            }
            _bApplyWillFollow = false;            
            bModified = bLastState;
            _bCurrentUserOperationsPropertyChanged = false;
        }


        /// <summary>
        /// Chooses where the render starts. For example, the first property change after a list
        /// change starts from the committed operations. Later changes, while a speed-optimized
        /// preview is wanted, start from the current operations and reuse UserImage. The
        /// notification and the flag are set even when rendering is skipped.
        /// </summary>
        void OnCurrentUserOperationsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ImageViewerStartPoint DoPreview = WantOptimizedPreview() && _bCurrentUserOperationsPropertyChanged ? ImageViewerStartPoint.StartAtCurrentUserOperations : ImageViewerStartPoint.StartAtUserOperations; // this is a bit of opimization: if we know that full sized image has changed, ther is no need to want that from source - we just put in the extra effects
            bool b = true;
            if (sender is IImageOperatorOverlay)
            {
                if (((sender as IImageOperatorOverlay).OverlayFlags &
                    ImageOperatorOverlayFlags.DoNotApplyForPreview) != 0)
                {
                    b = false;
                }
            }
            /*
             * do not update the preview if !b:
             * in that case no real effect on the image will be created, so no update is needed.
             */
            if (b)
            {
                TriggerResizeOrRerender(DoPreview);
            }
            OnPropertyChanged("CurrentUserOperationsProperty");
            _bCurrentUserOperationsPropertyChanged = true;
        }
        /// <summary>
        /// True once an operator in the current list has raised PropertyChanged. It is cleared at
        /// the end of every current-list change and by ApplyCurrentUserOperation.
        /// </summary>
        bool _bCurrentUserOperationsPropertyChanged = false;

        private ImageOperations _CurrentUserOperations;
        /// <summary>
        /// True only while ApplyCurrentUserOperation runs, so the Remove it causes does not render
        /// on its own.
        /// </summary>
        bool _bApplyWillFollow = false;
        #endregion //UserOperations

        #region Computing Image from UserOperations
        /// <summary>
        /// Replacing this list changes only where later operators are inserted; operators already
        /// in the list keep their positions.
        /// </summary>
        public ImageOperatorIDList ProcessingOrder { get; set; }

        /// <summary>
        /// Returns false when any operator being edited is an overlay that asks for the uncropped
        /// preview, and true otherwise, including when the list is empty.
        /// </summary>
        private bool WantFinalClipping()
        {
            bool bLastState = true;
            for (int i = 0; i < _CurrentUserOperations.Count; i++)
            {
                if (_CurrentUserOperations[i] is IImageOperatorOverlay && 
                    (( _CurrentUserOperations[i] as IImageOperatorOverlay).OverlayFlags & ImageOperatorOverlayFlags.WantUncroppedPreviewImage) != 0 )
                {
                    // the output has to be unclipped because an image operator overlay wants the final 
                    // preview image before final cropping
                    bLastState = false;
                }
            }
            return bLastState;
        }

        /// <summary>
        /// Returns true when any operator being edited has the OptimzePreviewForSpeed edit flag; an
        /// empty list gives false.
        /// </summary>
        private bool WantOptimizedPreview()
        {
            bool b = false;
            for (int i = 0; i < _CurrentUserOperations.Count; i++)
            {
                if (_CurrentUserOperations[i] is IImageOperatorParameters)
                {
                    if (((_CurrentUserOperations[i] as IImageOperatorParameters).EditFlags &
                        ImageOperatorEditFlags.OptimzePreviewForSpeed) == ImageOperatorEditFlags.OptimzePreviewForSpeed)
                    {
                        b = true;
                    }
                }
            }
            return b;
        }
        /// <summary>
        /// Any operator being edited with the flag counts, whether active or not. Committed
        /// operators count only while IsActive is true.
        /// </summary>
        private bool NoThreading()
        {
            for (int i = 0; i < _CurrentUserOperations.Count; i++)
            {
                if (_CurrentUserOperations[i] is IImageOperatorParameters)
                {
                    if (((_CurrentUserOperations[i] as IImageOperatorParameters).EditFlags &
                        ImageOperatorEditFlags.NoThreading) == ImageOperatorEditFlags.NoThreading)
                    {
                        return true;
                    }
                }
            }
            // if that is not true, go down the list of stored user operations - if one of the active ones wants NoThreading,
            // we also want NoThreading so that we wait until the result is ready and display the new preview at once
            for (int i = 0; i < _UserOperations.Count; i++)
            {
                if (_UserOperations[i].IsActive && _UserOperations[i] is IImageOperatorParameters)
                {
                    if (((_UserOperations[i] as IImageOperatorParameters).EditFlags &
                        ImageOperatorEditFlags.NoThreading) == ImageOperatorEditFlags.NoThreading)
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// calculates panzoom calculator original content rect bases on data userops and sourceimage size
        /// doesnt touch :
        /// pnz.ContentRect
        /// pnz.CanvasSize
        /// pnz.ZoomFactor
        /// pnz.DisplayedContentRect
        /// pnz.ZoomMode
        /// 
        /// </summary>
        private void SetPreviewCalculationStartRect()
        {
            if (_OriginalImage == null || _PnZ == null)
            {
                return;
            }
            Size inputSize = new Size((double)_OriginalImage.PixelWidth, (double)_OriginalImage.PixelHeight);
            GeometricProcessingHelper gp = new GeometricProcessingHelper (_UserOperations, inputSize, WantFinalClipping ());
            Size s = gp.GetResultSize ();
            s.Width = Math.Floor(s.Width);
            s.Height = Math.Floor(s.Height);
            _PnZ.OriginalContentSize = s;
        }

        /// <summary>
        /// The zoom factor captured at the last geometry change; CreatePreviewRequest uses it to
        /// scale speed-optimized previews.
        /// </summary>
        private double _PreviewScaleFactor;
        /// <summary>
        /// Needs a calculator, non-empty canvas and content sizes, and an image. When the content
        /// sticks out of the canvas, the crop is the displayed part of the content scaled by the
        /// zoom. For example, (100,50,400,300) at zoom 2 becomes (200,100,800,600). It then renders
        /// or reuses the full-size image and copies PnZ.ContentRect into both rects.
        /// </summary>
        private void PreviewGeometryChanged()
        {
            if (_PnZ == null
                || _PnZ.CanvasSize.IsEmpty
                || _PnZ.OriginalContentSize.IsEmpty
                || _OriginalImage == null)
            {
                return;
            }
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.PreviewGeometryChanged\n");

            _PreviewScaleFactor = _PnZ.ZoomFactor;

            Rect canvasRect = new Rect(_PnZ.CanvasSize);
            Rect contentRect = _PnZ.ContentRect;
            if (!canvasRect.Contains(contentRect))
            {
                _PreviewCropRect = _PnZ.DisplayedContentRect;
                _PreviewCropRect.Scale(_PreviewScaleFactor, _PreviewScaleFactor);
            }
            else
            {
                // new Rect() is 0,0,0,0, not Rect.Empty; CreatePreviewRequest treats a width of 0
                // as no crop.
                _PreviewCropRect = new Rect();  // means nocrop
            }

            if (_FullSizeDisplayImage == null)
            {
                RenderFullSizeDisplayImage(true);
            }
            else
            {
                _DisplayImage = _FullSizeDisplayImage;
                OnPropertyChanged("DisplayImage");
            }

            // always force rerendering of simulated display image here - because of changed geometry
            _PreviewSizedImage = null;
            if (!_DisplayScreenRect.Equals(PnZ.ContentRect))
            {
                DisplayScreenRect = PnZ.ContentRect;
            }
            if (!_ContentRect.Equals(PnZ.ContentRect))
            {
                ContentRect = PnZ.ContentRect;
            }
        }

        /// <summary>
        /// The scaled intermediate from the last request that started at or before the
        /// preview-scaling stage; it is reset whenever the geometry changes.
        /// </summary>
        private BitmapSource _PreviewSizedImage;
        private BitmapSource _DisplayImage;
        /// <summary>
        /// The unscaled, uncropped render of the whole content rect; null means it is out of date.
        /// PreviewCropRect compares it with _DisplayImage by reference.
        /// </summary>
        private BitmapSource _FullSizeDisplayImage;
        private Rect _DisplayScreenRect = new Rect(0, 0, 0, 0);   // world space coordinates to draw render target to, may be smartasd from imagedetailpresenter when huge image is shown to avoid allocation of immense render size
        /// <summary>
        /// The internal setter raises a notification only when the reference changes.
        /// </summary>
        public BitmapSource DisplayImage
        {
            get
            {
                return _DisplayImage;
            }
            internal set
            {

                if (_DisplayImage != value)
                {
                    _DisplayImage = value;
                    OnPropertyChanged("DisplayImage");
                }
            }
        }

        private DispatcherTimer _FullSizeDisplayImageRenderTimer;
        /// <summary>
        /// Set from PnZ.ContentRect on a geometry change, or from a finished request's non-empty
        /// TargetRect.
        /// </summary>
        public Rect DisplayScreenRect // returns the real geometric size of the image, derived form PnZ - contentrect
        {
            get
            {
                return _DisplayScreenRect;
            }
            internal set
            {
                if (value != _DisplayScreenRect)
                {
                    _DisplayScreenRect = value;
                    OnPropertyChanged("DisplayScreenRect");
                }
            }
        }

        private Rect _ContentRect = new Rect(0, 0, 0, 0);

        /// <summary>
        /// Updated only from PnZ.ContentRect in PreviewGeometryChanged, and notifies only when the
        /// rect differs.
        /// </summary>
        public Rect ContentRect // returns the real geometric size of the image, derived form PnZ - contentrect, but without clipping which may happen through displayrendertarget smarted smartask in imagedetaoilpresenter
        {
            get
            {
                return _ContentRect;
            }
            internal set
            {
                if (value != _ContentRect)
                {
                    _ContentRect = value;
                    OnPropertyChanged("ContentRect");
                }
            }
        }
        #endregion //Computing Image from UserOperations

        #region Split BeforeAfter

        /// <summary>
        /// Guards both reads and writes of the split image; the change notification is raised while
        /// the lock is held.
        /// </summary>
        private object _DisplaySplitImageAccess = new object();
        private BitmapSource _DisplaySplitImage;
        public BitmapSource DisplaySplitImage
        {
            get
            {
                lock (_DisplaySplitImageAccess)
                {
                    return _DisplaySplitImage;
                }
            }
            internal set
            {
                lock (_DisplaySplitImageAccess)
                {
                    if (_DisplaySplitImage != value)
                    {
                        _DisplaySplitImage = value;
                        OnPropertyChanged("DisplaySplitImage");
                    }
                }
            }
        }

        bool  _SplitActive = false;
        /// <summary>
        /// Turning split on renders the before image only if none is cached, and keeps the
        /// command's toggle state the same as this value.
        /// </summary>
        public bool SplitActive
        {
            get
            {
                return _SplitActive;
            }
            set
            {
                if (_SplitActive != value)
                {
                    if (DisplaySplitImage == null && value == true)
                    {
                        RenderBeforeImage();
                    }
                    _SplitActive = value;
                    _SplitCommand.State = value;
                    OnPropertyChanged("SplitActive");
                }
            }
        }

        #endregion //Split BeforeAfter

        #region ImageViewer

        /// <summary>
        /// At most one request runs on the pool thread. A newer waiting request replaces any
        /// earlier one in _NextRequest, and the earlier one is never started.
        /// </summary>
        private ImageViewer _CurrentRequest = null; // IM_request currently processing
        private ImageViewer _NextRequest = null;  // IM_request that have happened while _CurrentRequest was processing
        /// <summary>
        /// Captured when the instance is created, so the model must be constructed on the UI
        /// dispatcher thread.
        /// </summary>
        private Dispatcher _myDispatcher = Dispatcher.CurrentDispatcher;


        /// <summary>
        /// Cancels the running and waiting requests without clearing the fields, so a running
        /// request still finishes through TransformPreviewAsyncPerformed and is then discarded as
        /// cancelled. The before image is rendered synchronously from the committed operations.
        /// </summary>
        private void RenderBeforeImage()
        {
            if (_OriginalImage == null)
            {
                return;
            }
            if (_CurrentRequest != null)
            {
                // if there is a request currently being processed, cancel it as it is outdated
                _CurrentRequest.Cancel = true;
            }
            if (_NextRequest != null)
            {
                // if there is a request currently being processed, cancel it as it is outdated
                _NextRequest.Cancel = true;
            }
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.DoPreview\n");
            ImageViewer rv = CreatePreviewRequest(ImageViewerStartPoint.StartAtUserOperations);
            rv.RenderBeforeImage();
            DisplaySplitImage = rv.ResultImage;
        }

        /// <summary>
        /// The request gets references to the live lists and cached images. Crop, scale and target
        /// are set only for a speed-optimized preview. For example, an 800x600 canvas with content
        /// at (-200,-100,1600,1200) gives a target of (0,0,800,600), and a crop only when its width
        /// is not 0.
        /// </summary>
        private ImageViewer CreatePreviewRequest(ImageViewerStartPoint startpoint)
        {
            ImageViewer rv = new ImageViewer();
            rv.UserOperations = _UserOperations;
            rv.CurrentOperations = _CurrentUserOperations;                        
            rv.Source = _OriginalImage;
            rv.UserImage = _UserImage;
            rv.PreviewImage = _PreviewSizedImage;
            rv.StartPoint = startpoint;

            if (WantOptimizedPreview())
            {
                if (_PreviewCropRect.Width != 0)
                {
                    rv.PreviewCrop = _PreviewCropRect;
                }
                rv.PreviewScale = new ScaleTransform(_PreviewScaleFactor, _PreviewScaleFactor);
                Rect canvasRect = new Rect(_PnZ.CanvasSize);
                Rect contentRect = _PnZ.ContentRect;
                rv.TargetRect = Rect.Intersect(canvasRect, contentRect);
            }
            rv.WantFinalClipping = WantFinalClipping();
            return rv;
        }
        /// <summary>
        /// Cancelled requests change nothing. The comparisons treat lower ImageViewerStartPoint
        /// values as earlier stages, so intermediate images are adopted only from requests that
        /// produced them. The full-size cache is kept only when the request covered the whole
        /// content rect. Clean is called in every case.
        /// </summary>
        private void TransformPreviewPerformed(ImageViewer i)
        {
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.TransformPreviewPerformed\n");
            if (i.Cancel)
            {
                ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.TransformPreviewPerformed request cancelled\n");
            }
            else
            {
                try
                {
                    if ((i.StartPoint <= ImageViewerStartPoint.StartAtUserOperations  && _UserImage != i.UserImage) || _UserImage == null)
                    {
                        _UserImage = i.UserImage;
                        OnPropertyChanged("UserImage");
                    }
                    if (i.StartPoint <= ImageViewerStartPoint.StartAtPreviewScaling )
                    {
                        _PreviewSizedImage = i.PreviewImage;
                    }
                    ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.TransformPreviewPerformed update properties\n");
                    if (
                        !i.TargetRect.IsEmpty )
                    {
                        DisplayScreenRect = i.TargetRect;
                    }
                    DisplayImage = i.ResultImage;
                    _FullSizeDisplayImage = i.TargetRect.IsEmpty || i.TargetRect == _PnZ.ContentRect ? DisplayImage : null;
                    ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.TransformPreviewPerformed properties updated\n");                    
                }
                catch (System.Exception ex)
                {
                    ResDebug.wPrintf(RD.User, RD.Error, "ImagePresenterModel.TransformPreviewPerformed EXCEPTION " + ex.ToString() + "\n");
                }
            }  
            i.Clean();
        }

        /// <summary>
        /// Synchronous counterpart of AddAsyncPreviewRequest. It cancels pending work, renders, and
        /// applies the result on the calling thread.
        /// </summary>
        private void DoPreview(ImageViewerStartPoint startpoint)
        {
            if (_OriginalImage == null)
            {
                return;
            }
            if (_CurrentRequest != null)
            {
                // if there is a request currently being processed, cancel it as it is outdated
                _CurrentRequest.Cancel = true;
            }
            if (_NextRequest != null)
            {
                // if there is a request currently being processed, cancel it as it is outdated
                _NextRequest.Cancel = true;
            }
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.DoPreview\n");
            ImageViewer rv = CreatePreviewRequest(startpoint);
            rv.TransformPreview();
            TransformPreviewPerformed(rv);
        }

        /// <summary>
        /// Renders in the background only when no full-size image is cached.
        /// </summary>
        private void FullSizeDisplayImageRenderTimerCallback(object sender, EventArgs e)
        {
            if (_FullSizeDisplayImage != null)
            {
                return;
            }
            RenderFullSizeDisplayImage(false);
        }

        /// <summary>
        /// Always renders at scale 1, uncropped, into the whole content rect, synchronously. For
        /// immediate display it cancels pending requests and shows the result. In background mode
        /// it gives up while an async request is running and only caches the result.
        /// </summary>
        void RenderFullSizeDisplayImage (bool bForImmediateDisplay)
        {
            if (_OriginalImage == null)
            {
                return;
            }
            ResDebug.wPrintf(RD.User, RD.IPMMessage, "RenderFullSizeDisplayImage\n");
            // process full size image
            if (bForImmediateDisplay)
            {
                // for immediate display: if necessary cancel pending requests
                if (_CurrentRequest != null)
                {
                    // if there is a request currently being processed, cancel it as it is outdated
                    _CurrentRequest.Cancel = true;
                }
                if (_NextRequest != null)
                {
                    // if there is a request currently being processed, cancel it as it is outdated
                    _NextRequest.Cancel = true;
                }
            }
            else
            {
                if (_CurrentRequest != null)
                {
                    // if there is a request currently being processed, wait for it
                    return;
                }
            }
            ImageViewer rv = CreatePreviewRequest(ImageViewerStartPoint.StartAtUserOperations);
            rv.PreviewCrop = new Rect(0, 0, 0, 0); // do no crop
            rv.PreviewScale = new ScaleTransform(1.0, 1.0);  // do no scale
            rv.TargetRect = _PnZ.ContentRect;
            rv.TransformPreview(); // do call synchronuously ! we want to have this full-sized image asap!
            _FullSizeDisplayImage = rv.ResultImage;
           
            if (bForImmediateDisplay)
            {
                TransformPreviewPerformed(rv);
            }
            else
            {
                rv.Clean(); // will put the object into reusable state. does not wipe out the result image. 
            }
            _FullSizeDisplayImageRenderTimer.IsEnabled = false;
        }
        /// <summary>
        /// When nothing is running, the request is started at once on a thread-pool thread through
        /// the delegate's BeginInvoke. Otherwise it becomes the waiting request. If its target is
        /// empty, it takes the target of the request it replaced. For example, it inherits
        /// (0,0,800,600), or stays Rect.Empty when nothing was waiting.
        /// </summary>
        private void AddAsyncPreviewRequest(ImageViewerStartPoint startpoint)
        {
            if (_OriginalImage == null)
            {
                return;
            }
            ImageViewer rv = CreatePreviewRequest(startpoint);
            if (_CurrentRequest == null)
            {
                ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.AddAsyncPreviewRequest: UI thread " +
                                                               System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                                                               " calls TransformPreviewAsync\n");
                // if there is no request processed at the moment, start immediately
                _CurrentRequest = rv;
                AsyncImageViewer asv = TransformPreviewAsync;
                IAsyncResult ar = asv.BeginInvoke(_CurrentRequest, null, null);
            }
            else
            {
                // otherwise, store the request - and cancel it it there is one unserverd request waiting there
                Rect preservedtargetrect = Rect.Empty;
                if (_NextRequest != null)
                {                    
                    preservedtargetrect = _NextRequest.TargetRect;
                }
                _NextRequest = rv;
                if (_NextRequest.TargetRect.IsEmpty)
                {
                    _NextRequest.TargetRect = preservedtargetrect;
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. An exception marks the request cancelled, so the UI side
        /// drops it. Dispatcher.Invoke blocks this thread until the UI handler has finished.
        /// </summary>
        internal void TransformPreviewAsync(ImageViewer i)
        {
            try
            {
                i.TransformPreview();
            }
            catch (Exception ex)
            {
                i.Cancel = true;
                ResDebug.wPrintf(RD.User, RD.Error, "ImagePresenterModel.TransformPreviewAsync EXCEPTION " + ex.ToString() + "\n");
            }

            AsyncImageViewer asv = TransformPreviewAsyncPerformed;

            _myDispatcher.Invoke(DispatcherPriority.Normal, asv, i);
        }
        /// <summary>
        /// Runs on the UI thread. It applies the finished request and promotes the waiting one,
        /// giving it the UserImage and preview image just produced, because those were captured
        /// before they were updated. When nothing is waiting, _CurrentRequest becomes null and the
        /// next request starts immediately.
        /// </summary>
        internal void TransformPreviewAsyncPerformed(ImageViewer i)
        {
            TransformPreviewPerformed(i);
            _CurrentRequest = _NextRequest;
            _NextRequest = null;
            if (_CurrentRequest != null)
            {
                ResDebug.wPrintf(RD.User, RD.IPMMessage, "ImagePresenterModel.TransformPreviewAsyncPerformed: UI thread " +
                                                              System.Threading.Thread.CurrentThread.ManagedThreadId.ToString() +
                                                              " calls TransformPreviewAsync\n");

                _CurrentRequest.UserImage = _UserImage;
                _CurrentRequest.PreviewImage = _PreviewSizedImage;
                AsyncImageViewer asv = TransformPreviewAsync;
                IAsyncResult ar = asv.BeginInvoke(_CurrentRequest, null, null);

            }

        }
        #endregion //ImageViewer
    }

}
