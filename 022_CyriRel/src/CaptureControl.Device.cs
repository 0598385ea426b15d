using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CyriRel
{
    public partial class CaptureControl
    {
        /// <summary>
        /// Reads a parameter from the driver; a failed read gives 0.
        /// </summary>
        internal unsafe int GetParameter(_GUID propertyId)
        {
            int value = 0;
            if (NativeMethods.CaptureControlWrp_GetParameter_Adapter(_captureControl, propertyId, &value) < 0)
            {
                Trace(TraceWarning, "Getting parameter failed.\n");
                value = 0;
            }
            GC.KeepAlive(this);
            return value;
        }

        /// <summary>
        /// Reads the values the driver allows for a parameter, or null when it lists none.
        /// </summary>
        internal unsafe int[] GetParameters(_GUID propertyId)
        {
            int count = 0;
            int[] values = null;
            if (NativeMethods.CaptureControlWrp_GetParameterValues_Adapter(_captureControl, propertyId, null, 0, &count) >= 0)
            {
                values = new int[count];
                fixed (int* p = values)
                {
                    if (NativeMethods.CaptureControlWrp_GetParameterValues_Adapter(_captureControl, propertyId, p, count, &count) < 0)
                    {
                        values = null;
                    }
                }
            }
            GC.KeepAlive(this);
            return values;
        }

        /// <summary>
        /// Unpacks the size the way SetCaptureSize packs it: width in the high 16 bits.
        /// </summary>
        private static System.Windows.Size UnpackSize(int value)
        {
            return new System.Windows.Size((value >> 16) & 0xFFFF, value & 0xFFFF);
        }

        public System.Windows.Size GetCaptureSize()
        {
            return UnpackSize(GetParameter(NativeMethods.PRMID_CaptureSize));
        }

        /// <summary>
        /// Gets the capture sizes the device offers.
        /// </summary>
        public List<System.Windows.Size> GetCaptureResolutions()
        {
            List<System.Windows.Size> list = new List<System.Windows.Size>();
            int[] sizes = GetParameters(NativeMethods.PRMID_CaptureSize);
            if (sizes != null)
            {
                foreach (int size in sizes)
                {
                    list.Add(UnpackSize(size));
                }
            }
            return list;
        }

        /// <summary>
        /// True when the device can capture a range of frames given by start and stop frame.
        /// </summary>
        public bool IsControlledCaptureAccessable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return GetParameter(NativeMethods.PRMID_ControlledCapture) == 1; }
        }

        /// <summary>
        /// True when the device offers more than one capture format to choose from.
        /// </summary>
        public bool CanUseCaptureMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int[] formats = CaptureFormats;
                return formats != null && formats.Length > 1;
            }
        }

        public bool IsSecamSupported
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return GetParameter(NativeMethods.PRMID_SecamSupported) == 1; }
        }

        /// <summary>
        /// True when a DV device runs as a camera rather than as a tape player.
        /// </summary>
        public bool IsCameraMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return GetParameter(NativeMethods.PRMID_CameraMode) == 1; }
        }

        /// <summary>
        /// Gets the kind of device, comparable with the DeviceGuids values.
        /// </summary>
        public unsafe Guid DeviceId
        {
            get
            {
                _GUID id = default(_GUID);
                NativeMethods.CaptureControlWrp_GetDeviceId_Adapter(_captureControl, &id);
                GC.KeepAlive(this);
                return Util.FromGUID(id);
            }
        }

        public unsafe VideoControl GetVideoControl()
        {
            VideoControlWrp* control = NativeMethods.CaptureControlWrp_GetVideoControl_Adapter(_captureControl);
            _videoControl = control == null ? null : new VideoControl(control);
            GC.KeepAlive(this);
            return _videoControl;
        }

        public unsafe AudioControl GetAudioControl()
        {
            AudioControlWrp* control = NativeMethods.CaptureControlWrp_GetAudioControl_Adapter(_captureControl);
            _audioControl = control == null ? null : new AudioControl(control);
            GC.KeepAlive(this);
            return _audioControl;
        }

        public unsafe DeviceControl GetDeviceControl()
        {
            DeviceControlWrp* control = NativeMethods.CaptureControlWrp_GetDeviceControl_Adapter(_captureControl);
            _deviceControl = control == null ? null : new DeviceControl(control);
            GC.KeepAlive(this);
            return _deviceControl;
        }

        public unsafe PreviewControl GetPreviewControl()
        {
            PreviewControlWrp* control = NativeMethods.CaptureControlWrp_GetPreviewControl_Adapter(_captureControl);
            _previewControl = control == null ? null : new PreviewControl(control);
            GC.KeepAlive(this);
            return _previewControl;
        }

        /// <summary>
        /// Gets the scene detector, or null when the device cannot detect scenes.
        /// </summary>
        public unsafe SceneDetector GetSceneDetector()
        {
            SceneDetectWrp* detector = NativeMethods.CaptureControlWrp_GetSceneDetector_Adapter(_captureControl);
            _sceneDetector = detector == null ? null : new SceneDetector(detector);
            GC.KeepAlive(this);
            return _sceneDetector;
        }

        /// <summary>
        /// Gets the choices of a camera setting, with the selected one and whether it can be
        /// edited. The driver gives "choice|choice;selected;editable"; null when there is no such
        /// setting.
        /// </summary>
        public unsafe string[] GetCameraSetting(int ulCapID, out int curSelect, out int canEdit)
        {
            curSelect = -1;
            canEdit = 0;
            string setting = Util.FromBSTR(NativeMethods.CaptureControlWrp_GetCameraSetting_Adapter(_captureControl, ulCapID));
            GC.KeepAlive(this);
            if (setting == null)
            {
                return null;
            }
            string[] parts = setting.Split(';');
            if (parts.Length > 1)
            {
                int.TryParse(parts[1], out curSelect);
            }
            if (parts.Length > 2)
            {
                int.TryParse(parts[2], out canEdit);
            }
            return parts[0].Split('|');
        }

        public unsafe IntPtr GetVmr9AllocatorSurface()
        {
            IntPtr surface = NativeMethods.CaptureControlWrp_GetVmr9AllocatorSurface_Adapter(_captureControl);
            GC.KeepAlive(this);
            return surface;
        }

        public unsafe uint GetVmr9AllocatorFrameNumber()
        {
            uint number = NativeMethods.CaptureControlWrp_GetVmr9AllocatorFrameNumber_Adapter(_captureControl);
            GC.KeepAlive(this);
            return number;
        }

        /// <summary>
        /// Grabs the current frame while the frame grabber is enabled; null when there is none.
        /// </summary>
        public unsafe Bitmap GrabFrame()
        {
            uint needed = 0;
            int width = 0, height = 0;
            Bitmap bitmap = null;
            if (NativeMethods.CaptureControlWrp_GrabFrame_Adapter(_captureControl, null, 0, &needed, &width, &height) < 0 && needed > 0)
            {
                byte[] pixels = new byte[needed];
                fixed (byte* p = pixels)
                {
                    if (NativeMethods.CaptureControlWrp_GrabFrame_Adapter(_captureControl, p, needed, &needed, &width, &height) == 0)
                    {
                        bitmap = SceneDetector.ToBitmap(p, width, height);
                    }
                }
            }
            GC.KeepAlive(this);
            return bitmap;
        }
    }
}
