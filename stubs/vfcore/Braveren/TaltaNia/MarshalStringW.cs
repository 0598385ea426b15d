// Stand-in for the C++/CLI glue's MarshalStringW: a wide-character copy of a managed string handed to the engine.
using System;

namespace Braveren.TaltaNia
{
	public class MarshalStringW : IDisposable
	{
		private _UMGD _native;

		public MarshalStringW(string value)
		{
			_native = new _UMGD(value);
		}

		public string Value
		{
			get { return _native.Value; }
		}

		public void Dispose()
		{
			_native.Dispose();
		}
	}
}
