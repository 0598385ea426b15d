using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The library's link to the asset database: maps the browser's sort and group keys onto the
    /// database's keys and turns a scene into a clip of the library. Each library model holds one:
    /// it keeps the model's filter and keys, queries the records they select (CurrentView) and
    /// passes the database's record changes on.
    /// </summary>
    public class MediaBrowserBackEnd : Model
    {
        public MediaBrowserBackEnd()
        {
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _currentFilter = new AssetFilter();
            IsUpdateViewEnabled = true;
            SortOrder = ListSortDirection.Ascending;
            GroupOrder = ListSortDirection.Ascending;
        }

        #region Keys

        public BrowserSortKey SortKey { get; set; }
        public BrowserSortKey MediaSortKey { get; set; }
        public BrowserSortKey AllMediaSortKey { get; set; }
        public BrowserSortKey ProjectsSortKey { get; set; }
        public BrowserSortKey ProjectBinsSortKey { get; set; }
        public BrowserSortKey CollectionsSortKey { get; set; }
        public BrowserSortKey ContentSortKey { get; set; }
        public BrowserSortKey PhotoSortKey { get; set; }
        public BrowserSortKey VideoSortKey { get; set; }
        public BrowserSortKey AudioSortKey { get; set; }
        public BrowserSortKey MissingMediaSortKey { get; set; }
        public BrowserSortKey StudioMovieProjectSortKey { get; set; }
        public BrowserSortKey StudioDiscProjectSortKey { get; set; }
        public BrowserSortKey StudioProjectPackageSortKey { get; set; }
        public ListSortDirection SortOrder { get; set; }

        public BrowserSortKey GroupKey { get; set; }
        public BrowserSortKey MediaGroupKey { get; set; }
        public BrowserSortKey ProjectsGroupKey { get; set; }
        public BrowserSortKey AllMediaGroupKey { get; set; }
        public BrowserSortKey AudioGroupKey { get; set; }
        public BrowserSortKey VideoGroupKey { get; set; }
        public BrowserSortKey PhotosGroupKey { get; set; }
        public BrowserSortKey ProjectBinGroupKey { get; set; }
        public BrowserSortKey CollectionsGroupKey { get; set; }
        public BrowserSortKey ContentGroupKey { get; set; }
        public ListSortDirection GroupOrder { get; set; }

        #endregion

        #region View

        public event EventHandler<AssetDbChangedEventArgs> RecordChanged;

        public IAssetFilter CurrentFilter
        {
            get { return _currentFilter; }
        }

        /// <summary>
        /// The ids of the records the filter selects, in the order of the group key and then the
        /// sort key; the presets of the expanded record follow it. Read under CurrentViewLock.
        /// </summary>
        public List<uint> CurrentView
        {
            get { return _currentView; }
        }

        public object CurrentViewLock
        {
            get { return _currentViewLock; }
        }

        /// <summary>
        /// The favorite records of CurrentView, in its order.
        /// </summary>
        public List<uint> FavoriteView
        {
            get { return _favoriteView; }
        }

        /// <summary>
        /// Set by a refresh that asks for a reset; the model clears it once its list is rebuilt.
        /// </summary>
        public bool NeedViewReset { get; set; }

        public bool IsUpdateViewEnabled { get; set; }

        /// <summary>
        /// The record whose presets (PresetsMap) are shown after it in the view; 0 for none.
        /// </summary>
        public uint ExpendRecordId { get; set; }

        public int FirstExpendItemIndex { get; set; }

        public int LastExpendItemIndex { get; set; }

        /// <summary>
        /// The records that can be expanded, each with the list of its presets' record ids.
        /// </summary>
        public Dictionary<uint, IList> PresetsMap
        {
            get { return _presetsMap; }
        }

        public void RegisterPropertyChangeHandler(PropertyChangedEventHandler handler)
        {
            PropertyChanged += handler;
        }

        public void StartUp()
        {
            MediaBrowserSharedBackEnd.Instance.BackEndStartingUp();
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
            }
        }

        public override bool Shutdown()
        {
            if (_assetDbQuery != null)
            {
                _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
            }
            MediaBrowserSharedBackEnd.Instance.BackEndShuttingDown();
            return base.Shutdown();
        }

        /// <summary>
        /// Queries the view again on a worker thread; CurrentView is raised when it is ready.
        /// </summary>
        public void RefreshRecordView(bool reset)
        {
            if (reset)
            {
                NeedViewReset = true;
            }
            ThreadPool.QueueUserWorkItem(delegate { UpdateCurrentView(); });
        }

        /// <summary>
        /// Queries the view on the calling thread and raises CurrentView before returning.
        /// </summary>
        public bool RefreshRecordViewImmediate(bool reset)
        {
            if (reset)
            {
                NeedViewReset = true;
            }
            return UpdateCurrentView();
        }

        /// <summary>
        /// Finds where the expanded record's presets stand in the shown list (after the favorites
        /// that lead it): FirstExpendItemIndex to LastExpendItemIndex, both 0 when none is shown.
        /// </summary>
        public void UpdateExpendInformation(BraverenObservableCollection<object> itemList, int favoriteCount)
        {
            FirstExpendItemIndex = 0;
            LastExpendItemIndex = 0;
            IList presets;
            if (itemList == null || ExpendRecordId == 0 || !_presetsMap.TryGetValue(ExpendRecordId, out presets) || presets == null || presets.Count == 0)
            {
                return;
            }
            for (int i = 0; i < itemList.Count; i++)
            {
                object item = itemList[i];
                IDbObject dbObject = item as IDbObject;
                uint id = dbObject != null && dbObject.Record != null ? dbObject.Record.Id : (item is uint ? (uint)item : DbRecord.InvalidId);
                if (id == ExpendRecordId)
                {
                    FirstExpendItemIndex = favoriteCount + i + 1;
                    LastExpendItemIndex = FirstExpendItemIndex + presets.Count - 1;
                    return;
                }
            }
        }

        private bool UpdateCurrentView()
        {
            if (_assetDbQuery == null)
            {
                return false;
            }
            List<uint> view = _assetDbQuery.Query(_currentFilter.XmlQuery,
                ToDbSortKey(GroupKey), ToDbSortOrder(GroupOrder),
                ToDbSortKey(SortKey), ToDbSortOrder(SortOrder), -1) ?? new List<uint>();
            IList presets;
            int expended = view.IndexOf(ExpendRecordId);
            if (ExpendRecordId != 0 && expended >= 0 && _presetsMap.TryGetValue(ExpendRecordId, out presets) && presets != null)
            {
                int at = expended + 1;
                foreach (object preset in presets)
                {
                    view.Insert(at++, Convert.ToUInt32(preset));
                }
            }
            List<uint> favorites = view.FindAll(_assetDbQuery.GetRecordIsFavorites);
            lock (_currentViewLock)
            {
                _currentView = view;
                _favoriteView = favorites;
            }
            OnPropertyChanged("CurrentView");
            return true;
        }

        private static DbRecordSortOrder ToDbSortOrder(ListSortDirection direction)
        {
            return direction == ListSortDirection.Descending ? DbRecordSortOrder.Descending : DbRecordSortOrder.Ascending;
        }

        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (RecordChanged != null)
            {
                RecordChanged(this, e);
            }
            if (IsUpdateViewEnabled && (e.Action == AssetDbChangedAction.RecordAdded
                || e.Action == AssetDbChangedAction.RecordChanged
                || e.Action == AssetDbChangedAction.RecordDeleted
                || e.Action == AssetDbChangedAction.StartSessionCompleted))
            {
                RefreshRecordView(false);
            }
        }

        #endregion

        #region Records

        public IDbObject GetDbObject(uint recordId)
        {
            return MediaBrowserSharedBackEnd.Instance.GetDbObject(recordId);
        }

        public void RefreshCachedDbObject(uint recordId)
        {
            MediaBrowserSharedBackEnd.Instance.RefreshCachedDbObject(recordId);
        }

        /// <summary>
        /// The value of the record's property of that name, or null.
        /// </summary>
        public object GetPropertyForRecord(uint recordId, string propName)
        {
            IDbObject dbObject = GetDbObject(recordId);
            DbRecord record = dbObject == null ? null : dbObject.Record;
            System.Reflection.PropertyInfo property = record == null || propName == null ? null : record.GetType().GetProperty(propName);
            return property == null ? null : property.GetValue(record, null);
        }

        /// <summary>
        /// Writes the changes made to the cached record back to the database.
        /// </summary>
        public void CommitRecord(uint recordId)
        {
            IDbObject dbObject = GetDbObject(recordId);
            if (dbObject != null && dbObject.Record != null)
            {
                PublicInterface.Get<IAssetDb>().UpdateRecord(dbObject.Record);
            }
        }

        public bool GetSubRecordClipInOut(DbSubRecord subRecord, out MTime clipIn, out MTime clipOut)
        {
            clipIn = MTime.Zero;
            clipOut = MTime.Zero;
            return subRecord != null && _assetDbQuery != null
                && _assetDbQuery.GetSubRecordClipInOut(subRecord.SuperRecordId, subRecord.SubIdPath, out clipIn, out clipOut);
        }

        /// <summary>
        /// Stores the master record (its scene bit) and has the database make its scenes.
        /// </summary>
        public void CreateSubClips(DbRecord masterRecord)
        {
            IAssetDb assetDb = PublicInterface.Get<IAssetDb>();
            assetDb.UpdateRecord(masterRecord);
            assetDb.CreateSubClips(masterRecord.Guid);
        }

        public IClipboardObject PushToClipboard(IList<uint> recordIds)
        {
            return PublicInterface.Get<IAssetDb>().PushToClipboard(recordIds);
        }

        #endregion

        private IAssetDbQuery _assetDbQuery;
        private AssetFilter _currentFilter;
        private List<uint> _currentView = new List<uint>();
        private List<uint> _favoriteView = new List<uint>();
        private readonly object _currentViewLock = new object();
        private Dictionary<uint, IList> _presetsMap = new Dictionary<uint, IList>();

        /// <summary>
        /// The database key that sorts or groups by the given browser key; Unsorted for a key the
        /// database has no field for.
        /// </summary>
        public static DbRecordSortKey ToDbSortKey(BrowserSortKey key)
        {
            switch (key)
            {
                case BrowserSortKey.Name:
                case BrowserSortKey.AssetName:
                case BrowserSortKey.ByName:
                case BrowserSortKey.ByFilename:
                    return DbRecordSortKey.DisplayName;
                case BrowserSortKey.Directory:
                case BrowserSortKey.Category:
                    return DbRecordSortKey.DisplayGroup;
                case BrowserSortKey.Folder:
                    return DbRecordSortKey.FileGroup;
                case BrowserSortKey.Rating:
                case BrowserSortKey.ByRating:
                    return DbRecordSortKey.Rating;
                case BrowserSortKey.Created:
                case BrowserSortKey.Date:
                    return DbRecordSortKey.CreationDate;
                case BrowserSortKey.Modified:
                    return DbRecordSortKey.ModifiedDate;
                case BrowserSortKey.FileSize:
                case BrowserSortKey.ByFileSize:
                    return DbRecordSortKey.FileSize;
                case BrowserSortKey.Tags:
                case BrowserSortKey.Keywords:
                    return DbRecordSortKey.Tags;
                case BrowserSortKey.Type:
                case BrowserSortKey.FileType:
                    return DbRecordSortKey.AssetType;
                case BrowserSortKey.FileExtension:
                case BrowserSortKey.ByExtension:
                    return DbRecordSortKey.FileExtension;
                case BrowserSortKey.Duration:
                case BrowserSortKey.ByDuration:
                    return DbRecordSortKey.Duration;
                case BrowserSortKey.ByMissingMedia:
                    return DbRecordSortKey.MissingMedia;
                case BrowserSortKey.VideoCodec:
                case BrowserSortKey.Codec:
                case BrowserSortKey.MediaCodec:
                    return DbRecordSortKey.VideoCodec;
                case BrowserSortKey.Album:
                case BrowserSortKey.MusicAlbum:
                    return DbRecordSortKey.Album;
                case BrowserSortKey.Artist:
                case BrowserSortKey.MusicArtist:
                    return DbRecordSortKey.Artist;
                case BrowserSortKey.Genre:
                case BrowserSortKey.MusicGenre:
                    return DbRecordSortKey.Genre;
                case BrowserSortKey.DateTaken:
                    return DbRecordSortKey.DateTaken;
                case BrowserSortKey.Dimensions:
                    return DbRecordSortKey.Dimensions;
                case BrowserSortKey.FrameRate:
                    return DbRecordSortKey.FramesPerSecond;
                default:
                    return DbRecordSortKey.Unsorted;
            }
        }

        /// <summary>
        /// Stores the scene (a sub-record of its master file) as a record of its own in the library.
        /// Returns the new record's id, or DbRecord.InvalidId when the item is no scene or the
        /// database refuses it.
        /// </summary>
        public static uint CreateLibraryClip(IDbObject dbObject)
        {
            DbSubRecord scene = dbObject == null ? null : dbObject.Record as DbSubRecord;
            if (scene == null)
            {
                return DbRecord.InvalidId;
            }
            DbSubRecord clip = new DbSubRecord(scene.AssetType, scene.SuperRecordId, scene.SubIdPath);
            clip.DisplayName = scene.DisplayName;
            clip.DisplayGroupName = scene.DisplayGroupName;
            return PublicInterface.Get<IAssetDb>().AddRecord(clip) ? clip.Id : DbRecord.InvalidId;
        }
    }
}
