/*
 * Describes a purchased music track and the record access that stores it. PurchaseMusicInfo is set
 * only through its constructor and exposes read-only properties; the interface adds to the general
 * record access an import that takes such a value with status flags and fills a file record by
 * ref.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public struct PurchaseMusicInfo
    {
        private string _previewURL;
        private string _purchaseID;
        private string _groupPath;
        private bool _isPurchased;

        /// <summary>
        /// Arguments come as id, then URL, unlike the field order, and PurchasedID returns the id;
        /// a default instance leaves every string null and IsPurchased false.
        /// </summary>
        public PurchaseMusicInfo(string id, string url, string groupPath, bool isPurchased)
        {
            _purchaseID = id;
            _previewURL = url;
            _groupPath = groupPath;
            _isPurchased = isPurchased;
        }
        public string PreviewURL
        {
            get { return _previewURL; }
        }

        public string PurchasedID
        {
            get { return _purchaseID; }
        }

        public string GroupPath
        {
            get { return _groupPath; }
        }

        public bool IsPurchased
        {
            get { return _isPurchased; }
        }
    }
    public interface IAssetPurchaseMusicDbAccess: IAssetRecordDbAccess, IPublicInterface
    {
        #region Write operations

        /// <summary>
        /// Adds a new DbRecord in the library.
        /// </summary>
        void ImportPurchaseMusic(PurchaseMusicInfo info, DbRecordStatusFlags flag, ref DbFileRecord fileRec);
        /// <summary>
        /// Updates a DbRecord in the library.
        /// </summary>
        void UpdateRecord(string filePath, bool isPurchased, ref DbRecord fileRec);

        #endregion

        bool FindFileGroupPath(string purchaseId, string groupPath);
    }
}
