using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Record access for purchased music, keyed by record id, key pattern or purchase id.
    /// </summary>
    public interface IAssetRecordDbAccess: IPublicInterface
    {
        #region Write operations

        /// <summary>
        /// Adds a new DbRecord in the library.
        /// </summary>
        /// <param name="record">DbRecord to be added to library.</param>
        void AddRecord(DbRecord record);

        /// <summary>
        /// Updates a DbRecord in the library.
        /// </summary>
        /// <param name="record">The DbRecord to be updated.</param>
        void UpdateRecord(DbRecord record);

        /// <summary>
        /// removes a DbRecord(s) from the library identified using a record key pattern.
        /// </summary>
        /// <param name="key">The record key pattern to identify DbRecord(s) to remove.</param>
        void RemoveRecord(DbRecordKeyPattern key);

        /// <summary>
        /// removes a DbRecord from the library identified using a record id.
        /// </summary>
        /// <param name="recordId">The record id to identify the DbRecord to remove.</param>
        void RemoveRecord(uint recordId);
        #endregion

        #region Read operations

        /// <summary>
        /// Checks for the existence of a record based on a key pattern.
        /// </summary>
        bool FindRecord(DbRecordKeyPattern key);
        /// <summary>
        /// Overloads differ only by key type: a uint record id and a string purchase id choose
        /// different lookups.
        /// </summary>
        bool FindRecord(uint recordId);

        bool FindRecord(string purchasedId);

        bool IsSupportRecord(DbRecord record);

        /// <summary>
        /// Gets the DbRecord identified by an record-id.
        /// </summary>
        /// <param name="recordId">Record's identifier</param>
        IDbObject GetRecord(uint recordId);

        /// <summary>
        /// Returns every record sharing one purchase id, since one purchase can map to several
        /// records.
        /// </summary>
        List<IDbObject> GetRecords(string purchasedId);
        /// <summary>
        /// Gets a list of records matching the criteria for a given group-key.
        /// </summary>
        /// <param name="groupId">Group key under which DbRecord(s) were added.</param>
        List<IDbObject> GetGroupRecords(Guid groupId, string purchasedId);
        #endregion
    }
 }
