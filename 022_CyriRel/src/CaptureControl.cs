using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace CyriRel
{
    /// <summary>	Control for the capture. </summary>
    public partial class CaptureControl : IDisposable
    {
        /// <summary>
        /// E_FAIL HRESULT. A negative value means failure, which is why results are tested with hr
        /// &gt;= 0.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// Component id passed with every DebugLog.Trace call from this class.
        /// </summary>
        private const uint TraceComponent = 902;
        private const uint TraceError = 0;
        private const uint TraceWarning = 1;
        private const uint TraceInfo = 2;

        /// <summary>
        /// Operation codes given to the native Prepare. StartCapture and the frame-count overload
        /// use OperationCapture; only the start/stop-frame overload uses OperationCaptureDuration.
        /// </summary>
        private const uint OperationPreview = 0;
        private const uint OperationCapture = 1;
        private const uint OperationCaptureDuration = 2;

        /// <summary>
        /// Native event ids handled by OnEvent. Any other id is logged as a warning and ignored.
        /// </summary>
        private const uint EventAspectRatioChanged = 1;
        private const uint EventFramerateChanged = 5;
        private const uint EventStoppedOnSignalEnds = 6;
        private const uint EventCapturingFinished = 8;
        private const uint EventCaptureDurationFinished = 9;

        /// <summary>
        /// Owned native object, released in ReleaseCaptureControl. Most members call into it
        /// without a null check, so they must not be used after Dispose.
        /// </summary>
        private unsafe CaptureControlWrp* _captureControl;
        private Dispatcher _dispatcher;
        private VideoControl _videoControl;
        private AudioControl _audioControl;
        private DeviceControl _deviceControl;
        private PreviewControl _previewControl;
        private SceneDetector _sceneDetector;
        private bool _isCapturing;
        private bool _isStopOnSignalEnds;
        private int _aspectRatio;

        public event EventHandler AspectRatioChanged;

        protected void	raise_AspectRatioChanged(object sender, EventArgs e)
        {
            EventHandler handler = AspectRatioChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler VideoStandardChanged;

        protected void	raise_VideoStandardChanged(object sender, EventArgs e)
        {
            EventHandler handler = VideoStandardChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler FramesDropped;

        protected void	raise_FramesDropped(object sender, EventArgs e)
        {
            EventHandler handler = FramesDropped;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler FramerateChanged;

        protected void	raise_FramerateChanged(object sender, EventArgs e)
        {
            EventHandler handler = FramerateChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler CaptureFormatChanged;

        protected void	raise_CaptureFormatChanged(object sender, EventArgs e)
        {
            EventHandler handler = CaptureFormatChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler CapturingStopped;

        protected void	raise_CapturingStopped(object sender, EventArgs e)
        {
            EventHandler handler = CapturingStopped;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Hands the native notification pointer to the driver. GC.KeepAlive keeps this object, and
        /// therefore _captureControl, alive until the native call returns.
        /// </summary>
        public unsafe void RegisterVmr9AllocatorNotificationCallback(Vmr9AllocatorNotification pCallback)
        {
            IVmr9AllocatorNotification* notificationWpr;
            notificationWpr = (IVmr9AllocatorNotification*)pCallback.NotificationWpr;
            NativeMethods.CaptureControlWrp_RegisterVmr9AllocatorNotificationCallback_Adapter(this._captureControl, notificationWpr);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Must be given the same callback object that was registered, so the same native pointer
        /// is removed.
        /// </summary>
        public unsafe void UnregisterVmr9AllocatorNotificationCallback(Vmr9AllocatorNotification pCallback)
        {
            IVmr9AllocatorNotification* notificationWpr;
            notificationWpr = (IVmr9AllocatorNotification*)pCallback.NotificationWpr;
            NativeMethods.CaptureControlWrp_UnregisterVmr9AllocatorNotificationCallback_Adapter(this._captureControl, notificationWpr);
            GC.KeepAlive(this);
        }

        public unsafe void ResetVmr9AllocatorSurface()
        {
            NativeMethods.CaptureControlWrp_ResetVmr9AllocatorSurface_Adapter(this._captureControl);
            GC.KeepAlive(this);
        }

        /// <summary>	Gets the profile enumerator. </summary>
        /// <returns>	The profile enumerator. </returns>
        public unsafe ProfileEnumerator GetProfileEnumerator()
        {
            return new ProfileEnumerator(this._captureControl);
        }

        /// <summary>   prep.</summary>
        private unsafe int Prepare(uint operation)
        {
            int result;
            AccessViolationException exception = null;
            result = E_FAIL;
            try
            {
                result = NativeMethods.CaptureControlWrp_Prepare_Adapter(_captureControl, operation);
            }
            catch (AccessViolationException ex)
            {
                exception = ex;
                Trace(TraceError, exception.Message);
                result = E_FAIL;
            }
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Clears the pointer after freeing it, so a second Dispose does not free it twice.
        /// </summary>
        private unsafe void ReleaseCaptureControl()
        {
            CaptureControlWrp* captureControl = _captureControl;
            if (captureControl != null)
            {
                NativeMethods.CaptureControlWrp_Free_Adapter(captureControl, 1u);
                _captureControl = null;
            }
            Trace(TraceInfo, "CaptureControl disposed.\n");
            GC.KeepAlive(this);
        }

        public int AspectRatio
        {
            // Reading this property can raise AspectRatioChanged when the driver value differs
            // from the cached one. A getter called inside a handler sees no change and does not
            // recurse.
            get
            {
                int result = GetParameter(NativeMethods.PRMID_AspectRatio);
                if (result != _aspectRatio)
                {
                    _aspectRatio = result;
                    OnAspectRatioChanged();
                }
                return _aspectRatio;
            }
            set
            {
                // The driver is always updated, but the event fires only if the cached value
                // changes. SetAspectRatio skips both the cache and the event.
                SetParameter(NativeMethods.PRMID_AspectRatio, value);
                if (_aspectRatio != value)
                {
                    _aspectRatio = value;
                    OnAspectRatioChanged();
                }
            }
        }

        /// <summary>   Audio bitrate.</summary>
        /// <value> The audio bitrate.</value>
        public int AudioBitrate
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_AudioBitrate);
            }
        }

        /// <summary>   Audio encoding format.</summary>
        /// <value> The audio encoding format.</value>
        public int AudioEncodingFormat
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_AudioEncodingFormat);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_AudioEncodingFormat, value);
            }
        }

        /// <summary>   Audio encoding formats.</summary>
        /// <value> The audio encoding formats.</value>
        public int[] AudioEncodingFormats
        {
            get
            {
                return GetParameters(NativeMethods.PRMID_AudioEncodingFormat);
            }
        }

        /// <summary>   Capture format.</summary>
        /// <value> The capture format.</value>
        public int CaptureFormat
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_CaptureFormat);
            }
            set
            {
                // Reads the current format first, so setting the same value neither touches the
                // driver nor raises CaptureFormatChanged.
                if (value != GetParameter(NativeMethods.PRMID_CaptureFormat))
                {
                    SetParameter(NativeMethods.PRMID_CaptureFormat, value);
                    raise_CaptureFormatChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>   Capture mode.</summary>
        /// <value> The capture mode.</value>
        public int CaptureMode
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_CaptureMode);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_CaptureMode, value);
            }
        }

        /// <summary>   Gets the capture formats.</summary>
        /// <value> The capture formats.</value>
        public int[] CaptureFormats
        {
            get
            {
                return GetParameters(NativeMethods.PRMID_CaptureFormat);
            }
        }

        /// <summary>   Gets or sets the size of the capture.</summary>
        /// <value> The size of the capture.</value>
        public Size CaptureSize
        {
            get
            {
                Size size = GetCaptureSize();
                return size;
            }
            set
            {
                SetCaptureSize(value);
            }
        }

        public int Framerate
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_Framerate);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_Framerate, value);
            }
        }

        /// <summary>   Mux format.</summary>
        /// <value> The mux format.</value>
        public int MuxFormat
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_MuxFormat);
            }
        }

        /// <summary>   Scene detection interval.</summary>
        /// <value> The scene detection interval.</value>
        public int SceneDetectionInterval
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_SceneDetectInterval);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_SceneDetectInterval, value);
            }
        }

        /// <summary>   Scene detection method.</summary>
        /// <value> The scene detection method.</value>
        public int SceneDetectionMethod
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_SceneDetectMethod);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_SceneDetectMethod, value);
            }
        }

        /// <summary>   Scene detection methods.</summary>
        /// <value> The scene detection methods.</value>
        public int[] SceneDetectionMethods
        {
            get
            {
                return GetParameters(NativeMethods.PRMID_SceneDetectMethod);
            }
        }

        /// <summary>   Video bitrate.</summary>
        /// <value> The video bitrate.</value>
        public int VideoBitrate
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_VideoBitrate);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_VideoBitrate, value);
            }
        }

        /// <summary>   Video encoding quality.</summary>
        /// <value> The video encoding quality.</value>
        public int VideoEncodingQuality
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_VideoEncodingQuality);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_VideoEncodingQuality, value);
            }
        }

        /// <summary>   Video standard.</summary>
        /// <value> The video standard.</value>
        public int VideoStandard
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_VideoStandard);
            }
            set
            {
                // Same compare-before-set rule as CaptureFormat. Use SetVideoStandardWithoutEvent
                // to change the standard without raising VideoStandardChanged.
                int currentStandard = GetParameter(NativeMethods.PRMID_VideoStandard);
                if (value != currentStandard)
                {
                    SetParameter(NativeMethods.PRMID_VideoStandard, value);
                    raise_VideoStandardChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>   Sets the video standard without event.</summary>
        /// <param name="value">    The value.</param>
        public void SetVideoStandardWithoutEvent(int value)
        {
            int currentStandard = GetParameter(NativeMethods.PRMID_VideoStandard);
            if (value != currentStandard)
            {
                SetParameter(NativeMethods.PRMID_VideoStandard, value);
            }
        }

        /// <summary>   Vmr 9 allocator.</summary>
        /// <value> The vmr 9 allocator.</value>
        public int Vmr9Allocator
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_Vmr9Allocator);
            }
            set
            {
                SetParameter(NativeMethods.PRMID_Vmr9Allocator, value);
            }
        }

        /// <summary>   Gets a value indicating whether we can detect scenes.</summary>
        /// <value> true if we can detect scenes, false if not.</value>
        public bool CanDetectScenes
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Only the exact value 1 counts as true. IsScenePiconAvailable queries the same
                // parameter.
                return (GetParameter(NativeMethods.PRMID_CanCreateSceneDetectThumbnails) == 1);
            }
        }

        /// <summary>   Gets a value indicating whether this object is scene picon available.</summary>
        /// <value> true if this object is scene picon available, false if not.</value>
        public bool IsScenePiconAvailable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return (GetParameter(NativeMethods.PRMID_CanCreateSceneDetectThumbnails) == 1);
            }
        }

        /// <summary>   Capture file name.</summary>
        /// <value> The name of the capture file.</value>
        public unsafe string CaptureFileName
        {
            get
            {
                string fileName = Util.FromBSTR(NativeMethods.CaptureControlWrp_get_CaptureFileName_Adapter(this._captureControl));
                GC.KeepAlive(this);
                return fileName;
            }
            set
            {
                // The BSTR is freed right after the call, so the driver must copy the name if it
                // needs it later.
                char* fileName = Util.ToBSTR(value);
                NativeMethods.CaptureControlWrp_set_CaptureFileName_Adapter(this._captureControl, fileName);
                NativeMethods.SysFreeString(fileName);
                GC.KeepAlive(this);
            }
        }

        /// <summary>   Gets the dropped frames.</summary>
        /// <value> The dropped frames.</value>
        public int DroppedFrames
        {
            get
            {
                // Returns 0 without asking the driver while not capturing, including during
                // preview.
                int dropped = 0;
                if (_isCapturing)
                {
                    dropped = GetParameter(NativeMethods.PRMID_NumDroppedFrames);
                }
                return dropped;
            }
        }

        /// <summary>   Gets this object is stop on signal ends.</summary>
        /// <value> true if this object is stop on signal end, false if not.</value>
        public bool IsStopOnSignalEnds
        {
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                _isStopOnSignalEnds = value;
            }
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool isStopOnSignalEnd = _isStopOnSignalEnds;
                return isStopOnSignalEnd;
            }
        }

        /// <summary>   Gets a value indicating whether this object is capturing.</summary>
        /// <value> true if this object is capturing, false if not.</value>
        public bool IsCapturing
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isCapturing;
            }
        }

        /// <summary>   Gets or sets a value indicating whether this object is frame grabber enabled.</summary>
        /// <value> true if this object is frame grabber enabled, false if not.</value>
        public bool IsFrameGrabberEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // Any nonzero driver value counts as enabled. The setter writes only 0 or 1.
                return (GetParameter(NativeMethods.PRMID_FrameGrabber) != 0);
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                int state = (value ? 1 : 0);
                SetParameter(NativeMethods.PRMID_FrameGrabber, state);
            }
        }

        /// <summary>   Captured frames.</summary>
        /// <value> The captured frames.</value>
        public int CapturedFrames
        {
            get
            {
                return GetParameter(NativeMethods.PRMID_NumCapturedFrames);
            }
        }

        #region Control methods

        /// <summary>	Starts a preview. </summary>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartPreview()
        {
            int hr;
            AccessViolationException exception = null;
            // Preview never sets _isCapturing, so DroppedFrames and the stop-event handlers ignore
            // a preview session.
            bool m_success = false;
            
            Trace(TraceInfo, "Starting preview...");
            hr = Prepare(OperationPreview);
            if (hr >= 0)
            {
                try
                {
                    hr = NativeMethods.CaptureControlWrp_Start_Adapter(this._captureControl);
                }
                catch (AccessViolationException ex)
                {
                    exception = ex;
                    Trace(TraceError, exception.Message);
                    hr = E_FAIL;
                }
                m_success = (hr >= 0);
                if (m_success)
                {
                    Trace(TraceInfo, "Done.\n");
                }
                else
                {
                    Trace(TraceError, "Starting preview failed.\n");
                }
            }
            else
            {
                Trace(TraceError, "Preparing preview failed.\n");
            }
            GC.KeepAlive(this);
            return m_success;
        }

        /// <summary>	Starts a capture. </summary>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartCapture()
        {
            Trace(TraceInfo, "Starting capture...");
            // Clears the start/stop frame and stop duration left over from an earlier duration
            // capture, so this capture runs until it is stopped.
            NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStartFrame, 0);
            NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStopFrame, 0);
            NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStopDuration, 0);
            GC.KeepAlive(this);
            return StartCaptureInvoke(OperationCapture);
        }

        /// <summary>	Starts the capture duration. </summary>
        /// <param name="startFrame">	The start frame. </param>
        /// <param name="stopFrame"> 	The stop frame. </param>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartCaptureDuration(int startFrame, int stopFrame)
        {
            bool m_success = false;
            // IsControlledCaptureAccessable is not defined in this part of the class. Frame limits
            // are written only when it is true.
            if (IsControlledCaptureAccessable)
            {
                Trace(TraceInfo, "Starting capture...");
                NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStartFrame, startFrame);
                NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStopFrame, stopFrame);
                m_success = StartCaptureInvoke(OperationCaptureDuration);
            }
            else
            {
                Trace(TraceError, "Device does not support this type of capture.\n");
            }
            GC.KeepAlive(this);
            return m_success;
        }

        /// <summary>	Starts the capture duration. </summary>
        /// <param name="frameCount">	Number of frames. </param>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool StartCaptureDuration(int frameCount)
        {
            Trace(TraceInfo, string.Format("Starting duration capture, duration = {0} frames...", frameCount));
            // Unlike StartCapture, this leaves PRMID_CaptureStopFrame unchanged and limits the
            // capture by PRMID_CaptureStopDuration instead.
            NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStartFrame, 0);
            NativeMethods.CaptureControlWrp_SetParameter_Adapter(this._captureControl, NativeMethods.PRMID_CaptureStopDuration, frameCount);
            GC.KeepAlive(this);
            return StartCaptureInvoke(OperationCapture);
        }

        /// <summary>	Stops this object. </summary>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool Stop()
        {
            Trace(TraceInfo, "Stopping capture device...");
            int hr = NativeMethods.CaptureControlWrp_Stop_Adapter(this._captureControl);
            // Capturing is marked as over even if the native stop fails, so a later stop event
            // will not raise CapturingStopped again.
            _isCapturing = false;
            if (hr >= 0)
            {
                Trace(TraceInfo, "Done.\n");
            }
            else
            {
                Trace(TraceError, "Stopping capture device failed.\n");
            }
            GC.KeepAlive(this);
            return (hr >= 0);
        }
        #endregion Control methods

        /// <summary>	Sets camera setting. </summary>
        /// <param name="ulCapID">  	Identifier for the capturing. </param>
        /// <param name="setting">  	The setting. </param>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetCameraSetting(int ulCapID, string setting)
        {
            bool result;
            // The BSTR from ToBSTR is not freed in this method.
            if (NativeMethods.CaptureControlWrp_SetCameraSetting_Adapter(this._captureControl, ulCapID, Util.ToBSTR(setting)) >= 0)
            {
                GC.KeepAlive(this);
                result = true;
            }
            else
            {
                GC.KeepAlive(this);
                result = false;
            }
            return result;
        }

        /// <summary>	Query if this object has the required signal. </summary>
        /// <returns>	true if signal, false if not. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CheckSignal()
        {
            bool signal = (GetParameter(NativeMethods.PRMID_SignalDetected) != 0);
            return signal;
        }

        /// <summary>	Gets the capture framerates. </summary>
        /// <returns>	The capture framerates. </returns>
        public List<int> GetCaptureFramerates()
        {
            // If GetParameters returns null, reading framerates.Length throws.
            int[] framerates = null;
            List<int> list = null;
            framerates = GetParameters(NativeMethods.PRMID_Framerate);
            list = new List<int>();
            for (int f = 0; f < framerates.Length; f++)
            {
                list.Add(framerates[f]);
            }
            return list;
        }

        internal unsafe CaptureControl(CaptureControlWrp* captureControl)
        {
            _captureControl = captureControl;
            _isCapturing = false;
            // Captures the constructing thread's Dispatcher. If that thread has none, it is null
            // and OnEvent will throw, so construct on a UI thread.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            Trace(TraceInfo, "CaptureControl created.\n");
        }

        /// <summary>	Sets the aspect ratio. </summary>
        /// <param name="aspectRatio">	The aspect ratio. </param>
        public void SetAspectRatio(int aspectRatio)
        {
            SetParameter(NativeMethods.PRMID_AspectRatio, aspectRatio);
        }

        internal unsafe void SetParameter(_GUID propertyId, int value)
        {
            int newValue = value;

            NativeMethods.CaptureControlWrp_SetParameter_Adapter(_captureControl, propertyId, newValue);
            GC.KeepAlive(this);
        }

        /// <summary>	Sets the size of the capture. </summary>
        /// <param name="value">	The value. </param>
        public void SetCaptureSize(Size value)
        {
            int newValue;
            int width = (int)value.Width;
            int height = (int)value.Height;
            // Packs width into the high 16 bits and height into the low 16 bits, for example
            // 720x576 gives (720<<16)+576 = 47186496. Values of 65536 or more overflow their
            // field.
            newValue = (width << 16) + height;
            SetParameter(NativeMethods.PRMID_CaptureSize, newValue);
        }

        /// <summary>
        /// May be called on a driver thread. Every handled event is marshalled to the UI dispatcher
        /// asynchronously, so handlers run on the UI thread after this method returns.
        /// </summary>
        internal void OnEvent(uint event_id)
        {
            uint id = event_id;
            switch (id)
            {
                case EventAspectRatioChanged:
                    _dispatcher.BeginInvoke(new ThreadStart(OnAspectRatioChanged));
                    break;
                case EventFramerateChanged:
                    _dispatcher.BeginInvoke(new ThreadStart(OnFramerateChanged));
                    break;
                case EventStoppedOnSignalEnds:
                    _dispatcher.BeginInvoke(new ThreadStart(OnCaptureStopedOnSignalEnds));
                    break;
                case EventCapturingFinished:
                case EventCaptureDurationFinished:
                    _dispatcher.BeginInvoke(new ThreadStart(OnCaptureStoped));
                    break;
                default:
                    Trace(TraceWarning, string.Format("Unhandeled event arrived - {0}\n", event_id));
                    break;
            }
        }

        internal void OnAspectRatioChanged()
        {
            raise_AspectRatioChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// _isCapturing is reset after this automatic stop, so a later stop event does not stop
        /// again.
        /// </summary>
        internal unsafe void OnCaptureStopedOnSignalEnds()
        {
            if (_isCapturing && _isStopOnSignalEnds)
            {
                NativeMethods.CaptureControlWrp_Stop_Adapter(_captureControl);
                _isCapturing = false;
                raise_CapturingStopped(this, EventArgs.Empty);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Handles both the capturing-finished and duration-finished events. As above, _isCapturing
        /// is reset after this stop.
        /// </summary>
        internal unsafe void OnCaptureStoped()
        {
            if (_isCapturing)
            {
                NativeMethods.CaptureControlWrp_Stop_Adapter(_captureControl);
                _isCapturing = false;
                raise_CapturingStopped(this, EventArgs.Empty);

            }
            GC.KeepAlive(this);
        }

        internal void OnFramerateChanged()
        {
            raise_FramerateChanged(this, EventArgs.Empty);
        }

        internal unsafe void RegisterNotificationCallback(ICyriRelNotification* callback)
        {
            NativeMethods.CaptureControlWrp_RegisterNotificationCallback_Adapter(_captureControl, callback);
            GC.KeepAlive(this);
        }

        internal unsafe void UnregisterNotificationCallback(ICyriRelNotification* callback)
        {
            NativeMethods.CaptureControlWrp_UnregisterNotificationCallback_Adapter(_captureControl, callback);
            GC.KeepAlive(this);
        }

        internal void Trace(uint level, string message)
        {
            DebugLog.Trace(TraceComponent, level, message);
        }

        /// <summary>	Start capture invoke. </summary>
        /// <param name="operation">	The operation. </param>
        /// <returns>	true if it succeeds, false if it fails. </returns>
        [return: MarshalAs(UnmanagedType.U1)]
        private unsafe bool StartCaptureInvoke(uint operation)
        {
            int hr;
            bool m_success = false;

            hr = Prepare(operation);
            if (hr >= 0)
            {
                // Unlike StartPreview, an access violation thrown by Start is not caught here.
                hr = NativeMethods.CaptureControlWrp_Start_Adapter(this._captureControl);
                _isCapturing = (hr >= 0);
                m_success = _isCapturing;
                if (m_success)
                {
                    Trace(TraceInfo, "Done.\n");
                }
                else
                {
                    Trace(TraceError, "Starting capture failed.\n");
                }
            }
            else
            {
                Trace(TraceError, "Preparing capture failed.\n");
            }
            GC.KeepAlive(this);
            return m_success;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseCaptureControl();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
