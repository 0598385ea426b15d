/*
 * Forwards session start-up, record storage, lookups, queries, sorting, grouping and tag calls to
 * the native media database through MayaFileCenterInterop. Records travel both ways through
 * RecordConverter. Ids that VirtualQuery marks as virtual are answered by VirtualQuery instead of
 * the database. Most operations first call WaitSessionStarted and give an empty or false result
 * when no session is active. Query can keep a sorted result under a caller-chosen id in
 * _sortedQueryResults, and Locate later searches, extends or shrinks that stored result under the
 * same _dbSortLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braveren.ElrenoServices.AssetDb
{
	/// <summary>
	/// The record, query and tag members of FileCenterAssetDb, forwarded to the media database.
	/// </summary>
	public partial class FileCenterAssetDb
	{
		#region Session

		/// <summary>
		/// Starts a session on the database in directory (the media database's default folder when
		/// null); it is running once the StartUpCompleted notification has arrived.
		/// </summary>
		unsafe public virtual void StartUp(string directory)
		{
			// Per-session state is reset before fc_api_startup, so nothing left from an earlier
			// session carries into this one.
			_customDbDirectory = directory;
			_isExit = false;
			_assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
			_recentlyAddedSystemTags.Clear();
			ReadRecentTags();
			// Cleared together with _dbStartedEvent, so a signal from an earlier session does not
			// count as this one having started.
			_sessionStarted = false;
			_dbStartedEvent.Reset();
			using (ManagedFileHandle dir = new ManagedFileHandle(directory))
			{
				// The native side gets the static notify callback and _notificationWrapper as its
				// context pointer; the directory handle is disposed only after the call returns.
				MayaFileCenterInterop.fc_api_startup(dir, AssetDbNotificationWrapper.NotifyProc, (IntPtr)_notificationWrapper);
			}
			GC.KeepAlive(this);
		}

		#endregion

		#region Records

		bool IAssetDb.RealizeRecord(DbRecord record, out DbRecord realizedRecord)
		{
			// Assigned first because the ref overload needs a definitely assigned variable.
			realizedRecord = null;
			return RealizeRecord(record, ref realizedRecord);
		}

		public virtual bool UpdateRecord(DbRecord record)
		{
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::UpdateRecord({0}): session not active", record.DisplayName);
				return false;
			}
			// The native update runs before the tag sync and MarkClean, so for an id the database
			// does not find, neither tags nor MarkClean are applied.
			if (!MayaFileCenterInterop.fc_api_update_record(RecordConverter.ToNativeRecord(record)))
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::UpdateRecord({0}): record {1} not found", record.DisplayName, record.Id);
				return false;
			}
			RecordConverter.SyncRecordTagsToDb(record);
			record.MarkClean();
			return true;
		}

		public virtual void RemoveRecords(string query)
		{
			// Matching ids come from the one-argument Query and are removed one by one.
			foreach (uint recordId in Query(query))
			{
				RemoveRecord(recordId);
			}
		}

		private bool AddFileRecord(DbFileRecord record)
		{
			return AddNativeRecord(record);
		}

		private bool AddFxRecord(DbFxRecord record)
		{
			return AddNativeRecord(record);
		}

		private bool AddSubRecord(DbSubRecord record)
		{
			return AddNativeRecord(record);
		}

		/// <summary>
		/// The record gets the id and guid the media database gave it.
		/// </summary>
		private bool AddNativeRecord(DbRecord record)
		{
			uint recordId = MayaFileCenterInterop.fc_api_add_record(RecordConverter.ToNativeRecord(record));
			// DbRecord.InvalidId means the database stored nothing, and the record is left
			// unchanged.
			if (recordId == DbRecord.InvalidId)
			{
				return false;
			}
			record.Id = recordId;
			// The guid is read back from the stored record rather than taken from the record
			// passed in, and the id is set before SyncRecordTagsToDb runs.
			record.Guid = MayaFileCenterInterop.fc_api_get_record(recordId).Guid;
			RecordConverter.SyncRecordTagsToDb(record);
			return true;
		}

		/// <summary>
		/// A fresh, clean copy of the stored record; virtual records come from VirtualQuery.
		/// </summary>
		unsafe private DbRecord RetrieveRecord(uint recordId)
		{
			// Virtual ids never reach the native database.
			if (VirtualQuery.IsVirtualRecord(recordId))
			{
				return VirtualQuery.GetVirtualRecord(recordId);
			}
			FcRecord native = MayaFileCenterInterop.fc_api_get_record(recordId);
			if (native == null)
			{
				return null;
			}
			// The native copy is released in finally, also when conversion throws.
			CPMainRecord* nativeRecord = CPMainRecord.Create(native);
			try
			{
				DbRecord record = RecordConverter.ToDbRecord(nativeRecord, recordId);
				// Marked clean because it matches the stored record exactly.
				record.MarkClean();
				return record;
			}
			finally
			{
				CPMainRecord.Release(nativeRecord);
			}
		}

		private FcRecord RetrieveNativeRecord(uint recordId)
		{
			if (VirtualQuery.IsVirtualRecord(recordId))
			{
				DbRecord record = VirtualQuery.GetVirtualRecord(recordId);
				// Virtual records are converted to FcRecord, so callers such as RecordExists and
				// SortInPlace treat both kinds the same way.
				return record == null ? null : RecordConverter.ToNativeRecord(record);
			}
			return MayaFileCenterInterop.fc_api_get_record(recordId);
		}

		public virtual bool RecordExists(uint recordId)
		{
			return RetrieveNativeRecord(recordId) != null;
		}

		public virtual IDbObject GetDbObject(Guid recordGuid)
		{
			// An unknown guid yields DbRecord.InvalidId, which returns null without a further
			// lookup.
			uint recordId = VirtualQuery.IsVirtualRecord(recordGuid) ? VirtualQuery.VirtualIdForGuid(recordGuid) : MayaFileCenterInterop.fc_api_find_guid(recordGuid);
			return recordId == DbRecord.InvalidId ? null : GetDbObject(recordId);
		}

		public virtual string GetRecordDocumentFileName(uint recordId)
		{
			FcRecord native = RetrieveNativeRecord(recordId);
			return native == null ? null : native.Path;
		}

		/// <summary>
		/// The media database gives clipboard data to the engine's clipboard object, which is not
		/// made here.
		/// </summary>
		public virtual IClipboardObject PushToClipboard(IList<uint> recordIds)
		{
			return null;
		}

		#endregion

		#region Find

		bool IAssetDbQuery.FindRecord(DbRecordKeyPattern pattern, out uint recordId)
		{
			recordId = DbRecord.InvalidId;
			return FindRecord(pattern, ref recordId);
		}

		public virtual bool FindRecord(DbRecordKeyPattern pattern, out Guid recordGuid)
		{
			uint recordId = DbRecord.InvalidId;
			recordGuid = Guid.Empty;
			// The guid is read in a second step, and the method gives false if the record is gone
			// by then.
			if (!FindRecord(pattern, ref recordId))
			{
				return false;
			}
			FcRecord native = RetrieveNativeRecord(recordId);
			if (native == null)
			{
				return false;
			}
			recordGuid = native.Guid;
			return true;
		}

		/// <summary>
		/// A path pattern matches the whole path, ignoring case and the kind of slash.
		/// </summary>
		private bool FindFileRecord(DbFileRecordKeyPattern filePattern, ref uint recordId)
		{
			if (filePattern.Pattern == null)
			{
				// Without a path pattern, the CRC is the lookup key.
				recordId = FindRecordMatchingCrc(filePattern.Crc);
				return recordId != DbRecord.InvalidId;
			}
			// The pattern is XML-escaped so that characters such as < or quotes cannot break the
			// query expression; only the first match is used.
			List<uint> found = Query("<SELECT FIELD=\"File.FullPath\" CONDITION=\"EQU\">" + SystemTagUtil.EscapeXml(filePattern.Pattern) + "</SELECT>");
			recordId = found.Count > 0 ? found[0] : DbRecord.InvalidId;
			return found.Count > 0;
		}

		private bool FindFxRecord(DbFxRecordKeyPattern fxPattern, ref uint recordId)
		{
			// A linear scan over all records in which all three ids must match; DefaultIfEmpty
			// turns no match into DbRecord.InvalidId.
			recordId = FindNative(r => r.Kind == FcRecordKind.Fx && r.EngineGuid == fxPattern.EngineId
				&& r.EffectGuid == fxPattern.OperatorId && r.UiGuid == fxPattern.UIId).DefaultIfEmpty(DbRecord.InvalidId).First();
			return recordId != DbRecord.InvalidId;
		}

		private List<uint> FindNative(Predicate<FcRecord> match)
		{
			List<uint> result = new List<uint>();
			// Without an active session the list stays empty, and records that read back as null
			// are skipped. Each call costs one native fetch per stored record.
			if (WaitSessionStarted())
			{
				foreach (uint recordId in MayaFileCenterInterop.fc_api_all_records())
				{
					FcRecord native = MayaFileCenterInterop.fc_api_get_record(recordId);
					if (native != null && match(native))
					{
						result.Add(recordId);
					}
				}
			}
			return result;
		}

		public virtual List<uint> FindSubRecords(uint superRecordId)
		{
			FcRecord super = RetrieveNativeRecord(superRecordId);
			// An unknown super record gives an empty list.
			return super == null ? new List<uint>() : new List<uint>(MayaFileCenterInterop.fc_api_find_sub_records(super.Guid));
		}

		public virtual List<uint> FindRecordsMatchingQuickCrc(Guid quickCrc)
		{
			return FindNative(r => r.Crc == quickCrc);
		}

		public virtual uint FindRecordMatchingCrc(Guid crc)
		{
			// Gives the first matching id, or DbRecord.InvalidId when none matches.
			return FindNative(r => r.Crc == crc).DefaultIfEmpty(DbRecord.InvalidId).First();
		}

		public virtual uint GetSuperRecord(DbSubRecord subRecord)
		{
			return MayaFileCenterInterop.fc_api_find_guid(subRecord.SuperRecordId);
		}

		public virtual bool FindPurchasedRecord(string purchasedID, out uint recordId)
		{
			recordId = FindNative(r => r.PurchasedId == purchasedID).DefaultIfEmpty(DbRecord.InvalidId).First();
			return recordId != DbRecord.InvalidId;
		}

		public virtual List<uint> FindGroupRecords(Guid groupID)
		{
			// Only File records are matched against the group id.
			return FindNative(r => r.Kind == FcRecordKind.File && r.GroupId == groupID);
		}

		#endregion

		#region Query

		/// <summary>
		/// An empty or malformed expression gives an empty list. A queryResultsId of 0 or more keeps
		/// the sorted result for Locate.
		/// </summary>
		public virtual List<uint> Query(string queryExpression,
										DbRecordSortKey level1SortKey,
										DbRecordSortOrder level1SortOrder,
										DbRecordSortKey level2SortKey,
										DbRecordSortOrder level2SortOrder,
										int queryResultsId)
		{
			// With no session, the method returns an empty list and stores nothing under
			// queryResultsId.
			if (!WaitSessionStarted())
			{
				DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::Query({0}): session not active", queryExpression);
				return new List<uint>();
			}
			uint[] recordIds = new uint[0];
			// Virtual query expressions are not passed to fc_api_query, so recordIds stays empty
			// for them.
			if (!VirtualQuery.IsVirtualQuery(queryExpression))
			{
				// The expression goes through ConvertWildcards before it is marshalled.
				using (ManagedFileHandle expr = new ManagedFileHandle(ConvertWildcards(queryExpression)))
				{
					if (!MayaFileCenterInterop.fc_api_query(expr, out recordIds))
					{
						DebugLog.Traceln(TraceModule, TraceLevel, "FileCenterAssetDb::Query({0}): query failed", queryExpression);
					}
				}
			}

			ResultsArray results = new ResultsArray(recordIds);
			SortInPlace(results, level1SortKey, level1SortOrder, level2SortKey, level2SortOrder);
			List<uint> list = results.ToList();
			if (queryResultsId >= 0)
			{
				// The lock is shared with Locate. A stored result under the same id is disposed
				// before being replaced, and with a negative id the result is disposed at once.
				lock (_dbSortLock)
				{
					ResultsArray old;
					if (_sortedQueryResults.TryGetValue(queryResultsId, out old))
					{
						old.Dispose();
					}
					_sortedQueryResults[queryResultsId] = results;
				}
			}
			else
			{
				results.Dispose();
			}
			GC.KeepAlive(this);
			return list;
		}

		public virtual IList<uint> Qualify(IList<uint> recordIds, string queryExpression)
		{
			List<uint> result = new List<uint>();
			foreach (uint recordId in recordIds)
			{
				// Keeps the input order and tests each id with the single-record overload.
				if (Qualify(recordId, queryExpression))
				{
					result.Add(recordId);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the record's index in the stored result, before it is removed or after it is added;
		/// -1 when the result or the record is not there.
		/// </summary>
		public virtual int Locate(int queryResultsId, uint recordId, LocateAction action)
		{
			lock (_dbSortLock)
			{
				ResultsArray results;
				if (!_sortedQueryResults.TryGetValue(queryResultsId, out results))
				{
					return -1;
				}
				// For a stored result [7, 3, 9], RemoveFromQueryResults on 3 returns 1 and leaves
				// [7, 9]; AddToQueryResults on 3 returns 1 and adds nothing, since 3 is already
				// present.
				int index = results.ToList().IndexOf(recordId);
				if (action == LocateAction.AddToQueryResults && index < 0)
				{
					results.Add(recordId);
					// Re-sorted with the keys saved by SetSortParameters, then searched again
					// because the new id may land at any position.
					SortInPlace(results, results.Level1SortKey, results.Level1SortOrder, results.Level2SortKey, results.Level2SortOrder);
					index = results.ToList().IndexOf(recordId);
				}
				else if (action == LocateAction.RemoveFromQueryResults && index >= 0)
				{
					results.Delete(index);
				}
				return index;
			}
		}

		/// <summary>
		/// A stable sort by the first key, then the second; records that are gone sort last.
		/// </summary>
		private void SortInPlace(ResultsArray results,
								 DbRecordSortKey level1SortKey, DbRecordSortOrder level1SortOrder,
								 DbRecordSortKey level2SortKey, DbRecordSortOrder level2SortOrder)
		{
			// The keys are saved even when no sort happens, so Locate re-sorts with the same keys.
			results.SetSortParameters(level1SortKey, level1SortOrder, level2SortKey, level2SortOrder);
			if (level1SortKey == DbRecordSortKey.None && level2SortKey == DbRecordSortKey.None)
			{
				return;
			}
			// Each record is fetched once and paired with its id.
			var records = results.ToList().Select(id => new KeyValuePair<uint, FcRecord>(id, RetrieveNativeRecord(id))).ToList();
			// OrderBy puts false before true, so records that are gone go last. LINQ ordering is
			// stable, so ties keep their query order. A key of None yields 0 for every record and
			// leaves that level tied.
			var sorted = records.OrderBy(p => p.Value == null)
				.ThenBy(p => SortValue(p.Value, level1SortKey), new SortComparer(level1SortOrder))
				.ThenBy(p => SortValue(p.Value, level2SortKey), new SortComparer(level2SortOrder))
				.Select(p => p.Key).ToList();
			results.Clear();
			foreach (uint recordId in sorted)
			{
				results.Add(recordId);
			}
		}

		private class SortComparer : IComparer<IComparable>
		{
			private readonly int _sign;

			public SortComparer(DbRecordSortOrder order)
			{
				// Any order other than Descending counts as ascending.
				_sign = order == DbRecordSortOrder.Descending ? -1 : 1;
			}

			public int Compare(IComparable x, IComparable y)
			{
				// Strings compare by current culture ignoring case; other values use CompareTo,
				// and a null x sorts before a non-null y before the sign is applied.
				if (x is string && y is string)
				{
					return _sign * String.Compare((string)x, (string)y, StringComparison.CurrentCultureIgnoreCase);
				}
				return _sign * (x == null ? (y == null ? 0 : -1) : x.CompareTo(y));
			}
		}

		private IComparable SortValue(FcRecord r, DbRecordSortKey key)
		{
			if (r == null)
			{
				return null;
			}
			switch (key)
			{
				// File records group by folder through FileGroupName; other records group by
				// GroupName, with "" for null.
				case DbRecordSortKey.DisplayGroup: return r.Kind == FcRecordKind.File ? FileGroupName(r) : r.GroupName ?? "";
				case DbRecordSortKey.DisplayName: return r.DisplayName ?? "";
				case DbRecordSortKey.Rating: return r.Rating;
				case DbRecordSortKey.CreationDate: return r.CreationTime;
				case DbRecordSortKey.ModifiedDate: return r.ModificationTime;
				case DbRecordSortKey.FileSize: return r.FileSize;
				case DbRecordSortKey.Tags: return String.Join(",", r.Tags.Where(t => !SystemTagUtil.IsSystemTag(t)));
				case DbRecordSortKey.SystemTags: return String.Join(",", r.Tags.Where(SystemTagUtil.IsSystemTag));
				case DbRecordSortKey.AssetType:
				case DbRecordSortKey.ProjectType: return r.AssetType;
				case DbRecordSortKey.FileExtension: return r.Path == null ? "" : System.IO.Path.GetExtension(r.Path);
				case DbRecordSortKey.Duration: return r.Duration;
				// Sorted as a bool, so ascending puts records without the Offline flag first.
				case DbRecordSortKey.MissingMedia: return (r.StatusFlags & (long)DbRecordStatusFlags.Offline) != 0;
				case DbRecordSortKey.VideoCodec: return r.VideoCodec ?? "";
				case DbRecordSortKey.Album: return r.Album ?? "";
				case DbRecordSortKey.Artist: return r.Artist ?? "";
				case DbRecordSortKey.Genre: return r.Genre ?? "";
				case DbRecordSortKey.DateTaken: return r.DateTaken ?? "";
				case DbRecordSortKey.FileGroup: return r.GroupPath ?? "";
				// Multiplied as long so that large pixel counts do not overflow int; for example,
				// 3840 x 2160 gives 8294400.
				case DbRecordSortKey.Dimensions: return (long)r.PixelX * r.PixelY;
				case DbRecordSortKey.FramesPerSecond: return r.FrameLength;
				default: return 0;
			}
		}

		private static string FileGroupName(FcRecord r)
		{
			// GroupPath wins when it is set; otherwise the normalized folder of the normalized
			// path is used.
			return String.IsNullOrEmpty(r.GroupPath) ? FcQuery.Normalize(System.IO.Path.GetDirectoryName(FcQuery.Normalize(r.Path ?? ""))) : r.GroupPath;
		}

		#endregion

		#region Tags

		public virtual bool AddTag(string tag)
		{
			if (!WaitSessionStarted())
			{
				return false;
			}
			using (ManagedFileHandle name = new ManagedFileHandle(tag))
			{
				return MayaFileCenterInterop.fc_api_add_tag(name);
			}
		}

		public virtual bool DeleteTag(string tag)
		{
			if (!WaitSessionStarted())
			{
				return false;
			}
			using (ManagedFileHandle name = new ManagedFileHandle(tag))
			{
				return MayaFileCenterInterop.fc_api_delete_tag(name);
			}
		}

		public virtual bool RenameTag(string tag, string newTag)
		{
			if (!WaitSessionStarted())
			{
				return false;
			}
			using (ManagedFileHandle name = new ManagedFileHandle(tag))
			using (ManagedFileHandle newName = new ManagedFileHandle(newTag))
			{
				return MayaFileCenterInterop.fc_api_rename_tag(name, newName);
			}
		}

		public virtual bool QueryTag(string tag)
		{
			if (!WaitSessionStarted())
			{
				return false;
			}
			using (ManagedFileHandle name = new ManagedFileHandle(tag))
			{
				return MayaFileCenterInterop.fc_api_query_tag(name);
			}
		}

		public virtual IEnumerable<string> Tags
		{
			// Unlike the tag methods above, this property does not wait for a session, and it
			// filters out system tags.
			get { return MayaFileCenterInterop.fc_api_get_tags().Where(t => !SystemTagUtil.IsSystemTag(t)).ToList(); }
		}

		public virtual IEnumerable<string> GetSystemTags(string systemTagId)
		{
			List<string> result = new List<string>();
			foreach (string wrapped in MayaFileCenterInterop.fc_api_get_tags())
			{
				string tagClass;
				string tag;
				// Only wrapped system tags of the requested class are kept, and they are returned
				// under their unwrapped names.
				if (SystemTagUtil.UnwrapSystemTagName(wrapped, out tagClass, out tag) && tagClass == systemTagId)
				{
					result.Add(tag);
				}
			}
			return result;
		}

		#endregion

		#region Groups and record details

		public virtual string GetGroupNameForRecord(uint recordId, DbRecordSortKey groupKey)
		{
			DbRecord record = RetrieveRecord(recordId);
			return record == null ? null : GetGroupNameForRecord(record, groupKey);
		}

		public virtual string GetGroupNameForRecord(DbRecord record, DbRecordSortKey groupKey)
		{
			DbFileRecord file = record as DbFileRecord;
			switch (groupKey)
			{
				case DbRecordSortKey.DisplayGroup: return record.DisplayGroupName;
				// Groups by the first letter in upper case, so "apple" gives "A".
				case DbRecordSortKey.DisplayName: return String.IsNullOrEmpty(record.DisplayName) ? "" : record.DisplayName.Substring(0, 1).ToUpper();
				case DbRecordSortKey.Rating: return record.Rating.ToString();
				// Date groups are computed against the current time, so a record's group can
				// change from one day to the next.
				case DbRecordSortKey.CreationDate: return DateGroupToString(GroupHelper.GetDateGroup(record.CreationTime, DateTime.Now));
				case DbRecordSortKey.ModifiedDate: return DateGroupToString(GroupHelper.GetDateGroup(record.ModificationTime, DateTime.Now));
				case DbRecordSortKey.AssetType:
				case DbRecordSortKey.ProjectType: return AssetTypeToString((int)record.AssetType);
				// Keys that only file records carry give "" for other kinds of record.
				case DbRecordSortKey.FileExtension: return file == null ? "" : file.FileExtension;
				case DbRecordSortKey.VideoCodec: return file == null ? "" : file.VideoCodec;
				case DbRecordSortKey.Album: return file == null ? "" : file.Album;
				case DbRecordSortKey.Artist: return file == null ? "" : file.Artist;
				case DbRecordSortKey.Genre: return file == null ? "" : file.Genre;
				case DbRecordSortKey.DateTaken: return file == null ? "" : file.DateTakenYear;
				case DbRecordSortKey.FileGroup: return file == null ? "" : file.GroupPath;
				default: return "";
			}
		}

		/// <summary>
		/// A file record's display group gives one range for each folder level of its path; any other
		/// key gives one range for the group name.
		/// </summary>
		public virtual IList<GroupValueRange> GetGroupValueRangeForRecord(uint recordId, DbRecordSortKey groupKey)
		{
			List<GroupValueRange> ranges = new List<GroupValueRange>();
			DbRecord record = RetrieveRecord(recordId);
			if (record == null)
			{
				return ranges;
			}
			if (groupKey == DbRecordSortKey.DisplayGroup && record is DbFileRecord)
			{
				// The display group name is normalized before it is split into ranges.
				AddGroupStringValuesForPath(FcQuery.Normalize(record.DisplayGroupName), ranges);
				return ranges;
			}
			string name = GetGroupNameForRecord(record, groupKey);
			// Start, end and text are the same name, so the range holds a single value.
			ranges.Add(new GroupStringValueRange { RangeStart = name, RangeEnd = name, RangeAsString = name });
			return ranges;
		}

		public virtual IList<GroupValueRange> GetGroupValueRangeForSoundFavoritesRecord(uint recordId, string name)
		{
			return GetGroupValueRangeForFavoritesRecord(name);
		}

		/// <summary>
		/// A sub-clip gives its span in the master clip; any other record 0 and its duration.
		/// </summary>
		public virtual bool GetRecordClipInOut(Guid recordGuid, out MTime clipIn, out MTime clipOut)
		{
			FcRecord native = RetrieveNativeRecord(MayaFileCenterInterop.fc_api_find_guid(recordGuid));
			// GetClipInOut gives false, with both times Unassigned, when no record is found.
			return GetClipInOut(native, out clipIn, out clipOut);
		}

		public virtual bool GetSubRecordClipInOut(Guid masterGuid, int[] subIdPath, out MTime clipIn, out MTime clipOut)
		{
			FcRecord found = null;
			// All sub records of the master are scanned without stopping, so when several share
			// the same SubIdPath the last one wins. A null path on either side never matches.
			foreach (uint recordId in MayaFileCenterInterop.fc_api_find_sub_records(masterGuid))
			{
				FcRecord sub = MayaFileCenterInterop.fc_api_get_record(recordId);
				if (sub != null && sub.SubIdPath != null && subIdPath != null && sub.SubIdPath.SequenceEqual(subIdPath))
				{
					found = sub;
				}
			}
			return GetClipInOut(found, out clipIn, out clipOut);
		}

		private static bool GetClipInOut(FcRecord native, out MTime clipIn, out MTime clipOut)
		{
			// Both outputs start as Unassigned, so a missing record still leaves them set.
			clipIn = MTime.Unassigned;
			clipOut = MTime.Unassigned;
			if (native == null)
			{
				return false;
			}
			if (native.Kind == FcRecordKind.Sub)
			{
				// Sub-clip times are stored in seconds, and ToMTime turns NaN into Unassigned.
				clipIn = RecordConverter.ToMTime(native.ClipIn);
				clipOut = RecordConverter.ToMTime(native.ClipOut);
			}
			else
			{
				clipIn = RecordConverter.ToMTime(0);
				clipOut = RecordConverter.ToMTime(native.Duration);
			}
			return true;
		}

		public virtual bool IsRecordLocked(Guid recordGuid)
		{
			FcRecord native = RetrieveNativeRecord(MayaFileCenterInterop.fc_api_find_guid(recordGuid));
			// Only the ContentLocked bit of StatusFlags is tested.
			return native != null && (native.StatusFlags & (long)DbRecordStatusFlags.ContentLocked) != 0;
		}

		public virtual bool GetRecordIsFavorites(uint recordId)
		{
			FcRecord native = RetrieveNativeRecord(recordId);
			return native != null && native.IsFavorites;
		}

		#endregion

		#region Previous version cache

		// The previous version's cache is read by the media database from that version's files; this
		// one keeps none, so there is nothing to load and no collection tags.

		public virtual void LoadPreVersionCache(uint uVer, IList<uint> preAssetTypes, IList<uint> curAssetTypes, bool isReadCacheSubRecord)
		{
		}

		public virtual void ReadPreVersionCollectionCache(uint uSrcVer, uint uVer)
		{
		}

		public virtual uint GetCollectionTagItems()
		{
			return 0;
		}

		public virtual string GetCollectionTagName(uint index)
		{
			return null;
		}

		public virtual IList<uint> GetCollectionTagRecords(uint index)
		{
			return new List<uint>();
		}

		public virtual IList<uint> GetCollectionTagEffects(uint index)
		{
			return new List<uint>();
		}

		public virtual void LoadPreCorrectionsSettings(uint index)
		{
		}

		#endregion
	}
}
