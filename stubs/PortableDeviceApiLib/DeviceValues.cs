// Stand-in for the Portable Devices API's property value set: values kept by key.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
	public class DeviceValues : IPortableDeviceValues
	{
		private const int E_NOT_FOUND = unchecked((int)0x80070490);
		private readonly Dictionary<_tagpropertykey, object> _values = new Dictionary<_tagpropertykey, object>();

		internal void Set(_tagpropertykey key, object value)
		{
			_values[key] = value;
		}

		private T Get<T>(_tagpropertykey key)
		{
			object value;
			if (!_values.TryGetValue(key, out value) || !(value is T))
				throw new COMException("Element not found.", E_NOT_FOUND);
			return (T)value;
		}

		public void GetStringValue(ref _tagpropertykey key, out string value) { value = Get<string>(key); }
		public void GetGuidValue(ref _tagpropertykey key, out Guid value) { value = Get<Guid>(key); }
		public void GetSignedLargeIntegerValue(ref _tagpropertykey key, out long value) { value = Get<long>(key); }

		public void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT value)
		{
			value = new tag_inner_PROPVARIANT { vt = 31, pwszVal = Get<string>(key) };
		}
	}
}
