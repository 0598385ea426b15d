using System;
using System.Collections.ObjectModel;

namespace CyriRel
{
    /// <summary>
    /// Lists the capture devices of the driver and creates their capture controls. One capture
    /// control is current at a time: the one created last and not yet released.
    /// </summary>
    public class CaptureManager2
    {
        private const uint TraceComponentId = 901;

        private static readonly object _lock = new object();
        private static CaptureManager2 _instance;
        private CaptureControl _currentCaptureControl;

        private CaptureManager2()
        {
        }

        public static CaptureManager2 Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new CaptureManager2();
                    }
                    return _instance;
                }
            }
        }

        public static CaptureControl CurrentCaptureControl
        {
            get { return Instance._currentCaptureControl; }
        }

        /// <summary>
        /// Lists the devices the driver reports now, each with its video inputs.
        /// </summary>
        public static unsafe ObservableCollection<GalrozaDeviceInfo> EnumerateDeviced()
        {
            ObservableCollection<GalrozaDeviceInfo> list = new ObservableCollection<GalrozaDeviceInfo>();
            int count = NativeCyriRelKernel.GetDeviceCount();
            for (int i = 0; i < count; i++)
            {
                char* name = null;
                _GUID id, deviceId;
                if (NativeCyriRelKernel.GetDevice(i, &name, &id, &deviceId) < 0)
                {
                    continue;
                }
                GalrozaDeviceInfo info = new GalrozaDeviceInfo(Util.FromBSTR(name), Util.FromGUID(id), Util.FromGUID(deviceId));
                CaptureControlWrp* captureControl = NativeCyriRelKernel.CreateCaptureControl(id);
                if (captureControl != null)
                {
                    VideoControlWrp* videoControl = NativeMethods.CaptureControlWrp_GetVideoControl_Adapter(captureControl);
                    if (videoControl != null)
                    {
                        using (VideoControl control = new VideoControl(videoControl))
                        {
                            foreach (VideoSourceInfo source in control.GetVideoSources())
                            {
                                info.AddVideoSource(source);
                            }
                        }
                    }
                    NativeMethods.CaptureControlWrp_Free_Adapter(captureControl, 1u);
                }
                list.Add(info);
            }
            return list;
        }

        /// <summary>
        /// Creates the capture control of the device with this id and makes it current; null when
        /// the driver has no such device.
        /// </summary>
        public static unsafe CaptureControl CreateCapturer(Guid id)
        {
            CaptureControlWrp* captureControl = NativeCyriRelKernel.CreateCaptureControl(Util.ToGUID(id));
            if (captureControl == null)
            {
                DebugLog.Trace(TraceComponentId, DebugLog.ErrorLevel, "CaptureManager: can't create capturer " + id + ".\n");
                return null;
            }
            CaptureControl control = new CaptureControl(captureControl);
            Instance._currentCaptureControl = control;
            return control;
        }

        /// <summary>
        /// The control is no longer current; the caller disposes it.
        /// </summary>
        public static void ReleaseCapturer(CaptureControl control)
        {
            CaptureManager2 instance = Instance;
            if (instance._currentCaptureControl == control)
            {
                instance._currentCaptureControl = null;
            }
        }

        public static void DisposeManager()
        {
            lock (_lock)
            {
                _instance = null;
            }
        }
    }
}
