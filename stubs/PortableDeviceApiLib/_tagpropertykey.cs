// Stand-in for the Portable Devices API's property key: a format id and a property id.
using System;

namespace PortableDeviceApiLib
{
	public struct _tagpropertykey
	{
		public Guid fmtid;
		public uint pid;
	}
}
