/*
 * Wraps a database object whose record is a file record with status bit 4096 or 8192 set, and
 * answers purchase questions about it: which licence text applies, whether it is bought or still a
 * preview to download, what price data to show, and which tracking calls to send. Create returns
 * null instead of throwing, so every instance holds an object that passed IsSupport when it was
 * built. Purchase item data is looked up by the record's PurchasedID through the purchaseable
 * music classes, and tracking goes through the IPurchaseMusicManager obtained from
 * PublicInterface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using IPPCS;

namespace Braveren.RenroTia.ElromexTools
{
    public class PurchaseMusicItem
    {
        public static string TripleScoopMusicEffect = "CETripleScoopMusic";
        public static string MuserkMusicEffect = "CEMuserkMusic";

        /// <summary>
        /// Licence texts returned by GetEULA; they are public and static, so a value assigned
        /// anywhere applies to every instance.
        /// </summary>
        public static string TripleScoopMusicEULA = String.Empty;

        public static string MuserkMusicEULA  = String.Empty;

        IDbObject _dbObject;
        /// <summary>
        /// Private so that instances come from Create; throws when the object fails IsSupport, and
        /// Create turns that into a null result.
        /// </summary>
        private PurchaseMusicItem(IDbObject dbObject)
        {
            if (IsSupport(dbObject))
            {
                _dbObject = dbObject;
            }
            else
            {
                throw new Exception("Record is not PurchaseableMusic");
            }
        }


        public static string GetEULA(IDbObject dbObject)
        {
            PurchaseMusicItem musicItem = PurchaseMusicItem.Create(dbObject);
            if (null == musicItem)
            {
                return String.Empty;
            }

            return musicItem.GetEULA();
        }

        public static PurchaseMusicItem Create(IDbObject dbObject)
        {
            try
            {
                if (!IsSupport(dbObject))
                {
                    return null;
                }
                return new PurchaseMusicItem(dbObject);
            }
            catch (Exception exp)
            {
                // Any exception, including one from the constructor, has its text passed to
                // ResDebug.wPrintf and becomes a null result.
                ResDebug.wPrintf(RD.User, RD.Info, exp.ToString());
                return null;
            }
        }

        public string GetEULA()
        {
            // Bit 4096 is tested first, so a record with both bits set gets the TripleScoop text;
            // with neither bit the result is String.Empty.
            if ((4096 & (int)_dbObject.Record.StatusFlags) != 0)
            {
                return TripleScoopMusicEULA;
            }
            else if ((8192 & (int)_dbObject.Record.StatusFlags) != 0)
            {
                return MuserkMusicEULA;
            }

            return String.Empty;
        }

        public static bool IsSupport(IDbObject dbObject)
        {
            // Supported means a non-null object and record, a record that is a DbFileRecord, and
            // at least one of bits 4096 or 8192 set in StatusFlags. Example: flags 8192 passes,
            // flags 2048 alone fails.
            if (null != dbObject && null != dbObject.Record &&
                dbObject.Record is DbFileRecord &&
                    (0 != (4096 & (int)dbObject.Record.StatusFlags)
                    || 0 != (8192 & (int)dbObject.Record.StatusFlags)))

            {
                return true;
            }
            return false;
        }

        public bool IsPurchaseMusicPurchased()
        {
            return (IsSupport(_dbObject) && _dbObject.Record.IsPurchase);
        }

        public bool IsPurchaseMusicDownLoadPreview()
        {
            // True only for a supported, unbought record whose path is non-empty and either starts
            // with "http" or names no existing file; an unbought record pointing at a missing
            // local file counts as a preview to download.
            if (IsSupport(_dbObject) && !_dbObject.Record.IsPurchase)
            {
                string path = (_dbObject.Record as DbFileRecord).FullPath;
                if (!String.IsNullOrEmpty(path))
                {
                    if (path.StartsWith("http") || !File.Exists(path))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as the parameterless overload but on the given object; the wrapped object is
        /// not consulted.
        /// </summary>
        public bool IsPurchaseMusicDownLoadPreview(IDbObject dbObject)
        {
            if (IsSupport(dbObject) && !dbObject.Record.IsPurchase)
            {
                string path = (dbObject.Record as DbFileRecord).FullPath;
                if (!String.IsNullOrEmpty(path))
                {
                    if (path.StartsWith("http") || !File.Exists(path))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void TrackUserAction_OnCartClick()
        {
            if (!IsSupport(_dbObject))
            {
                return;
            }
            DbFileRecord item = _dbObject.Record as DbFileRecord;

            PurchaseableMusicBase musicBase = new PurchaseableMusicBase();
            IPP_Item purchasedItem = musicBase.GetItem(item.PurchasedID);
            IPP_CategoryNode purchasedItemCategoryNode = musicBase.GetItemCategoryNode(item.PurchasedID);
            // The parent lookup runs only when a category node exists, so a non-null parent below
            // also means purchasedItemCategoryNode is non-null when its id is read.
            IPP_CategoryNode purchasedItemParentCategoryNode = null == purchasedItemCategoryNode ? null : musicBase.GetItemParentNode(purchasedItemCategoryNode);
            if (null == purchasedItem || null == purchasedItemParentCategoryNode)
            {
                return;
            }

            IPurchaseMusicManager purchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
            // Example: parent id 3, category id 17 and internal name song_a give
            // "purchaseOptions:3:17:song_a".
            string actionType = "purchaseOptions:" +
                purchasedItemParentCategoryNode.id + ":" +
                purchasedItemCategoryNode.id + ":" +
                purchasedItem.internal_name;

            purchaseMusicManager.TrackUserAction(actionType, 0, string.Empty);
        }

        public PurchaseInfoItem GetPurchaseMusicInfo()
        {
            if (IsSupport(_dbObject))
            {
                DbFileRecord item = _dbObject.Record as DbFileRecord;
                if (!item.IsPurchase)
                {
                    PurchaseableTripleScoopMusic musicBase = new PurchaseableTripleScoopMusic();
                    IPP_Item purchasedItem = musicBase.GetItem(item.PurchasedID);
                    if (null != purchasedItem)
                    {
                        string musicName = musicBase.GetMetadataValue(purchasedItem, PurchaseableMusicBase.MusicNameKey);
                        string musicArtist = musicBase.GetMetadataValue(purchasedItem, PurchaseableMusicBase.ArtistNameKey);
                        string pricePerMarket = purchasedItem.list_price_formated;
                        string musicPrice = purchasedItem.sale_price_formated;

                        // The sale price goes in as the shown price and the list price as the
                        // per-market price; null is returned instead when the record is bought or
                        // its PurchasedID finds no item.
                        return new PurchaseInfoItem(musicName, musicArtist, musicPrice, pricePerMarket, item.Id.ToString(), false, _dbObject);
                    }
                }
            }
            return null;
        }

        public void PurchasedTrackUserAction(string extraInfo)
        {
            IPurchaseMusicManager purchaseMusicManager = PublicInterface.Get<IPurchaseMusicManager>();
            // Nothing is sent when the record is unsupported or no manager is registered;
            // otherwise the PurchasedID goes out as a one-element list.
            if (IsSupport(_dbObject) && null != purchaseMusicManager)
            {
                List<string> itemIDList = new List<string>();
                itemIDList.Add(_dbObject.Record.PurchasedID);
                purchaseMusicManager.TrackUserAction("purchaseItem", itemIDList, 0, extraInfo);
            }
        }

        public bool IsHttpWebConnection()
        {
            string path = (_dbObject.Record as DbFileRecord).FullPath;
            // True when the path is empty or not an http path; an http path gives true only when
            // JalreVia reports both a local connection and an http response for it.
            return (String.IsNullOrEmpty(path) || !path.StartsWith("http") ||
                (JalreVia.IsLocalConnection() && JalreVia.IsHttpWebResponse(path)));
        }
    }
}
