// Stand-in for the capture driver kernel's exported functions: device list, sources, parameters,
// profiles, device modes and the scene detector, all kept by the attached KernelDevice objects.
using System;
using System.Runtime.InteropServices;

namespace CyriRel
{
	public static unsafe class NativeCyriRelKernel
	{
		public static readonly _GUID PRMID_AudioBalance = NativeMethods.Id("PRMID_AudioBalance");
		public static readonly _GUID PRMID_AudioLevelLeft = NativeMethods.Id("PRMID_AudioLevelLeft");
		public static readonly _GUID PRMID_AudioLevelRight = NativeMethods.Id("PRMID_AudioLevelRight");
		public static readonly _GUID PRMID_AudioMono = NativeMethods.Id("PRMID_AudioMono");
		public static readonly _GUID PRMID_AudioVolume = NativeMethods.Id("PRMID_AudioVolume");
		public static readonly _GUID PRMID_VideoBrightness = NativeMethods.Id("PRMID_VideoBrightness");
		public static readonly _GUID PRMID_VideoContrast = NativeMethods.Id("PRMID_VideoContrast");
		public static readonly _GUID PRMID_VideoCropBottom = NativeMethods.Id("PRMID_VideoCropBottom");
		public static readonly _GUID PRMID_VideoCropLeft = NativeMethods.Id("PRMID_VideoCropLeft");
		public static readonly _GUID PRMID_VideoCropRight = NativeMethods.Id("PRMID_VideoCropRight");
		public static readonly _GUID PRMID_VideoCropTop = NativeMethods.Id("PRMID_VideoCropTop");
		public static readonly _GUID PRMID_VideoHue = NativeMethods.Id("PRMID_VideoHue");
		public static readonly _GUID PRMID_VideoSaturation = NativeMethods.Id("PRMID_VideoSaturation");
		public static readonly _GUID PRMID_VideoSharpness = NativeMethods.Id("PRMID_VideoSharpness");

		private static KernelDevice Device(void* handle)
		{
			return handle == null ? null : KernelDevice.Of(*(int*)handle);
		}

		private static char* Bstr(string s)
		{
			return s == null ? null : (char*)Marshal.StringToBSTR(s);
		}

		public static int GetDeviceCount()
		{
			return KernelDevice.Attached.Count;
		}

		public static int GetDevice(int index, char** name, _GUID* id, _GUID* deviceId)
		{
			var devices = KernelDevice.Attached;
			if (index < 0 || index >= devices.Count)
				return NativeMethods.E_INVALIDARG;
			*name = Bstr(devices[index].Name);
			*id = new _GUID(devices[index].Id);
			*deviceId = new _GUID(devices[index].DeviceId);
			return NativeMethods.S_OK;
		}

		public static CaptureControlWrp* CreateCaptureControl(_GUID id)
		{
			return NativeMethods.Open<CaptureControlWrp>(KernelDevice.Find(id.Value));
		}

		public static void Release(void* handle, int flags)
		{
			if (handle == null)
				return;
			KernelDevice.Close(*(int*)handle);
			Marshal.FreeHGlobal((IntPtr)handle);
		}

		public static byte* malloc(uint size)
		{
			// A failed allocation throws OutOfMemoryException here, where the C library's malloc
			// returns null, so a caller that checks for a null result never sees one from this
			// stub.
			return (byte*)Marshal.AllocHGlobal((int)size);
		}

		public static void free(void* p)
		{
			Marshal.FreeHGlobal((IntPtr)p);
		}

		public static int SetParameter(void* control, _GUID id, int value)
		{
			KernelDevice device = Device(control);
			if (device == null)
				return NativeMethods.E_FAIL;
			KernelParameter parameter;
			if (!device.Parameters.TryGetValue(id.Value, out parameter) || !parameter.Accepts(value))
				return NativeMethods.E_INVALIDARG;
			parameter.Value = value;
			return NativeMethods.S_OK;
		}

		public static int GetParameter(void* control, _GUID id, int* value)
		{
			KernelDevice device = Device(control);
			int v;
			if (device == null || NativeMethods.GetValue(device, id, out v) != NativeMethods.S_OK)
				return NativeMethods.E_FAIL;
			*value = v;
			return NativeMethods.S_OK;
		}

		public static int GetParameterRange(void* control, _GUID id, int* min, int* max, int* step, int* defaultValue)
		{
			KernelDevice device = Device(control);
			KernelParameter parameter;
			if (device == null || !device.Parameters.TryGetValue(id.Value, out parameter))
				return NativeMethods.E_FAIL;
			*min = parameter.Min;
			*max = parameter.Max;
			*step = parameter.Step;
			*defaultValue = parameter.Default;
			return NativeMethods.S_OK;
		}

		public static int GetAudioInputCount(AudioControlWrp* control)
		{
			KernelDevice device = Device(control);
			return device == null ? 0 : device.AudioSources.Count;
		}

		public static char* GetAudioInputName(AudioControlWrp* control, int index)
		{
			KernelDevice device = Device(control);
			return device == null || index < 0 || index >= device.AudioSources.Count ? null : Bstr(device.AudioSources[index]);
		}

		public static int SetAudioInput(AudioControlWrp* control, char* name)
		{
			KernelDevice device = Device(control);
			int index = device == null ? -1 : device.AudioSources.IndexOf(new string(name));
			if (index < 0)
				return NativeMethods.E_INVALIDARG;
			device.CurrentAudioSource = index;
			return NativeMethods.S_OK;
		}

		public static int SetDefaultAudioInput(AudioControlWrp* control)
		{
			KernelDevice device = Device(control);
			if (device == null || device.AudioSources.Count == 0)
				return NativeMethods.E_FAIL;
			device.CurrentAudioSource = 0;
			return NativeMethods.S_OK;
		}

