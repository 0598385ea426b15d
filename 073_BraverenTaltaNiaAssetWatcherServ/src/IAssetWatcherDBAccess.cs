using System;
using System.Collections.Generic;
using Braveren.TaltaNia.AssetDb;


namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// The database side that a watcher receives through IAssetWatcher.Connect.
    /// </summary>
    public interface IAssetWatcherDBAccess
    {
        /// <summary>
        /// Lets a watcher wait for the database when IsDbRunning is still false.
        /// </summary>
        event EventHandler DbStarted;
        bool IsDbRunning { get; }
        AssetWatcherConflictCallback ConflictCallback { get; set; }

        void Shutdown();

        #region Query records operations

        /// <summary>
        /// Returns the count of records matching the key pattern.
        /// </summary>
        int GetDbMatchCount(DbRecordKeyPattern key);

        /// <summary>
        /// Return the unique db object with the given DbRecordKeyPattern.
        /// </summary>
        /// <param name="key">DbRecordKeyPattern identifier for the db object.</param>
        IDbObject GetDbObject(DbRecordKeyPattern key);

        /// <summary>
        /// Return the unique db object with the given recordId.
        /// </summary>
        /// <param name="recordId">Db object's recordId .</param>
        IDbObject GetDbObject(uint recordId);

        /// <summary>
        /// Return an enumerable of Db objects matching the given DbRecordKeyPattern.
        /// </summary>
        /// <param name="key">DbRecordKeyPattern identifier for db objects.</param>
        IEnumerable<IDbObject> GetDbObjects(DbRecordKeyPattern key);

        /// <summary>
        /// Return an enumerable of sub-Db objects lying underneath the given super Db object.
        /// {eg. Only children under the given project Db object will be returned.}
        /// </summary>
        /// <param name="superDbObject">DbObject under which the matching db objects fall.</param>
        IEnumerable<IDbObject> GetSubDbObjects(IDbObject superDbObject);

        #endregion

        #region Update operations

        /// <summary>
        /// Removes the single dbobject matching the recordId.
        /// </summary>
        /// <param name="recordId">DbObject's record id.</param>
        void RemoveRecord(uint recordId);

        /// <summary>
        /// Removes all dbobjects identified by the key pattern.
        /// </summary>
        /// <param name="key">Identifier for db objects.</param>
        void RemoveRecord(DbRecordKeyPattern key);

        /// <summary>
        /// Removes all dbobjects identified using a query
        /// </summary>
        /// <param name="query">Identifier for db objects as a query.</param>
        void RemoveRecords(string query);

        /// <summary>
        /// Adds the given DbRecord to the db.
        /// </summary>
        /// <param name="record">Db record instance to store.</param>
        void AddRecord(DbRecord record);

        /// <summary>
        /// Updates a DbRecord in the library.
        /// </summary>
        /// <param name="record">The DbRecord to be updated.</param>
        void UpdateRecord(DbRecord record);

        #endregion


        /// <summary>
        /// Looks up a record by content checksum instead of path, so a moved or renamed file can be
        /// matched to its existing record.
        /// </summary>
        uint FindRecordMatchingCrc(Guid crc);
    }
}
