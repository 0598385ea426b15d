using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;

public partial class NotificationManager
{
	/// <summary>
	/// The manager of one open document's change notices: registered under the document's id, where
	/// its instances (ManagerByDocId) find it while it lives; it takes over the document's handle.
	/// </summary>
	public NotificationManager(UInt32 documentId, ObjectHandle document)
	{
		_clients = new List<global::INotificationClient>();
		_cpDocument = document;
		_uStateRegID = UInt32.MaxValue;
		lock (_notificationManagers)
		{
			_notificationManagers[documentId] = new WeakReference(this);
		}
	}

	/// <summary>
	/// The id the manager is registered under in the managers' map; UInt32.MaxValue once it is gone.
	/// </summary>
	private UInt32 GetDocumentId()
	{
		lock (_notificationManagers)
		{
			foreach (KeyValuePair<UInt32, WeakReference> pair in _notificationManagers)
			{
				if (ReferenceEquals(pair.Value.Target, this))
				{
					return pair.Key;
				}
			}
		}
		return UInt32.MaxValue;
	}

	/// <summary>
	/// The notify thread: each signal drains the buffers of every live manager, in arrival order,
	/// until ShutdownNotify sets the cancel event.
	/// </summary>
	private static void NotifyClientThreadProc()
	{
		WaitHandle[] handles = new WaitHandle[] { _cancelEvent, _notifyEvent };
		while (WaitHandle.WaitAny(handles) != 0)
		{
			List<NotificationManager> managers = new List<NotificationManager>();
			lock (_notificationManagers)
			{
				foreach (WeakReference reference in _notificationManagers.Values)
				{
					NotificationManager manager = reference.Target as NotificationManager;
					if (manager != null)
					{
						managers.Add(manager);
					}
				}
			}
			foreach (NotificationManager manager in managers)
			{
				while (manager.NotifyClients())
				{
				}
			}
		}
	}

	/// <summary>
	/// Hands one document version to the clients with the object changes gathered for it. The
	/// engine's reason is a DocumentChangeType number. The entry is kept until the next one comes,
	/// so its root object stays alive while the clients read the version.
	/// </summary>
	private void NotifyClients(global::INotificationClient[] clients, ref DocumentChangeEntry entry)
	{
		List<ObjectChangedInfo> changes;
		lock (_changeList)
		{
			changes = new List<ObjectChangedInfo>(_changeList);
			_changeList.Clear();
		}
		foreach (global::INotificationClient client in clients)
		{
			client.NotifyChanged(entry.Version, (DocumentChangeType)entry.Reason, changes);
		}
		if (_previousChangeEntry != null && _previousChangeEntry.RootObject != null)
		{
			_previousChangeEntry.RootObject.Dispose();
		}
		_previousChangeEntry = entry;
	}

	/// <summary>
	/// Takes the manager out of the managers' map, so no more changes are buffered for it.
	/// </summary>
	private void nlo()
	{
		lock (_notificationManagers)
		{
			UInt32 documentId = GetDocumentId();
			if (documentId != UInt32.MaxValue)
			{
				_notificationManagers.Remove(documentId);
			}
		}
	}
}
