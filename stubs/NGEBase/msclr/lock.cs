// Stand-in for the C++ support library's msclr::lock (msclr/lock.h), compiled into 009's project.
using System;
using System.Threading;

namespace msclr
{
	/// <summary>
	/// Holds the monitor of an object from construction until release or Dispose; a timeout below
	/// zero waits without end.
	/// </summary>
	public sealed class @lock : IDisposable
	{
		private readonly object _target;
		private bool _held;

		public @lock(object target, int timeout)
		{
			_target = target;
			if (timeout < 0)
			{
				Monitor.Enter(_target);
				_held = true;
			}
			else
			{
				_held = Monitor.TryEnter(_target, timeout);
				if (!_held)
				{
					throw new TimeoutException();
				}
			}
		}

		public void release()
		{
			if (_held)
			{
				_held = false;
				Monitor.Exit(_target);
			}
		}

		public void Dispose()
		{
			release();
		}
	}
}
