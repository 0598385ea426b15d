// Stand-in for the capture driver's exported capture-graph functions and ids (the C++/CLI glue's
// adapters). They act on the KernelDevice a handle names; no video is captured, and a frame grab
// copies the frame the device holds as its input.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyriRel
{
	public static unsafe class NativeMethods
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_INVALIDARG = unchecked((int)0x80070057);

		public static readonly _GUID DEVID_BigBen = Id("DEVID_BigBen");
		public static readonly _GUID DEVID_Bendino = Id("DEVID_Bendino");
		public static readonly _GUID DEVID_DC10PlusB = Id("DEVID_DC10PlusB");
		public static readonly _GUID DEVID_Marvin = Id("DEVID_Marvin");
		public static readonly _GUID DEVID_MarvinPro = Id("DEVID_MarvinPro");
		public static readonly _GUID DEVID_Marvin500USB = Id("DEVID_Marvin500USB");
		public static readonly _GUID DEVID_Marvin700USB = Id("DEVID_Marvin700USB");
		public static readonly _GUID DEVID_Marvin510USB = Id("DEVID_Marvin510USB");
		public static readonly _GUID DEVID_Marvin710USB = Id("DEVID_Marvin710USB");
		public static readonly _GUID DEVID_Amoeba = Id("DEVID_Amoeba");
		public static readonly _GUID DEVID_Dvc100 = Id("DEVID_Dvc100");
		public static readonly _GUID DEVID_DV = Id("DEVID_DV");
		public static readonly _GUID DEVID_SouthPark = Id("DEVID_SouthPark");
		public static readonly _GUID DEVID_DVC130 = Id("DEVID_DVC130");
		public static readonly _GUID DEVID_DVC170 = Id("DEVID_DVC170");
		public static readonly _GUID DEVID_DVTS = Id("DEVID_DVTS");
		public static readonly _GUID DEVID_MICROMV2 = Id("DEVID_MICROMV2");
		public static readonly _GUID DEVID_WEBCAM = Id("DEVID_WEBCAM");
		public static readonly _GUID DEVID_Generic = Id("DEVID_Generic");
		public static readonly _GUID PRMID_AspectRatio = Id("PRMID_AspectRatio");
		public static readonly _GUID PRMID_AudioBitrate = Id("PRMID_AudioBitrate");
		public static readonly _GUID PRMID_AudioEncodingFormat = Id("PRMID_AudioEncodingFormat");
		public static readonly _GUID PRMID_CanCreateSceneDetectThumbnails = Id("PRMID_CanCreateSceneDetectThumbnails");
		public static readonly _GUID PRMID_CaptureFormat = Id("PRMID_CaptureFormat");
		public static readonly _GUID PRMID_CaptureMode = Id("PRMID_CaptureMode");
		public static readonly _GUID PRMID_CaptureSize = Id("PRMID_CaptureSize");
		public static readonly _GUID PRMID_CaptureStartFrame = Id("PRMID_CaptureStartFrame");
		public static readonly _GUID PRMID_CaptureStopDuration = Id("PRMID_CaptureStopDuration");
		public static readonly _GUID PRMID_CaptureStopFrame = Id("PRMID_CaptureStopFrame");
		public static readonly _GUID PRMID_FrameGrabber = Id("PRMID_FrameGrabber");
		public static readonly _GUID PRMID_Framerate = Id("PRMID_Framerate");
		public static readonly _GUID PRMID_MuxFormat = Id("PRMID_MuxFormat");
		public static readonly _GUID PRMID_NumCapturedFrames = Id("PRMID_NumCapturedFrames");
		public static readonly _GUID PRMID_NumDroppedFrames = Id("PRMID_NumDroppedFrames");
		public static readonly _GUID PRMID_SceneDetectInterval = Id("PRMID_SceneDetectInterval");
		public static readonly _GUID PRMID_SceneDetectMethod = Id("PRMID_SceneDetectMethod");
		public static readonly _GUID PRMID_SignalDetected = Id("PRMID_SignalDetected");
		public static readonly _GUID PRMID_VideoBitrate = Id("PRMID_VideoBitrate");
		public static readonly _GUID PRMID_VideoEncodingQuality = Id("PRMID_VideoEncodingQuality");
		public static readonly _GUID PRMID_VideoStandard = Id("PRMID_VideoStandard");
		public static readonly _GUID PRMID_Vmr9Allocator = Id("PRMID_Vmr9Allocator");
		public static readonly _GUID PRMID_ControlledCapture = Id("PRMID_ControlledCapture");
		public static readonly _GUID PRMID_SecamSupported = Id("PRMID_SecamSupported");
		public static readonly _GUID PRMID_CameraMode = Id("PRMID_CameraMode");

		internal static _GUID Id(string name)
		{
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(name));
			return new _GUID(new Guid(hash));
		}

		private static KernelDevice Device(CaptureControlWrp* cc)
		{
			return cc == null ? null : KernelDevice.Of(cc->Handle);
		}

		internal static T* Open<T>(KernelDevice device) where T : unmanaged
		{
			if (device == null)
				return null;
			T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
			*(int*)p = device.Open();
			return p;
		}

		public static int CaptureControlWrp_Prepare_Adapter(CaptureControlWrp* cc, uint operation)
		{
			KernelDevice device = Device(cc);
			if (device == null || KernelDevice.Find(device.Id) == null)
				return E_FAIL;
			device.Operation = operation;
			device.Prepared = true;
			return S_OK;
		}

		public static int CaptureControlWrp_Start_Adapter(CaptureControlWrp* cc)
		{
			KernelDevice device = Device(cc);
			if (device == null || !device.Prepared)
				return E_FAIL;
			device.Prepared = false;
			device.Running = true;
			return S_OK;
		}

		public static int CaptureControlWrp_Stop_Adapter(CaptureControlWrp* cc)
		{
			KernelDevice device = Device(cc);
			if (device == null)
				return E_FAIL;
			device.Running = false;
			device.Prepared = false;
			return S_OK;
		}

		public static void CaptureControlWrp_Free_Adapter(CaptureControlWrp* cc, uint flags)
		{
			NativeCyriRelKernel.Release(cc, (int)flags);
		}

		public static int CaptureControlWrp_SetParameter_Adapter(CaptureControlWrp* cc, _GUID id, int value)
		{
			return NativeCyriRelKernel.SetParameter(cc, id, value);
		}

		public static int CaptureControlWrp_GetParameter_Adapter(CaptureControlWrp* cc, _GUID id, int* value)
		{
			return NativeCyriRelKernel.GetParameter(cc, id, value);
		}

		/// <summary>Writes up to capacity allowed values; count receives how many there are.</summary>
		public static int CaptureControlWrp_GetParameterValues_Adapter(CaptureControlWrp* cc, _GUID id, int* values, int capacity, int* count)
		{
			KernelDevice device = Device(cc);
			KernelParameter parameter;
			if (device == null || !device.Parameters.TryGetValue(id.Value, out parameter) || parameter.Choices == null)
				return E_FAIL;
			*count = parameter.Choices.Length;
			for (int i = 0; i < parameter.Choices.Length && i < capacity; i++)
				values[i] = parameter.Choices[i];
			return S_OK;
		}

		public static int CaptureControlWrp_set_CaptureFileName_Adapter(CaptureControlWrp* cc, char* fileName)
		{
			KernelDevice device = Device(cc);
			if (device == null)
				return E_FAIL;
			device.CaptureFileName = fileName == null ? null : new string(fileName);
			return S_OK;
		}

		public static char* CaptureControlWrp_get_CaptureFileName_Adapter(CaptureControlWrp* cc)
		{
			KernelDevice device = Device(cc);
			return device == null || device.CaptureFileName == null ? null : (char*)Marshal.StringToBSTR(device.CaptureFileName);
		}

		public static int CaptureControlWrp_SetCameraSetting_Adapter(CaptureControlWrp* cc, int capId, char* setting)
		{
			KernelDevice device = Device(cc);
			if (device == null || !device.CameraSettings.ContainsKey(capId))
				return E_INVALIDARG;
			device.CameraSettings[capId] = new string(setting);
			return S_OK;
		}

		/// <summary>The setting as "choice|choice|...;current;editable", or null when the camera has none.</summary>
		public static char* CaptureControlWrp_GetCameraSetting_Adapter(CaptureControlWrp* cc, int capId)
		{
			KernelDevice device = Device(cc);
			string setting;
			if (device == null || !device.CameraSettings.TryGetValue(capId, out setting))
				return null;
			return (char*)Marshal.StringToBSTR(setting);
		}

		public static int CaptureControlWrp_RegisterNotificationCallback_Adapter(CaptureControlWrp* cc, ICyriRelNotification* callback)
		{
			return Device(cc) == null ? E_FAIL : S_OK;
		}

		public static int CaptureControlWrp_UnregisterNotificationCallback_Adapter(CaptureControlWrp* cc, ICyriRelNotification* callback)
		{
			return Device(cc) == null ? E_FAIL : S_OK;
		}

		public static int CaptureControlWrp_RegisterVmr9AllocatorNotificationCallback_Adapter(CaptureControlWrp* cc, IVmr9AllocatorNotification* callback)
		{
			return Device(cc) == null ? E_FAIL : S_OK;
		}

		public static int CaptureControlWrp_UnregisterVmr9AllocatorNotificationCallback_Adapter(CaptureControlWrp* cc, IVmr9AllocatorNotification* callback)
		{
			return Device(cc) == null ? E_FAIL : S_OK;
		}

		public static int CaptureControlWrp_ResetVmr9AllocatorSurface_Adapter(CaptureControlWrp* cc)
		{
			return Device(cc) == null ? E_FAIL : S_OK;
		}

		/// <summary>No video renderer runs here, so there is never a surface or a frame.</summary>
		public static IntPtr CaptureControlWrp_GetVmr9AllocatorSurface_Adapter(CaptureControlWrp* cc)
		{
			return IntPtr.Zero;
		}

		public static uint CaptureControlWrp_GetVmr9AllocatorFrameNumber_Adapter(CaptureControlWrp* cc)
		{
			return 0;
		}

		/// <summary>
		/// Copies the frame on the device's input while its frame grabber is on; S_FALSE when it is
		/// off or no frame is there. needed gets the size of the frame's 24-bit pixels; a buffer
		/// smaller than that gives E_INVALIDARG.
		/// </summary>
		public static int CaptureControlWrp_GrabFrame_Adapter(CaptureControlWrp* cc, byte* buffer, uint size, uint* needed, int* width, int* height)
		{
			KernelDevice device = Device(cc);
			int grabber;
			*needed = 0;
			if (device == null)
				return E_FAIL;
			KernelScene frame = device.Frame;
			if (frame == null || GetValue(device, PRMID_FrameGrabber, out grabber) != S_OK || grabber == 0)
				return S_FALSE;
			*needed = (uint)frame.Pixels.Length;
			if (buffer == null || size < *needed)
				return E_INVALIDARG;
			Marshal.Copy(frame.Pixels, 0, (IntPtr)buffer, frame.Pixels.Length);
			*width = frame.Width;
			*height = frame.Height;
			return S_OK;
		}

		public static AudioControlWrp* CaptureControlWrp_GetAudioControl_Adapter(CaptureControlWrp* cc) { return Open<AudioControlWrp>(Device(cc)); }
		public static VideoControlWrp* CaptureControlWrp_GetVideoControl_Adapter(CaptureControlWrp* cc) { return Open<VideoControlWrp>(Device(cc)); }
		public static DeviceControlWrp* CaptureControlWrp_GetDeviceControl_Adapter(CaptureControlWrp* cc) { return Open<DeviceControlWrp>(Device(cc)); }
		public static PreviewControlWrp* CaptureControlWrp_GetPreviewControl_Adapter(CaptureControlWrp* cc) { return Open<PreviewControlWrp>(Device(cc)); }
		public static ProfileEnumeratorWrp* CaptureControlWrp_GetProfileEnumerator_Adapter(CaptureControlWrp* cc) { return Open<ProfileEnumeratorWrp>(Device(cc)); }

		public static SceneDetectWrp* CaptureControlWrp_GetSceneDetector_Adapter(CaptureControlWrp* cc)
		{
			KernelDevice device = Device(cc);
			int canDetect;
			if (device == null || GetValue(device, PRMID_CanCreateSceneDetectThumbnails, out canDetect) != S_OK || canDetect != 1)
				return null;
			return Open<SceneDetectWrp>(device);
		}

		internal static int GetValue(KernelDevice device, _GUID id, out int value)
		{
			KernelParameter parameter;
			value = 0;
			if (!device.Parameters.TryGetValue(id.Value, out parameter))
				return E_FAIL;
			value = parameter.Value;
			return S_OK;
		}

		public static int CaptureControlWrp_GetDeviceId_Adapter(CaptureControlWrp* cc, _GUID* deviceId)
		{
			KernelDevice device = Device(cc);
			if (device == null)
				return E_FAIL;
			*deviceId = new _GUID(device.DeviceId);
			return S_OK;
		}

		public static int PreviewControlWrp_SetOwnerWindow(PreviewControlWrp* pc, IntPtr hwnd)
		{
			KernelDevice device = pc == null ? null : KernelDevice.Of(pc->Handle);
			if (device == null)
				return E_FAIL;
			device.PreviewOwnerWindow = hwnd;
			return S_OK;
		}

		public static int PreviewControlWrp_SetAudioPreview(PreviewControlWrp* pc, int enabled)
		{
			KernelDevice device = pc == null ? null : KernelDevice.Of(pc->Handle);
			if (device == null)
				return E_FAIL;
			device.AudioPreview = enabled != 0;
			return S_OK;
		}

		public static void SysFreeString(char* s)
		{
			if (s != null)
				Marshal.FreeBSTR((IntPtr)s);
		}
	}
}
