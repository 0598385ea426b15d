using Braveren.AppFramework;
using System;

namespace Braveren.TaltaNia.AssetDb;

internal partial class VirtualQuery
{
	/// <summary>
	/// Makes targetRecord the virtual sub-record at path below the master record.
	/// </summary>
	public unsafe static void InitSubRecord(DbRecord targetRecord, global::_GUID masterGuid, global::CObjPath* path)
	{
		DbSubRecord subRecord = targetRecord as DbSubRecord;
		if (subRecord != null)
		{
			subRecord.SubIdPath = Braveren.ElrenoServices.AssetDb.RecordConverter.CliArrayFromNativePath(path);
		}
		targetRecord.StatusFlags |= DbRecordStatusFlags.Virtual;
	}

	/// <summary>
	/// The virtual sub-record of the super record whose span holds offset; DbRecord.InvalidId when
	/// there is none.
	/// </summary>
	public static uint FindByTimeOffset(uint superRecordId, MTime offset)
	{
		IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
		IDbObject superObject = query == null ? null : query.GetDbObject(superRecordId);
		if (superObject == null)
		{
			return DbRecord.InvalidId;
		}
		double position = (double)offset;
		foreach (DbRecord value in _virtualRecords.Values)
		{
			DbSubRecord subRecord = value as DbSubRecord;
			MTime clipIn;
			MTime clipOut;
			if (subRecord != null && subRecord.SuperRecordId == superObject.Record.Guid
				&& query.GetSubRecordClipInOut(subRecord.SuperRecordId, subRecord.SubIdPath, out clipIn, out clipOut)
				&& (double)clipIn <= position && position < (double)clipOut)
			{
				return subRecord.Id;
			}
		}
		return DbRecord.InvalidId;
	}

	/// <summary>
	/// Stores the realized copy of a virtual record as a record of its own.
	/// </summary>
	public static bool RealizeVirtualRecordAsVariation(DbRecord record)
	{
		IAssetDb assetDb = PublicInterface.Get<IAssetDb>();
		return assetDb != null && assetDb.AddRecord(record);
	}
}
