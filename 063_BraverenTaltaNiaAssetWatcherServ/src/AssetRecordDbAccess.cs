/*
 * Generic record access over the asset database: writes go through the watcher database access and
 * reads go through the asset query service. Most reads and writes are checked against the virtual
 * IsSupportRecord filter. The base filter accepts every record, so a subclass narrows what this
 * class sees by overriding only that method. Purchase lookups resolve a purchased ID to one
 * record, take its group ID, and collect the group's records that carry the same purchased ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using BraverenServices = Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class AssetRecordDbAccess : AssetDbImport,IAssetRecordDbAccess
    {
        #region IPublicInterface Members

        protected IAssetWatcherDBAccess _dbAccess;
        protected IAssetDbQuery _dbQuery;
        public override string Description
        {
            get
            {
                return "AssetRecordDbAccess";
            }
        }

        #endregion

        #region constructor
        public AssetRecordDbAccess(IAssetWatcherDBAccess dbAccess) :base(dbAccess)
        {
            _dbAccess=dbAccess;
            _dbQuery = PublicInterface.Get<IAssetDbQuery>();
        }
        #endregion

        #region IAssetRecordDbAccess Members

        /// <summary>
        /// Message thrown by AddRecord and UpdateRecord, and by subclasses, when IsSupportRecord
        /// rejects a record.
        /// </summary>
        protected string _errorString = "Record is not supported";

        public virtual bool IsSupportRecord(DbRecord record)
        {
            return true;
        }
        public virtual void AddRecord(DbRecord record)
        {
            if (IsSupportRecord(record))
            {
                // Adding a record whose Id is already stored and passes the filter does nothing,
                // so repeated adds leave the database unchanged.
                IDbObject obj = GetRecord(record.Id);
                if (obj == null)
                {
                    _dbAccess.AddRecord(record);
                }
            }
            else
            {
                throw new Exception(_errorString);
            }
        }
        public virtual void UpdateRecord(DbRecord record)
        {
            if (IsSupportRecord(record))
            {
                _dbAccess.UpdateRecord(record);
            }
            else
            {
                throw new Exception(_errorString);
            }
        }

        public virtual void RemoveRecord(DbRecordKeyPattern key)
        {
            uint recordId;
            // A key that matches nothing is ignored. The overload by Id then applies the filter
            // before deleting.
            if (_dbQuery.FindRecord(key, out recordId))
            {
                RemoveRecord(recordId);
            }
        }

        public virtual void RemoveRecord(uint recordId)
        {
            IDbObject obj = _dbQuery.GetDbObject(recordId);
            if (obj != null && IsSupportRecord(obj.Record))
            {
                _dbAccess.RemoveRecord(recordId);
            }
        }

        public virtual bool FindRecord(DbRecordKeyPattern key)
        {
            uint id;
            // True only when the key matches a record and that record also passes the filter.
            return (_dbQuery.FindRecord(key, out id)) && (FindRecord(id));
        }

        public virtual bool FindRecord(uint recordId)
        {
            return (GetRecord(recordId) != null);
        }

        public virtual IDbObject GetRecord(uint recordId)
        {
            IDbObject dbObj = _dbQuery.GetDbObject(recordId);
            if (dbObj != null && IsSupportRecord(dbObj.Record))
            {
                return dbObj;
            }
            return null;
        }

        public virtual bool FindRecord(string purchasedId)
        {
            uint id;
            // True only when some record carries the purchased ID and that record passes the
            // filter.
            return (_dbQuery.FindPurchasedRecord(purchasedId, out id)) && (FindRecord(id));
        }

        /// <summary>
        /// Returns Guid.Empty when the purchased ID is unknown, or when its record is filtered out
        /// or is not a file record. GetGroupRecords treats Empty as no group.
        /// </summary>
        public virtual Guid GetGroupID(string purchasedId)
        {
            uint id;
            if (_dbQuery.FindPurchasedRecord(purchasedId, out id))
            {
                IDbObject obj = GetRecord(id);
                if (obj != null && obj.Record!= null && (obj.Record is DbFileRecord))
                {
                    return ((obj.Record as DbFileRecord).GroupID);
                }
            }
            return Guid.Empty;
        }
        public virtual List<IDbObject> GetRecords(string purchasedId)
        {
            uint id;

            // This first lookup reads the record directly without the filter. The filter is
            // applied to each group member in GetGroupRecords.
            if (_dbQuery.FindPurchasedRecord(purchasedId, out id))
            {
                IDbObject obj = _dbQuery.GetDbObject(id);
                if (obj != null && obj.Record != null && (obj.Record is DbFileRecord))
                {
                    DbFileRecord rec = obj.Record as DbFileRecord;
                    return GetGroupRecords(rec.GroupID, purchasedId);
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null for an empty group ID or when the query gives no list, and otherwise a list
        /// that may be empty. Each member goes through GetRecord, so the filter runs before the
        /// purchase-ID match.
        /// </summary>
        public virtual List<IDbObject> GetGroupRecords(Guid groupId, string purchasedId)
        {
            if (groupId != Guid.Empty)
            {
                List<uint> ids = _dbQuery.FindGroupRecords(groupId);
                if (ids != null)
                {
                    List<IDbObject> recs = new List<IDbObject>();
                    foreach (uint id in ids)
                    {
                        IDbObject obj = GetRecord(id);
                        if (obj != null && IsSupportRecord(obj.Record) && obj.Record.PurchasedID==purchasedId)
                        {
                            recs.Add(obj);
                        }
                    }
                    return recs;
                }
            }
            return null;
        }
        #endregion
    }
}
