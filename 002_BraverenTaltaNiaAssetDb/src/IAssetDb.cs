using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// Write and lifetime side of the catalogue; reading and change events are in IAssetDbQuery.
	/// </summary>
	public interface IAssetDb : IPublicInterface
	{
		void StartUp();

		void StartUp( string directory );

		void ShutDown();

		bool AddRecord( DbRecord record );

		bool UpdateRecord( DbRecord record );

		/// <summary>
		/// realizedRecord holds the record the catalogue produced from the one given.
		/// </summary>
		bool RealizeRecord( DbRecord record, out DbRecord realizedRecord );

		/// <summary>
		/// Removes every record that matches the query expression, in the same syntax as
		/// IAssetDbQuery.Query.
		/// </summary>
		void RemoveRecords( string query );

		bool RemoveRecord( uint recordId );

		void Purge();

		// synchronously add a tag to database
		bool AddTag( string tag );

		bool AddSystemTag( string systemTagClassId, string tag );

		bool DeleteTag( string tag );

		bool DeleteSystemTag( string systemTagClassId, string tag );

		bool RenameTag( string tag, string newTag );

		bool RenameSystemTag( string systemTagClassId, string tag, string newTag );

		void CreateSubClips( Guid masterRecordGuid );

		IClipboardObject PushToClipboard( IList<uint> recordIds );

		// For projcect upgrader load 2.7 assetdb.ini records to current records

		//
		// Load records from the previous version. 
		// The data will be used in converting old projects to the current format.
		//
		void LoadPreVersionCache( uint uVer, IList<uint> preAssetTypes, IList<uint> curAssetTypes, bool isReadCacheSubRecord );

		void ReadPreVersionCollectionCache( uint uSrcVer, uint uVer );

		/// <summary>
		/// Returns the number of collection tags; the index arguments of the calls below are taken
		/// from 0 up to that number.
		/// </summary>
		uint GetCollectionTagItems();

		string GetCollectionTagName( uint index );

		IList<uint> GetCollectionTagRecords( uint index );

		IList<uint> GetCollectionTagEffects( uint index );

		void LoadPreCorrectionsSettings( uint index );
	}
}
