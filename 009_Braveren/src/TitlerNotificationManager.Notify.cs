using System.Threading;

public partial class TitlerNotificationManager
{
	/// <summary>
	/// The notify thread: each signal hands the queued title changes to their clients, in the order
	/// they came, until Shutdown sets the cancel event.
	/// </summary>
	private void NotifyClientThreadProc()
	{
		WaitHandle[] handles = new WaitHandle[] { _cancelEvent, _notifyEvent };
		while (WaitHandle.WaitAny(handles) != 0)
		{
			ChangeBufferEntry[] changes;
			lock (_titlers)
			{
				changes = _changeQueue.ToArray();
				_changeQueue.Clear();
			}
			NotifyClients(changes);
			foreach (ChangeBufferEntry entry in changes)
			{
				entry.Dispose();
			}
		}
	}
}