		public static int GetVideoInputCount(VideoControlWrp* control)
		{
			KernelDevice device = Device(control);
			return device == null ? 0 : device.VideoSources.Count;
		}

		public static int GetVideoInput(VideoControlWrp* control, int index, char** name, int* type, int* typeIndex)
		{
			KernelDevice device = Device(control);
			if (device == null || index < 0 || index >= device.VideoSources.Count)
				return NativeMethods.E_INVALIDARG;
			*name = Bstr(device.VideoSources[index]);
			*type = device.VideoSourceTypes[index];
			*typeIndex = TypeIndex(device, index);
			return NativeMethods.S_OK;
		}

		public static int GetCurrentVideoInput(VideoControlWrp* control, int* index)
		{
			KernelDevice device = Device(control);
			if (device == null || device.CurrentVideoSource < 0)
				return NativeMethods.E_FAIL;
			*index = device.CurrentVideoSource;
			return NativeMethods.S_OK;
		}

		public static int SetVideoInput_1(VideoControlWrp* control, int type, int typeIndex)
		{
			KernelDevice device = Device(control);
			if (device == null)
				return NativeMethods.E_FAIL;
			for (int i = 0; i < device.VideoSources.Count; i++)
			{
				if (device.VideoSourceTypes[i] == type && TypeIndex(device, i) == typeIndex)
				{
					device.CurrentVideoSource = i;
					return NativeMethods.S_OK;
				}
			}
			return NativeMethods.E_INVALIDARG;
		}

		private static int TypeIndex(KernelDevice device, int index)
		{
			int typeIndex = 0;
			for (int i = 0; i < index; i++)
			{
				if (device.VideoSourceTypes[i] == device.VideoSourceTypes[index])
					typeIndex++;
			}
			return typeIndex;
		}

		public static int SetCaptureMode(DeviceControlWrp* control, int mode)
		{
			KernelDevice device = Device(control);
			if (device == null)
				return NativeMethods.E_FAIL;
			device.DeviceMode = mode;
			return NativeMethods.S_OK;
		}

		public static int GetProfileCount(ProfileEnumeratorWrp* enumerator)
		{
			KernelDevice device = Device(enumerator);
			return device == null ? 0 : device.Profiles.Count;
		}

		public static int GetProfile(ProfileEnumeratorWrp* enumerator, int index, _GUID* id, int* videoStandard, char** className, char** name, int* captureFormat, char** data)
		{
			KernelDevice device = Device(enumerator);
			if (device == null || index < 0 || index >= device.Profiles.Count)
				return NativeMethods.E_INVALIDARG;
			KernelProfile profile = device.Profiles[index];
			*id = new _GUID(profile.Id);
			*videoStandard = profile.VideoStandard;
			*className = Bstr(profile.ClassName);
			*name = Bstr(profile.Name);
			*captureFormat = profile.CaptureFormat;
			*data = Bstr(profile.Data);
			return NativeMethods.S_OK;
		}

		/// <summary>Selecting a profile sets the device's capture format and video standard to the profile's.</summary>
		public static int SetProfile(ProfileEnumeratorWrp* enumerator, _GUID id)
		{
			KernelDevice device = Device(enumerator);
			KernelProfile profile = device == null ? null : device.Profiles.Find(p => p.Id == id.Value);
			if (profile == null)
				return NativeMethods.E_INVALIDARG;
			device.Parameter(NativeMethods.PRMID_CaptureFormat.Value).Value = profile.CaptureFormat;
			device.Parameter(NativeMethods.PRMID_VideoStandard.Value).Value = profile.VideoStandard;
			return NativeMethods.S_OK;
		}

		public static int SetParameter_1(SceneDetectWrp* detector, int enabled)
		{
			KernelDevice device = Device(detector);
			if (device == null)
				return NativeMethods.E_FAIL;
			device.SceneDetectEnabled = enabled != 0;
			return NativeMethods.S_OK;
		}

		public static int ExecCommand(SceneDetectWrp* detector)
		{
			KernelDevice device = Device(detector);
			if (device == null || !device.SceneDetectEnabled)
				return NativeMethods.E_FAIL;
			device.ForcedScenes++;
			return NativeMethods.S_OK;
		}

		public static int SetCaptureFile(SceneDetectWrp* detector, char* fileName)
		{
			KernelDevice device = Device(detector);
			if (device == null)
				return NativeMethods.E_FAIL;
			device.SceneListFile = fileName == null ? null : new string(fileName);
			return NativeMethods.S_OK;
		}

		/// <summary>
		/// S_FALSE when no scene is waiting. Otherwise needed gets the size of the scene's 24-bit
		/// pixels; a buffer smaller than that leaves the scene queued and gives E_INVALIDARG.
		/// </summary>
		public static int GetNextScene(SceneDetectWrp* detector, byte* buffer, uint size, uint* needed, int* width, int* height, int* timeStamp)
		{
			KernelDevice device = Device(detector);
			if (device == null || !device.SceneDetectEnabled)
				return NativeMethods.E_FAIL;
			if (device.Scenes.Count == 0)
				return NativeMethods.S_FALSE;
			KernelScene scene = device.Scenes.Peek();
			*needed = (uint)scene.Pixels.Length;
			if (buffer == null || size < *needed)
				return NativeMethods.E_INVALIDARG;
			device.Scenes.Dequeue();
			Marshal.Copy(scene.Pixels, 0, (IntPtr)buffer, scene.Pixels.Length);
			*width = scene.Width;
			*height = scene.Height;
			*timeStamp = scene.TimeStamp;
			return NativeMethods.S_OK;
		}
	}
}
