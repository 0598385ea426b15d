// Stand-in for a capture device attached to the capture driver: it keeps the values set on it, its
// sources, profiles, detected scenes and the frame on its input, and runs no capture graph. A
// device is attached with Attach.
using System;
using System.Collections.Generic;

namespace CyriRel
{
	public class KernelDevice
	{
		private static readonly List<KernelDevice> _attached = new List<KernelDevice>();
		private static readonly Dictionary<int, KernelDevice> _handles = new Dictionary<int, KernelDevice>();
		private static int _nextHandle = 1;

		public string Name;
		public Guid Id;
		public Guid DeviceId;
		public readonly Dictionary<Guid, KernelParameter> Parameters = new Dictionary<Guid, KernelParameter>();
		public readonly List<string> VideoSources = new List<string>();
		public readonly List<int> VideoSourceTypes = new List<int>();
		public readonly List<string> AudioSources = new List<string>();
		public readonly List<KernelProfile> Profiles = new List<KernelProfile>();
		public readonly Queue<KernelScene> Scenes = new Queue<KernelScene>();
		/// <summary>The picture on the device's input now, which a frame grab copies; null for none.</summary>
		public KernelScene Frame;
		public readonly Dictionary<int, string> CameraSettings = new Dictionary<int, string>();
		public int CurrentVideoSource = -1;
		public int CurrentAudioSource = -1;
		public int DeviceMode;
		public uint Operation;
		public bool Prepared;
		public bool Running;
		public bool SceneDetectEnabled;
		public int ForcedScenes;
		public string CaptureFileName;
		public string SceneListFile;
		public int OpenHandles;
		public IntPtr PreviewOwnerWindow;
		public bool AudioPreview;

		public KernelDevice(string name, Guid id, Guid deviceId)
		{
			Name = name;
			Id = id;
			DeviceId = deviceId;
		}

		public static IList<KernelDevice> Attached
		{
			get { lock (_attached) return _attached.ToArray(); }
		}

		public static void Attach(KernelDevice device)
		{
			lock (_attached) _attached.Add(device);
		}

		public static void Detach(KernelDevice device)
		{
			lock (_attached) _attached.Remove(device);
		}

		public static KernelDevice Find(Guid id)
		{
			lock (_attached) return _attached.Find(d => d.Id == id);
		}

		public KernelParameter Parameter(Guid id)
		{
			KernelParameter parameter;
			if (!Parameters.TryGetValue(id, out parameter))
			{
				parameter = new KernelParameter();
				Parameters[id] = parameter;
			}
			return parameter;
		}

		public int Open()
		{
			lock (_handles)
			{
				int handle = _nextHandle++;
				_handles[handle] = this;
				OpenHandles++;
				return handle;
			}
		}

		public static KernelDevice Of(int handle)
		{
			lock (_handles)
			{
				KernelDevice device;
				return _handles.TryGetValue(handle, out device) ? device : null;
			}
		}

		public static void Close(int handle)
		{
			lock (_handles)
			{
				KernelDevice device;
				if (_handles.TryGetValue(handle, out device))
				{
					device.OpenHandles--;
					_handles.Remove(handle);
				}
			}
		}
	}
}
