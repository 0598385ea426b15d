/*
 * Bridges a native playback library to a WPF panorama preview. InlayConnector asks the native
 * side, per window handle, for the current media sample and wraps its handle in an InlaySample,
 * whose methods pass that handle to native calls until Release is called. While loaded, PanoInlay
 * polls every 50 ms: it skips a sample whose display tick matches the last one, otherwise copies
 * its pixels into a PanoSample and extracts a 480×270 perspective view into an IopBitmap shown by
 * an Image. Dragging and the mouse wheel change pan, tilt and field of view, which are static and
 * so shared by every PanoInlay.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Input;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{  
    /// <summary>
    /// Wraps one native sample handle and forwards it to the matching native function. The caller
    /// owns the sample and must call Release once; afterwards the stored handle is 0.
    /// </summary>
    public class InlaySample  
    {
        /// <summary>
        /// Values are cast directly from the native integer, so member order fixes the mapping:
        /// BufferTypeInvalid is 0 and BT_BGRx32 is 5.
        /// </summary>
        public enum BufferType
        {
            BufferTypeInvalid,
            BufferTypeMode1,
            BufferTypeMode2,
            BufferTypeMode3,
            BT_BGRA32,
            BT_BGRx32
        };
        /// <summary>
        /// Numbering starts at 1, so a native result of 0 becomes an unnamed JobType value rather
        /// than one of these three.
        /// </summary>
        public enum JobType
        {
            JobTypePlay = 1,
            JobTypeSeek = 2,
            JobTypeShuttle = 3,
        };

        [DllImport("OAPI_strd.dll")]
        static extern int InlayOAPI_IInlayBuffer_GetType(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern int InlayOAPI_IInlayBuffer_GetJobType(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern System.IntPtr InlayOAPI_IInlayBuffer_GetD3DDisplaySurface(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern bool InlayOAPI_IInlayBuffer_ReadBuffer(UInt64 pSample, UInt64 pBuf, int width, int height, int stride);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_Refresh(UInt64 pSample, UInt32 updateHWND, UInt32 updateDX9);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_GetFrame(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_GetWidth(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_GetHeight(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern double InlayOAPI_IInlayBuffer_GetDisplayAspect(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_GetDisplayTickCount(UInt64 pSample);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_IInlayBuffer_Release(UInt64 pSample);

        private UInt64 _sampleID;
        public InlaySample(UInt64 sampleID)
        {
            _sampleID = sampleID;
        }

        /// <summary>
        /// Hides Object.GetType for references typed as InlaySample; getting the runtime Type
        /// requires a cast to object first.
        /// </summary>
        public BufferType GetType()
        {
            return (BufferType)InlayOAPI_IInlayBuffer_GetType(_sampleID);
        }

        public JobType GetJobType()
        {
            return (JobType)InlayOAPI_IInlayBuffer_GetJobType(_sampleID);
        }

        public IntPtr GetD3DDisplaySurface()
        {
            return InlayOAPI_IInlayBuffer_GetD3DDisplaySurface(_sampleID);
        }        

        /// <summary>
        /// Copies pixels into a buffer the caller allocates, described by width, height and stride
        /// in bytes per row. The pointer is passed to native code as a 64-bit integer.
        /// </summary>
        public bool ReadBuffer(IntPtr pBuf, int width, int height, int stride)
        {
            return InlayOAPI_IInlayBuffer_ReadBuffer(_sampleID, (UInt64)pBuf, width, height, stride);
        }

        public bool Refresh(bool displayWin32, bool copyToDX9)
        {
            // Both flags are sent as 1 or 0, and any nonzero native result counts as success.
            return InlayOAPI_IInlayBuffer_Refresh(_sampleID, displayWin32 ? (UInt32)1 : 0, copyToDX9 ? (UInt32)1 : 0) != 0;
        }

        public UInt32 GetFrame()
        {
            return InlayOAPI_IInlayBuffer_GetFrame(_sampleID);
        }

        public UInt32 GetWidth()
        {
            return InlayOAPI_IInlayBuffer_GetWidth(_sampleID);
        }

        public UInt32 GetHeight()
        {
            return InlayOAPI_IInlayBuffer_GetHeight(_sampleID);
        }

        public double GetDisplayAspect()
        {
            return InlayOAPI_IInlayBuffer_GetDisplayAspect(_sampleID);
        }

        public UInt32 GetDisplayTickCount()
        {
            return InlayOAPI_IInlayBuffer_GetDisplayTickCount(_sampleID);
        }

        /// <summary>
        /// The handle is zeroed after the native release, so later calls on this object pass 0; the
        /// native result is returned unchanged.
        /// </summary>
        public UInt32 Release()
        {
            UInt32 rtn = InlayOAPI_IInlayBuffer_Release(_sampleID);
            _sampleID = 0;
            return rtn;
        }
    }

    /// <summary>
    /// Static wrappers keyed by a window handle. Every UInt32 native result is turned into a bool
    /// that is true when nonzero.
    /// </summary>
    public class InlayConnector 
    {
        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_GetCurrentMediaSample(System.IntPtr hWnd, out UInt64 pBuf);

        /// <summary>
        /// A native result of 0 means no sample is available, and null is returned. Otherwise the
        /// caller owns the returned sample and must Release it.
        /// </summary>
        public static InlaySample GetCurrentMediaSample(IntPtr hWnd)
        {       
            UInt64 sample = 0;
            if(InlayOAPI_GetCurrentMediaSample(hWnd, out sample) == 0)
            {
                return null;            
            }       
            return new InlaySample(sample);
        }

        [DllImport("OAPI_strd.dll")]
        static extern double InlayOAPI_GetCurrentFPS(System.IntPtr hWnd);
        public static double GetCurrentFPS(IntPtr hWnd)
        {
            return InlayOAPI_GetCurrentFPS(hWnd);
        }

        [DllImport("OAPI_strd.dll")]
        static extern int InlayOAPI_GetCurrentBufferType(System.IntPtr hWnd);
        public static InlaySample.BufferType GetCurrentBufferType(IntPtr hWnd)
        {
            return (InlaySample.BufferType)InlayOAPI_GetCurrentBufferType(hWnd);
        }

        [DllImport("OAPI_strd.dll")]
        static extern double InlayOAPI_GetCurrentBufferAspect(System.IntPtr hWnd);
        public static double GetCurrentBufferAspect(IntPtr hWnd)
        {
            return InlayOAPI_GetCurrentBufferAspect(hWnd);
        }

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_UpdateHandles(IntPtr oldHWnd, IntPtr newHWnd);

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_ActivateDisplayHWnd(IntPtr hWnd, UInt32 bActivate);
        public static bool SetDisplayHWND(IntPtr hWnd, bool active)
        {
            return InlayOAPI_ActivateDisplayHWnd(hWnd, active ? (UInt32)1 : 0) != 0;
        }

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_ActivateCopyToDX9(IntPtr hWnd, UInt32 bActivate);
        public static bool SetCopyToDX9(IntPtr hWnd, bool active)
        {
            return InlayOAPI_ActivateCopyToDX9(hWnd, active ? (UInt32)1 : 0) != 0;
        }

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_SetDisplayPreviewMode(IntPtr hWnd, UInt32 mode);
        public static bool SetDisplayMode(IntPtr hWnd, PlaybackDisplayMode mode)
        {
            // The enum is sent as its numeric value.
            return InlayOAPI_SetDisplayPreviewMode(hWnd, (UInt32)mode) != 0;
        }

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_UpdateMasterObject(IntPtr hWnd, IntPtr masterHWnd);

        public static bool UpdateHandles(IntPtr oldHWnd, IntPtr newHWnd)
        {
            return InlayOAPI_UpdateHandles(oldHWnd, newHWnd) != 0;
        }

        public static bool UpdateMasterObject(IntPtr hWnd, IntPtr masterHWnd)
        {
            return InlayOAPI_UpdateMasterObject(hWnd, masterHWnd) != 0;
        }

        [DllImport("OAPI_strd.dll")]
        static extern UInt32 InlayOAPI_ClearQueues(IntPtr hWnd);

        public static bool ClearQueues(IntPtr hWnd)
        {
            return InlayOAPI_ClearQueues(hWnd) != 0;
        }
    }

    public class PanoInlay : Grid, INotifyPropertyChanged
    {
        public System.Windows.Controls.Image mWPFImage;

        public AppFramework.WPF.IopBitmap mIopBitmap;

        private Api.IBasePlayerModel mPlayer;

        private PanoSample mSample;

        private System.Windows.Threading.DispatcherTimer mDisplayTimer;

        /// <summary>
        /// These are static, so every PanoInlay reads and writes the same view angles, in degrees.
        /// </summary>
        public static double mPan = 0.0; //-180 ~ 180
        public static double mTilt = 0.0; //-180 ~ 180
        public static double mFov = 120.0; //30 ~ 165

        private bool mPanning = false;

        private bool mZooming = false;

        private System.Windows.Point mPosition;

        private System.Windows.Threading.DispatcherTimer mPanTimer;
        private System.Windows.Threading.DispatcherTimer mZoomTimer;
        private System.Windows.Threading.DispatcherTimer mZoomEndTimer;

        /// <summary>
        /// Starting at MaxValue makes no difference to the first frame: the skip test also requires
        /// a cached PanoSample, so the first sample is always drawn.
        /// </summary>
        private UInt32 mLastSampleDisplayTime = UInt32.MaxValue;

        /// <summary>
        /// The image exists before it is added as a child. Mouse handlers and the display timer are
        /// wired only on Loaded, so nothing polls before the control is in a visual tree.
        /// </summary>
        public PanoInlay(Api.IBasePlayerModel player)
        {
            mPlayer = player;
            this.UseLayoutRounding = true;
            this.SnapsToDevicePixels = true;
            CreateWPFInlay();
            this.Children.Add(mWPFImage);
            this.Loaded += new RoutedEventHandler(PTInlay_Loaded);
            this.Unloaded += new RoutedEventHandler(PTInlay_Unloaded);
        }

        /// <summary>
        /// Handlers are added here and removed in the Unloaded handler, so repeated load and unload
        /// cycles do not stack them. Each load creates a new 50 ms display timer.
        /// </summary>
        private void PTInlay_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.MouseLeftButtonDown += new MouseButtonEventHandler(PanoInlay_MouseLeftButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(PanoInlay_MouseLeftButtonUp);
            this.MouseMove += new MouseEventHandler(PanoInlay_MouseMove);
            this.MouseWheel += new MouseWheelEventHandler(PanoInlay_MouseWheel);
            mDisplayTimer = new System.Windows.Threading.DispatcherTimer();
            mDisplayTimer.Interval = new TimeSpan(0, 0, 0, 0, 50);
            mDisplayTimer.Tick += new EventHandler(mDisplayTimer_Tick);
            mDisplayTimer.Start();
        }

        void mDisplayTimer_Tick(object sender, EventArgs e)
        {
            // Reuses the rendering method as a plain polling step; it ignores both arguments.
            this.CompositionTarget_Rendering(null, null);
        }

        /// <summary>
        /// Releases the cached PanoSample, stops polling and unsubscribes. Removing freshly created
        /// delegates works because delegates with the same target and method compare equal.
        /// </summary>
        private void PTInlay_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (mSample != null)
            {
                mSample.Release();
                mSample = null;
            }
            mDisplayTimer.Stop();
            this.MouseLeftButtonDown -= new MouseButtonEventHandler(PanoInlay_MouseLeftButtonDown);
            this.MouseLeftButtonUp -= new MouseButtonEventHandler(PanoInlay_MouseLeftButtonUp);
            this.MouseMove -= new MouseEventHandler(PanoInlay_MouseMove);
            this.MouseWheel -= new MouseWheelEventHandler(PanoInlay_MouseWheel);
        }

        public FrameworkElement UIElement
        {
            get { return this; }
        }

        public double Fov
        {
            get
            {
                return mFov;
            }
            // Change notification is raised even when Zoom leaves the value unchanged, and no 30
            // to 165 range is applied on this path.
            set
            {
                Zoom(value);
                OnPropertyChanged("Fov");
            }
        }

        /// <summary>
        /// Capturing the mouse on the image keeps move and button-up events arriving while dragging
        /// outside it. A new 40 ms pan timer is created on each press.
        /// </summary>
        private void PanoInlay_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            mPanning = true;
            mWPFImage.CaptureMouse();
            mPosition = System.Windows.Input.Mouse.GetPosition(mWPFImage);
            mPanTimer = new System.Windows.Threading.DispatcherTimer();
            mPanTimer.Interval = new TimeSpan(0, 0, 0, 0, 40);
            mPanTimer.Tick += new EventHandler(mPanTimer_Tick);
            mPanTimer.Start();
        }

        /// <summary>
        /// Redraws only when paused. While playing, each new frame is already extracted with the
        /// current angles; while paused, the display poll skips the unchanged sample, so this timer
        /// re-extracts from the cached PanoSample.
        /// </summary>
        private void mPanTimer_Tick(object sender, EventArgs e)
        {
            if (mPlayer != null && !mPlayer.IsPlaying)
            {
                UpdateView();
            }
        }

        private void PanoInlay_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // mPanTimer exists only once a press on this control has started panning, so a stray
            // button-up returns here.
            if (!mPanning)
            {
                return;
            }
            mPanTimer.Stop();
            mWPFImage.ReleaseMouseCapture();
            mPanning = false;
        }

        private void PanoInlay_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!mPanning)
            {
                return;
            }
            System.Windows.Point newPosition = System.Windows.Input.Mouse.GetPosition(mWPFImage);
            // Each pixel moved turns the view by half a degree. Dragging 10 px right gives dx = 5,
            // lowering mPan by 5; dragging 10 px down gives dy = -5, raising mTilt by 5.
            double dx = (newPosition.X - mPosition.X) * 0.5;
            double dy = (mPosition.Y - newPosition.Y) * 0.5;
            // Moves under 0.1 degree (0.2 px) return without updating mPosition, so slow drags
            // accumulate until they pass the threshold.
            if (Math.Abs(dx) < 0.1 && Math.Abs(dy) < 0.1)
            {
                return;
            }
            mPan -= dx;
            mTilt -= dy;
            // Wraps into -180..180 with one step: mPan 179 with dx = -4 gives 183, which becomes
            // -177.
            if (mPan > 180.0)
            {
                mPan -= 360.0;
            }
            else if (mPan < -180.0)
            {
                mPan += 360.0;
            }
            if (mTilt > 180.0)
            {
                mTilt -= 360.0;
            }
            else if (mTilt < -180.0)
            {
                mTilt += 360.0;
            }
            mPosition = newPosition;
        }

        private void PanoInlay_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The first notch of a zoom session starts a 40 ms redraw timer and a 500 ms end
            // timer. Later notches restart the end timer, so the session ends 500 ms after the
            // last notch.
            if (!mZooming)
            {
                mZoomTimer = new System.Windows.Threading.DispatcherTimer();
                mZoomTimer.Interval = new TimeSpan(0, 0, 0, 0, 40);
                mZoomTimer.Tick += new EventHandler(mZoomTimer_Tick);
                mZoomTimer.Start();
                mZoomEndTimer = new System.Windows.Threading.DispatcherTimer();
                mZoomEndTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                mZoomEndTimer.Tick += new EventHandler(mZoomEndTimer_Tick);
                mZoomEndTimer.Start();
                mZooming = true;
            }
            else
            {
                mZoomEndTimer.Stop();
                mZoomEndTimer.Start();
            }
            // Scrolling up narrows the view: 120 / 1.03 ≈ 116.5, while scrolling down gives 120 ×
            // 1.03 = 123.6. The result is then clamped to 30..165.
            if (e.Delta > 0)
            {
                mFov /= 1.03;
            }
            else
            {
                mFov *= 1.03;
            }
            if (mFov > 165.0)
            {
                mFov = 165.0;
            }
            else if (mFov < 30.0)
            {
                mFov = 30.0;
            }
            OnPropertyChanged("Fov");
        }

        private void mZoomEndTimer_Tick(object sender, EventArgs e)
        {
            mZoomTimer.Stop();
            mZoomEndTimer.Stop();
            mZooming = false;
        }

        private void mZoomTimer_Tick(object sender, EventArgs e)
        {
            if (mPlayer != null && !mPlayer.IsPlaying)
            {
                UpdateView();
            }
        }

        /// <summary>
        /// Redraws from the cached PanoSample with the current angles. Any exception is swallowed,
        /// including the one raised before the first frame when mSample is still null, and the
        /// bitmap is invalidated in every case.
        /// </summary>
        private void UpdateView()
        {
            try
            {
                mSample.SetView(mPan, mTilt, mFov);
                mSample.ExtractView(mIopBitmap.RawData, mIopBitmap.Width, mIopBitmap.Height);
            }
            catch { }
            mIopBitmap.IoBitmap.Invalidate();
        }

        /// <summary>
        /// Returns early when the value is unchanged. Unlike the wheel handler, it applies no range
        /// clamp.
        /// </summary>
        public void Zoom(double fov)
        {
            if (mFov == fov)
            {
                return;
            }
            mFov = fov;
            if (mPlayer != null && !mPlayer.IsPlaying)
            {
                UpdateView();
            }
        }

        private void CreateWPFInlay()
        {
            mWPFImage = new System.Windows.Controls.Image();
            mWPFImage.SnapsToDevicePixels = true;
            mWPFImage.UseLayoutRounding = true;
            mWPFImage.Stretch = Stretch.Uniform;
            InitIopBitmap();
        }

        /// <summary>
        /// Any previous bitmap is disposed first. The output is always 480×270, whatever the source
        /// size, and the image stretches it uniformly.
        /// </summary>
        private void InitIopBitmap()
        {
            if (mIopBitmap != null)
            {
                mIopBitmap.Dispose();
            }
            mIopBitmap = new AppFramework.WPF.IopBitmap(480, 270, false);
            mWPFImage.Source = mIopBitmap.IoBitmap;
        }

        /// <summary>
        /// Runs on each display tick. It needs a player for its window handle, fetches the current
        /// native sample and skips a sample it has already drawn. Otherwise it draws the sample,
        /// ends any pending seek, remembers the tick, and releases the native sample on both paths.
        /// </summary>
        public void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            IntPtr hWnd;
            if (mPlayer != null)
            {
                hWnd = mPlayer.hWnd;
            }
            else
            {
                return;
            }
            InlaySample sample = InlayConnector.GetCurrentMediaSample(hWnd);
            if (sample == null)
            {
                return;
            }
            UInt32 sampleDisplayTime = sample.GetDisplayTickCount();

            // Same display tick and a PanoSample already cached means this frame is on screen, so
            // only the native sample is released.
            if (mSample != null && mLastSampleDisplayTime == sampleDisplayTime)
            {
                //same sample
                sample.Release();
                return;
            }
            UpdateIopBitmap(sample);

            BasePlayerModel bpm;
            // When a new frame arrives after a seek, the player's IsSeeking flag is cleared.
            if (mPlayer != null && (bpm = mPlayer as BasePlayerModel) != null && bpm.Player != null &&
                bpm.Player.IsSeeking)
            {
                bpm.Player.IsSeeking = false;
            }

            mLastSampleDisplayTime = sampleDisplayTime;
            sample.Release();
            sample = null;
        }

        /// <summary>
        /// Creates the PanoSample on first use and recreates it when the source width or height
        /// changes, releasing the old one. It then applies the current angles and renders. The
        /// result is always true, even when reading or extracting fails and the exception is
        /// swallowed.
        /// </summary>
        public bool UpdateIopBitmap(InlaySample sample)
        {
            UInt32 width = sample.GetWidth();
            UInt32 height = sample.GetHeight();
            if (mSample == null)
            {
                mSample = new PanoSample((int)width, (int)height);
            }
            else
                if (mSample.Width != width || mSample.Height != height)
            {
                mSample.Release();
                mSample = new PanoSample((int)width, (int)height);
            }

            mSample.SetView(mPan, mTilt, mFov);

            try
            {
                IntPtr buf = mSample.GetBuffer();
                // Native pixels are read using the PanoSample's own stride, then the perspective
                // view is extracted into the 480×270 bitmap.
                sample.ReadBuffer(buf, mSample.Width, mSample.Height, mSample.Stride);
                mSample.ExtractView(mIopBitmap.RawData, mIopBitmap.Width, mIopBitmap.Height);
            }
            catch { }
            mIopBitmap.IoBitmap.Invalidate();

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged when any handler is attached; Fov is the only name raised in this
        /// class.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
