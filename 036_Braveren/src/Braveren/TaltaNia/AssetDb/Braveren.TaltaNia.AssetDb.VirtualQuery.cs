/*
 * Keeps a static table of virtual sub-records keyed by id and answers whether a query expression
 * or a record is virtual. The static constructor creates the table and loads translated duration
 * and position abbreviations, falling back to "dur" and "pos" when no IStringTranslator is
 * registered.
 */
using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Braveren.TaltaNia.AssetDb;

internal partial class VirtualQuery
{
	private static readonly Dictionary<uint, DbRecord> _virtualRecords;

	private static string _durationLabel;

	private static string _positionLabel;

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsVirtualQuery(string queryExpression)
	{
		return queryExpression.Contains("<VSELECT");
	}

	public unsafe static void UpdateSubRecord(DbRecord targetRecord, global::_GUID masterGuid, global::CObjPath* path)
	{
		InitSubRecord(targetRecord, masterGuid, path);
		// Removing first lets Add replace an existing entry, since Dictionary.Add throws on a
		// duplicate key.
		_virtualRecords.Remove(targetRecord.Id);
		_virtualRecords.Add(targetRecord.Id, targetRecord);
	}

	public static void DeleteSubRecord(uint recordId)
	{
		if (_virtualRecords.ContainsKey(recordId))
		{
			_virtualRecords.Remove(recordId);
		}
	}

	public static uint VirtualIdForGuid(Guid recordGuid)
	{
		// Linear scan that returns the first matching id; 0 means no match, so
		// IsVirtualRecord(Guid) reads a stored record with id 0 as not virtual.
		foreach (DbRecord value in _virtualRecords.Values)
		{
			if (value.Guid == recordGuid)
			{
				return value.Id;
			}
		}
		return 0u;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsVirtualRecord(Guid recordGuid)
	{
		return VirtualIdForGuid(recordGuid) != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public static bool IsVirtualRecord(uint recordId)
	{
		// Decided by range alone, not by the table: 2147483648 and above count as virtual even if
		// never stored.
		return recordId > int.MaxValue;
	}

	public static DbRecord GetVirtualRecord(uint recordId)
	{
		if (_virtualRecords.TryGetValue(recordId, out var value))
		{
			return value;
		}
		return null;
	}

	static VirtualQuery()
	{
		_virtualRecords = new Dictionary<uint, DbRecord>();
		IStringTranslator iStringTranslator = PublicInterface.Get<IStringTranslator>();
		string text = (_durationLabel = ((iStringTranslator != null) ? iStringTranslator.Translate("ScenesDurationAbbrev") : "dur"));
		text = (_positionLabel = ((iStringTranslator != null) ? iStringTranslator.Translate("ScenesPositionAbbrev") : "pos"));
	}
}
