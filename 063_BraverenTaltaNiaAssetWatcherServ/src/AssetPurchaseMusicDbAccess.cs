/*
 * Manages purchased-music records in the asset database by narrowing its base class's generic
 * record access to audio file records flagged as in the original library or in the browser tree.
 * ImportPurchaseMusic builds a new record from purchase info and gives it a group ID shared with
 * earlier records of the same purchased ID. It then adds the record with a fixed CRC and default
 * duration, without reading the media. UpdateRecord reloads the stored record, refuses to turn a
 * purchased item back into a preview, and refreshes time, size, media and dimension data before
 * writing it back. Base-class lookups such as GetRecord filter through the IsSupportRecord
 * override.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using BraverenServices = Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
namespace Braveren.TaltaNia.AssetWatcherService
{
    public class AssetPurchaseMusicDbAccess : AssetRecordDbAccess,IAssetPurchaseMusicDbAccess
    {
        #region IPublicInterface Members

        public override string Description
        {
            get
            {
                return "AssetTripleScoopMusicDbAccess";
            }
        }

        #endregion

        #region constructor
        IMediaManager _mediaManager;
        IDocumentManager _manager;
        IFileMetaDataAccess _metaDataAccess;
        IAssetTypeRegistry _assetTypeRegistry;
        Guid _defaultCrc;
        MTime _defaultDuration;
        uint _audioId;
        public AssetPurchaseMusicDbAccess(IAssetWatcherDBAccess dbAccess): base(dbAccess)
        {
            _mediaManager = PublicInterface.Get<IMediaManager>();
            _metaDataAccess = PublicInterface.Get<IFileMetaDataAccess>();
            _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            _dbQuery = PublicInterface.Get<IAssetDbQuery>();
            _manager = PublicInterface.Get<IDocumentManager>();
            // The type ID is looked up once by name, and both IsSupportRecord and
            // ImportPurchaseMusic rely on it.
            _audioId = _assetTypeRegistry.GetTypeIdByName("Audio");
            // Fixed CRC stamped on each record added through ImportPurchaseMusic, because the add
            // path in UpdateFileRecord reads no media.
            _defaultCrc = new Guid("00000000-0000-0000-0100-000000000000");
            _defaultDuration = new MTime(60.0);//1 minute
        }
        #endregion

        #region IAssetPurchaseMusicDbAccess Members

        /// <summary>
        /// A null record or a non-file record fails the first test. Either status flag alone is
        /// enough.
        /// </summary>
        override public bool IsSupportRecord(DbRecord record)
        {
            if (record != null && (record is DbFileRecord) && record.AssetType==_audioId)
            {
                if (((record.StatusFlags & DbRecordStatusFlags.InOriginalLibrary) != 0) ||
                    ((record.StatusFlags & DbRecordStatusFlags.InBrowserTree) != 0))
                {
                    return true;
                }
            }
            return false;
        }
       
        /// <summary>
        /// Swaps the caller's copy for the stored record with the same Id. Returns null for a null
        /// or non-file record, or when GetRecord filters the stored one out.
        /// </summary>
        DbRecord GetDBRecord(DbRecord record)
        {
            if (record is DbFileRecord)
            {
                IDbObject dbObj = GetRecord(record.Id);
                if (dbObj != null)
                {
                    return dbObj.Record;
                }
            }
            return null;
        }

        public void UpdateRecord(string filePath, bool isPurchased, ref DbRecord record)
        {
            DbFileRecord fileRec = null;

            // From here on the ref parameter holds the stored record, so the caller sees it even
            // after the early return or when the exception below is thrown.
            record=GetDBRecord(record);
            if (IsSupportRecord(record))
            {
                if (record.IsPurchase && !isPurchased)
                {
                    return;// purchase item, we don't change it to preview
                }
                fileRec = record as DbFileRecord;
                string displayString = fileRec.DisplayName;//after update, may use filename as displayname
                fileRec.FullPath = filePath;
                fileRec.DisplayName = displayString;
                fileRec.IsPurchase = isPurchased;
            }
            else
            {
                throw new Exception(_errorString);
            }
            // Reached only for a supported record. The false flag selects the refresh path, which
            // re-reads size, time, media and dimensions before writing.
            UpdateFileRecord(filePath, ref fileRec,false);

        }

        void SetGroupID(DbFileRecord fileRec)
        {
            Guid groupId=Guid.Empty;
            // Example: the first import of purchased ID X gets a fresh GUID. A second import of X
            // finds the first record and copies its GroupID, so both records land in one group.
            if (!FindRecord(fileRec.PurchasedID))//this is a new
            {
                groupId = Guid.NewGuid();
            }
            else
            {
                groupId = GetGroupID(fileRec.PurchasedID);
            }
            fileRec.GroupID = groupId;
        }
        public void ImportPurchaseMusic(PurchaseMusicInfo info,DbRecordStatusFlags flag,ref DbFileRecord fileRec)
        {
            fileRec=new DbFileRecord(_audioId, info.PreviewURL);
            fileRec.StatusFlags= flag;
            fileRec.PurchasedID=info.PurchasedID;
            fileRec.GroupPath=info.GroupPath;
            fileRec.IsPurchase = info.IsPurchased;
            SetGroupID(fileRec);        
            // The preview URL serves as the file path. The true flag takes the add path, which
            // sets CRC and duration and writes the record without probing the file.
            UpdateFileRecord(info.PreviewURL, ref fileRec, true);
        }
        void UpdateFileRecord(string filePath,ref DbFileRecord rec,bool isAddRecord)
        {
            if (isAddRecord)
            {
                rec.Crc = _defaultCrc;
                rec.Duration = _defaultDuration;
                _dbAccess.AddRecord(rec);
                return;
            }

            UpdateRecordTimeAndSizeInfo(filePath, rec);

            bool isOffline;

            UpdateRecordFromMediaObject(filePath, rec, out isOffline);

            UpdateRecordDimensions(ref rec);
            
            _dbAccess.UpdateRecord(rec);
        }

        public bool FindFileGroupPath(string purchaseId, string groupPath)
        {
            // GetRecords returns null when no record carries the purchase ID. Otherwise it returns
            // only the group members with that same ID, so the groupPath match is limited to that
            // purchase.
            List<IDbObject> recs=GetRecords(purchaseId);
            if (recs != null)
            {
                foreach (IDbObject rec in recs)
                {
                    if (IsSupportRecord(rec.Record))
                    {
                        DbFileRecord fileRec = rec.Record as DbFileRecord;
                        if (fileRec.GroupPath == groupPath)
                            return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
