/*
 * Shows a live preview of a seamless transition between a clip and its neighbour on the track. The
 * constructor starts a worker thread that polls _renderRequireList, and a "ForceRender" model
 * change queues a request through the throttled AddRenderRequest. Each request runs
 * RebuildImageSource. It reads the sequence and grabs one frame of each clip on the UI dispatcher,
 * blends them in the native GraphCalculate transform off the UI thread, then returns to the
 * dispatcher to publish the result as ImageSource. The worker holds _renderLock for its whole
 * life, and _dataLock guards the output buffer between the native write and the bitmap copy.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.FloatWindow;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.ComponentModel;
using Braveren.RenroTia.ElromexTools;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// SeamlessTransitionView 无缝转换编辑器
    /// </summary>
    public class SeamlessTransitionView : Braveren.AppFramework.WPF.View, IGenericPreviewView
    {
        public SeamlessTransitionView()
        {
            // A new Thread is a foreground thread by default, so this worker keeps running until
            // Shutdown sets _exitRender.
            _renderThread = new Thread(new ThreadStart(RenderThreadProcess));
            _renderThread.Start();
        }
        #region function
        private void RenderThreadProcess()
        {
            // _renderLock is released only when the loop ends, which is how Shutdown learns that
            // the worker has stopped.
            lock (_renderLock)
            {
                while (!_exitRender)
                {
                    lock (_renderRequireList)
                    {
                        // The 10 ms idle sleep happens while the list lock is still held, so
                        // AddRenderRequest may wait up to that long.
                        if (_renderRequireList.Count == 0)
                        {
                            Thread.Sleep(10);
                            continue;
                        }
                        else
                        {
                            // Clearing every entry at once folds any number of pending requests
                            // into a single rebuild.
                            _renderRequireList.Clear();
                        }
                    }

                    // Runs outside the list lock, so requests queued during a rebuild lead to
                    // exactly one follow-up pass.
                    RebuildImageSource();
                    Thread.Sleep(10);
                }
            }
        }
        /// <summary>
        /// The flag is set before waiting on _renderLock. Reversing the order would block forever,
        /// because the loop releases the lock only after it sees the flag. While waiting, the
        /// dispatcher is pumped so that a rebuild waiting on this thread can finish.
        /// </summary>
        public override void Shutdown()
        {
            _exitRender = true;
            while (!Monitor.TryEnter(_renderLock))
            {
                _userControl.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            }
            try
            {
                // base.Shutdown runs with _renderLock held, which means the worker has already
                // left its loop and cannot start another rebuild.
                base.Shutdown();
            }
            finally
            {
                Monitor.Exit(_renderLock);
            }
        }
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // Position and size changes of either point only refresh the control's drag area; in
            // this switch only "ForceRender" queues a preview rebuild.
            switch (e.PropertyName)
            {
                case "AXPos": case "AYPos": case "ASize":
                case "BXPos": case "BYPos": case "BSize":
                    _userControl.RefreshUnDragArea();
                    break;
                case "IsDualMode":
                    // IsDualModeButtonVisible is computed from IsDualMode, so its bindings must be
                    // told to read it again.
                    OnPropertyChanged("IsDualModeButtonVisible");
                    break;
                case "ForceRender":
                    AddRenderRequest();
                    break;
            }
        }
        private BitmapSource GetClipImage(IBaseClip clip, MTime pos, uint width, uint height)
        {
            // A position at or past the clip's end (ClipIn + ClipDuration) is moved back one frame
            // so that the grab hits the last frame. If the video info is unavailable, the position
            // is left as it is. For example, with an end of 10.0 and a frame length of 0.04, a pos
            // of 10.0 becomes 9.96.
            if (pos >= clip.ClipIn + clip.ClipDuration)
            {
                IResolution res = clip.As<IResolution>();
                if (res != null)
                {
                    VideoSourceInfo videoSourceInfo;
                    if (res.GetVideoSourceInfo(0.0, out videoSourceInfo))
                        pos -= videoSourceInfo.VideoFormat.FrameLength;
                }
            }

            IImageSource imgSource = clip.As<IImageSource>();
            if (imgSource != null)
            {
                ImageParameters param = new ImageParameters();
                param.Position = pos;
                param.Width = width;
                param.Height = height;
                param.GrabOptions = GrabOptions.DecodeIndependentFrames;
                // Frames are decoded at exactly width x height and stretched rather than
                // letterboxed, so they fill the sequence-size buffers in RebuildImageSource.
                param.DontKeepAspect = true;
                var evt = new Util.DelayLoadedMrThumbnail();
                var request = imgSource.GetImage(evt, param, ThumbnailRequestOptions.Cache, null);
                // Only a request that the cache finishes at once yields a bitmap; any other state
                // returns null, and the caller substitutes a black frame.
                if (request.State == CacheRequestState.Finished)
                {
                    return evt.BitmapSource;
                }
            }
            return null;
        }
        /// <summary>
        /// Single-entry cache keyed on clip id, position and size; the UInt32.MaxValue starting
        /// sizes make the first call miss. A null result is fetched again on the next call because
        /// of the null check.
        /// </summary>
        private BitmapSource GetCurClipImage(IBaseClip clip, MTime pos, uint width, uint height)
        {
            if (clip == null)
                return null;
            if (_lastClipImage != null && clip.ObjectId == _lastClipId && _lastClipPos == pos
                && _lastClipWidth == width && _lastClipHeight == height)
            {
                return _lastClipImage;
            }
            _lastClipId = clip.ObjectId;
            _lastClipPos = pos;
            _lastClipWidth = width;
            _lastClipHeight = height;
            _lastClipImage = GetClipImage(clip, pos, width, height);
            return _lastClipImage;
        }
        /// <summary>
        /// Same scheme as GetCurClipImage but with its own fields, so switching between the current
        /// clip and its neighbour never evicts the other's frame.
        /// </summary>
        private BitmapSource GetdifClipImage(IBaseClip clip, MTime pos, uint width, uint height)
        {
            if (clip == null)
                return null;
            if (_lastdifClipImage != null && clip.ObjectId == _lastdifClipId && _lastdifClipPos == pos
                && _lastdifClipWidth == width && _lastdifClipHeight == height)
            {
                return _lastdifClipImage;
            }
            _lastdifClipId = clip.ObjectId;
            _lastdifClipPos = pos;
            _lastdifClipWidth = width;
            _lastdifClipHeight = height;
            _lastdifClipImage = GetClipImage(clip, pos, width, height);
            return _lastdifClipImage;
        }
        /// <summary>
        /// All-zero Bgra32 pixels give a fully transparent black image, and the cached image is
        /// reused while its size matches. For example, 1920 x 1080 needs 8,294,400 bytes with a
        /// stride of 7,680.
        /// </summary>
        private BitmapSource GetBlackImage(uint width, uint height)
        {
            if (_blackImage != null && _blackImage.Width == width && _blackImage.Height == height)
            {
                return _blackImage;
            }

            uint nPixelNum = width * height * 4;
            byte[] pBlackData = new byte[nPixelNum];

            _blackImage = BitmapSource.Create(Convert.ToInt32(width), Convert.ToInt32(height), 96, 96,
                System.Windows.Media.PixelFormats.Bgra32, null, pBlackData, Convert.ToInt32(width * 4));
            return _blackImage;
        }
        /// <summary>
        /// 添加到渲染请求
        /// </summary>
        private void AddRenderRequest()
        {
            // A request that arrives within 100 ms of the last accepted one is dropped, and
            // _lastAdd does not move; calls at 0, 50 and 120 ms queue only at 0 and 120.
            if ((DateTime.Now - _lastAdd).TotalMilliseconds > 100)
            {
                lock (_renderRequireList)
                {
                    _renderRequireList.Add(new Object());
                }
                _lastAdd = DateTime.Now;
            }
        }
        /// <summary>
        /// 刷新Image
        /// </summary>
        public void RebuildImageSource()
        {
            // Runs on the render worker, never on the UI thread.
            IDesktop desk = PublicInterface.Get<IDesktop>();
            if (desk == null || desk.IsDesktopClosing)
                return;
            var model = Model as SeamlessTransitionModel;

            // A missing document, a missing target or PauseRender skips the rebuild and leaves the
            // previous ImageSource in place.
            if (model.Document == null || model.TargetID == null || model.PauseRender)
            {
                return;
            }
            int strite = 0;
            bool success = false;
            // Invoke blocks the worker until this block has finished on the UI thread; success and
            // strite are written inside it for the steps after it.
            _userControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (model.Document == null)
                {
                    return;
                }
                var seq = SequenceHelper.GetSequence(model.Document);
                var Track = seq == null ? null : seq.GetTrack(model.TrackIndex);
                var clip = Track == null ? null : Track.GetClip(model.ClipIndex);

                if (seq == null || Track == null)
                    return;
                // The partner clip is the one before for a transition in, and the one after for a
                // transition out.
                var clipIndex = model.IsTransitionIn ? model.ClipIndex - 1u : model.ClipIndex + 1u;
                var difClip = Track.GetClip(clipIndex);
                MTime pos = 0;
                MTime difpos = 0;
                BitmapSource image = null;
                BitmapSource difImage = null;
                bool isG = true;
                double transitionIn = 0;
                double transitionOut = 0;
                double transitionDuration = 0;
                bool isDifference = false;
                if (model.IsTransitionIn)
                {
                    if (!Track.GetClipTransitionIn(model.ClipIndex, ref transitionIn, ref transitionOut, ref transitionDuration, ref isDifference))
                        return;
                    // Mark is the clip's mark-in minus its overlap, and pos falls at the middle of
                    // the transition. For example, mark-in 10, overlap 1, transitionIn 0 and
                    // duration 2 give pos = 0 + 1 + 9 = 10.
                    MTime Overlap = Track.GetOverlapIn(model.ClipIndex);
                    MTime Mark = Track.GetMarkIn(model.ClipIndex) - Overlap;
                    MTime pointA = Track.GetClipTime(model.ClipIndex, 0);
                    pos = (MTime)(transitionIn + transitionDuration / 2) + Mark;
                    if (difClip != null)
                    {
                        MTime pointB = Track.GetClipTime(clipIndex, 1);
                        // The partner's frame is used only when the previous clip ends exactly
                        // where this one starts. difpos is then the partner's mark-in plus its
                        // length, shifted by transitionIn minus half the duration.
                        if (pointA == pointB)
                        {
                            isG = false;
                            pointA = Track.GetClipTime(clipIndex, 0);
                            Mark = Track.GetMarkIn(clipIndex);
                            difpos = (MTime)(transitionIn - transitionDuration / 2) + Mark + pointB - pointA;
                            // A zero shift lands exactly on the partner's end, so one sequence
                            // frame is subtracted; transitionIn 1 with duration 2 gives such a
                            // zero shift.
                            if (difpos == pointB - pointA)
                            {
                                double OneFrame = 0;
                                IResolution resQueryTrans = seq.As<IResolution>();
                                VideoSourceInfo vi;
                                if (resQueryTrans.GetVideoSourceInfo(0, out vi))
                                {
                                    OneFrame = vi.VideoFormat.FrameLength;
                                }
                                difpos -= (MTime)OneFrame;
                            }
                        }
                    }
                }
                else
                {
                    if (!Track.GetClipTransitionOut(model.ClipIndex, ref transitionIn, ref transitionOut, ref transitionDuration, ref isDifference))
                        return;
                    MTime Overlap = Track.GetOverlapIn(model.ClipIndex);
                    MTime pointA = Track.GetClipTime(model.ClipIndex, 0);
                    MTime pointB = Track.GetClipTime(model.ClipIndex, 1);
                    MTime Mark = Track.GetMarkIn(model.ClipIndex) - Overlap;
                    // For a transition out, pos is the clip's mark minus its overlap plus its
                    // length, moved by transitionIn minus half the duration.
                    pos = Mark + pointB - pointA + (MTime)transitionIn - (MTime)(transitionDuration / 2);
                    if (difClip != null)
                    {
                        pointA = Track.GetClipTime(clipIndex, 0);
                        // The next clip must start exactly at this clip's end (pointB); its frame
                        // is taken at its mark-in plus transitionIn plus half the duration.
                        if (pointA == pointB)
                        {
                            isG = false;
                            Mark = Track.GetMarkIn(clipIndex);
                            difpos = Mark + (MTime)transitionIn + (MTime)(transitionDuration / 2);
                        }
                    }
                }
                image = GetCurClipImage(clip, pos, Convert.ToUInt32(model.SequenceWidth), Convert.ToUInt32(model.SequenceHeight));
                // With no abutting partner (isG still true) the second input is black, and a
                // failed grab for either clip also falls back to black.
                if (difClip != null && !isG)
                {
                    difImage = GetdifClipImage(difClip, difpos, Convert.ToUInt32(model.SequenceWidth), Convert.ToUInt32(model.SequenceHeight));
                }
                else
                {
                    difImage = GetBlackImage(Convert.ToUInt32(model.SequenceWidth), Convert.ToUInt32(model.SequenceHeight));
                }

                if (image == null)
                    image = GetBlackImage(Convert.ToUInt32(model.SequenceWidth), Convert.ToUInt32(model.SequenceHeight));
                if (difImage == null)
                    difImage = GetBlackImage(Convert.ToUInt32(model.SequenceWidth), Convert.ToUInt32(model.SequenceHeight));

                int nDataLength = Convert.ToInt32(model.SequenceWidth * model.SequenceHeight * 4);

                // The three buffers are reallocated together only when the sequence size changes.
                // _outData is swapped under _dataLock because the final dispatcher block reads it
                // under that lock.
                if (_firstData == null || _firstData.Length != nDataLength)
                {
                    _firstData = new byte[nDataLength];
                    _secondData = new byte[nDataLength];
                    lock (_dataLock)
                    {
                        _outData = new byte[nDataLength];
                    }
                }

                strite = Convert.ToInt32(model.SequenceWidth * 4);
                // This order keeps _firstData as the earlier clip in time: the partner for a
                // transition in, and the current clip for a transition out.
                if (model.IsTransitionIn)
                {
                    difImage.CopyPixels(_firstData, strite, 0);
                    image.CopyPixels(_secondData, strite, 0);
                }
                else
                {
                    image.CopyPixels(_firstData, strite, 0);
                    difImage.CopyPixels(_secondData, strite, 0);
                }
                success = true;
            }));
            if (!success)
                return;
            // The blend runs on the worker while it holds _dataLock, so the UI block below never
            // reads _outData during the native write.
            lock (_dataLock)
            {
                try
                {
                    // Model positions and sizes are percentages divided by 100, so an AXPos of 50
                    // is passed as 0.5f.
                    GraphCalculate_SeamlessTransition_Transform(Convert.ToInt32(model.SequenceWidth), Convert.ToInt32(model.SequenceHeight),
                        24, _firstData, _secondData, Convert.ToSingle(model.AXPos / 100.0), Convert.ToSingle(model.AYPos / 100.0), Convert.ToSingle(model.ASize / 100.0),
                        Convert.ToSingle(model.BXPos / 100.0), Convert.ToSingle(model.BYPos / 100.0), Convert.ToSingle(model.BSize / 100.0),
                        0.333f, 0.666f, 0, model.SeamlessType, model.RotateDirection, Convert.ToInt32(model.EdgeSoftness),
                        1, _outData);
                }
                catch (SEHException)
                {
                    // An SEHException from the native call ends this rebuild and leaves the
                    // previous ImageSource unchanged.
                    return;
                }
            }
            // Back on the UI thread, the bitmap is built from _outData, and "ImageSource" is
            // raised so bindings reload it; a document closed in the meantime skips this step.
            _userControl.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (model.Document == null)
                {
                    return;
                }
                lock (_dataLock)
                {
                    _imageSource = BitmapSource.Create(Convert.ToInt32(model.SequenceWidth), Convert.ToInt32(model.SequenceHeight), 96, 96
                            , System.Windows.Media.PixelFormats.Bgra32, null, _outData, strite);
                }

                OnPropertyChanged("ImageSource");
            }));
        }
        #endregion

        #region property

        /// <summary>
        /// One control instance serves the view for its whole life, and its Dispatcher carries all
        /// UI work done by the worker.
        /// </summary>
        private SeamlessTransitionControl _userControl = new SeamlessTransitionControl();  
        private System.Windows.Media.ImageSource _imageSource;

        private double _tabPanelHeight = 36;

        Thread _renderThread;

        bool _exitRender = false;

        Object _renderLock = new Object();

        /// <summary>
        /// Serves only as a count of pending rebuilds; its entries carry no data.
        /// </summary>
        System.Collections.Generic.List<Object> _renderRequireList = new List<Object>();

        MTime _lastClipPos = 0;
        uint _lastClipWidth = UInt32.MaxValue;
        uint _lastClipHeight = UInt32.MaxValue;
        BitmapSource _lastClipImage;
        ID _lastClipId;

        MTime _lastdifClipPos = 0;
        uint _lastdifClipWidth = UInt32.MaxValue;
        uint _lastdifClipHeight = UInt32.MaxValue;
        BitmapSource _lastdifClipImage;
        ID _lastdifClipId;

        private BitmapSource _blackImage;

        private DateTime _lastAdd = DateTime.Now;

        /// <summary>
        /// Guards _outData between the native write and BitmapSource.Create.
        /// </summary>
        private Object _dataLock = new Object();
        byte[] _firstData;
        byte[] _secondData;
        byte[] _outData;

        [DllImport("GraphCalculate.dll", EntryPoint = "GraphCalculate_SeamlessTransition_Transform", CharSet = CharSet.Unicode)]
        public static extern void GraphCalculate_SeamlessTransition_Transform(int nWidth, int nHeight, int nType, [MarshalAs(UnmanagedType.LPArray)] byte[] pSrcData, [MarshalAs(UnmanagedType.LPArray)] byte[] pDstData,
                                float srcCenterX, float srcCenterY, float srcScale, float dstCenterX, float dstCenterY, float dstScale,
                                float srcDuration, float transitionDuration, float curTime, int transitionMode, int rotationMode, int edgeSoftness,
                                int mode, [MarshalAs(UnmanagedType.LPArray)] byte[] pOutData);

        public override Braveren.AppFramework.WPF.IModel Model
        {
            get
            {
                return base.Model;
            }
            set
            {
                // The UI dispatcher is handed to the model before base.Model is set, and the
                // control's DataContext becomes this view rather than the model.
                var movieModel = value as SeamlessTransitionModel;
                if (movieModel != null)
                {
                    movieModel.UIDispatcher = _userControl.Dispatcher;
                }
                base.Model = value;
                _userControl.DataContext = this;
            }
        }

        /// <summary>
        /// 视图名称
        /// </summary>
        public override string ViewName
        {
            get { return "SeamlessTransitionView"; }
        }

        /// <summary>
        /// 控件
        /// </summary>
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override bool IsFloat
        {
            get
            {
                return base.IsFloat;
            }
            set
            {
                // The undock window opens only on a change to true; setting the property to false
                // just updates the flag and raises the notifications.
                if (_isFloatMode != value)
                {
                    this.OnPropertyChanging("IsFloat");

                    _isFloatMode = value;
                    if (_isFloatMode)
                    {
                        Util.FloatWindow.FloatWindow.OpenUndockWindow(this, null);
                    }

                    this.OnPropertyChanged("IsFloat");
                }
            }
        }

        public override string FloatTitle
        {
            get
            {
                return Braveren.AppFramework.WPF.StringTranslator.GetString("MNS.MovieEditor.Preview.SeamlessTransitionEditor.TabDisplayName");
            }
            // The setter ignores the value, since the title always comes from the translated
            // string resource.
            set
            {
            }
        }
        public bool IsSourceSelected
        {
            get
            {
                return false;
            }
        }
        protected IGenericPreviewModel GenericPreviewModel
        {
            get { return this.Model as IGenericPreviewModel; }
        }
        /// <summary>
        /// DualModeButtonVisible
        /// </summary>
        public bool IsDualModeButtonVisible
        {
            get
            {
                // add for DualMode featureControl
                IFeatureService shareModeFeatureService = this.GenericPreviewModel as IFeatureService;
                // Hidden when the model is not an IFeatureService or the DualMode feature is
                // disabled; otherwise shown only while dual mode is off.
                if (shareModeFeatureService == null || !shareModeFeatureService.IsFeatureEnabled[PixieFeatureenum.DualMode.ToString()])
                    return false;

                return !this.GenericPreviewModel.IsDualMode;
            }
            set
            {
                // The setter ignores the value and only makes bindings read the getter again.
                OnPropertyChanged("IsDualModeButtonVisible");
            }
        }
        /// <summary>
        /// 渲染复合动画的图片
        /// </summary>
        public System.Windows.Media.ImageSource ImageSource
        {
            get
            {
                return _imageSource;
            }
        }
        public double TabPanelHeight
        {
            get
            {
                return _tabPanelHeight;
            }
            set
            {
                // The field changes only when the value differs, but the notification is raised on
                // every set.
                if (_tabPanelHeight != value)
                { _tabPanelHeight = value; }
                OnPropertyChanged("TabPanelHeight");
            }
        }
        #endregion
    }
}
