// Stand-in for the native 16-byte GUID the capture driver's parameter and device ids are given in.
using System;

namespace CyriRel
{
	public struct _GUID
	{
		public Guid Value;

		public _GUID(Guid value)
		{
			Value = value;
		}
	}
}
