// Stand-in for the Portable Devices API's device object: the device is a folder, "DEVICE" its root
// object, and every other object id the full path of a file or folder in it. Changes to the folder
// are reported to the advised event sinks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
	public class PortableDeviceClass : PortableDevice, IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
	{
		private const string RootId = "DEVICE";
		private const int E_NOT_FOUND = unchecked((int)0x80070490);
		private string _folder;
		private FileSystemWatcher _watcher;
		private readonly Dictionary<string, IPortableDeviceEventCallback> _sinks = new Dictionary<string, IPortableDeviceEventCallback>();

		public void Open(string deviceId, IPortableDeviceValues clientInformation)
		{
			if (!Directory.Exists(deviceId))
				throw new COMException("The device is not connected.", E_NOT_FOUND);
			_folder = deviceId;
		}

		public void Close()
		{
			if (_watcher != null)
				_watcher.Dispose();
			_watcher = null;
			_folder = null;
		}

		public void Content(out IPortableDeviceContent content)
		{
			content = this;
		}

		public void Advise(uint flags, IPortableDeviceEventCallback callback, IPortableDeviceValues parameters, out string cookie)
		{
			cookie = Guid.NewGuid().ToString();
			lock (_sinks)
				_sinks[cookie] = callback;
			if (_watcher == null && _folder != null)
			{
				_watcher = new FileSystemWatcher(_folder) { IncludeSubdirectories = true };
				_watcher.Created += (s, e) => Notify(e.FullPath);
				_watcher.Deleted += (s, e) => Notify(e.FullPath);
				_watcher.Renamed += (s, e) => Notify(e.FullPath);
				_watcher.EnableRaisingEvents = true;
			}
		}

		public void Unadvise(string cookie)
		{
			if (cookie != null)
				lock (_sinks)
					_sinks.Remove(cookie);
		}

		private void Notify(string objectId)
		{
			DeviceValues values = new DeviceValues();
			values.Set(WpdKeys.ObjectId, objectId);
			IPortableDeviceEventCallback[] sinks;
			lock (_sinks)
				sinks = _sinks.Values.ToArray();
			foreach (IPortableDeviceEventCallback sink in sinks)
				sink.OnEvent(values);
		}

		private string PathOf(string objectId)
		{
			if (_folder == null)
				throw new COMException("The device is not open.", E_NOT_FOUND);
			string path = objectId == RootId ? _folder : objectId;
			if (!path.StartsWith(_folder, StringComparison.Ordinal) || !(File.Exists(path) || Directory.Exists(path)))
				throw new COMException("Element not found.", E_NOT_FOUND);
			return path;
		}

		public void EnumObjects(uint flags, string parentObjectId, IPortableDeviceValues filter, out IEnumPortableDeviceObjectIDs objectIds)
		{
			string path = PathOf(parentObjectId);
			string[] ids = Directory.Exists(path) ? Directory.GetFileSystemEntries(path) : new string[0];
			Array.Sort(ids, StringComparer.Ordinal);
			objectIds = new ObjectIdEnumerator(ids);
		}

		public void Properties(out IPortableDeviceProperties properties)
		{
			properties = this;
		}

		public void Transfer(out IPortableDeviceResources resources)
		{
			resources = this;
		}

		public void GetValues(string objectId, IPortableDeviceKeyCollection keys, out IPortableDeviceValues values)
		{
			string path = PathOf(objectId);
			DeviceValues result = new DeviceValues();
			string name = Path.GetFileName(path);
			result.Set(WpdKeys.ObjectId, objectId);
			result.Set(WpdKeys.ObjectName, objectId == RootId ? name : Path.GetFileNameWithoutExtension(path));
			result.Set(WpdKeys.OriginalFileName, name);
			result.Set(WpdKeys.DateModified, File.GetLastWriteTime(path).ToString("M/d/yyyy h:m:s tt", CultureInfo.CurrentCulture));
			if (objectId == RootId)
			{
				result.Set(WpdKeys.FriendlyName, name);
				result.Set(WpdKeys.ContentType, WpdKeys.FunctionalObject);
			}
			else if (Directory.Exists(path))
			{
				result.Set(WpdKeys.ContentType, WpdKeys.Folder);
			}
			else
			{
				string extension = Path.GetExtension(path);
				result.Set(WpdKeys.ContentType, WpdKeys.IsImage(extension) ? WpdKeys.Image : WpdKeys.Unspecified);
				result.Set(WpdKeys.ObjectFormat, WpdKeys.Format(extension));
				result.Set(WpdKeys.Size, new FileInfo(path).Length);
			}
			values = result;
		}

		/// <summary>
		/// The data of a file; its thumbnail is the picture itself, and only pictures have one.
		/// </summary>
		public void GetStream(string objectId, ref _tagpropertykey key, uint mode, ref uint optimalBufferSize, out IStream stream)
		{
			string path = PathOf(objectId);
			bool thumbnail = key.Equals(WpdKeys.ResourceThumbnail);
			if (!File.Exists(path) || !(thumbnail ? WpdKeys.IsImage(Path.GetExtension(path)) : key.Equals(WpdKeys.ResourceDefault)))
				throw new COMException("Element not found.", E_NOT_FOUND);
			optimalBufferSize = 262144;
			stream = FileObjectStream.Open(path);
		}

		public void Delete(uint options, IPortableDevicePropVariantCollection objectIds, ref IPortableDevicePropVariantCollection results)
		{
			foreach (tag_inner_PROPVARIANT id in ((DevicePropVariantCollection)objectIds).Items)
			{
				string path = PathOf(id.pwszVal);
				if (File.Exists(path))
					File.Delete(path);
				else
					Directory.Delete(path, false);
			}
		}
	}
}
