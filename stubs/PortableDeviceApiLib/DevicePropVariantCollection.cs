// Stand-in for the Portable Devices API's PROPVARIANT collection: a list.
using System.Collections.Generic;

namespace PortableDeviceApiLib
{
	public class DevicePropVariantCollection : IPortableDevicePropVariantCollection
	{
		internal readonly List<tag_inner_PROPVARIANT> Items = new List<tag_inner_PROPVARIANT>();

		public void Add(ref tag_inner_PROPVARIANT value)
		{
			Items.Add(value);
		}
	}
}
