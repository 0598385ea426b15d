// Stand-in for the C++/CLI glue's _UMGD: an unmanaged wide-character copy of a managed string, freed on Dispose.
using System;
using System.Runtime.InteropServices;

namespace Braveren.TaltaNia
{
	public struct _UMGD : IDisposable
	{
		private string _value;
		private IntPtr _native;

		public _UMGD(string value)
		{
			_value = value;
			_native = value == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(value);
		}

		public string Value
		{
			get { return _value; }
		}

		public void Dispose()
		{
			if (_native != IntPtr.Zero)
				Marshal.FreeHGlobal(_native);
			_native = IntPtr.Zero;
		}

		public static unsafe implicit operator ushort*(_UMGD s)
		{
			return (ushort*)s._native;
		}
	}
}
