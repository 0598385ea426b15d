using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

public partial class TitlerNotificationManager
{
	/// <summary>
	/// Queues one batch of changes for the titler's client and wakes the notify thread; a titler with
	/// no client registered drops them.
	/// </summary>
	public void QueueChanges(uint titlerId, List<TitleChangedInfo> changes)
	{
		lock (_titlers)
		{
			WeakReference client;
			if (!_titlers.TryGetValue(titlerId, out client))
				return;
			ChangeBufferEntry entry = new ChangeBufferEntry();
			entry.TitlerNotificationClient = client;
			entry.ChangeList = changes;
			_changeQueue.Add(entry);
		}
		_notifyEvent.Set();
	}
}
