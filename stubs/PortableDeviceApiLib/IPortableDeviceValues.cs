// Stand-in for the Portable Devices API's property value set.
using System;

namespace PortableDeviceApiLib
{
	public interface IPortableDeviceValues
	{
		void GetStringValue(ref _tagpropertykey key, out string value);
		void GetGuidValue(ref _tagpropertykey key, out Guid value);
		void GetSignedLargeIntegerValue(ref _tagpropertykey key, out long value);
		void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT value);
	}
}
