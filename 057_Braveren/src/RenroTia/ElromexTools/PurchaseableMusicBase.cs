using IPPCS;
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.ElromexTools
{
    public class PurchaseableMusicBase : PurchaseItem
    {

        #region Private Data
        private const string _MusicNameKey = "title";
        private const string _ArtistNameKey = "Artist";
        /// <summary>
        /// This has the same value as _MusicNameKey, so grouping is by track title.
        /// </summary>
        private const string _GroupKey = "title"; //IMPORTANT NOTE!! this should match the "DetailsKey" or "productname" to enable Licence agreeable feature to NLEs.Do not change unless 
                                                  //you know what you are doing.
        private const string _StyleNameKey = "Style";
        private const string _ArrangementNameKey = "Arrangement";
        private const string _PreviewURLKey = "URL_Watermarked";
        private const string _DownloadURLKey = "URL_Full";
        private const string _ThumbnailURLKey = "thumbnail";
        private const string _FileExtension = ".m4a";
        private const string _EULAKey = "URL_EULA";
        #endregion
        #region Public Properties
        /// <summary>
        /// Key to retrieve music name from item meta data
        /// </summary>
        public static string MusicNameKey
        {
            get { return _MusicNameKey; }
        }

        public static string ArtistNameKey
        {
            get { return _ArtistNameKey; }
        }

        public static string StyleNameKey
        {
            get { return _StyleNameKey; }
        }

        public static string ArrangementNameKey
        {
            get { return _ArrangementNameKey; }
        }

        public static string PreviewURLKey
        {
            get { return _PreviewURLKey; }
        }

        public static string DownloadURLKey
        {
            get { return _DownloadURLKey; }
        }

        public static string ThumbnailURLKey
        {
            get { return _ThumbnailURLKey; }
        }

        public static string FileExtension
        {
            get { return _FileExtension; }
        }

        public static string GroupKey
        {
            get { return _GroupKey; }
        }
        public static string EULAKey { get { return _EULAKey; } }

        #endregion
        #region Public Methods

        /// <summary>
        /// Get metadata value from IPP_Item by given key
        /// </summary>
        /// <param name="item">IPP_Item</param>
        /// <param name="metadataKey">Key to retrieve md value</param>
        /// <returns>The metadata value, or null if not found.</returns>
        public string GetMetadataValue(IPP_Item item, string metadataKey)
        {
            return base.GetMetadataValue(item, metadataKey);
        }

        /// <summary>
        /// Get metadata value from IPP_CategoryNode w/ given key
        /// </summary>
        /// <param name="node">IPP_CategoryNode</param>
        /// <param name="metadataKey">Key to retrieve md value</param>
        /// <returns>The metadata value, or null if not found.</returns>
        public string GetCategoryMetadataValue(IPP_CategoryNode node, string metadataKey)
        {
            return base.GetCategoryMetadataValue(node, metadataKey);
        }

        /// <summary>
        /// Get item w/ given item_id
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <returns>IPP_Item</returns>
        public IPP_Item GetItem(string item_id)
        {
            return base.GetItem(item_id);
        }

        /// <summary>
        /// Get children node IDs by specific category node id specification.
        /// </summary>
        /// <param name="node_id">NodeId.</param>
        /// <returns>List of children node IDs,null if nothing match.</returns>
        public List<string> GetNodeIDs(string node_id)
        {
            return base.GetNodeIDs(node_id);
        }

        /// <summary>
        /// Get items w/ given item_id
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <returns>IPP_Item list.</returns>
        public List<IPP_Item> GetItems(string item_id)
        {
            List<IPP_Item> items = new List<IPP_Item>();
            // new never returns null, so this check cannot trigger.
            if (items == null) return null;

            SortedList<string, IPP_Item> itemSet = base.GetItems(item_id);
            if (itemSet == null)
            {
                // A failed lookup returns an empty list, unlike the base method, so callers cannot
                // tell a failure from no matches.
                return items;
            }
            foreach (IPP_Item item in itemSet.Values)
            {
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// Get CategoryNode w/ specified NodeId
        /// </summary>
        public IPP_CategoryNode GetCategoryNode(string categoryNode_id)
        {
            return base.GetCategoryNode(categoryNode_id);
        }
        /// <summary>
        /// API purpose logging for user action
        /// </summary>
        public bool TrackUserAction(string trackingItemName, IPP_UserActionType actionType, string extraInfo = null)
        {
            if (String.IsNullOrEmpty(trackingItemName) == true)
                return false;

            else
                return base.TrackUserAction(trackingItemName, actionType, extraInfo);
        }
        /// <summary>
        /// Download item's preview music
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <param name="downloadPath">Download to specified path,if not specify the path will download to product default install path</param>
        /// <param name="async">Async download</param>
        /// <returns>True if download successfully.</returns>
        public bool DownloadPreviewItem(string item_id, bool async, string downloadPath = null)
        {
            // Each check fetches the full tree once more before the download.
            if (GetItem(item_id) == null) return false;
            return DownloadLibraryItem.Download(item_id, PreviewURLKey, downloadPath, async);
        }

        /// <summary>
        /// Download item's Thumbnail
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <param name="downloadPath">Download to specified path,if not specify the path will download to product default install path</param>
        /// <param name="async">Async download</param>
        /// <returns>True if download successfully.</returns>
        public bool DownloadThumbnail(string item_id, bool async, string downloadPath = null)
        {
            if (GetItem(item_id) == null) return false;
            return DownloadLibraryItem.Download(item_id, ThumbnailURLKey, downloadPath, async);
        }

        /// <summary>
        /// Do "register", "purchase", and install w/ DownloadKey
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <param name="downloadPath">Download to specified path,if not specify the path will download to product default install path</param>
        /// <returns>True if buy successfully.</returns>
        public bool Purchase(System.Windows.Window parentWindow, string item_id, string downloadPath = null)
        {
            IPPCS.IPP_Item item = GetItem(item_id);
            if (item == null) return false;
            // There is no registration check, so the result is the buy-and-install outcome.
            return Do(parentWindow, item.id, DownloadURLKey, downloadPath);
        }

        #endregion

    }

    public class PurchaseableTripleScoopMusic : PurchaseableMusicBase
    {
        #region Private Data
        private const string _TSMName = "Triple Scoop Music";
        /// <summary>
        /// Shared by all instances. Null or unchanged values are ignored, so once set, a path can
        /// only be replaced and never cleared back to null.
        /// </summary>
        private static string _DownloadThumbnailPath = string.Empty;
        private static string _DownloadMusicPath = string.Empty;
        #endregion
        #region Public Properities
        public static string DownloadThumbnailPath
        {
            set
            {
                if (value != null && value != _DownloadThumbnailPath)
                {
                    _DownloadThumbnailPath = value;
                }
            }
            get { return _DownloadThumbnailPath; }
        }

        public static string DownloadMusicPath
        {
            set
            {
                if (value != null && value != _DownloadMusicPath)
                {
                    _DownloadMusicPath = value;
                }
            }
            get { return _DownloadMusicPath; }
        }

        public static string TSMName
        {
            get { return _TSMName; }
        }
        #endregion
    }

    /// <summary>
    /// Purchase details for one project item. It raises change notification only for IsPurchased,
    /// and the other fields are fixed at construction.
    /// </summary>
    public class PurchaseInfoItem : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
            }
        }
        Braveren.TaltaNia.AssetDb.IDbObject _dbObject;// type is "Braveren.PinnacleServices.AssetDb.IDbObject": wrap for proper Undo in the AssetDb
        string _title;
        string _artist;
        string _price;
        string _salesPrice; // price that can be written on the project pages
        string _purchaseID; // item id.
        bool _isPurchased;

        public PurchaseInfoItem(string title, string artist, string salesPrice, string price, string purchaseID, bool isPurchased, Braveren.TaltaNia.AssetDb.IDbObject dbObject)
        {
            _title = title;
            _artist = artist;
            // When there is no sales price, the list price becomes the sales price and Price is
            // null. For example, (null, "9.99") gives SalesPrice "9.99" and Price null.
            if (salesPrice != null)
            {
                _price = price;
                _salesPrice = salesPrice;
            }
            else
            {
                _salesPrice = price;
                _price = null;
            }

            _purchaseID = purchaseID;
            _isPurchased = isPurchased;
            _dbObject = dbObject;
        }

        public string Title { get { return _title; } }
        public string Artist { get { return _artist; } }
        public string Price { get { return _price; } }
        public string SalesPrice { get { return _salesPrice; } }
        public string PurchaseID { get { return _purchaseID; } }

        public bool IsPurchased
        {
            get { return _isPurchased; }
            set
            {
                if (_isPurchased != value)
                {
                    _isPurchased = value;
                    OnPropertyChanged("IsPurchased");
                }
            }
        }
        /// <summary>
        /// The project item which contains this PurchaseInfoItem.
        /// NOTE: Will be null when the PurchaseInfoItem is not transfered from the project item to avoid circular references in the project AssDb.
        /// </summary>
        public Braveren.TaltaNia.AssetDb.IDbObject DbObject
        {
            get { return _dbObject; }
        }
    }
}
