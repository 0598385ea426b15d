// Stand-in for the Portable Devices API's device manager: every folder in DevicesFolder is a
// connected portable device, its id the folder's path.
using System;
using System.IO;

namespace PortableDeviceApiLib
{
	public class PortableDeviceManagerClass
	{
		/// <summary>Where the stand-in devices are; a folder in the temporary folder unless set.</summary>
		public static string DevicesFolder = Path.Combine(Path.GetTempPath(), "PortableDevices");

		private string[] _devices = new string[0];

		public void RefreshDeviceList()
		{
			_devices = Directory.Exists(DevicesFolder) ? Directory.GetDirectories(DevicesFolder) : new string[0];
			Array.Sort(_devices, StringComparer.Ordinal);
		}

		/// <summary>With no array, count receives the number of devices; otherwise the array is filled.</summary>
		public void GetDevices(string[] deviceIds, ref uint count)
		{
			if (deviceIds != null)
				Array.Copy(_devices, deviceIds, Math.Min(deviceIds.Length, _devices.Length));
			count = (uint)_devices.Length;
		}
	}
}
