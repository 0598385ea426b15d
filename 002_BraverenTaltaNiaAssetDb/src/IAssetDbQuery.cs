/*
 * Declares the read side of the asset database. It covers session state and change events, record
 * lookup by key pattern, CRC, Guid or id, and query expressions with two-level sorting. It also
 * covers tag listings and grouping values for views. Records in this document reach it through
 * PublicInterface.Get<IAssetDbQuery>(), as DbSubRecord does to resolve its super record.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Query and session interface of the asset database.
	/// </summary>
	public interface IAssetDbQuery : IPublicInterface
	{
		//
		// Assetdb session control.
		//
		event EventHandler< AssetDbChangedEventArgs > AssetDbChanged;

		/// <summary>
		/// IsRunning and WaitStartUp let callers check for, or wait on, a started session before
		/// querying.
		/// </summary>
		bool IsRunning { get; }
		void WaitStartUp();

		//
		// Query capabilities implied by the AssetDb API.
		//
		bool FindRecord( DbRecordKeyPattern pattern, out uint recordId );
		bool FindRecord( DbRecordKeyPattern pattern, out Guid recordGuid );

		List< uint > FindSubRecords( uint superRecordId );
		List< uint > FindRecordsMatchingQuickCrc( Guid quickCrc );
		uint FindRecordMatchingCrc( Guid crc );

		uint GetSuperRecord( DbSubRecord subRecord );

		List< uint > Query( String queryExpression );

		List< uint > QueryStoreResults( string queryExpression, int storedResultsId );

		/// <summary>
		/// Takes two sort levels, each a DbRecordSortKey with a DbRecordSortOrder, plus a results
		/// id of the kind Locate takes.
		/// </summary>
		List< uint > Query( string queryExpression,
							DbRecordSortKey level1SortKey,
							DbRecordSortOrder level1SortOrder,
							DbRecordSortKey level2SortKey,
							DbRecordSortOrder level2SortOrder,
							int queryResultsId );

		List< uint > Sort( IEnumerable< uint > recordIds,
							DbRecordSortKey level1SortKey,
							DbRecordSortOrder level1SortOrder,
							DbRecordSortKey level2SortKey,
							DbRecordSortOrder level2SortOrder );

		int Locate( int queryResultsId, uint recordId, LocateAction action );

		bool Qualify( uint recordId, string queryExpression );

		/// <summary>
		/// Qualify filters the provided list of records to contain only those that qualify.
		/// </summary>
		IList< uint > Qualify( IList< uint > recordIds, string queryExpression );

		bool RecordExists( uint recordId );

		IDbObject GetDbObject( uint recordId );

		IDbObject GetDbObject( Guid recordGuid );

		void RefreshDbObject( IDbObject dbObject );

		/// <summary>
		/// This overload also receives the change event that prompted the refresh.
		/// </summary>
		void RefreshDbObject( IDbObject dbObject, AssetDbChangedEventArgs e );

		string GetRecordDocumentFileName( uint recordId );

		//
		// Tag queries.
		//
		IEnumerable< string > Tags { get; }

		IEnumerable< string > RecentlyAddedTags { get; }

		IEnumerable< string > GetSystemTags( string systemTagId );
		IEnumerable< string > GetRecentlyAddedSystemTags( string systemTagId );

		bool QueryTag( string tag );

		bool QuerySystemTag( string systemTagId, string tag );

		string GetGroupNameForRecord( uint recordId, DbRecordSortKey groupKey );

		string GetGroupNameForRecord( DbRecord record, DbRecordSortKey groupKey );

		IList< GroupValueRange > GetGroupValueRangeForRecord( uint recordId, DbRecordSortKey groupKey );

		IList< GroupValueRange > GetGroupValueRangeForFavoritesRecord( string name );

		IList< GroupValueRange > GetGroupValueRangeForSoundFavoritesRecord( uint recordId, string name );

		uint VirtualIdForGuid( Guid recordGuid );

		DbRecord GetVirtualRecord( uint recordId );

		// detail view fields: clip start / end
		bool GetRecordClipInOut( Guid recordGuid, out MTime clipIn, out MTime clipOut );

		/// <summary>
		/// Addresses a sub-record the way DbSubRecord does: by its master's Guid plus its index
		/// path.
		/// </summary>
		bool GetSubRecordClipInOut( Guid masterGuid, int[] subIdPath, out MTime clipIn, out MTime clipOut );


		bool IsRecordLocked( Guid recordGuid );

		bool GetRecordIsFavorites( uint recordId );

		bool FindPurchasedRecord( string purchasedID, out uint recordId );

		List< uint > FindGroupRecords( Guid groupID );
	}
}
