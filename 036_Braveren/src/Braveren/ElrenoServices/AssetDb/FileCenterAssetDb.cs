/*
 * Forwards asset database work to a native library through interop calls, keeps its own session
 * and notification state, and handles virtual records through VirtualQuery. The instance
 * subscribes to its own change event, so the StartUpCompleted and StartUpFailed notifications set
 * _sessionStarted and signal _dbStartedEvent, and most operations wait on that before calling
 * native code. Change notifications enter through RaiseEvent; inside a command transaction they
 * are queued and merged, otherwise they go to a copy of the handler list. TagAdded notifications
 * feed most-recently-used tag lists that are saved to settings on each change. An unmanaged
 * notification wrapper is allocated in the constructor and freed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Threading;
using Braveren.AppFramework;

namespace Braveren.ElrenoServices.AssetDb
{
    using System.Collections.Generic;
    using Braveren.ElrenoServices;
    using System.Security.Permissions;

	/// <summary>
	///  An implementation of IAssetDb that uses the File Central asset database.
	/// </summary>
	/// <remarks>
	///  <para>This class forwards DB operations to the unmanaged file center library.
	///  </para>
	///  <para> You need to invoke Dispose on instances of this class to explicitly
	///  free the resources held in unmanaged memory.  Once an explicit Dispose has been called, you mustn't call any other functions on 
	///  the FileCenterAssetDb instance.
	///  </para>
	/// </remarks>
	public partial class FileCenterAssetDb : IAssetDb, IAssetDbQuery, IDisposable
	{
		#region Private Data

		private const uint TraceModule = 6;
		private const uint TraceLevel = 10;
		private const uint TraceLevelDetail = 11;

		/// <summary>
		/// Points to unmanaged memory from AllocHGlobal that is set up in the constructor and torn
		/// down and freed in ReleaseNotificationWrapper, which then resets it to null.
		/// </summary>
		unsafe private AssetDbNotificationWrapper* _notificationWrapper;
		private List<EventHandler<AssetDbChangedEventArgs>> _eventHandlers;
		/// <summary>
		/// Notifications held back during a command transaction; read and changed only while
		/// _eventHandlerLock is held.
		/// </summary>
		private LinkedList<AssetDbChangedEventArgs> _pendingDbChanges;
		private Object _eventHandlerLock;
		private Object _dbSortLock;
		private bool _disposed;
		private bool _isSortAscending;
		private bool _isInCommandTransaction = false;
		private ManualResetEvent _dbStartedEvent;
		private bool _sessionStarted;
		private Dictionary<int, ResultsArray> _sortedQueryResults;
		private string _customDbDirectory;
		private List<string> _recentlyAddedTags;
		/// <summary>
		/// Per-class recent system tag lists keyed by class id; this dictionary is also the lock
		/// object for both recent tag lists.
		/// </summary>
		private Dictionary<string, List<string>> _recentlyAddedSystemTags;

		// localized bin names
		IAssetTypeRegistry _assetTypeRegistry = null;
		/// <summary>
		/// Indexed by GroupHelper.DateGroup values, plus day or month offsets; stays null when no
		/// IStringTranslator is available.
		/// </summary>
		String[] _localizedGroupNames = null;
		IStatistics _statistics = null;
		private bool _isExit;

		#endregion

		#region Life Cycle

		public unsafe FileCenterAssetDb()
		{
			_sessionStarted = false;
			_disposed = false;

			// create the notification class and associates it with us
			unsafe
			{
				AssetDbNotificationWrapper* wrapper = null;
				try
				{
					// AllocHGlobal gives raw memory with no constructor run, so Setup must
					// initialise the wrapper and link it to this instance before anything else
					// uses it.
					wrapper = (AssetDbNotificationWrapper*)Marshal.AllocHGlobal(sizeof(AssetDbNotificationWrapper));
					if (wrapper != null)
					{
						wrapper->Setup(this);
					}
				}
				catch (Exception)
				{
					if (wrapper != null)
					{
						// A failure in Setup frees the block before rethrowing, so a failed
						// construction leaves no unmanaged memory behind.
						Marshal.FreeHGlobal((IntPtr)wrapper);
					}

					throw;
				}
				_notificationWrapper = wrapper;
			}

			// create the event handler lock object
			_eventHandlerLock = new Object();

			// create the DB sort lock object
			_dbSortLock = new Object();

			// we subscribe to the db changed event ourselves
			AssetDbChanged += OnAssetDbChanged;

			_dbStartedEvent = new ManualResetEvent(false);
			_sortedQueryResults = new Dictionary<int, ResultsArray>();

			_recentlyAddedTags = new List<string>();
			_recentlyAddedSystemTags = new Dictionary<string, List<string> >();

			_statistics = PublicInterface.Get<IStatistics>();

			_pendingDbChanges = new LinkedList<AssetDbChangedEventArgs>();
			InitLocalizedGroupNames();
			_isExit = false;
			// Keeps the instance reachable until construction has finished with the native
			// wrapper.
			GC.KeepAlive(this);

		} // ctor

		/// <summary>
		/// Explicit disposal path: frees the wrapper, then marks the instance disposed; the trace
		/// line is written only on this path.
		/// </summary>
		private void DisposeInstance()
		{
			DebugLog.Traceln(TraceModule, TraceLevel, "Disposing FileCenterAssetDb instance");
			ReleaseNotificationWrapper();
			_disposed = true;
		}

		unsafe private void ReleaseNotificationWrapper()
		{
			AssetDbNotificationWrapper* wrapper = _notificationWrapper;
			if (null != wrapper)
			{
				// TearDown runs before the memory is freed so the wrapper can unlink itself while
				// its fields are still valid; nulling the field afterwards makes a second call do
				// nothing.
				wrapper->TearDown();
				Marshal.FreeHGlobal((IntPtr)wrapper);
				_notificationWrapper = null;
			}
			// Keeps this instance reachable until the wrapper has been released.
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool isDisposing)
		{
			// Both paths release the wrapper; only explicit disposal traces and sets _disposed.
			if (isDisposing)
			{
				DisposeInstance();
			}
			else
			{
				ReleaseNotificationWrapper();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Disposal has already released the unmanaged wrapper, so no finalization is
			// requested.
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Public Members

		#region IAssetDb

		public virtual string Description
		{
			get
			{
				// the specific asset DB class doesn't specify localized versions of its
				// Description and DatabaseDirectory - handle this when full DB customization is used
				return "FileCenterAssetDb";
			}
		}

		public virtual event EventHandler<AssetDbChangedEventArgs> AssetDbChanged
		{
			add
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "Adding FileCenterAssetDb notification handler");

				try
				{
					// Handlers are stored in a plain list, so the same delegate can be added more
					// than once and is then invoked once per entry; null values are ignored.
					Monitor.Enter(_eventHandlerLock);
					if (_eventHandlers == null)
					{
						_eventHandlers = new List<EventHandler<AssetDbChangedEventArgs>>();
					}
					if (value != null)
					{
						_eventHandlers.Add(value);
					}
				}
				finally
				{
					Monitor.Exit(_eventHandlerLock);
				}
			}
			remove
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "Removing FileCenterAssetDb notification handler");

				try
				{
					Monitor.Enter(_eventHandlerLock);
					var list = _eventHandlers;
					// List.Remove drops only the first matching entry, so a handler added twice
					// needs two removals.
					if (list != null)
						list.Remove(value);
				}
				finally
				{
					Monitor.Exit(_eventHandlerLock);
				}
			}
		}

		private void raise_AssetDbChanged(object sender, AssetDbChangedEventArgs e)
		{
			if (_eventHandlers != null)
			{
				List<EventHandler<AssetDbChangedEventArgs>> eventHandlers = null;
				try
				{
					Monitor.Enter(_eventHandlerLock);
					eventHandlers = new List<EventHandler<AssetDbChangedEventArgs>>();
					// Handlers run on this copy outside the lock, so a handler can add or remove
					// handlers, or another thread can register, without changing the list being
					// enumerated.
					eventHandlers.AddRange(_eventHandlers); // make a copy to avoid enumeration issues
				}
				finally
				{
					Monitor.Exit(_eventHandlerLock);
				}

				if (eventHandlers != null)
				{
					foreach (EventHandler<AssetDbChangedEventArgs> handler in eventHandlers)
					{
						if (handler != null)
						{
							DebugLog.Traceln(TraceModule, TraceLevelDetail, "Invoking FileCenterAssetDb notification handler");
							// Each handler is isolated, so one that throws is logged and the rest
							// are still called.
							try
							{
								handler(sender, e);
							}
							catch (Exception ex)
							{
								DebugLog.Traceln(TraceModule, TraceLevel, "AssetDbChanged::raise(): exception (" + ex.Message + ") caught");
							}
						}
					}
				}
			}
		}

		public virtual void StartUp()
		{
			StartUp(null);
		}

		public virtual void WaitStartUp()
		{
			// Waits in native code with the largest possible timeout and does not consult
			// _sessionStarted.
			MayaFileCenterInterop.fc_api_wait_for_startup(uint.MaxValue);
			GC.KeepAlive(this);
		}

		public virtual void ShutDown()
		{
			// Set even when no session is running.
			_isExit = true;
			// When _sessionStarted is true, WaitSessionStarted returns at once, so this only adds
			// a guard; the native shutdown and wait run only for an active session.
			if (_sessionStarted && WaitSessionStarted())
			{
				MayaFileCenterInterop.fc_api_sync_shutdown();
				MayaFileCenterInterop.fc_api_wait_for_finish(uint.MaxValue);
				_sessionStarted = false;
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb shutdown completed");
				GC.KeepAlive(this);
			}
		}

		public virtual bool IsRunning
		{
			get { return _sessionStarted; }
		}

		/// <summary>
		/// Returns false when the session is not ready or the record type is not handled; the
		/// record is marked clean only when the add succeeded.
		/// </summary>
		public virtual bool AddRecord(DbRecord record)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::AddRecord({0}): session not active",
					record.DisplayName);
				return false;
			}
			bool recordAdded = false;
			// Types are tried in the order Fx record, file record, sub record, and the first cast
			// that succeeds chooses the add method.
			DbFxRecord fxRecord = record as DbFxRecord;
			if (fxRecord != null)
			{
				recordAdded = AddFxRecord(fxRecord);
			}
			else
			{
				DbFileRecord fileRecord = record as DbFileRecord;
				if (fileRecord != null)
				{
					recordAdded = AddFileRecord(fileRecord);
				}
				else
				{
					DbSubRecord subrecord = record as DbSubRecord;
					if (subrecord != null)
					{
						recordAdded = AddSubRecord(subrecord);
					}
					else
					{
						DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::AddRecord({0}): Record type {1} not supported",
							record.DisplayName,
							record.GetType().FullName);
					}
				}
			}
			if (recordAdded)
			{
				record.MarkClean();
			}

			// Uptime activity is reported once the session is ready, whether or not the add
			// succeeded.
			IStatistics stats = _statistics;
			if (stats != null)
				stats.ReportUptimeActivity(ActivityType.OtherActivity);

			return recordAdded;
		}

		/// <summary>
		/// Only virtual records are realized; for any other record this returns false with
		/// realizedRecord left null.
		/// </summary>
		public virtual bool RealizeRecord(DbRecord record, ref DbRecord realizedRecord)
		{
			realizedRecord = null;

			//If record is virtual realize it as a non virtual record
			if (VirtualQuery.IsVirtualRecord(record.Id))
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::UpdateRecord({0}): realizing virtual record", record.DisplayName);
				// Builds a copy through the runtime type's constructor that takes a record, so the
				// input record keeps its Virtual flag while the copy loses it.
				var newRecord = Activator.CreateInstance(record.GetType(), new object[] { record }) as DbRecord;
				newRecord.StatusFlags &= ~DbRecordStatusFlags.Virtual;

				// If this fails, realizedRecord stays null and the copy is discarded.
				if (!VirtualQuery.RealizeVirtualRecordAsVariation(newRecord))
				{
					DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::UpdateRecord({0}): RealizeVirtualRecordAsVariation failed",
					newRecord.DisplayName);

					return false;
				}
				realizedRecord = newRecord;
				return true;
			}

			return false;
		}
		public virtual bool RemoveRecord(uint recordId)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::RemoveRecord({0}): session not active",
					recordId);
				return false;
			}
			IStatistics stats = _statistics;
			if (stats != null)
				stats.ReportUptimeActivity(ActivityType.OtherActivity);

			// The native delete result is passed straight back to the caller.
			bool deleteSucceeded = MayaFileCenterInterop.fc_api_delete_record(recordId);
			DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::RemoveRecord({0}): DeleteRecord() returned {1}",
				recordId, (deleteSucceeded ? "true" : "false"));
			GC.KeepAlive(this);
			return deleteSucceeded;
		}

		unsafe public virtual void Purge()
		{
			// The running state is captured before ShutDown clears it, so the database is
			// restarted only when it had been running.
			bool sessionStarted = _sessionStarted;
			ShutDown();
			// Purges the custom directory when one is set, otherwise passes null to the native
			// purge.
			if (_customDbDirectory != null)
			{
				using (ManagedFileHandle customDbDir = new ManagedFileHandle(_customDbDirectory))
				{
					MayaFileCenterInterop.fc_api_purge(customDbDir);
				}
			}
			else
			{
				MayaFileCenterInterop.fc_api_purge(null);
			}
			if (sessionStarted)
			{
				// Restarts with the same directory and blocks until native startup completes
				// before returning.
				StartUp(_customDbDirectory);
				WaitStartUp();
			}

			GC.KeepAlive(this);
		}

		public virtual bool AddSystemTag(String systemTagClassId, String tag)
		{
			// A system tag is stored as one ordinary tag whose name wraps the class id and tag, so
			// the plain tag methods do the work.
			return AddTag(SystemTagUtil.WrapSystemTagName(systemTagClassId, tag));
		}

		public virtual bool DeleteSystemTag(String systemTagClassId, String tag)
		{
			return DeleteTag(SystemTagUtil.WrapSystemTagName(systemTagClassId, tag));
		}

		public virtual bool RenameSystemTag(String systemTagClassId, String tag, String newTag)
		{
			// Both the old and new names are wrapped with the same class id, so a rename cannot
			// move a tag to another class.
			return RenameTag(SystemTagUtil.WrapSystemTagName(systemTagClassId, tag),
				SystemTagUtil.WrapSystemTagName(systemTagClassId, newTag));
		}

		public virtual bool QuerySystemTag(String systemTagClassId, String tag)
		{
			return QueryTag(SystemTagUtil.WrapSystemTagName(systemTagClassId, tag));
		}

		/// <summary>
		/// Chooses a lookup by the runtime type of the pattern; for an unsupported type it returns
		/// false and leaves recordId unchanged.
		/// </summary>
		public virtual bool FindRecord(DbRecordKeyPattern pattern, ref uint recordId)
		{
			var filePattern = pattern as DbFileRecordKeyPattern;
			if (filePattern != null)
			{
				return FindFileRecord(filePattern, ref recordId);
			}
			var fxPattern = pattern as DbFxRecordKeyPattern;
			if (fxPattern != null)
			{
				return FindFxRecord(fxPattern, ref recordId);
			}
			var subClipPattern = pattern as DbSubClipKeyPattern;
			if (subClipPattern != null)
			{
				var timeOffset = subClipPattern.Offset;
				// Sub clips are found by time offset within their super record, and
				// DbRecord.InvalidId means no match.
				recordId = VirtualQuery.FindByTimeOffset(subClipPattern.SuperRecordId, timeOffset);
				return recordId != DbRecord.InvalidId;
			}
			DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::FindRecord({0}): DbRecordKeyPattern type not supported",
				pattern.GetType().FullName);
			return false;
		}

		public virtual List<uint> Query(string queryExpression)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::Query({0}): session not active",
					queryExpression);
				// When the session is not ready this overload returns an empty list, whereas
				// QueryStoreResults returns null, so callers of each must check differently.
				return new List<uint>();
			}
			return Query(queryExpression,
						   DbRecordSortKey.None, // sortKey
						   DbRecordSortOrder.Ascending, // sortOrder
						   DbRecordSortKey.None, // secondarySortKey
						   DbRecordSortOrder.Ascending, // secondarySortOrder
						   -1); // Don't store the results
		}

		public virtual List<uint> QueryStoreResults(string queryExpression, int storedResultsId)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::Query({0}): session not active",
					queryExpression);
				return null;
			}

			return Query(queryExpression,
						   DbRecordSortKey.None, // sortKey
						   DbRecordSortOrder.Ascending, // sortOrder
						   DbRecordSortKey.None, // secondarySortKey
						   DbRecordSortOrder.Ascending, // secondarySortOrder
						   storedResultsId); //storeresultId
		}

		public virtual List<uint> Sort(IEnumerable<uint> recordIds,
										 DbRecordSortKey level1SortKey,
										 DbRecordSortOrder level1SortOrder,
										 DbRecordSortKey level2SortKey,
										 DbRecordSortOrder level2SortOrder)
		{
			// The ids are sorted in a ResultsArray and copied into a List before the using block
			// disposes the array.
			using (ResultsArray sortedResults = new ResultsArray(recordIds))
			{
				SortInPlace(sortedResults,
							level1SortKey, level1SortOrder,
							level2SortKey, level2SortOrder);

				return sortedResults.ToList();
			}
		}

		unsafe public virtual bool Qualify(uint recordId, string queryExpression)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::Qualify({0}): session not active", recordId);
				return false;
			}
			// Virtual queries are not passed to native code; the result depends only on whether
			// the id is a virtual record.
			if (VirtualQuery.IsVirtualQuery(queryExpression))
			{
				// Within C# there is no guarantee that virtual record ID's will remain consistent
				// from one invocation to the next. Ignore virtual query match in Qualify and return
				// true if record is indeed virtual
				return VirtualQuery.IsVirtualRecord(recordId);
			}

			// System tag terms must be rewritten into wrapped tag names before native code can
			// match them.
			queryExpression = ConvertWildcards(queryExpression);

			bool qualified;
			using (ManagedFileHandle expr = new ManagedFileHandle(queryExpression))
			{
				qualified = MayaFileCenterInterop.Qualify(expr,
														  recordId);
			}
			DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::Qualify(): {2} returned from Qualify({0}, {1})",
				queryExpression, recordId, qualified ? "true" : "false");
			GC.KeepAlive(this);
			return qualified;
		}

		public virtual IDbObject GetDbObject(uint recordId)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::GetDbObject({0}): session not active",
					recordId);
				return null;
			}
			// Returns null both when the session is not ready and when the record cannot be
			// retrieved.
			DbRecord record = RetrieveRecord(recordId);
			if (record != null)
			{
				return new FileCenterDbObject(this, record);
			}
			return null;
		}

		public virtual void RefreshDbObject(IDbObject dbObject, AssetDbChangedEventArgs e)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::Refresh({0}): session not active",
					dbObject);
				return;
			}
			// Refreshes only when the change event lists this object's record id, so unrelated
			// notifications cost no database read.
			if (e.RecordIds.Contains(dbObject.Record.Id))
			{
				RefreshDbObject(dbObject);
			}
		}

		public virtual void RefreshDbObject(IDbObject dbObject)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::Refresh({0}): session not active",
					dbObject);
				return;
			}
			DbRecord record = RetrieveRecord(dbObject.Record.Id);
			if (record != null)
			{
				// Only FileCenterDbObject instances are updated; other IDbObject types, or a
				// record that can no longer be retrieved, leave the object unchanged.
				FileCenterDbObject afcDbObj = dbObject as FileCenterDbObject;
				if (afcDbObj != null)
				{
					afcDbObj.Refresh(record);
				}
			}
		}

		public virtual IEnumerable<string> RecentlyAddedTags
		{
			// Returns a copy taken under the same lock AddToRecentTagList uses, so callers can
			// enumerate it while new tags arrive.
			get { lock (_recentlyAddedSystemTags) { return new List<string>(_recentlyAddedTags); } }
		}

		/// <summary>
		/// An unknown class id gives a new empty list, never null.
		/// </summary>
		public virtual IEnumerable<string> GetRecentlyAddedSystemTags(String systemTagId)
		{
			List<string> values = null;
			lock (_recentlyAddedSystemTags)
			{
				if (_recentlyAddedSystemTags.TryGetValue(systemTagId, out values))
				{
					return new List<string>(values);
				}
			}
			return new List<string>();
		}

		/// <summary>
		/// Gets the group object values for a favorites folder record.
		/// </summary>
		/// <param name="name">The favorite name.</param>
		/// <returns></returns>
		public virtual IList<GroupValueRange> GetGroupValueRangeForFavoritesRecord(String name)
		{
			// For "A/B/C" the ranges are "A", "A/B" and "A/B/C"; an empty or null name adds none
			// and the method returns null.
			var valueList = new List<GroupValueRange>();

			AddGroupStringValuesForPath(name, valueList);
			return valueList.Count > 0 ? valueList : null;
		}

		unsafe public virtual void CreateSubClips(Guid masterRecordGuid)
		{
			// The master record Guid is converted to the native GUID layout before the call.
			MayaFileCenterInterop.fc_api_create_subclips(InteropUtil.GuidConverter.GuidToGUID(ref masterRecordGuid), null, 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns a reserved virtual id for a given record guid
		/// </summary>
		public virtual uint VirtualIdForGuid(System.Guid recordGuid)
		{
			return VirtualQuery.VirtualIdForGuid(recordGuid);
		}

		public virtual DbRecord GetVirtualRecord(uint recordId)
		{
			return VirtualQuery.GetVirtualRecord(recordId);
		}

		#endregion

		#endregion

		#region FileCenterAssetDb Specific Members

		/// <summary>
		/// Checks the transaction flag under the lock; inside a transaction the event is queued and
		/// returns, and the finally block still releases the lock.
		/// </summary>
		public void RaiseEvent(AssetDbChangedEventArgs e)
		{
			DebugLog.Traceln(TraceModule, TraceLevelDetail, "FileCenterAssetDb::RaiseEvent(): event ID {0}",
				(int)e.Action);
			try
			{
				Monitor.Enter(_eventHandlerLock);
				if (_isInCommandTransaction)
				{
					QueueChangeNotification(e);
					return;
				}
			}
			finally
			{
				Monitor.Exit(_eventHandlerLock);
			}

			// Dispatch happens after the lock is released so handlers do not run while other
			// threads are blocked on _eventHandlerLock.
			raise_AssetDbChanged(this, e);
		}

		public void EnterCommandTransaction()
		{
			try
			{
				Monitor.Enter(_eventHandlerLock);
				// A single flag with no nesting count, so the first LeaveCommandTransaction ends
				// the transaction even after several Enter calls.
				_isInCommandTransaction = true;
			}
			finally
			{
				Monitor.Exit(_eventHandlerLock);
			}
		}

		public void LeaveCommandTransaction()
		{
			IEnumerable<AssetDbChangedEventArgs> args = null;
			try
			{
				Monitor.Enter(_eventHandlerLock);
				_isInCommandTransaction = false;
				// The queue is copied and cleared under the lock, then replayed outside it; an
				// event replayed after another Enter on a different thread is queued again.
				args = new LinkedList<AssetDbChangedEventArgs>(_pendingDbChanges);
				_pendingDbChanges.Clear();
			}
			finally
			{
				Monitor.Exit(_eventHandlerLock);
			}

			foreach (var arg in args)
			{
				RaiseEvent(arg);
			}
		}

		#endregion

		#region Private Members

		private void InitLocalizedGroupNames()
		{
			IStringTranslator stringTranslator = PublicInterface.Get<IStringTranslator>();
			if (stringTranslator != null)
			{
				// Twenty-four slots, one for each name assigned below; the DateGroup values with
				// their day and month offsets must give distinct indexes below 24.
				_localizedGroupNames = new string[24];
				_localizedGroupNames[(int)GroupHelper.DateGroup.Today] = stringTranslator.Translate("DbGroupNameToday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.Yesterday] = stringTranslator.Translate("DbGroupNameYesterday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Sunday] = stringTranslator.Translate("DbGroupNameSunday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Monday] = stringTranslator.Translate("DbGroupNameMonday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Tuesday] = stringTranslator.Translate("DbGroupNameTuesday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Wednesday] = stringTranslator.Translate("DbGroupNameWednesday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Thursday] = stringTranslator.Translate("DbGroupNameThursday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Friday] = stringTranslator.Translate("DbGroupNameFriday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.ThisWeek + (int)DayOfWeek.Saturday] = stringTranslator.Translate("DbGroupNameSaturday");
				_localizedGroupNames[(int)GroupHelper.DateGroup.EarlierThisMonth] = stringTranslator.Translate("DbGroupNameEarlierThisMonth");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.January] = stringTranslator.Translate("DbGroupNameJanuary");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.February] = stringTranslator.Translate("DbGroupNameFebruary");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.March] = stringTranslator.Translate("DbGroupNameMarch");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.April] = stringTranslator.Translate("DbGroupNameApril");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.May] = stringTranslator.Translate("DbGroupNameMay");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.June] = stringTranslator.Translate("DbGroupNameJune");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.July] = stringTranslator.Translate("DbGroupNameJuly");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.August] = stringTranslator.Translate("DbGroupNameAugust");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.September] = stringTranslator.Translate("DbGroupNameSeptember");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.October] = stringTranslator.Translate("DbGroupNameOctober");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.November] = stringTranslator.Translate("DbGroupNameNovember");
				_localizedGroupNames[(int)GroupHelper.DateGroup.NamedMonths + (int)GroupHelper.MonthNumber.December] = stringTranslator.Translate("DbGroupNameDecember");
				_localizedGroupNames[(int)GroupHelper.DateGroup.LastYear] = stringTranslator.Translate("DbGroupNameLastYear");
				_localizedGroupNames[(int)GroupHelper.DateGroup.Older] = stringTranslator.Translate("DbGroupNameOlder");
			}
		}

		/// <summary>
		/// Called with _eventHandlerLock held; an event matching a queued one is merged into it
		/// instead of being queued again.
		/// </summary>
		private void QueueChangeNotification(AssetDbChangedEventArgs e)
		{
			if (_pendingDbChanges.Count > 0)
			{
				foreach (AssetDbChangedEventArgs changedEventArgs in _pendingDbChanges)
				{
					if (changedEventArgs.Match(e))
					{
						foreach (uint recordId in e.RecordIds)
						{
							if (!changedEventArgs.RecordIds.Contains(recordId))
							{
								// For example, a queued event for records 1 and 2 and a matching
								// new event for 2 and 3 leave one queued event for 1, 2 and 3.
								changedEventArgs.RecordIds.Add(recordId);
							}
						}
						return;
					}
				}
			}
			_pendingDbChanges.AddLast(e);
		}

		private String AssetTypeToString(int assetType)
		{
			// Project asset types all collapse to "Project"; _assetTypeRegistry starts as null and
			// must be assigned before this is called.
			if (_assetTypeRegistry.IsProjectAsset((uint)assetType))
			{
				return "Project";
			}
			else
			{
				return _assetTypeRegistry.GetTypeNameById((uint)assetType);
			}
		}

		private String DateGroupToString(GroupHelper.DateGroup group)
		{
			return _localizedGroupNames[(int)group];
		}

		/// <summary>
		/// Rewrites each "systag:class:name" term, with or without a trailing '*', into the wrapped
		/// system tag name, with $1 the class and $2 the name. For example "systag:Color Space:*"
		/// has class "Color Space", so the class group accepts word characters and spaces.
		/// </summary>
		private string ConvertWildcards(string queryExpression)
		{
			// in the querying grammar, systag supports 1 wildcard:
			//   systag:Color Space:*
			string result = SystemTagUtil.WrapSystemTagName("$1", "$2");

			// $1 and $2 in the replacement are group references, so the wrapped name must keep
			// them literally; a trailing '*' is matched and dropped, and in "systag:Color Space:*"
			// the name group captures nothing.
			return Regex.Replace(queryExpression, @"systag:([\w ]*):([\w ]*)\*?", result);
		}

		private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
		{
			if (AssetDbChangedAction.StartUpCompleted == e.Action)
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb startup completed");
				// _sessionStarted is set before the event is signalled so a woken waiter reads the
				// new value.
				_sessionStarted = true;
				_dbStartedEvent.Set();
			}
			else if (AssetDbChangedAction.StartUpFailed == e.Action)
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb startup failed");
				_sessionStarted = false;
				// Failure still signals the event, so waiters return false instead of running to
				// their timeout.
				_dbStartedEvent.Set();
			}
			else if (AssetDbChangedAction.TagAdded == e.Action)
			{
				AddToRecentTagList(e.TagName, e.TagSysClassId);
			}
		}

		/// <summary>
		/// Waits up to 10 seconds for the start notification and then returns _sessionStarted,
		/// which is false after a failed start; the event is a manual reset one, so once it is
		/// signalled later calls do not block.
		/// </summary>
		private bool WaitSessionStarted()
		{
			if (_sessionStarted)
			{
				return true;
			} // else
			if (_dbStartedEvent.WaitOne(10000, false))
			{
				return _sessionStarted;
			} // else
			DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::WaitSessionStarted(): DB startup timed out");
			return false;
		}

		private void AddToRecentTagList(string tagName, string sysTagClassId)
		{
			List<String> recentTagList = null;

			lock (_recentlyAddedSystemTags)
			{
				// A null or empty class id means a plain tag; a system tag class gets its own
				// list, created on first use.
				if (String.IsNullOrEmpty(sysTagClassId))
				{
					recentTagList = _recentlyAddedTags;
				}
				else
				{
					_recentlyAddedSystemTags.TryGetValue(sysTagClassId, out recentTagList);

					if (recentTagList == null)
					{
						recentTagList = new List<string>();
						_recentlyAddedSystemTags.Add(sysTagClassId, recentTagList);
					}
				}

				// only keep one copy of each
				for (int i = 0; i < recentTagList.Count; ++i)
				{
					// The match ignores case, so adding "a" to ["b", "A"] removes "A" and gives
					// ["a", "b"]; the list is not trimmed here.
					if (String.Compare(recentTagList[i], tagName, true) == 0)
					{
						recentTagList.RemoveAt(i);
						break;
					}
				}

				// put it at the front of the list
				recentTagList.Insert(0, tagName);

				// The whole history is saved on every added tag, while the lock is still held.
				WriteRecentTags();
			}
		}

		private void AddGroupStringValuesForPath(string groupPath, IList<GroupValueRange> rangeList)
		{
			if (!string.IsNullOrEmpty(groupPath))
			{
				int pos = 0;
				int charsToCopy;

				do
				{
					if (groupPath.Length > 1)
					{
						// The search starts one character past the previous slash, so a slash at
						// index 0 never ends a segment: "/A/B" gives "/A" and then "/A/B".
						pos = groupPath.IndexOf("/", pos + 1);
					}
					else
					{
						// A path of a single character is taken whole as one entry.
						pos = -1;
					}

					if (pos >= 0)
					{
						charsToCopy = pos;
					}
					else
					{
						charsToCopy = groupPath.Length;
					}

					// Each entry is the prefix up to, but not including, the slash, so every range
					// covers one ancestor of the path.
					string currentName = groupPath.Substring(0, charsToCopy);

					GroupStringValueRange newRange = new GroupStringValueRange();
					newRange.RangeStart = currentName;
					newRange.RangeEnd = currentName;
					newRange.RangeAsString = currentName;
					rangeList.Add(newRange);
				}
				while (pos >= 0);
			}
		}

		private bool FindSubClipRecord(DbSubClipKeyPattern subClipPattern,
												  ref uint recordId)
		{
			var timeOffset = subClipPattern.Offset;
			// Same lookup as the sub clip case in FindRecord.
			recordId = VirtualQuery.FindByTimeOffset(subClipPattern.SuperRecordId, timeOffset);
			return recordId != DbRecord.InvalidId;
		}

		private void ReadRecentTags()
		{
			ISettings settings = PublicInterface.Get<ISettings>();
			if (settings != null)
			{
				string[] values = null;
				// Each list is stored as one pipe-joined string; system tag lists are stored under
				// "sysTagHistoryValues_" plus the class id, and those ids are listed in
				// "sysTagHistoryKeys".
				String queryHistory = settings.ReadSettingString("AssetDB", "tagHistory", "");
				if (!String.IsNullOrEmpty(queryHistory))
					_recentlyAddedTags = new List<string>(queryHistory.Split('|'));

				queryHistory = settings.ReadSettingString("AssetDB", "sysTagHistoryKeys", "");
				if (!String.IsNullOrEmpty(queryHistory))
				{
					values = queryHistory.Split('|');
					for (int i = 0; i < values.Length; i++)
					{
						String key = values[i];
						String value = settings.ReadSettingString("AssetDB", "sysTagHistoryValues_" + key, "");
						if (!String.IsNullOrEmpty(value))
							_recentlyAddedSystemTags.Add(key, new List<string>(value.Split('|')));
					}
				}
			}
		}

		private void WriteRecentTags()
		{
			const string DELIM = "|";
			var settings = PublicInterface.Get<ISettings>();
			if (settings != null)
			{
				String result = null;
				// An empty list is not written, which leaves any value already stored under that
				// key as it is.
				if (_recentlyAddedTags.Count > 0)
				{
					result = String.Join(DELIM, _recentlyAddedTags.ToArray());
					settings.WriteSettingString("AssetDB", "tagHistory", result);
				}

				if (_recentlyAddedSystemTags.Count > 0)
				{
					var keys = new List<string>(_recentlyAddedSystemTags.Keys);
					settings.WriteSettingString("AssetDB", "sysTagHistoryKeys", String.Join(DELIM, keys.ToArray()));
					foreach (var key in _recentlyAddedSystemTags.Keys)
					{
						result = String.Join(DELIM, _recentlyAddedSystemTags[key].ToArray());
						settings.WriteSettingString("AssetDB", "sysTagHistoryValues_" + key, result);
					}
				}
			}
		}

		#endregion
	}
}
