/*
 * Backs a media library browser: it keeps per-category view settings, has a MediaBrowserBackEnd
 * filter and sort asset records, and copies the back end's CurrentView into the id list the UI
 * binds to. A CurrentView change goes through RefreshView, either at once or after a 200 ms timer,
 * into SyncListToDbView. That step drops hidden selections and then either refills the list in
 * batches or replaces it, and a sequence number skips stale passes. Selection changes feed the
 * inspector, the active preset and events. Dirty option blocks are written by one static save
 * thread that InitSaveOptionsThread must start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// Builds on CommandEnabledModel, whose CreateCommand, AddNestedModel and OnPropertyChanged it
	/// uses. The constructor nests the selection, inspector and back-end models under this one.
	/// </summary>
	public class MediaLibraryModel : CommandEnabledModel, IMediaLibraryModel
	{
		#region Public Interface

		public string Description
		{
			get { return "Media Library Model"; }
		}

		/// <summary>
		/// Raised by OnSelectedItemsChanged with the selection resolved to db objects, and followed
		/// at once by SelectionChangeEnded.
		/// </summary>
		public event EventHandler<BrowserSelectionChangedEventArgs> BrowserSelectionChanged;
		/// <summary>
		/// Also raised by OnDeleteProject after the selection has been cleared, so listeners then
		/// receive an empty or reduced list.
		/// </summary>
		public event EventHandler<BrowserSelectionChangedEventArgs> SelectionChangeEnded;
		/// <summary>
		/// Raised by TriggerBrowserItemExecute only after the record resolves, any purchase-music
		/// item is purchased, its media is available and any scene-clip prompt is accepted.
		/// </summary>
		public event EventHandler<BrowserItemExecuteEventArgs> BrowserItemExecute;
		public event EventHandler<BrowserItemTappedEventArgs> BrowserItemTapped;
		/// <summary>
		/// Re-raised from OnRecordChanged through the UI dispatcher, so handlers run on the UI
		/// thread and after the back end's own notification.
		/// </summary>
		public event EventHandler<AssetDbChangedEventArgs> RecordChanged;
		/// <summary>
		/// Carries the first selected id, uint.MaxValue when nothing is selected, or uint.MaxValue
		/// - 1 when sent by NotifyEndPreviewItem.
		/// </summary>
		public event EventHandler<BrowserItemEventArgs> PrePreviewItem;
		public event EventHandler<BrowserItemEventArgs> EndPreviewItem;
		/// <summary>
		/// Raised when an optional tool is switched on or off, or when tool states read from
		/// settings differ from the registered ones.
		/// </summary>
		public event EventHandler ItemToolsChanged;
		public event EventHandler<BrowserItemEventArgs> ChangeCaption;
        public event EventHandler<BrowserItemEventArgs> DragStarted;
        /// <summary>
        /// Raised only by RefreshUsedMedia, and only when a different container object is handed
        /// in.
        /// </summary>
        public event System.EventHandler UsedMediaChanged;
        /// <summary>
        /// Raised by RaiseMultiCamOpened.
        /// </summary>
        public event System.EventHandler MultiCamSDKOpened;
        /// <summary>
        /// Kept apart from the back end's PresetsMap and handed out through OriginalPresetsMap.
        /// </summary>
        private Dictionary<uint, IList> _orignalPresetsMap = new Dictionary<uint, IList>();
        /// <summary>
        /// Raised by OnLibraryItemUnlocked with the ids it was given.
        /// </summary>
        public event Action<List<uint>> LibraryItemUnlocked;
        public delegate void UpdateNavigationTabHandler(IDbObject dbo);
        /// <summary>
        /// Raised by RaiseUpdateLeftPanelTab with the db object to show; callers supply the object,
        /// this model does not pick it.
        /// </summary>
        public event UpdateNavigationTabHandler UpdateNavigationTab;

        /// <summary>
        /// Container of the media that is currently in use.
        /// </summary>
        private IMediaContainer _usedMediaContainer = null;

        /// <summary>
        /// A Boolean value indicating whether the specified clip has a media 
        /// link to the media clip that this object represents or not.
        /// </summary>
        /// <param name="record">The media clip to test.</param>
        /// <returns></returns>
        public Boolean IsMediaUsed(DbRecord record)
        {
            // With no container set, or no record, nothing counts as used.
            if (_usedMediaContainer == null || record == null)
            {
                // No containers -- return with false
                return false;
            }
            else
            {
                // A plain record, or a sub record whose SuperRecord is null, is looked up by its
                // own Guid.
                DbSubRecord subRecord = record as DbSubRecord;
                if (null == subRecord || null == subRecord.SuperRecord) {
                    return _usedMediaContainer.Contains(record.Guid);
                }
                else
                {
                    // A sub record is a range of a master clip, so it counts only if the master's
                    // Guid is in the container first.
                    if (_usedMediaContainer.Contains(subRecord.SuperRecord.Guid)) {
                        // An infinite master duration gives no finite range to test, so the
                        // master's presence alone answers true.
                        if( subRecord.SuperRecord.Duration.IsInfinity) {
                            return true;
                        }
                        // The sub record's in and out points come from the back end and are passed
                        // with the master's Guid, so the container tests that range rather than
                        // the whole master.
                        MTime clipIn, clipOut;
                        GetSubRecordClipInOut(subRecord, out clipIn, out clipOut);
                        return _usedMediaContainer.Contains(subRecord.SuperRecord.Guid, clipIn, clipOut);
                    }
                }
            }
            // Reached when a sub record's master is not in the container at all.
            return false;
        }

        /// <summary>
        /// Populate ourself with a reference to the used media container.  
        /// </summary>
        /// <param name="usedMediaContainer"></param>
        public void RefreshUsedMedia(IMediaContainer usedMediaContainer)
        {
            // Compares references, not contents, so handing in the same container object again
            // raises no event even if its contents changed.
            if (object.ReferenceEquals(_usedMediaContainer, usedMediaContainer))
            {
                // No (effective) change, so we don't need to tell anyone about it.
                return;
            }
			// Stored before the event fires, so handlers calling IsMediaUsed already see the new
			// container.
			_usedMediaContainer = usedMediaContainer;

			if (UsedMediaChanged != null) {
                UsedMediaChanged(this, new EventArgs());
			}
        }
        #region assets types

        /// <summary>
        /// Built fresh from the registry on each get; callers may change the returned set without
        /// affecting later calls.
        /// </summary>
        public AssetTypeSet AllAssetTypes
		{
			get
			{
				var registry = PublicInterface.Get<IAssetTypeRegistry>();
				return new AssetTypeSet(registry.AllAssetTypeIds);
			}
		}

		public AssetTypeSet AllPreviewableAssetTypes
		{
			get
			{
				var registry = PublicInterface.Get<IAssetTypeRegistry>();
				var result = new AssetTypeSet(registry.AllAssetTypeIds);
				// Walks backwards because matching entries are removed from the set during the
				// loop.
				for (int i = result.Count - 1; i >= 0; i--)
				{
					var typeId = result.ElementAt(i);
					// A type stays if it is Playable or Previewable or both. For example, a type
					// with only Playable set passes, and a type with neither is removed.
					if ((registry.GetAssetTypeOptions(typeId) & (AssetTypeOption.Playable | AssetTypeOption.Previewable)) == 0)
					{
						result.Remove(typeId);
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Uses the three ids the constructor looked up by name. InitDefaultOptions assigns this
		/// set as the default MediaTypeMask.
		/// </summary>
		public AssetTypeSet AllMediaAssetTypes
		{
			get
			{
				var result = new AssetTypeSet("All Media");
				result.Add(_audioAssetType);
				result.Add(_videoAssetType);
				result.Add(_pictureAssetType);
				return result;
			}
		}

		/// <summary>
		/// A new set on every get. GetRegisteredActions compares it by contents through
		/// CompareProjectAssetTypes, so the new object identity does not matter there.
		/// </summary>
		public AssetTypeSet ProjectAssetTypes
		{
			get
			{
				var result = new AssetTypeSet("Projects");
				var registry = PublicInterface.Get<IAssetTypeRegistry>();

				foreach (var assetId in registry.ProjectAssetTypeIds)
				{
					result.Add(assetId);
				}
				return result;
			}
		}

		public AssetTypeSet ProjectBundlesAssetTypes
		{
			get
			{
				// Built on the first get and cached, so later registry changes are not reflected.
				if (_projectBundlesAssetTypes == null)
				{
					_projectBundlesAssetTypes = new AssetTypeSet("Project Bundles");
					var registry = PublicInterface.Get<IAssetTypeRegistry>();

					_projectBundlesAssetTypes.Add(registry.GetTypeIdByName(ProjectFileTypes.ProjectBundleAssetName));
					_projectBundlesAssetTypes.Add(registry.GetTypeIdByName(DVDEditorAssetTypes.DVDProjectBundleAssetName));
					_projectBundlesAssetTypes.Add(registry.GetTypeIdByName(TitleEditorAssetTypes.TitleProjectBundle));
				}

				return _projectBundlesAssetTypes;
			}
		}

		/// <summary>
		/// Like ProjectAssetTypes, rebuilt on every get from the registry's file type ids.
		/// </summary>
		public AssetTypeSet FileAssetTypes
		{
			get
			{
				var result = new AssetTypeSet("Files");
				var registry = PublicInterface.Get<IAssetTypeRegistry>();

				foreach (var assetId in registry.FileAssetTypeIds)
				{
					result.Add(assetId);
				}
				return result;
			}
		}
		#endregion

		/// <summary>
		/// The UI-bound id list. Only the sync path fills it, so it can lag behind the back end's
		/// CurrentView until the next sync runs.
		/// </summary>
		public WrappedBraverenObservableCollection<uint> AssetRecordView
		{
			get { return _uiViewDbRecordIds; }
		}

		public IEnumerable<IDbObject> AssetRecordViewDbObjects
		{
			get
			{
				// Resolves lazily while enumerating. Unlike SelectedDbObjects, this getter does
				// not filter out what GetDbObject returns.
				foreach (uint recordId in _uiViewDbRecordIds)
				{
					yield return GetDbObject(recordId);
				}
			}
		}

        public ItemDisplayStyle ItemDisplay
        {
            get
            {
                // With the column-tile feature off, a stored Columns style reads as Large while
                // the stored value stays untouched.
                if (!IsFeatureEnabled[PixieFeatureenum.Feature_MB_ColumnViewTile.ToString()] && _currentViewSettings.ItemDisplay == ItemDisplayStyle.Columns)
                {
                    return ItemDisplayStyle.Large;
                }
                else
                {
                    return _currentViewSettings.ItemDisplay;
                }
            }
            set
            {
                if (_currentViewSettings.ItemDisplay != value)
                {
                    // Columns is refused when that feature is off, but the notifications below
                    // still fire, so bindings re-read the unchanged value.
                    if (IsFeatureEnabled[PixieFeatureenum.Feature_MB_ColumnViewTile.ToString()] || value != ItemDisplayStyle.Columns)
                    {
                        _currentViewSettings.ItemDisplay = value;
                        SaveOptions(LibraryOptionsBlock.Display);
                    }
                    // The min, max and current sizes all depend on the display style, so they are
                    // announced together with it.
                    OnPropertyChanged("ItemDisplay");
                    OnPropertyChanged("ItemDisplayMinSize");
                    OnPropertyChanged("ItemDisplayMaxSize");
                    OnPropertyChanged("ItemDisplaySize");
                }
            }
        }

        public ThumbnailOptions ThumbnailOptions
        {
            get
            {
                // With the scrubber-options feature off, a fixed option set is returned and the
                // stored value is ignored.
                if (!IsFeatureEnabled[PixieFeatureenum.Feature_MB_SCRUBBER_Options.ToString()])
                {
                    return ThumbnailOptions.MarkIn | ThumbnailOptions.StopMotion | ThumbnailOptions.AudioWaveforms | ThumbnailOptions.AudioBackground | ThumbnailOptions.Scrubber | ThumbnailOptions.VideoTime | ThumbnailOptions.AudioTime | ThumbnailOptions.RWTime;
                }
                else
                {
                    return _thumbnailOptions;
                }
            }
            set
            {
                if (_thumbnailOptions != value)
                {
                    // Stored and saved only when the feature is on; otherwise just the
                    // notification is sent.
                    if (IsFeatureEnabled[PixieFeatureenum.Feature_MB_SCRUBBER_Options.ToString()])
                    {
                        _thumbnailOptions = value;
                        SaveOptions(LibraryOptionsBlock.ThumbnailView);
                    }

                    OnPropertyChanged("ThumbnailOptions");
                }
            }
        }

		public ItemDisplayOptions ItemDisplayOptions
		{
			get { return _itemDisplayOptions; }
            set
            {
                // XOR keeps only the bits that differ, and the mask tests whether HideMissingMedia
                // flipped. For example, ShowFileExtensions to ShowFileExtensions|HideMissingMedia
                // yields HideMissingMedia, so the view is refreshed.
                bool bFilterChanged = (((_itemDisplayOptions ^ value) & ItemDisplayOptions.HideMissingMedia) != 0);
		
                _itemDisplayOptions = value;
                // The HideMissingMedia option is mirrored into the live filter by excluding
                // records with UnavailableMedia status.
                if ((_itemDisplayOptions & ItemDisplayOptions.HideMissingMedia) != 0)
                {
                    CurrentViewFilter.ExcludedStatusFlags |= DbRecordStatusFlags.UnavailableMedia;
                }
                else
                {
                    CurrentViewFilter.ExcludedStatusFlags &= ~DbRecordStatusFlags.UnavailableMedia;
                }
                if (bFilterChanged)
                {
                    // The view is refreshed only when that filter bit changed; the other option
                    // bits do not affect which records are listed.
                    _backEnd.RefreshRecordView(false);
                }

                // Saves and notifies even when the new value equals the old one.
                SaveOptions(LibraryOptionsBlock.Display);
                OnPropertyChanged("ItemDisplayOptions");
            }
        }

		public double TextItemDisplaySize
		{
			// Fixed size used for the Columns style and for any style with no stored size.
			get { return 16; }
		}

        //  小圖縮放→調整圖大小
        public double ItemDisplaySize
        {
            get
            {
                double size;
                // Columns always uses the text size (16), whatever size is stored for it.
                if (_currentViewSettings.ItemDisplay == ItemDisplayStyle.Columns ||
                    !_itemDisplaySize.TryGetValue(_currentViewSettings.ItemDisplay, out size))
                {
                    size = TextItemDisplaySize;
                }
                else
                {
                    // Restrict to min/max values
                    size = Math.Max(Math.Min(size, ItemDisplayMaxSize), ItemDisplayMinSize);
                }

                return size;
            }
            set
            {
                // Restrict to min/max values
                double newItemDisplaySize = Math.Max(ItemDisplayMinSize, Math.Min(ItemDisplayMaxSize, value));



                double currentSize;
                // Skips the save and notification only when the clamped value equals the size
                // stored for the current style.
                if (_itemDisplaySize.TryGetValue(_currentViewSettings.ItemDisplay, out currentSize) &&
                    newItemDisplaySize == currentSize)
                {
                    return;
                }

                // Sizes are kept per style, so switching styles restores each style's own size.
                _itemDisplaySize[_currentViewSettings.ItemDisplay] = newItemDisplaySize;
                SaveOptions(LibraryOptionsBlock.Display);

                OnPropertyChanged("ItemDisplaySize");
            }
        }

		private void SetItemDisplaySizes(Dictionary<ItemDisplayStyle, double> itemDisplaySizeMap)
		{
			// Read before the map is swapped, so the change is judged on the effective, clamped
			// size.
			var oldSize = ItemDisplaySize;

			_itemDisplaySize = itemDisplaySizeMap;

			// Uses a tolerance comparison so rounding noise does not raise a notification.
			if (!DoubleUtil.AreClose(ItemDisplaySize, oldSize))
			{
				OnPropertyChanged("ItemDisplaySize");
			}
		}

		public bool IsZooming
		{
			get { return _isZooming; }
			set
			{
				// Notifies only on a real change.
				if (_isZooming != value)
				{
					_isZooming = value;
					OnPropertyChanged("IsZooming");
				}
			}
		}

		public double ItemDisplayMinSize
		{
			get
			{
				// Per-style lower bound used by the size clamps: Large 128, Small 16, Columns 10,
				// and 0 for any other style.
				switch (_currentViewSettings.ItemDisplay)
				{
					case ItemDisplayStyle.Large:
						return 128;
					case ItemDisplayStyle.Small:
						return 16;
					case ItemDisplayStyle.Columns:
						return 10;
					default:
						return 0;
				}
			}
		}

		public double ItemDisplayMaxSize
		{
			get
			{
				// Large and Small share an upper bound of 298. Columns caps at 24. Any other style
				// gets 0, which clamps every size to 0.
				switch (_currentViewSettings.ItemDisplay)
				{
					case ItemDisplayStyle.Large:				
					case ItemDisplayStyle.Small:
						return 298;
					case ItemDisplayStyle.Columns:
                        return 24;
					default:
						return 0;
				}
			}
		}

		public BrowserColumnList Columns
		{
			get { return _columns; }
			set
			{
				// Replaces the whole list and notifies; nothing is saved here.
				_columns = value;
				OnPropertyChanged("Columns");
			}
		}

		public string SettingsCategory
		{
			// Only this getter applies the "MediaLibrary2" fallback; the settings reads and writes
			// in this class use _settingsCategory as stored.
			get { return String.IsNullOrEmpty(_settingsCategory) ? "MediaLibrary2" : _settingsCategory; }
			set { _settingsCategory = value; }
		}

		public bool UseStoredSettings
		{
			get { return _useSettings; }
			set
			{
				_useSettings = value;
				// Switching on loads the options at once. Switching off makes SaveOptions a no-op
				// from then on.
				if (_useSettings)
				{
					ReadOptions();
				}
			}
		}

		public bool IsLibraryInitialized
		{
			// False only while ReadOptions is running.
			get { return !_readingOptions; }
		}

		public Dispatcher UiDispatcher
		{
			// The getter is private. When no dispatcher is set, UpdateView does nothing,
			// dispatched notifications are dropped and view resets are skipped.
			private get { return _uiDispatcher; }
			set { _uiDispatcher = value; }
		}

		public IAssetFilter CurrentViewFilter
		{
			// The back end's live filter object. OnFilterPropertyChanged listens to it, so edits
			// to it refresh the view and save options.
			get { return _backEnd.CurrentFilter; }
		}

		public List<uint> FavoriteView
		{
			get{ return _backEnd.FavoriteView; }
		}

		public List<uint> CurrentView
		{
			get { return _backEnd.CurrentView; }
		}

		public IAssetInspectorModel InspectorModel
		{
			get { return _inspectorModel; }
		}

		public BoolConjunction SearchPatternKeywordConjunction
		{
			get { return _backEnd.CurrentFilter.SearchPatternFlags; }
			set
			{
				// Writes straight into the live filter, then saves and posts the notification
				// through the dispatcher.
				_backEnd.CurrentFilter.SearchPatternFlags = value;
				SaveOptions(LibraryOptionsBlock.Display);
				SendNotifyPropertyChanged("SearchPatternKeywordConjunction");
			}
		}

		public double SearchHistoryPopupHorizontalOffset
		{
			get { return _searchHistoryPopupHorizontalOffset; }
			set
			{
				// Notifies only on change.
				if (_searchHistoryPopupHorizontalOffset != value)
				{
					_searchHistoryPopupHorizontalOffset = value;
					SendNotifyPropertyChanged("SearchHistoryPopupHorizontalOffset");
				}
			}
		}

		public ObservableCollection<string> SearchHistoryFilter
		{
			// Filled by UpdataHistoryFilter with history entries that extend the current search
			// text.
			get { return _searchHistoryFilter; }
		}

		public ReadOnlyCollection<string> SearchPatternHistory
		{
			get
			{
				// Wrapped once and cached. Because it wraps the live list, later inserts and
				// removals show through it.
				if (_searchHistoryReadOnly == null)
				{
					_searchHistoryReadOnly = new ReadOnlyCollection<string>(_searchHistory);
				}

				return _searchHistoryReadOnly;
			}
		}

		public bool IsDateRangeFilterApplied
		{
			get { return _backEnd.CurrentFilter.IsDateRangeApplied; }
			set
			{
				// Always refreshes the view, even when the flag value did not change.
				_backEnd.CurrentFilter.IsDateRangeApplied = value;
				_backEnd.RefreshRecordView(false);
				SendNotifyPropertyChanged("IsDateRangeFilterApplied");
			}
		}

		public SelectionModel<uint> SelectionModel
		{
			get { return _selectionModel; }
		}

		public IList<uint> SelectedRecords
		{
			get { return _selectionModel.SelectedItems; }
			set
			{
				// Clears first and then adds, so the selection model sees two separate changes.
				_selectionModel.ClearSelectedItems(false);
				_selectionModel.AddItems(value);
			}
		}

		public IList<IDbObject> SelectedDbObjects
		{
			get
			{
				var result = new List<IDbObject>();

				// Ids that GetDbObject cannot resolve are skipped, so this list can be shorter
				// than SelectedRecords. It follows selection order.
				foreach (uint itemId in _selectionModel.SelectedItems)
				{
					IDbObject dbObject = GetDbObject(itemId);
					if (dbObject != null)
					{
						result.Add(dbObject);
					}
				}

				return result;
			}
			set
			{
				// We are allowing to select items that are not currently shown in the library view.
				// That means we can't get the record for a DbObject from the current view.
				// We want to ignore that.	Is that the right thing to do, or should we wait for the library view to 
				// become valid so that the caller can count on an immediate update?

				var selectedRecords = new List<uint>();
				// Every object given must have a Record, since its Id is read directly.
				foreach (IDbObject dbObject in value)
				{
					selectedRecords.Add(dbObject.Record.Id);
				}
				_selectionModel.SetSelectedItems(selectedRecords);
			}
		}

		public IList<IDbObject> SelectedDbObjectsSorted
		{
			get
			{
				var result = new List<IDbObject>();

				// Walks the displayed list, so results come in display order and leave out
				// selected ids that are not shown.
				foreach (uint itemId in AssetRecordView)
				{
					if (_selectionModel.IsSelected(itemId))
					{
						IDbObject dbObject = GetDbObject(itemId);
						if (dbObject != null)
						{
							result.Add(dbObject);
						}
					}
				}

				return result;
			}
		}


		public uint HoverRecord
		{
			get { return _focusRecord; }
			set
			{
				// The value is stored even while notifications are disabled.
				if (_focusRecord != value)
				{
					_focusRecord = value;

					// Block changing notify if trigger is setted.
					if (!_disableFocusRecord)
					{
						// Suppressed while DisableHoverRecord is true. The last value is announced
						// when notifications are switched back on.
						SendNotifyPropertyChanged("HoverRecord");
					}
				}
			}
		}

		/// <summary>
		/// Write-only switch. Re-enabling sends one HoverRecord notification so listeners catch up
		/// with changes made while it was off.
		/// </summary>
		public bool DisableHoverRecord
		{
			set
			{
				if(_disableFocusRecord != value)
				{
					_disableFocusRecord = value;
					if(!_disableFocusRecord)
					{
						SendNotifyPropertyChanged("HoverRecord");
					}
				}
			}
		}

		public BrowserSortKey SortKey
		{
			get { return _currentViewSettings.SortKey; }
			set
			{
				// Has no equality check, so every set reconfigures the back end, saves and
				// notifies.
				_currentViewSettings.SortKey = value;
				ConfigBackEndFromCurrentViewFilter();
				SaveOptions(LibraryOptionsBlock.Display);
				OnPropertyChanged("SortKey");
			}
		}

		public BrowserSortKey MediaSortKey
		{
			get { return _currentViewSettings.MediaSortKey; }
			set
			{
				// Choosing the key that is already set does not store anything; it reverses
				// SortOrder instead.
				if (_currentViewSettings.MediaSortKey != value)
				{
					_currentViewSettings.MediaSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					// Every per-category sort key announces itself as "SortKey".
					OnPropertyChanged("SortKey");
				}
				else
				{
					// Ascending (0) maps to 1 and anything else maps to 0, so setting the same key
					// twice toggles Ascending and Descending.
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey CurrentSortKey
		{
			get
			{
                // The label getter returns an empty string rather than null when there is no
                // preset.
                if (CurrentViewFilterPresetLabel == null)
                {
                    return BrowserSortKey.Name;
                }
                if (CurrentViewFilterPresetLabel != null)
			    {
                    // Split always returns at least one element, so only the text before the first
                    // ':' is compared. A label without ':' is compared whole; for example,
                    // "<photos string>:2024" selects PhotoSortKey.
                    string[] strtemp = CurrentViewFilterPresetLabel.Split(':');
                    if (strtemp.Length > 0
                        && StringTranslator.GetString("groupNameBinString").Equals(strtemp[0]))
                    {
                        return ProjectBinsSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString").Equals(strtemp[0]))
                    {
                        return AllMediaSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("NavigationPanel.photosSubCategoryString").Equals(strtemp[0]))
                    {
                        return PhotoSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("NavigationPanel.videoSubCategoryString").Equals(strtemp[0]))
                    {
                        return VideoSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("NavigationPanel.audioSubCategoryString").Equals(strtemp[0]))
                    {
                        return AudioSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString").Equals(strtemp[0]))
                        return MissingMediaSortKey;
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("MNS.MovieProjects").Equals(strtemp[0]))
                    {
                        return StudioMovieProjectSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel").Equals(strtemp[0]))
                    {
                        return StudioDiscProjectSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel").Equals(strtemp[0]))
                    {
                        return StudioProjectPackageSortKey;
                    }
                    else if (strtemp.Length > 0
                        && StringTranslator.GetString("groupNameCollectionsString").Equals(strtemp[0]))
                    {
                        return CollectionsSortKey;
                    }
			    }
                // Any label that matches no category, including an empty one, uses ContentSortKey.
                return ContentSortKey;
            }

            set
			{
                // Same routing as the getter, so a value written here lands in the key that the
                // getter reads back.
                if (CurrentViewFilterPresetLabel == null)
                {
                    return;
                }
                string[] strtemp = CurrentViewFilterPresetLabel.Split(':');
                if (strtemp.Length > 0 
                    && StringTranslator.GetString("groupNameBinString").Equals(strtemp[0]))
		        {
			        ProjectBinsSortKey = value;
                    return;
		        }
                else if (strtemp.Length > 0 
                    && StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString").Equals(strtemp[0]))
                {
                    AllMediaSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                    && StringTranslator.GetString("NavigationPanel.photosSubCategoryString").Equals(strtemp[0]))
                {
                    PhotoSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                   && StringTranslator.GetString("NavigationPanel.videoSubCategoryString").Equals(strtemp[0]))
                {
                    VideoSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                    && StringTranslator.GetString("NavigationPanel.audioSubCategoryString").Equals(strtemp[0]))
                {
                    AudioSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                   && StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString").Equals(strtemp[0]))
                {
                    MissingMediaSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                  && StringTranslator.GetString("MNS.MovieProjects").Equals(strtemp[0]))
                {
                    StudioMovieProjectSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                   && StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel").Equals(strtemp[0]))
                {
                    StudioDiscProjectSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                  && StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel").Equals(strtemp[0]))
                {
                    StudioProjectPackageSortKey = value;
                    return;
                }
                else if (strtemp.Length > 0
                  && StringTranslator.GetString("groupNameCollectionsString").Equals(strtemp[0]))
                {
                    CollectionsSortKey = value;
                    return;
                }
                else
                {
                    // Unmatched labels write ContentSortKey, mirroring the getter's fallback.
                    ContentSortKey = value;
                    return;
                }
            }
		}

		public BrowserSortKey AllMediaSortKey
		{
			get { return _currentViewSettings.AllMediaSortKey; }
			set
			{
				// As with MediaSortKey, choosing the current key again flips SortOrder instead of
				// saving a key.
				if (_currentViewSettings.AllMediaSortKey != value)
				{
					_currentViewSettings.AllMediaSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

        //新增：Projects_Name排序
		public BrowserSortKey ProjectsSortKey
		{
			get { return _currentViewSettings.ProjectsSortKey; }
			set
			{
				// Same store-or-flip rule for project sorting.
				if (_currentViewSettings.ProjectsSortKey != value)
				{
					_currentViewSettings.ProjectsSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey ProjectBinsSortKey
		{
			get { return _currentViewSettings.ProjectBinsSortKey; }
			set
			{
				// Same store-or-flip rule; CurrentSortKey routes project bin labels here.
				if (_currentViewSettings.ProjectBinsSortKey != value)
				{
					_currentViewSettings.ProjectBinsSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey PhotoSortKey
		{
			get { return _currentViewSettings.PhotoSortKey; }
			set
			{
				// Same store-or-flip rule; used when the label starts with the photos category
				// string.
				if (_currentViewSettings.PhotoSortKey != value)
				{
					_currentViewSettings.PhotoSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey VideoSortKey
		{
			get { return _currentViewSettings.VideoSortKey; }
			set
			{
				// Same store-or-flip rule for the video category.
				if (_currentViewSettings.VideoSortKey != value)
				{
					_currentViewSettings.VideoSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey AudioSortKey
		{
			get { return _currentViewSettings.AudioSortKey; }
			set
			{
				// Same store-or-flip rule for the audio category.
				if (_currentViewSettings.AudioSortKey != value)
				{
					_currentViewSettings.AudioSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey MissingMediaSortKey
		{
			get { return _currentViewSettings.MissingMediaSortKey; }
			set
			{
				// Same store-or-flip rule for the missing-media category.
				if (_currentViewSettings.MissingMediaSortKey != value)
				{
					_currentViewSettings.MissingMediaSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey StudioMovieProjectSortKey
		{
			get { return _currentViewSettings.StudioMovieProjectSortKey; }
			set
			{
				// Same store-or-flip rule for movie project labels.
				if (_currentViewSettings.StudioMovieProjectSortKey != value)
				{
					_currentViewSettings.StudioMovieProjectSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
            }
        }

        public BrowserSortKey StudioDiscProjectSortKey
        {
            get { return _currentViewSettings.StudioDiscProjectSortKey; }
            set
            {
                // Same store-or-flip rule for disc project labels.
                if (_currentViewSettings.StudioDiscProjectSortKey != value)
                {
                    _currentViewSettings.StudioDiscProjectSortKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("SortKey");
                }
                else
                {
                    SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey StudioProjectPackageSortKey
        {
            get { return _currentViewSettings.StudioProjectPackageSortKey; }
            set
            {
                // Same store-or-flip rule for project package labels.
                if (_currentViewSettings.StudioProjectPackageSortKey != value)
                {
                    _currentViewSettings.StudioProjectPackageSortKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("SortKey");
                }
                else
                {
                    SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

		public BrowserSortKey CollectionsSortKey
		{
			get { return _currentViewSettings.CollectionsSortKey; }
			set
			{
				// Same store-or-flip rule for collection labels.
				if (_currentViewSettings.CollectionsSortKey != value)
				{
					_currentViewSettings.CollectionsSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public BrowserSortKey ContentSortKey
		{
			get { return _currentViewSettings.ContentSortKey; }
			set
			{
				// Fallback key for labels matching no category; same store-or-flip rule.
				if (_currentViewSettings.ContentSortKey != value)
				{
					_currentViewSettings.ContentSortKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("SortKey");
				}
				else
				{
					SortOrder = (ListSortDirection)((SortOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public ListSortDirection SortOrder
		{
			get { return _currentViewSettings.SortOrder; }
			set
			{
				// Has no change check, so the sort-key setters' flips always reconfigure the back
				// end, save and notify.
				_currentViewSettings.SortOrder = value;
				ConfigBackEndFromCurrentViewFilter();
				SaveOptions(LibraryOptionsBlock.Display);
				OnPropertyChanged("SortOrder");
			}
		}

		public BrowserSortKey GroupKey
		{
			get { return _currentViewSettings.GroupKey; }
			set
			{
				// Unlike the per-category group keys, setting the current value again does nothing
				// here and does not flip GroupOrder.
				if (_currentViewSettings.GroupKey != value)
				{
					_currentViewSettings.GroupKey = value;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("GroupKey");
				}
            }
        }

        public BrowserSortKey ProjectsGroupKey
        {
            get { return _currentViewSettings.ProjectsGroupKey; }
            set
            {
                // Choosing the current group key again reverses GroupOrder instead.
                if (_currentViewSettings.ProjectsGroupKey != value)
                {
                    _currentViewSettings.ProjectsGroupKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("GroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey CollectionsGroupKey
        {
            get { return _currentViewSettings.CollectionsGroupKey; }
            set
            {
                if (_currentViewSettings.CollectionsGroupKey != value)
                {
                    _currentViewSettings.CollectionsGroupKey = value;
                    // Also goes through the GroupKey setter, which reconfigures, saves and
                    // notifies once more on its own.
                    GroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("CollectionsGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey MediaGroupKey
        {
            get { return _currentViewSettings.MediaGroupKey; }
            set
            {
                // Store-or-flip rule on GroupOrder, without touching GroupKey.
                if (_currentViewSettings.MediaGroupKey != value)
                {
                    _currentViewSettings.MediaGroupKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("MediaGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey ProjectBinGroupKey
        {
            get { return _currentViewSettings.ProjectBinGroupKey; }
            set
            {
                if (_currentViewSettings.ProjectBinGroupKey != value)
                {
                    _currentViewSettings.ProjectBinGroupKey = value;
                    // Also drives the shared GroupKey through its setter.
                    GroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("ProjectBinGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey AllMediaGroupKey
        {
            get { return _currentViewSettings.AllMediaGroupKey; }
            set
            {
                if (_currentViewSettings.AllMediaGroupKey != value)
                {
                    _currentViewSettings.AllMediaGroupKey = value;
                    // Also drives the shared GroupKey through its setter.
                    GroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("AllMediaGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey PhotosGroupKey
        {
            get { return _currentViewSettings.PhotosGroupKey; }
            set
            {
                // Stores only the photos key; GroupKey is left unchanged.
                if (_currentViewSettings.PhotosGroupKey != value)
                {
                    _currentViewSettings.PhotosGroupKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("PhotosGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey VideoGroupKey
        {
            get { return _currentViewSettings.VideoGroupKey; }
            set
            {
                // Stores only the video key.
                if (_currentViewSettings.VideoGroupKey != value)
                {
                    _currentViewSettings.VideoGroupKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("VideoGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey AudioGroupKey
        {
            get { return _currentViewSettings.AudioGroupKey; }
            set
            {
                // Stores only the audio key.
                if (_currentViewSettings.AudioGroupKey != value)
                {
                    _currentViewSettings.AudioGroupKey = value;
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("AudioGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey MissingMediaGroupKey
        {
            get { return _currentViewSettings.MissingMediaGroupKey; }
            set
            {
                if (_currentViewSettings.MissingMediaGroupKey != value)
                {
                    _currentViewSettings.MissingMediaGroupKey = value;
                    // Writes the MediaGroupKey field directly, bypassing its setter, so no
                    // MediaGroupKey notification is sent.
                    _currentViewSettings.MediaGroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("MissingMediaGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey StudioMovieProjectsGroupKey
        {
            get { return _currentViewSettings.StudioMovieProjectsGroupKey; }
            set
            {
                if (_currentViewSettings.StudioMovieProjectsGroupKey != value)
                {
                    _currentViewSettings.StudioMovieProjectsGroupKey = value;        
                    // Writes ProjectsGroupKey directly, without its own notification or flip
                    // logic.
                    _currentViewSettings.ProjectsGroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("StudioMovieProjectsGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey StudioDiscProjectsGroupKey
        {
            get { return _currentViewSettings.StudioDiscProjectsGroupKey; }
            set
            {
                if (_currentViewSettings.StudioDiscProjectsGroupKey != value)
                {
                    _currentViewSettings.StudioDiscProjectsGroupKey = value;       
                    // Same direct write of the shared projects group key.
                    _currentViewSettings.ProjectsGroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("StudioDiscProjectsGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

        public BrowserSortKey StudioProjectPackagesGroupKey
        {
            get { return _currentViewSettings.StudioProjectPackagesGroupKey; }
            set
            {
                if (_currentViewSettings.StudioProjectPackagesGroupKey != value)
                {
                    _currentViewSettings.StudioProjectPackagesGroupKey = value;     
                    // Same direct write of the shared projects group key.
                    _currentViewSettings.ProjectsGroupKey = value;     //  目前都是by content
                    ConfigBackEndFromCurrentViewFilter();
                    SaveOptions(LibraryOptionsBlock.Display);
                    OnPropertyChanged("StudioProjectPackagesGroupKey");
                }
                else
                {
                    GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
                }
            }
        }

		/// <summary>
		/// Set group key but ignore group order. It does not trigger library group sorting.
		/// This function is used when the click event of tileview toggle button by other control.
		/// ex. tagFilter
		/// </summary>
		/// <param name="groupkey">The group key to apply.</param>
		public void SetContentGroupKeyIgnoreGroupOrder(BrowserSortKey groupkey)
		{
			// Without a dispatcher the request is dropped.
			if (UiDispatcher == null)
			{
				return;
			}
			// Posted at Send priority, so it runs ahead of normal queued UI work. It still runs
			// later than the call, even on the UI thread.
			UiDispatcher.BeginInvoke(
				DispatcherPriority.Send,
				new ThreadStart(delegate
				{
					BrowserSortKey tmpKey = groupkey;
					// Creator and PhysicalSource are mapped to Content before comparing.
					if (tmpKey == BrowserSortKey.Creator || tmpKey == BrowserSortKey.PhysicalSource)	// No creator, no PhysicalSource  in classic library view.
						tmpKey = BrowserSortKey.Content;
					// When both keys already match, nothing happens; unlike the ContentGroupKey
					// setter, GroupOrder is not flipped.
					if (_currentViewSettings.GroupKey != tmpKey || _currentViewSettings.ContentGroupKey != tmpKey)
					{
						_currentViewSettings.GroupKey = tmpKey;
						_currentViewSettings.ContentGroupKey = tmpKey;
						ConfigBackEndFromCurrentViewFilter();
						SaveOptions(LibraryOptionsBlock.Display);
						OnPropertyChanged("ContentGroupKey");
					}
				}));
		}

		public BrowserSortKey ContentGroupKey
		{
			get { return _currentViewSettings.ContentGroupKey; }
			set
			{
				BrowserSortKey tmpKey = value;
				if (tmpKey == BrowserSortKey.Creator || tmpKey == BrowserSortKey.PhysicalSource)	// No creator, no PhysicalSource  in classic library view.
					tmpKey = BrowserSortKey.Content;
				// Applies when either the content or the shared group key differs. For example,
				// setting Creator while both are Content maps to Content, finds them equal, and
				// flips GroupOrder.
				if (_currentViewSettings.ContentGroupKey != tmpKey || _currentViewSettings.GroupKey != tmpKey)	// Current content groupking
				{
					_currentViewSettings.GroupKey = tmpKey;
					_currentViewSettings.ContentGroupKey = tmpKey;
					ConfigBackEndFromCurrentViewFilter();
					SaveOptions(LibraryOptionsBlock.Display);
					OnPropertyChanged("ContentGroupKey");
				}
				else
				{
					GroupOrder = (ListSortDirection)((GroupOrder == ListSortDirection.Ascending) ? 1 : 0);
				}
			}
		}

		public ListSortDirection GroupOrder
		{
			get { return _currentViewSettings.GroupOrder; }
			set
			{
				// Has no change check, so each flip from a group-key setter reconfigures, saves
				// and notifies.
				_currentViewSettings.GroupOrder = value;
				ConfigBackEndFromCurrentViewFilter();
				SaveOptions(LibraryOptionsBlock.Display);
				OnPropertyChanged("GroupOrder");
			}
		}

        public BrowserType GetCurrentBrowserType()
        {
            if (CurrentViewFilterPresetLabel == null)
            {
                return BrowserType.Unknown;
            }

            // Uses the same prefix-before-':' matching as CurrentSortKey, plus the two music
            // provider labels.
            string[] strtemp = CurrentViewFilterPresetLabel.Split(':');
            if (strtemp.Length > 0 
                && StringTranslator.GetString("groupNameBinString").Equals(strtemp[0]))
            {
                return BrowserType.ProjectBin;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString").Equals(strtemp[0]))
            {
                return BrowserType.AllMedia;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("NavigationPanel.photosSubCategoryString").Equals(strtemp[0]))
            {
                return BrowserType.Photo;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("NavigationPanel.videoSubCategoryString").Equals(strtemp[0]))
            {
                return BrowserType.Video;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("NavigationPanel.audioSubCategoryString").Equals(strtemp[0]))
            {
                return BrowserType.Audio;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("NavigationPanel.missingMediaSubcategoryString").Equals(strtemp[0]))
            {
                return BrowserType.MissingMedia;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("MNS.MovieProjects").Equals(strtemp[0]))
            {
                return BrowserType.MovieProject;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel").Equals(strtemp[0]))
            {
                return BrowserType.DVDProject;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel").Equals(strtemp[0]))
            {
                return BrowserType.ProjectPackages;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("groupNameCollectionsString").Equals(strtemp[0]))
            {
                return BrowserType.Collections;
            }
            if (strtemp.Length > 0 
                && StringTranslator.GetString("customFilterLabelTripleScoopMusicString").Equals(strtemp[0]))
            {
                return BrowserType.TripleScoopMusic;
            }
            if (strtemp.Length > 0
                && StringTranslator.GetString("customFilterLabelMuserkMusic").Equals(strtemp[0]))
            {
                return BrowserType.MuserkMusic;
            }

            // Any other label, including an empty one, counts as general content.
            return BrowserType.Content;
        }

        public Boolean AreSelectedItemsUserOwned
		{
			get
			{
                
                // An empty selection returns true.
                foreach (IDbObject dbObject in SelectedDbObjects)
				{
					DbRecord dbr = dbObject.Record;
					if (dbr == null)
						return false;

					// Any one of the three lock flags on any selected record makes the whole
					// selection read as not user-owned.
					if ((dbr.StatusFlags & DbRecordStatusFlags.UserDataWriteProtected) != 0
						|| (dbr.StatusFlags & DbRecordStatusFlags.OperatorLocked) != 0
						|| (dbr.StatusFlags & DbRecordStatusFlags.ContentLocked) != 0)
						return false;
				}
                return true;
			}
		}

        /// <summary>
        /// 點擊Effect, Transitions, SoundEffects, Project不開啟右鍵新增Group的選項  MenuItemNewBranch
        /// </summary>
        /// <returns></returns>
        public Boolean IsinNoPathList()
        {
            // No preset, or no label, counts as a no-path category.
            if(CurrentViewFilterPreset == null || CurrentViewFilterPresetLabel == null)
            {
                return true;
            }
            // Substring tests, so a category string anywhere in the label matches.
            // ConfigBackEndFromCurrentViewFilter also uses this to replace NoSort with Name.
            return CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("customFilterLabelEffectsString"))
                || CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("customFilterLabelTransitionsString"))
                || CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("customFilterLabelSoundEffectsString"))
                || CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("Titler.Titles"))
                || CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Menus"))
                || CurrentViewFilterPresetLabel.Contains(StringTranslator.GetString("MNS.Montages"));

        }
	
        /// <summary>
		/// Check if the selected item should enabled 'Play' item in the ribbon menu.
		/// </summary>
		/// <param name="dbObject"></param>
		/// <returns></returns>
		public bool IsItemPlayable(IDbObject dbObject)
		{
			// The global play switch and the PreviewDisabled display option both block playback
			// first.
			if (!IsItemPlayEnabled || (ItemDisplayOptions & ItemDisplayOptions.PreviewDisabled) != 0)
				return false;

            if (dbObject == null)
                return false;

            // A sub record is judged by its master's asset type.
            DbRecord record = dbObject.Record is DbSubRecord ? ((DbSubRecord)dbObject.Record).SuperRecord : dbObject.Record;
 
            // A missing master, or a type without the Playable option, disables play.
            if (record == null || (_assetTypeRegistry.GetAssetTypeOptions(record.AssetType) & AssetTypeOption.Playable) == 0)
                return false;

            return true;
        }

		/// <summary>
		/// Check if the selected item should enabled 'Preview' item in the ribbon menu.
		/// </summary>
		/// <param name="dbObject"></param>
		/// <returns></returns>
		public bool IsItemPreviewable(IDbObject dbObject)
		{
			// Same gates as IsItemPlayable.
			if (!IsItemPlayEnabled || (ItemDisplayOptions & ItemDisplayOptions.PreviewDisabled) != 0)
				return false;

			if (dbObject == null)
				return false;

			DbRecord record = dbObject.Record is DbSubRecord ? ((DbSubRecord) dbObject.Record).SuperRecord : dbObject.Record;

			// Here the Previewable option is tested instead of Playable.
			if (record == null || (_assetTypeRegistry.GetAssetTypeOptions(record.AssetType) & AssetTypeOption.Previewable) == 0)
				return false;

			return true;
		}

		public bool IsItemPlayEnabled
		{
			get { return _isItemPlayEnabled; }
			set
			{
				// Notifies even when the value did not change.
				_isItemPlayEnabled = value;
				OnPropertyChanged("IsItemPlayEnabled");
			}
		}

        /// <summary>
        /// Check whether the item can be opened in an editor.
        /// Items are not editable in the scenes view, and multicam files cannot be edited.
        /// </summary>
        /// <param name="dbObject"></param>
        /// <param name="hint"></param>
        /// <returns></returns>
		public bool IsItemEditable(IDbObject dbObject, string hint = null)
		{
			// Nothing is editable while the scenes view is showing.
			if (IsScenesViewActive || dbObject == null)
			{
				return false;
			}
            // Judge if the file is a multicam, this kind of file cannot be edited.

            var assetDbTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            // Reads dbObject.Record directly, so the object must carry a record. The multicam type
            // id is looked up by name on every call.
            if (assetDbTypeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMulticamAssetName) == dbObject.Record.AssetType)
            {
                return false;
            }

			var editorModelManager = PublicInterface.Get<IEditorModelManager>();
			var dbObjects = new List<IDbObject> {dbObject};
			// Editable when the editor manager offers at least one editor for this object and
			// hint.
			var matchingEditors = editorModelManager.GetMatchingEditors(dbObjects, hint);
			return matchingEditors != null && matchingEditors.Count > 0;
		}

        public Boolean IsUpdateViewEnabled
        {
            // Stored on the back end. While false, UpdateView, UpdateViewImmediate and RefreshView
            // do nothing.
            get { return _backEnd.IsUpdateViewEnabled; }
            set
            { 
                if (_backEnd.IsUpdateViewEnabled != value)
                {
                    _backEnd.IsUpdateViewEnabled = value;
                    // Notifies synchronously on the calling thread.
                    NotifyPropertyChanged("IsUpdateViewEnabled" );
                }
            }
        }
		public bool IsActive
		{
			get {
                return _isActive;
            }
			set
			{
				if( _isActive != value) {
					_isActive = value;
					if (!value)
					{
						// Stored in a static field shared by all instances;
						// HasActiveLibraryModelChanged compares against it.
						_lastDeactivatedLibraryModelHashCode = GetHashCode();
					}
					NotifyPropertyChanged("IsActive");
				}
			}
		}

        public Boolean IsMultiCamModel
        {
            get { return _isMultiCamModel; }
            set { _isMultiCamModel = value; }
        }

        public Boolean IsMultiCamTrack
        {
            get { return _isMultiCamTrack; }
            set { _isMultiCamTrack = value; }
        }

        public ShowAndHideType FilesDisplayKey
        {
            get
            {
                // A plain backing field; the setter notifies only on change.
                return _filesDisplayKey;
            }
            set
            {
                if (_filesDisplayKey != value)
                {
                    _filesDisplayKey = value;
                    OnPropertyChanged("FilesDisplayKey");
                }
            }
        }

        public bool HasActiveLibraryModelChanged
        {
            // False only when this instance was the last one deactivated.
            get { return _lastDeactivatedLibraryModelHashCode != GetHashCode(); }
        }

		#region BrowserItemTools

		public ReadOnlyCollection<BrowserItemToolDescription> BrowserItemToolDescriptions
		{
			// A new read-only wrapper on each get, over the live list.
			get { return new ReadOnlyCollection<BrowserItemToolDescription>(_toolDescriptions); }
		}

		#endregion

		#region ViewFilter Presets

		/// <summary>
		/// Holds every named preset and the current one. The filter, view settings and selection
		/// are copied in and out of it.
		/// </summary>
		private ViewFilterPresets _presets = new ViewFilterPresets();

		/// <summary>
		/// Allows to expend another asset record if it has a matching boardItemId.
		/// Not persisted.
		/// </summary>
		public uint ExpendRecordId
		{
			get { return _backEnd.ExpendRecordId; }
			set
			{
				if (value != _backEnd.ExpendRecordId)
				{
					_backEnd.ExpendRecordId = value;
					// A change triggers a reset refresh of the view.
					UpdateView(true);
				}
			}
		}

		public int ExpendFirstItemIndex
		{
			get { return _backEnd.FirstExpendItemIndex; }
		}
		public int ExpendLastItemIndex
		{
			get { return _backEnd.LastExpendItemIndex; }
		}
		

		public Dictionary<uint, IList> PresetsMap
		{
			// Owned by the back end and not copied.
			get { return _backEnd.PresetsMap; }
		}

        public Dictionary<uint, IList> OriginalPresetsMap
        {
            // A map held by this model, separate from the back end's PresetsMap.
            get { return _orignalPresetsMap; }
        }

        public String CurMaskSelectProjectBin { get; set; }
        private Boolean _displayProject  = true;     
        public Boolean DisplayProject
        {
            get { return _displayProject; }
            set
            {
                if (_displayProject != value)
                {
                    // Notifies only on change.
                    _displayProject = value;
                    OnPropertyChanged("DisplayProject");
                }
            }
        }

        public IViewFilterPresetInfo CurrentViewFilterPreset
		{
			get { return _presets.CurrentPreset; }
			// The cast uses 'as', so anything other than a ViewFilterPresetInfo becomes null.
			private set { _presets.CurrentPreset = value as ViewFilterPresetInfo; }
		}

		public string CurrentViewFilterPresetLabel
		{
			// Never null: an empty string when no preset is current.
			get { return (CurrentViewFilterPreset != null) ? CurrentViewFilterPreset.Label : string.Empty; }
		}

		public void SetCurrentViewFilterPreset(string label, string categoryIcon)
		{
			// Renames the current preset in place, so a current preset must exist. The labels are
			// then saved and the change is announced synchronously.
			_presets.CurrentPreset.Label = label;
			_presets.CurrentPreset.IconGeometryResourceKey = categoryIcon;
			SaveOptions(LibraryOptionsBlock.Filters);
			NotifyPropertyChanged("CurrentViewFilterPresetLabel");
		}



        /// <summary>
        /// Effect Tag
        /// </summary>
        /// <param name="label"></param>
        /// <param name="categoryIcon"></param>
        /// <param name="category"></param>
        public void SetCurrentViewFilterPreset(string label, string categoryIcon, string category)
        {
            // The live search text is cleared before the category and label change.
            _backEnd.CurrentFilter.SearchPattern = "";
			_presets.CurrentPreset.Category = category;
            SetCurrentViewFilterPreset(label, categoryIcon);
        }


		/// <summary>
		/// Returns the presets to be shown in library views, as appropriate in UI.
		/// </summary>
		public ObservableCollection<ViewFilterPresetInfo> ViewFilterPresets
		{
			// The sorted collection the UI shows.
			get { return _presets.SortedPresets; }
		}

		public void AddViewFilterPreset(string presetName)
		{
			// The preset is built from this model's current state, and both the filter labels and
			// the preset list are saved.
			_presets.AddPreset(presetName, this);
            SaveOptions(LibraryOptionsBlock.Filters | LibraryOptionsBlock.Presets);
			NotifyPropertyChanged("ViewFilterPresets");
		}

		public string FindPresetByLabel(string presetLabel)
		{
			return _presets.FindPresetByLabel(presetLabel);
		}

		public bool PresetExists(string presetName)
		{
			return _presets.PresetExists(presetName);
		}

        public void SwitchViewFilterPreset(string presetName)
        {
            using (new GBMess(
                6u, 
                31u,
                "SwitchViewFilterPreset"))
            {
                // View updates are paused so the many settings applied during the switch do not
                // each trigger a refresh.
                bool previousUpdateViewEnabled = IsUpdateViewEnabled;
                IsUpdateViewEnabled = false;
                // The old values are captured here so that only the properties that really change
                // are announced afterwards.
                double previousItemDisplaySize = ItemDisplaySize;
                double previousItemDisplayMinSize = ItemDisplayMinSize;
                double previousItemDisplayMaxSize = ItemDisplayMaxSize;
                ItemDisplayStyle previousItemDisplay = ItemDisplay;
                ItemDisplayOptions previousItemDisplayOptions = ItemDisplayOptions;
                BrowserSortKey previousSortKey = SortKey;
                BrowserSortKey previousMediaSortKey = MediaSortKey;
                BrowserSortKey previousProjectBinsSortKey = ProjectBinsSortKey;
                BrowserSortKey previousCollectionsSortKey = CollectionsSortKey;
                BrowserSortKey previousContentSortKey = ContentSortKey;
                BrowserSortKey previousProjectsSortKey = ProjectsSortKey;
                ListSortDirection previousSortOrder = SortOrder;
                BrowserSortKey previousGroupKey = GroupKey;
                ListSortDirection previousGroupOrder = GroupOrder;

                // Its setter would refresh the view, but that is a no-op while updates are paused.
                ExpendRecordId = 0;
                ResetExpandItemInformation();

                // Finally, switch selection silently
                bool bNewPreset;
                bool bChange;
                // bNewPreset says the preset must be made current; bChange says the view content
                // may differ and needs a reset.
                _presets.SwitchToPreset(presetName, this, out bNewPreset, out bChange);

                if (bChange)
                {
                    // Empties the UI list at once so stale items are not shown while the new
                    // preset loads.
                    ResetView();
                }
                
                if (bNewPreset)
                {
                    // Copies the preset's filter, view settings and selection into the live
                    // objects.
                    MakePresetCurrent(presetName);
                }

                if (bChange)
                {
                    if (ItemDisplay != previousItemDisplay)
                    {
                        OnPropertyChanged("ItemDisplay");
                    }

                    if (!DoubleUtil.AreClose(ItemDisplayMinSize, previousItemDisplayMinSize))
                    {
                        OnPropertyChanged("ItemDisplayMinSize");
                    }

                    if (!DoubleUtil.AreClose(ItemDisplayMaxSize, previousItemDisplayMaxSize))
                    {
                        OnPropertyChanged("ItemDisplayMaxSize");
                    }

                    if (!DoubleUtil.AreClose(ItemDisplaySize, previousItemDisplaySize))
                    {
                        OnPropertyChanged("ItemDisplaySize");
                    }

                    if (ItemDisplayOptions != previousItemDisplayOptions)
                    {
                        NotifyPropertyChanged("ItemDisplayOptions");
                    }

                    if (SortKey != previousSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    // All sort keys announce as "SortKey", so one notification per changed key
                    // reaches the same binding.
                    if (MediaSortKey != previousMediaSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    if (ProjectBinsSortKey != previousProjectBinsSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    if (CollectionsSortKey != previousCollectionsSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    if (ContentSortKey != previousContentSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    if (ProjectsSortKey != previousProjectsSortKey)
                    {
                        NotifyPropertyChanged("SortKey");
                    }

                    if (SortOrder != previousSortOrder)
                    {
                        NotifyPropertyChanged("SortOrder");
                    }

                    if (GroupKey != previousGroupKey)
                    {
                        NotifyPropertyChanged("GroupKey");
                    }

                    if (GroupOrder != previousGroupOrder)
                    {
                        NotifyPropertyChanged("GroupOrder");
                    }
                }

                if (bNewPreset)
                {
                    NotifyPropertyChanged("ViewFilterPresets");
                }

                // The previous state is restored rather than forced on, so a caller that had
                // updates paused keeps them paused and skips the refresh below.
                IsUpdateViewEnabled = previousUpdateViewEnabled;
                if (bChange)
                {
                    // Uses an immediate reset refresh, so the back end's CurrentView change is
                    // synced on this thread without the 200 ms timer.
                    UpdateViewImmediate(true);
                }
            }
        }
		
        

		/// <summary>
		/// Forward or backward
		/// first in the stored order is first to toggle through
		/// </summary>
		/// <param name="bForward"></param>
		public void SwitchViewFilterPreset(bool bForward)
		{
			string newPreset = _presets.AdjacentPreset(bForward);
			// No neighbouring preset means there is nothing to do.
			if (string.IsNullOrEmpty(newPreset))
			{
				return;
			}

			SwitchViewFilterPreset(newPreset);
		}

		public void DeleteViewFilterPreset(string presetName)
		{
			string anotherPreset;
			var removed = _presets.DeletePreset(presetName, out anotherPreset);
			// Nothing is saved when the name was not removed.
			if (!removed)
			{
				return;
			}

			if (!string.IsNullOrEmpty(anotherPreset))
			{
				// Switches to the neighbour that the preset store suggests, if it gave one.
				SwitchViewFilterPreset(anotherPreset);
			}

            SaveOptions(LibraryOptionsBlock.Filters | LibraryOptionsBlock.Presets);
		}

        public void DeleteAllViewFilterPresetFromSelection(string tagName)
        {
            // Walks backwards so the indexes below i stay valid if a deletion shrinks the
            // collection.
            for (int i = this.ViewFilterPresets.Count - 1; i >= 0; i--)
            {
                if (this.ViewFilterPresets[i].GroupName == tagName)
                {
                    DeleteViewFilterPreset(this.ViewFilterPresets[i].Name);
                }
            }
        }
        private void MakePresetCurrent(string presetName)
		{
			// An unknown name leaves everything unchanged.
			ViewFilterPresetInfo newPresetInfo = _presets.PresetByName(presetName);
			if (newPresetInfo != null)
			{
                // Clears the stored preset's search text, so switching to a preset starts without
                // a text search.
                if (newPresetInfo.Filter.SearchPattern != null)
                    newPresetInfo.Filter.SearchPattern = "";
                // Set before the copies below so handlers reached through them already see the new
                // preset.
                CurrentViewFilterPreset = newPresetInfo;

				// Copied into the existing filter and settings objects instead of replacing them.
				// This keeps the back end's filter instance and the constructor's subscription to
				// it.
				CurrentViewFilter.CopyFrom(newPresetInfo.Filter);
				_currentViewSettings.CopyFrom(newPresetInfo.View);

				// Restores the preset's active item and selection, then ends the selection change
				// so listeners fire once.
				_selectionModel.SetCurrentItemActivate(newPresetInfo.ActiveItem);
				_selectionModel.SetSelectedItems(newPresetInfo.Selection);
				_selectionModel.TriggerSelectionChangeEnded();

                UpdateSceneStatus();
				ConfigBackEndFromCurrentViewFilter();

                // The active preset name is saved only outside ReadOptions, which itself picks the
                // preset it reads.
                if (_useSettings && !_readingOptions)
                {
                    _presets.SaveActiveFilterPresetToSettings(_settingsCategory);
                }

				NotifyPropertyChanged("CurrentViewFilterPreset");
			}

		}

		#endregion
		#region Scene Views

		public bool CanShowScenesFromSelection
		{
			get { return _canShowScenes; }
			set
			{
				if (_canShowScenes != value)
				{
					// Notifies only on change.
					_canShowScenes = value;
					OnPropertyChanged("CanShowScenesFromSelection");
				}
			}
		}

		public bool IsScenesViewActive
		{
			// The scenes view counts as active whenever the filter names a valid master record.
			get { return CurrentViewFilter.ScenesViewMasterRecordId != DbRecord.InvalidId; }
			set
			{
				bool wasActive = IsScenesViewActive;
				if (value && !wasActive)
				{
                    // Unless a sub-clip pattern is pending, the first item is selected after the
                    // next view sync. The first selected record then becomes the master; with
                    // nothing selected the master stays invalid, so the view remains inactive even
                    // though the notification is sent.
                    if (_triggerSelectItemPattern == null)
					    SelectFirstItemOnNextViewChange();

					// select item that is selected when clicked on the scene view button
					if (SelectedRecords.Count > 0)
						CurrentViewFilter.ScenesViewMasterRecordId = SelectedRecords[0];

					OnPropertyChanged("IsScenesViewActive");
					SaveOptions(LibraryOptionsBlock.Presets);
				}
				else if (!value && wasActive)
				{
					// On leaving, the master id is queued in _triggerSelectItem so
					// SetTriggeredSelection reselects it after the next sync.
					uint scenesViewMaster = CurrentViewFilter.ScenesViewMasterRecordId;
					CurrentViewFilter.ScenesViewMasterRecordId = DbRecord.InvalidId;
					OnPropertyChanged("IsScenesViewActive");
					_triggerSelectItem = scenesViewMaster;

					SaveOptions(LibraryOptionsBlock.Presets);
				}
			}
		}

        internal void ActivateScenesView(DbSubClipKeyPattern subClipPattern)
        {
            // The pattern takes priority in SetTriggeredSelection, and the other two triggers are
            // cleared so they cannot compete with it.
            _triggerSelectItemPattern = subClipPattern;
            _triggerSelectItem = DbRecord.InvalidId;

            _triggerSelectFirstItem = false;
            this.IsScenesViewActive = true;     // We do this last, since that will flush out current selection
        }

		internal void UpdateSceneInformation(DbRecord masterRecord, bool hasScenes)
		{
			if (hasScenes)
			{
				// Flag10 is set or cleared from hasScenes. TriggerBrowserItemExecute later tests
				// it to offer clip creation.
				masterRecord.StatusFlags |= DbRecordStatusFlags.Flag10;
			}
			else
			{
				masterRecord.StatusFlags &= ~DbRecordStatusFlags.Flag10;
			}

			// The back end rebuilds the master's sub clips before the scene status and view are
			// updated.
			_backEnd.CreateSubClips(masterRecord);

			UpdateSceneStatus();

			if (IsScenesViewActive)
			{
				// An immediate refresh happens only while the scenes view is showing.
				UpdateDbViewImmediate();
			}
		}

		public void SetTriggeredSelectionAfterUpdateView()
		{
			// Finally trigger view update (resets scroll bar and clears if required)
			SetTriggeredSelection();
			// Same tail as the reset and differential sync paths, so callers that fill the view
			// themselves can finish the same way.
			SendNotifyPropertyChanged("AssetRecordView");
			HandleDirtyActiveItem();
		}

		/// <summary>
		/// Updates the status of "CanShowScenesFromSelection" based on whether multiple items are selected.
		/// </summary>
		public void UpdateSceneStatus()
		{
			// Re-posts itself asynchronously to the UI thread when called from another thread.
			if (UiDispatcher != null && !UiDispatcher.CheckAccess())
			{
				// Not on ui thread
				UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(UpdateSceneStatus));
				return;
			}

			if (IsScenesViewActive)
			{
				// Inside the scenes view the button stays enabled.
				CanShowScenesFromSelection = true;
				return;
			}

			// Exactly one selected id must resolve to a db object.
			if (SelectedRecords.Count != 1 || SelectedDbObjects.Count != 1)
			{
				CanShowScenesFromSelection = false;
				return;
			}

			// We check that the selected item is a video clip, but for now we can't just check the record type.
			var dbObjects = SelectedDbObjects;
			// Only a master record of the Video type qualifies; sub records never do.
			CanShowScenesFromSelection = !(dbObjects[0].Record is DbSubRecord) && dbObjects[0].Record.AssetType == _videoAssetType;
		}

		#endregion
		#region Column Configuration

		private void RegisterBrowserColumnModel(string columnName, BrowserColumnModelCreateDelegate createDelegate)
		{
			// Dictionary.Add throws on a duplicate column name.
			_availableColumns.Add(columnName, createDelegate);
		}

		public void RegisterBrowserColumnModel<T>() where T : IBrowserColumnModel
		{
			// This instance is made once only to read its sort key and name; each later use
			// creates a fresh model through the delegate.
			var model = (IBrowserColumnModel)Activator.CreateInstance<T>();
			if (model.SortKey != BrowserSortKey.None)
			{
				_availableColumnSortKeys.Add(model.SortKey);
			}
			RegisterBrowserColumnModel(model.ColumnName, () => (IBrowserColumnModel)Activator.CreateInstance<T>());
		}

		public IList<BrowserSortKey> AvailableColumnSortKeys
		{
			get { return _availableColumnSortKeys; }
		}

		#endregion
		#region Item Tools

		public void RegisterBrowserItemTool(CreateBrowserItemToolDelegate createDelegate, string viewOptionLabel, BrowserItemToolOptions options)
		{
			foreach (var desc in _toolDescriptions)
			{
				// A tool matched by label only gets its delegate replaced, so an enabled state
				// read earlier from settings is kept.
				if (desc.ViewOptionLabel == viewOptionLabel)
				{
					desc.CreateDelegate = createDelegate;
					return;
				}
			}

			var item = new BrowserItemToolDescription();
			item.CreateDelegate = createDelegate;
			item.ViewOptionLabel = viewOptionLabel;
			item.IsEnabled = true;
			// Only tools registered with BrowserItemToolOptions.None can be toggled by the user.
			item.IsOptional = options == BrowserItemToolOptions.None;

			_toolDescriptions.Add(item);
		}

		public void SetBrowserItemToolEnabled(int toolIndex, bool isEnabled)
		{
			// toolIndex must be a valid index into the registered descriptions.
			var description = _toolDescriptions[toolIndex];

			// Non-optional tools and unchanged states are ignored.
			if (description.IsOptional && description.IsEnabled != isEnabled)
			{
				description.IsEnabled = isEnabled;
				SaveOptions(LibraryOptionsBlock.ItemTools);
				RaiseItemToolsChanged();
			}
		}

		public IList<IBrowserItemToolModel> CreateBrowserItemToolModels()
		{
			var result = new List<IBrowserItemToolModel>();

			foreach (var description in _toolDescriptions)
			{
				// Descriptions without a delegate, such as states read from settings for tools
				// never registered, are skipped.
				if (description.IsEnabled && description.CreateDelegate != null)
				{
					var model = description.CreateDelegate.Invoke();
					// The model gets a copy with no delegate, so it cannot reach the factory.
					var descCopy = new BrowserItemToolDescription(description);
					descCopy.CreateDelegate = null;
					model.ToolDescription = descCopy;
					result.Add(model);
				}
			}

			return result;
		}

		#endregion
		#region Menu Item Actions

		public ItemAction RegisterItemAction(AssetTypeSet assetTypes, object tag, string label, ItemActionCallback actionCallback, double position)
		{
			// Defaults to no options, which puts the action in the per-instance list.
			return RegisterItemAction(assetTypes, tag, label, actionCallback, position, ItemActionOptions.None);
		}

		public ItemAction RegisterItemAction(AssetTypeSet assetTypes, object tag, string label, ItemActionCallback actionCallback, double position, ItemActionOptions options)
		{
			// Defaults to no flags.
			return RegisterItemAction(assetTypes, tag, label, actionCallback, position, options, ItemActionFlags.None);
		}

		public ItemAction RegisterItemAction(
			AssetTypeSet assetTypes,
			object tag,
			string label,
			ItemActionCallback actionCallback,
			double position,
			ItemActionOptions options,
			ItemActionFlags flags)
		{
			var action = new ItemAction();
			action.Tag = tag;
			action.Label = label;
			action.AppliedAssetTypes = assetTypes;
			action.ActionCallback = actionCallback;
			action.Position = position;
			action.Flags = flags;

			// Static actions go into a list shared by every instance; the others stay with this
			// model and are cleared by Shutdown.
			if ((options & ItemActionOptions.Static) != 0)
			{
				_staticActions.Add(action);
			}
			else
			{
				_actions.Add(action);
			}
			return action;
		}

		public void RegisterSeparatorAction(AssetTypeSet assetTypes, double position)
		{
			// A separator has no tag, label or callback and is also shown in the scenes view.
			var action = RegisterItemAction(assetTypes, null, null, null, position);
			action.IsSeparator = true;
			action.IsAvailableInScenesView = true;
		}

		public void RegisterSeparatorAction(AssetTypeSet assetTypes, double position, ItemActionOptions options)
		{
			// Same as above, with options choosing the static or per-instance list.
			var action = RegisterItemAction(assetTypes, null, null, null, position, options);
			action.IsSeparator = true;
			action.IsAvailableInScenesView = true;
		}

		public ItemAction RegisterDynamicItemAction(
			AssetTypeSet assetTypes,
			object tag,
			string label,
			CreateItemActionsCallback createActionsCallback,
			double position)
		{
			// The callback builds the concrete menu items when the menu is requested.
			return RegisterDynamicItemAction(assetTypes, tag, label, createActionsCallback, position, ItemActionOptions.None, ItemActionFlags.None);
		}

		public ItemAction RegisterDynamicItemAction(
			AssetTypeSet assetTypes,
			object tag,
			string label,
			CreateItemActionsCallback createActionsCallback,
			double position,
			ItemActionOptions options)
		{
			// Defaults to no flags.
			return RegisterDynamicItemAction(assetTypes, tag, label, createActionsCallback, position, options, ItemActionFlags.None);
		}

		public ItemAction RegisterDynamicItemAction(
			AssetTypeSet assetTypes,
			object tag,
			string label,
			CreateItemActionsCallback createActionsCallback,
			double position,
			ItemActionOptions options,
			ItemActionFlags flags)
		{
			var action = new ItemAction();
			action.Tag = tag;
			action.Label = label;
			action.AppliedAssetTypes = assetTypes;
			action.CreateActionsCallback = createActionsCallback;
			action.Position = position;
			action.Flags = flags;

			// Same static or per-instance split as the plain actions.
			if ((options & ItemActionOptions.Static) != 0)
			{
				_staticActions.Add(action);
			}
			else
			{
				_actions.Add(action);
			}

			return action;
		}

		public void UnregisterSeparatorAction(double position)
		{
			// Matches by exact double equality of Position, in both lists.
			for (int i = _actions.Count - 1; i >= 0; i--)
			{
				if (_actions[i].IsSeparator && _actions[i].Position == position)
				{
					_actions.RemoveAt(i);
				}
			}

			for (int i = _staticActions.Count - 1; i >= 0; i--)
			{
				if (_staticActions[i].IsSeparator && _staticActions[i].Position == position)
				{
					_staticActions.RemoveAt(i);
				}
			}
		}

		public void UnregisterItemAction(CreateItemActionsCallback callback)
		{
			// Only the per-instance list is searched here.
			for (int i = _actions.Count - 1; i >= 0; i--)
			{
				if (_actions[i].CreateActionsCallback == callback)
				{
					_actions.RemoveAt(i);
				}
			}
		}

		public void UnregisterItemAction(ItemActionCallback callback)
		{
			// Removes every action with this callback from both lists; walking backwards keeps
			// indexes valid.
			for (int i = _actions.Count - 1; i >= 0; i--)
			{
				if (_actions[i].ActionCallback == callback)
				{
					_actions.RemoveAt(i);
				}
			}

			for (int i = _staticActions.Count - 1; i >= 0; i--)
			{
				if (_staticActions[i].ActionCallback == callback)
				{
					_staticActions.RemoveAt(i);
				}
			}
		}

        /// <summary>
        /// 产品的右击额外追加的项，详细参考defaultSectionActions
        /// </summary>
        /// <param name="recordId"></param>
        /// <returns></returns>
		public ReadOnlyCollection<ItemAction> GetRegisteredActions(uint recordId)
		{
			// Gather relevant asset and asset type objects
			IDbObject dbObject = null;
			// An invalid id asks for universal actions with no object.
			if (recordId != DbRecord.InvalidId)
			{
				dbObject = GetDbObject(recordId);
			}

			var resultList = new List<ItemAction>();
			uint assetTypeId = 0;
			DbRecord record = dbObject != null ? dbObject.Record : null;
			if (record != null)
			{
				assetTypeId = record.AssetType;
			}

			// A locked record here means one whose media is unavailable.
			bool recordLocked = dbObject != null ? (dbObject.Record.StatusFlags & DbRecordStatusFlags.UnavailableMedia) != 0 : false;
			// Collect the actions that can be shown according to the id's
			var allRegisteredActions = new List<ItemAction>(_actions);
			// Per-instance actions come first, then the static ones.
			allRegisteredActions.AddRange(_staticActions);

            // A multicam track gets only the single remove action built below; every registered
            // action is left out.
            if (!IsMultiCamTrack)       // 如果不是-> Multcam SDK拉進來的，追加執行
            {
                foreach (var action in allRegisteredActions)
                {
                    // In the scenes view only actions marked for it are kept.
                    if (IsScenesViewActive && !action.IsAvailableInScenesView)
                        continue;

                    // Untyped actions apply only when there is no record. Typed actions apply when
                    // the record's type is in their set; with no record the type id stays 0.
                    if ((action.AppliedAssetTypes == null && record == null) || 
                        (action.AppliedAssetTypes != null && action.AppliedAssetTypes.Contains(assetTypeId)))
                    {
                        // A dynamic export action is left out unless exactly one object is
                        // selected and shown.
                        if (action.CreateActionsCallback != null)
                        {
                            // 添加過濾
                            if (action.Label.Equals(StringTranslator.GetString("exportString")) == true
                                && (SelectedDbObjects.Count != 1 || SelectedDbObjectsSorted.Count != 1))
                            {
                                continue;
                            }

                            // The callback returns the concrete items, or null for none.
                            var concreteActions = action.CreateActionsCallback(dbObject, action);
                            if (concreteActions != null)
                            {
                                double actionDeltaPosition = action.Position;
                                foreach (var concreteAction in concreteActions)
                                {
                                    // Items share the base position plus 0.1 steps. For example,
                                    // base 5.0 gives 5.0, 5.1, 5.2; a skipped locked item does not
                                    // use up a step.
                                    concreteAction.Position = actionDeltaPosition;

                                    // Skip actions not flagged as available for locked records.
                                    if (recordLocked && ((int)concreteAction.Flags & AvailableForLockedRecord) == 0) 
                                    {
                                        // For a locked record, only concrete items whose flags
                                        // meet the AvailableForLockedRecord mask are kept.
                                        continue;
                                    }

                                    resultList.Add(concreteAction);
                                    actionDeltaPosition += 0.1;	// Just to make multiple concrete actions created for the same action call stay grouped together
                                }
                            }
                        }
                        else
                        {
                            //只有在组织窗口右键出现重命名
                            if (!recordLocked && (dbObject != null || JalreVia.QuickImportVisibility))
                            {
                                // A rename action whose type set equals the project types is shown
                                // only in the organize view.
                                if (action.Tag != null && action.Tag.ToString().Equals("rename") 
                                    && CompareProjectAssetTypes(action.AppliedAssetTypes, ProjectAssetTypes))
                                {
                                    if (!IsOrganizeView())
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        resultList.Add(action);
                                    }

                                }
                                else
                                {
                                    resultList.Add(action);
                                }
                            }
                            else if (((int)action.Flags & AvailableForLockedRecord) != 0)
                            {
                                // When the record is locked, or there is neither an object nor the
                                // quick-import state, only flagged actions are kept.
                                resultList.Add(action);
                            }
                        }
                    }
                }
            }
            else        // -> Multcam SDK
            {
                // 追加Mulcam的RemoveMenuItem
                // remove from multicam
                ItemAction separatorAction = new ItemAction();
                // Built fresh on each call and not registered, so it never shows up in
                // ExecuteAction.
                separatorAction.Tag = null;
                separatorAction.Label = StringTranslator.GetString("MultiCamTrackRemove");
                separatorAction.AppliedAssetTypes = new AssetTypeSet(new uint[] { 1, 2 }); // Audio / Video
                // Uses the callback set through OnMultiCamTrackRemove.
                separatorAction.ActionCallback = _OnMultiCamTrackRemove;
                separatorAction.Position = 0;
                separatorAction.Flags = ItemActionFlags.None;
                resultList.Add(separatorAction);
            }


			// Sort the actions
			resultList.Sort((a, b) => Math.Sign(a.Position - b.Position));

			// The list is sorted by Position before it is returned. List.Sort is not stable, so
			// items with equal positions may come in any order.
			return new ReadOnlyCollection<ItemAction>(resultList);
		}
		private bool CompareProjectAssetTypes(AssetTypeSet AssetTypea, AssetTypeSet AssetTypeb)
		{
			// Null on either side counts as unequal.
			if (AssetTypea == null || AssetTypeb == null)
			{
				return false;
			}
			// Equal counts plus membership of each element; for example {1,2} and {2,1} match. The
			// sets are taken to hold no duplicates.
			if (AssetTypea.Count == AssetTypeb.Count)
			{
				foreach (uint value in AssetTypea)
				{
					if (!AssetTypeb.Contains(value))
					{
						return false;
					}
				}

				return true;
			}

			return false;
		}

        private bool IsOrganizeView()
        {
            // Looks only at the application's first window.
            if (Application.Current != null && Application.Current.Windows.Count > 0)
            {
                Window mw = Application.Current.Windows[0];//得到主界面后继续尝试转换
                if (mw != null && mw is IDesktop)
                {
                    IEditorModel em = ((IDesktop)mw).CurrentEditor;
                    if (em != null)
                    {

                        // Compares the editor's ToString text with a full type name, so renaming
                        // or moving that class changes the result.
                        return em.ToString() == "Braveren.RenroTia.EditorComponents.MediaBrowser.RichLibraryModel"; // OrganizeContentView
                    }
                }
            }
            return false;
        }

        public ItemActionCallback OnMultiCamTrackRemove
        {
            // The callback used for the multicam remove item in GetRegisteredActions.
            get { return _OnMultiCamTrackRemove; }
            set { _OnMultiCamTrackRemove = value; }
        }
		public ReadOnlyCollection<ItemAction> GetRegisteredUniversalActions()
		{
			// Same as asking for actions with no record.
			return GetRegisteredActions(DbRecord.InvalidId);
		}

		public void ExecuteAction(uint recordId, object tag)
		{
			var allRegisteredActions = new List<ItemAction>(_actions);
			allRegisteredActions.AddRange(_staticActions);

			// Only the first action whose tag equals the given tag runs.
			foreach (var action in allRegisteredActions)
			{
				if (action.Tag != null && action.Tag.Equals(tag))
				{
					// An invalid id passes null as the object.
					action.ActionCallback(recordId != DbRecord.InvalidId ? GetDbObject(recordId) : null, tag, this);
					break;
				}
			}
		}

		#endregion
		#region Custom Filters

		public void RegisterCustomFilter(CustomFilterDescription filter)
		{
			// Stored in a static list shared by all instances, but only this instance announces
			// the change.
			_customFilters.Add(filter);
			NotifyPropertyChanged("CustomFilters");
		}

		public ReadOnlyCollection<CustomFilterDescription> CustomFilters
		{
			get
			{
				if (_customFiltersReadOnly == null)
				{
					// The wrapper is cached in a static field over the live static list.
					_customFiltersReadOnly = new ReadOnlyCollection<CustomFilterDescription>(_customFilters);
				}

				return _customFiltersReadOnly;
			}
		}

		#endregion

		public void SaveOptions(LibraryOptionsBlock optionsBlock)
		{
			// Does nothing while settings are off, when there is no settings service, or while
			// ReadOptions is applying values.
			if (!_useSettings || _settings == null || _readingOptions)
				return;

			// Logs which block was requested and what was already pending.
			TracelnSettings(string.Format("SaveOptions({0}): pending={1}", optionsBlock, _optionSavePending));
			// The first dirty block registers this model once in the static pending list and wakes
			// the save thread. Further blocks are only OR-ed in until DoSaveOptions clears the
			// mask. The list's lock makes a block marked while this model is being saved wait
			// until that save has ended.
			lock (_optionSavePendingModels)
			{
				if (_optionSavePending == LibraryOptionsBlock.None)
				{
					_optionSavePending = optionsBlock;
					_optionSavePendingModels.Add(this);
					_doSaveOptions = true;
				}
				else
				{
					_optionSavePending |= optionsBlock;
				}
			}
		}

        static void SaveOptionsEntry(object param)
        {
            // Loops until ExitSaveOptionsThread sets the static exit flag.
            while (!_isExitSaveThread)
            {
                // Polls every 10 ms while nothing is requested, a save is still running, or no
                // model is waiting.
                if (!_doSaveOptions || _doSaveOptions && !_isSaveFinished || _optionSavePendingModels.Count == 0)
                {
                    Thread.Sleep(10);
                }
                else
                {
                    // Each wake saves only the first model in the list, holding the same lock that
                    // SaveOptions uses.
                    lock (_optionSavePendingModels)
                    {
                        _doSaveOptions = false;
                        // SaveAllPendingOptions may have emptied the list meanwhile.
                        if (_optionSavePendingModels.Count > 0)
                            _optionSavePendingModels[0].DoSaveOptions();
                    }
                }
            }
        }


		/// <summary>
		/// This writes every dirty block to settings under _settingsCategory and then clears the
		/// mask and unregisters the model. It can run on the save thread or synchronously through
		/// SaveAllPendingOptions; both hold the pending list's lock while it runs.
		/// </summary>
		public void DoSaveOptions()
		{
            // The static flag keeps the save thread from starting another save while this one
            // runs.
            _isSaveFinished = false;
			TracelnSettings("DoSaveOptions()");

			// Returns early when no block is dirty.
			if (_optionSavePending == LibraryOptionsBlock.None)
			{
				TracelnSettings("  nothing pending --> ignore");
				return;
			}

			// The display style and options are stored with the size map as two parallel lists,
			// styles and sizes, in one dictionary enumeration order.
			if ((_optionSavePending & LibraryOptionsBlock.Display) != 0)
			{
				DictionaryString dictionary = new DictionaryString();

				dictionary.AddInt("ItemDisplay", (int)ItemDisplay);
				dictionary.AddInt("ItemDisplayOptions", (int)ItemDisplayOptions);

				// Takes a copy of the map so the lists come from one consistent snapshot.
				var itemDisplaySizeMap = new Dictionary<ItemDisplayStyle, double>(_itemDisplaySize);

				var itemDisplayStyles = new List<int>();
				foreach (var key in itemDisplaySizeMap.Keys)
				{
					itemDisplayStyles.Add((int) key);
				}
				dictionary.AddList("ItemDisplayStyles", itemDisplayStyles);
				// ReadOptions rebuilds the map only when both lists have the same, non-zero
				// length.
				dictionary.AddList("ItemDisplaySizes", itemDisplaySizeMap.Values);

				_settings.WriteSettingString(_settingsCategory, "Display", dictionary.ToString());

				// The current preset is written together with the display settings.
				_presets.SaveCurrentPresetToSettings(_settingsCategory, this);
			}
			if ((_optionSavePending & LibraryOptionsBlock.ThumbnailView) != 0)
			{
				DictionaryString dictionary = new DictionaryString();
				dictionary.AddInt("ThumbnailOptions", (int)ThumbnailOptions);

				// Written only when the ThumbnailView block is dirty.
				_settings.WriteSettingString(_settingsCategory, "ThumbnailsView", dictionary.ToString());
			}

			if ((_optionSavePending & LibraryOptionsBlock.Filters) != 0)
			{
				// Filter changes store only the preset labels.
				_presets.SaveLabelsToSettings(_settingsCategory);
			}


			if ((_optionSavePending & LibraryOptionsBlock.Display) != 0)
			{
				// When the display block is dirty, the current preset is written again here.
				_presets.SaveCurrentPresetToSettings(_settingsCategory, this);
			}

			if ((_optionSavePending & LibraryOptionsBlock.Presets) != 0)
			{
				// Writes the whole preset store and its labels.
				_presets.SaveToSettings(_settingsCategory, this);
				_presets.SaveLabelsToSettings(_settingsCategory);
			}

			if ((_optionSavePending & LibraryOptionsBlock.Columns) != 0)
			{
				// Written under the "Columns4" key.
				SaveBrowserColumnsToSettings(_settings);
			}

			if ((_optionSavePending & LibraryOptionsBlock.ItemTools) != 0)
			{
				// Tool states are stored as a binary object.
				SaveBrowserItemToolStatesToSettings(_settings);
			}

			// The mask is cleared only after all the writes. A block marked dirty by another
			// thread meanwhile waits on the pending list's lock in SaveOptions, so none is cleared
			// here unsaved.
			_optionSavePending = LibraryOptionsBlock.None;
			// Dropping out of the list lets SaveAllPendingOptions' loop move on to the next model.
			_optionSavePendingModels.Remove(this);
            _isSaveFinished = true;
		}

		private void ConfigBackEndFromCurrentViewFilter()
		{
			// Copies every sort and group key from the view settings into the back end. It does
			// not refresh the view itself.
			_backEnd.SortKey = _currentViewSettings.SortKey;
			_backEnd.MediaSortKey = _currentViewSettings.MediaSortKey;
            _backEnd.AllMediaSortKey = _currentViewSettings.AllMediaSortKey;         //修正排序   
            _backEnd.ProjectsSortKey = _currentViewSettings.ProjectsSortKey;        //修正排序   
            _backEnd.ProjectBinsSortKey = _currentViewSettings.ProjectBinsSortKey;   //修正排序  
			_backEnd.CollectionsSortKey = _currentViewSettings.CollectionsSortKey;
            // For no-path categories a NoSort content key is replaced by Name; other categories
            // pass NoSort through.
            if(IsinNoPathList() && _currentViewSettings.ContentSortKey == BrowserSortKey.NoSort)
            {
				_backEnd.ContentSortKey = BrowserSortKey.Name;
			}
			else
			{
				_backEnd.ContentSortKey = _currentViewSettings.ContentSortKey;
			}
			_backEnd.SortOrder = _currentViewSettings.SortOrder;
			_backEnd.GroupKey = _currentViewSettings.GroupKey;
			_backEnd.MediaGroupKey = _currentViewSettings.MediaGroupKey;    //修正排序   
            _backEnd.ProjectsGroupKey = _currentViewSettings.ProjectsGroupKey;    //修正排序   
			_backEnd.GroupOrder = _currentViewSettings.GroupOrder;
			_backEnd.PhotoSortKey = _currentViewSettings.PhotoSortKey;
			_backEnd.VideoSortKey = _currentViewSettings.VideoSortKey;
			_backEnd.AudioSortKey = _currentViewSettings.AudioSortKey;
			_backEnd.MissingMediaSortKey = _currentViewSettings.MissingMediaSortKey;
			_backEnd.StudioMovieProjectSortKey = _currentViewSettings.StudioMovieProjectSortKey;
			_backEnd.StudioDiscProjectSortKey = _currentViewSettings.StudioDiscProjectSortKey;
			_backEnd.StudioProjectPackageSortKey = _currentViewSettings.StudioProjectPackageSortKey;
			_backEnd.AllMediaGroupKey = _currentViewSettings.AllMediaGroupKey;
			_backEnd.AudioGroupKey = _currentViewSettings.AudioGroupKey;
			_backEnd.VideoGroupKey = _currentViewSettings.VideoGroupKey;
			_backEnd.PhotosGroupKey = _currentViewSettings.PhotosGroupKey;
			_backEnd.ProjectBinGroupKey = _currentViewSettings.ProjectBinGroupKey;
			_backEnd.CollectionsGroupKey = _currentViewSettings.CollectionsGroupKey;
			_backEnd.ContentGroupKey = _currentViewSettings.ContentGroupKey;
		}

        public void RefreshGroupKey(String Name, BrowserSortKey groupkey)
        {
            // Writes fields directly, with no back-end setup, save or notification. Any name not
            // listed is ignored.
            if (Name == "Pictures")
            {
                _currentViewSettings.PhotosGroupKey = groupkey;
            }
            else if (Name == "Video")
            {
                _currentViewSettings.VideoGroupKey = groupkey;
            }
            else if (Name == "Audio")
            {
                _currentViewSettings.AudioGroupKey = groupkey;
            }
            else if (Name == "MissingMedia")
            {
                _currentViewSettings.MissingMediaGroupKey = groupkey;
            }
            else if (Name == "MovieProject")
            {
                _currentViewSettings.StudioMovieProjectsGroupKey = groupkey;
            }
            else if (Name == "DVDProject")
            {
                _currentViewSettings.StudioDiscProjectsGroupKey = groupkey;
            }
        }
        private string SysTagConvert(string category, ref bool isProjectsTag)
        {
            // "Projects" also sets isProjectsTag. Any unknown category gives null.
            switch (category)
            {
                case "Projects":
                    isProjectsTag = true;
                    return SystemTagsClass.ProjectBin;
                case "ProjectBins":
                    return SystemTagsClass.ProjectBin;
                case "Collections":
                    return SystemTagsClass.Collection;
                default:
                    return null;
            }
        }

        public bool DoMediaImport(string targetFolder, string sysTag, List<string> files, bool isNeedImportPostMetaData = true)
        {
            IMediaImportAccess importAccess = PublicInterface.Get<IMediaImportAccess>();

            // With no import service or no files, returns false before starting a job.
            if (importAccess == null || files.Count == 0)
            {
                return false;
            }

            // The import switches to the latest-import collection only when no target folder is
            // given.
            MediaImportJobSummary jobSummary = new MediaImportJobSummary { 
                TotalFileCount = files.Count,
                KeepLatestImportCollection = true,
                AddToLatestImportCollection = true,
                SwitchToLatestImportCollection = targetFolder == null ? true : false
            };
            
            importAccess.BeginJob(jobSummary);

            foreach (string file in files)
            {
                // Each file is prepared before it is imported.
                importAccess.PrepareFileImport(file, null);

                MediaImportFilePostMetaData postMetaData = null;

                try
                {
                    // With post metadata, each file is put into the target collection under the
                    // given system tag.
                    if (isNeedImportPostMetaData)
                    {
                        postMetaData = new MediaImportFilePostMetaData();
                        postMetaData.Collections = new List<string>() { targetFolder };
                        postMetaData.SystemTagsClassType = sysTag;
                        importAccess.ImportFile(postMetaData);
                    }
                    else
                        importAccess.ImportFile(null);
                }
                catch (MediaImportException)
                {
					// A damaged file produces a warning and a log entry, and the loop goes on to
					// the next file. A missing error handler throws instead.
					IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
					if (errorHandler == null)
						throw new InvalidOperationException("IErrorHandler implementation is not found");
					errorHandler.ReportWarning(
						"Library",
						StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringGeneric"),
						StringTranslator.GetString("mainLibraryNameString"));
					errorHandler.LogInfo(
						"Library",
						String.Format(StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringDetail"), file));
				}				
            }

            // The third argument is true only when no post metadata was used.
            importAccess.EndJob(false, null, isNeedImportPostMetaData ? false : true);

            // Returns true once the job ran, even if some files failed.
            return true;
        }

        public void DoMediaImportToCurLibrary(IDataObject data)
        {
            IList<IDbObject> dbos = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList) as IList<IDbObject>;

            // Only drag data carrying a db object list is handled.
            if (dbos == null)
            {
                return;
            }

            List<string> files = new List<string>();

            foreach (IDbObject o in dbos)
            {
                // The path is built from the display group and display name, and only paths that
                // exist on disk are imported.
                string file = o.Record.DisplayGroupName + "\\" + o.Record.DisplayName;

                
                if (File.Exists(file))
                {
                    files.Add(file);
                }

            }
            bool isProject = false;

            // Needs a current preset; its category picks the system tag.
            string type = SysTagConvert(CurrentViewFilterPreset.Category, ref isProject);
            string target_bin = CurrentViewFilter.GetFirstProjectBinName();
            // Projects import into the filter's first project bin; other categories use the
            // preset's group name.
            target_bin = isProject ? target_bin : CurrentViewFilterPreset.GroupName;

            // Metadata is used only when a tag type is known and, for projects, the bin name is
            // not empty. For example, category "Collections" gives the Collection tag, the preset
            // group as target, and metadata on.
            DoMediaImport(target_bin, type, files, (!isProject || !String.IsNullOrEmpty(target_bin)) && !String.IsNullOrEmpty(type));

        }

		#region create/load/save

		public MediaLibraryModel()
		{
			// The selection and inspector models are nested and wired before anything can change
			// the selection.
			_selectionModel = new SelectionModel<uint>();
			_inspectorModel = new AssetInspectorModel();
			AddNestedModel(_selectionModel);
			AddNestedModel(_inspectorModel);
			_selectionModel.SelectionChanged += OnSelectedItemsChanged;
			_selectionModel.PropertyChanged += OnSelectionModelPropertyChanged;

			var messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
			// The library-select message clears the selection through OnDeleteProject.
			messageTransceiver.MessageLibrarySelectChanged += OnDeleteProject;

			_settings = PublicInterface.Get<ISettings>();
			_assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
			// The audio, video and picture type ids are cached before the back end starts, since
			// AllMediaAssetTypes and the scene check use them. The registry field is static and
			// reassigned by each instance.
			_audioAssetType = _assetTypeRegistry.GetTypeIdByName("Audio");
			_videoAssetType = _assetTypeRegistry.GetTypeIdByName("Video");
			_pictureAssetType = _assetTypeRegistry.GetTypeIdByName("Picture");

			_backEnd = new MediaBrowserBackEnd();
			AddNestedModel(_backEnd);
			// Back-end property changes reach OnBackEndPropertyChanged, which syncs the view when
			// CurrentView changes.
			_backEnd.RegisterPropertyChangeHandler(OnBackEndPropertyChanged);
			_backEnd.RecordChanged += OnRecordChanged;
			_backEnd.CurrentFilter.PropertyChanged += OnFilterPropertyChanged;
			// Started only after the handlers are attached.
			_backEnd.StartUp();

			_variationHandler = new VariationRecordHandler(this);
			_uiViewDbRecordIds = new WrappedBraverenObservableCollection<uint>(new BraverenObservableCollection<uint>());

			RegisterBrowserColumnModel<NameColumnModel>();
			RegisterBrowserColumnModel<FileSizeColumnModel>();
			RegisterBrowserColumnModel<FileExtensionColumnModel>();
			RegisterBrowserColumnModel<CreationTimeColumnModel>();
			// The tag column is registered only when its feature is enabled.
			if (IsFeatureEnabled[PixieFeatureenum.Feature_MB_TagColumn.ToString()])
			{
				RegisterBrowserColumnModel<TagColumnModel>();
			}
			RegisterBrowserColumnModel<RatingColumnModel>();
			RegisterBrowserColumnModel<DurationColumnModel>();
			RegisterBrowserColumnModel<MissingMediaColumnModel>();

			// Runs last because it needs the back end, the asset types and the selection model.
			// Its saves are no-ops here since _useSettings is still false.
			InitDefaultOptions();
		}

		public static void InitSaveOptionsThread()
		{
			// A default, non-background thread, so it keeps the process alive until
			// ExitSaveOptionsThread is called.
			_saveOptionsThread = new Thread(SaveOptionsEntry);
			_saveOptionsThread.Start();
		}

		public static void ExitSaveOptionsThread()
		{
			// The thread ends at its next loop check, within about 10 ms when idle.
			_isExitSaveThread = true;
		}

		public override bool Shutdown()
		{
			// Unregisters before the base shutdown, then detaches from the back end and clears the
			// per-instance actions; the static actions stay.
			TAUManager.UnregisterObject("MediaLibraryModel");
			base.Shutdown();

			_backEnd.RecordChanged -= OnRecordChanged;
			_backEnd.CurrentFilter.PropertyChanged -= OnFilterPropertyChanged;
			_actions.Clear();

			if (_refreshTimer != null)
			{
				// Disposing the timer stops a pending delayed refresh.
				_refreshTimer.Dispose();
				_refreshTimer = null;
			}
			return true;
		}

		public void ReadOptions()
		{
			if (!_useSettings || _settings == null)
				return;

			// Flushes every model's pending saves first, so the values read are current and no
			// queued write lands during the read.
			SaveAllPendingOptions();
			// Blocks SaveOptions while the setters below apply the values read.
			_readingOptions = true;

			string thumbnailSettings = _settings.ReadSettingString(_settingsCategory, "ThumbnailsView", "");
			DictionaryString thumbnailDictionary = new DictionaryString(thumbnailSettings);
			// 255 is used when no stored value exists.
			ThumbnailOptions = (ThumbnailOptions)thumbnailDictionary.GetInt("ThumbnailOptions", 255);

			string displaySettings = _settings.ReadSettingString(_settingsCategory, "Display", "");
			if (string.IsNullOrEmpty(displaySettings))
			{
				// An empty display entry resets to defaults; parsing then continues on the empty
				// string and falls back to the defaults given.
				InitDefaultOptions();
			}

			try
			{
				DictionaryString dictionary = new DictionaryString(displaySettings);
				// Defaults to ShowFileExtensions.
				ItemDisplayOptions = (ItemDisplayOptions)dictionary.GetInt("ItemDisplayOptions", (int)ItemDisplayOptions.ShowFileExtensions);

				IList<int> itemDisplayStyles = dictionary.GetIntList("ItemDisplayStyles", new List<int>());
				IList<double> itemDisplaySizes = dictionary.GetDoubleList("ItemDisplaySizes", new List<double>());
				// The size map is rebuilt only when both lists exist and have equal length;
				// otherwise the current sizes stay.
				if (itemDisplayStyles.Count > 0 && itemDisplayStyles.Count == itemDisplaySizes.Count)
				{
					var itemDisplaySizeMap = new Dictionary<ItemDisplayStyle, double>();
					for (int i = 0; i < itemDisplayStyles.Count; i++)
					{
						itemDisplaySizeMap.Add((ItemDisplayStyle)itemDisplayStyles[i], itemDisplaySizes[i]);
					}
					SetItemDisplaySizes(itemDisplaySizeMap);
				}

				// Defaults to Large.
				ItemDisplay = (ItemDisplayStyle)dictionary.GetInt("ItemDisplay", (int)ItemDisplayStyle.Large);
				Columns = ReadBrowserColumnsFromSettings(_settings);

				string activePreset = _presets.ReadFromSettings(_settingsCategory);
				// Switches to the preset the store reads back, applying its filter, view and
				// selection.
				SwitchViewFilterPreset(activePreset);

				// Read last, after the presets, so the tool states apply to the registered
				// descriptions.
				ReadBrowserItemToolStatesFromSettings(_settings);
			}
			catch (Exception ex)
			{
				TracelnSettings("Exception in ReadOptions(): " + ex.Message);
				InitDefaultOptions();
				// The flag is cleared before the save below, which would otherwise be blocked, so
				// the defaults rewrite every block.
				_readingOptions = false;
				SaveOptions(LibraryOptionsBlock.All);
			}

			_readingOptions = false;
		}

		private void TracelnSettings(string msg)
		{
			// Routes to the settings trace with this model as the source.
			Dbg.TracelnSettings(this, msg);
		}

		private void InitDefaultOptions()
		{
			// A fresh settings object; the property setters below then fill it.
			_currentViewSettings = new ViewSettings();
			ItemDisplay = ItemDisplayStyle.Large;
			ItemDisplayOptions = ItemDisplayOptions.ShowFileExtensions;

			var itemDisplaySizeMap = new Dictionary<ItemDisplayStyle, double>();
			// Columns 12 is stored but the size getter reports 16 for Columns. Large starts at 128
			// and Small at 64.
			itemDisplaySizeMap[ItemDisplayStyle.Columns] = 12;
			itemDisplaySizeMap[ItemDisplayStyle.Large] = 128;
			itemDisplaySizeMap[ItemDisplayStyle.Small] = 64;
			SetItemDisplaySizes(itemDisplaySizeMap);

			// Setting GroupKey and the sort keys here also reconfigures the back end through each
			// setter.
			GroupKey = BrowserSortKey.Content;
			GroupOrder = ListSortDirection.Ascending;

			SortKey = BrowserSortKey.Name;			//definition in BrowserSortKey
            MediaSortKey = BrowserSortKey.Name;			//definition in BrowserSortKey
            ProjectsSortKey = BrowserSortKey.Name;		//definition in BrowserSortKey
            ProjectBinsSortKey = BrowserSortKey.Name;		//definition in BrowserSortKey
			CollectionsSortKey = BrowserSortKey.Name;		//definition in BrowserSortKey
            ContentSortKey = BrowserSortKey.Name;		//definition in BrowserSortKey
			SortOrder = ListSortDirection.Ascending;

			// The default filter shows audio, video and pictures.
			CurrentViewFilter.MediaTypeMask = AllMediaAssetTypes;
			_backEnd.CurrentFilter.SearchPatternFlags = BoolConjunction.And;

			// The current state is stored as the "Default" preset, which is then made current.
			_presets.SaveCurrentViewAndFilterToPreset("Default", this);
			_presets.SaveCurrentSelectionToPreset("Default", this);

			MakePresetCurrent("Default");
		}

		private void SaveBrowserColumnsToSettings(ISettings settings)
		{
			// With no column list nothing is written.
			if (Columns == null)
			{
				return;
			}

			DictionaryString dictionary = new DictionaryString();

			List<string> columnNames = new List<string>();
			foreach (var column in Columns)
			{
				columnNames.Add(column.ColumnName);
				// Visibility and width are keyed by column name, so their order does not matter.
				dictionary.AddBool("Visible_" + column.ColumnName, column.IsVisible);
				dictionary.AddDouble("Width_" + column.ColumnName, column.ColumnWidth);
			}

			if (Columns.Count > 0)
			{
				// Unfortunately DictionaryString doesn't handle the case where we want to save an empty list of strings.
				// We can't reconstruct columnNames in ReadBrowserColumnsFromSettings if that is the case.
				dictionary.AddStringList("Names", columnNames);
			}

			// Stored under "Columns4".
			settings.WriteSettingString(_settingsCategory, "Columns4", dictionary.ToString());
		}

		private void SaveBrowserItemToolStatesToSettings(ISettings settings)
		{
			settings.WriteObjectBin(_settingsCategory, "ToolDescriptions", _toolDescriptions);
		}

        /// <summary>
        /// Creates the column configuration from the stored settings.
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
		private BrowserColumnList ReadBrowserColumnsFromSettings(ISettings settings)
		{
			// A missing entry yields an empty dictionary, so every lookup falls back to its
			// default.
			string settingString = _settings.ReadSettingString(_settingsCategory, "Columns4", "");
			DictionaryString dictionary = new DictionaryString(settingString);

			BrowserColumnList columns = new BrowserColumnList();

			IList<string> columnNames = dictionary.GetStringList("Names", new List<string>());
			// With no stored names, every registered column is shown at its default width, in the
			// registration dictionary's order.
			if (columnNames.Count == 0)
			{
				// Default columns:
				foreach (var createDelegate in _availableColumns.Values)
				{
					var column = createDelegate.Invoke();
					column.IsVisible = true;
					column.ColumnWidth = column.DefaultColumnWidth;
					columns.Add(column);
				}
			}
			else
			{
				// Column configuration was stored
				foreach (var name in columnNames)
				{
					// Stored order is kept; names no longer registered are dropped.
					BrowserColumnModelCreateDelegate createDelegate = null;
					if (_availableColumns.TryGetValue(name, out createDelegate))
					{
						var column = createDelegate.Invoke();
						column.IsVisible = dictionary.GetBool("Visible_" + name, true);
						column.ColumnWidth = dictionary.GetDouble("Width_" + name, column.DefaultColumnWidth);
						columns.Add(column);
					}
				}

				// Add column models that weren't known when the configuration string was composed
				foreach (var name in _availableColumns.Keys.Except(columnNames))
				{
					// Columns registered after the config was saved are appended, visible unless a
					// stored flag says otherwise.
					BrowserColumnModelCreateDelegate createDelegate = null;
					if (_availableColumns.TryGetValue(name, out createDelegate))
					{
						var column = createDelegate.Invoke();
						column.IsVisible = dictionary.GetBool("Visible_" + name, true);
						column.ColumnWidth = dictionary.GetDouble("Width_" + name, column.DefaultColumnWidth);
						columns.Add(column);
					}
				}
			}

			return columns;
		}

		private void ReadBrowserItemToolStatesFromSettings(ISettings settings)
		{
			bool stateChanged = false;

			// A missing entry gives an empty list.
			List<BrowserItemToolDescription> toolStates = settings.ReadObjectBin(_settingsCategory, "ToolDescriptions",
																				 new List<BrowserItemToolDescription>());
			foreach (var state in toolStates)
			{
				bool found = false;
				foreach (var desc in _toolDescriptions)
				{
					// States are matched by label, and only IsEnabled is copied over.
					if (desc.ViewOptionLabel == state.ViewOptionLabel)
					{
						if (desc.IsEnabled != state.IsEnabled)
						{
							stateChanged = true;
						}
						desc.IsEnabled = state.IsEnabled;
						found = true;
					}
				}

				if (!found)
				{
					// Unknown states are appended with no delegate; a later registration with the
					// same label fills one in.
					_toolDescriptions.Add(state);
				}
			}

			if (stateChanged)
			{
				// Raised once, only if some state differed.
				RaiseItemToolsChanged();
			}
		}
		#endregion

		#region Selection & Search History

		public bool UpdateDbViewImmediate()
		{
			// Runs immediately, without a reset.
			return UpdateViewImmediate(false);
		}

		public void UpdataHistoryFilter()
		{
			// Keeps entries that start with the current text, case-insensitively, but not an exact
			// case-sensitive match. For example, with "beach" typed, "Beach trip" stays and
			// "beach" itself is left out.
			_searchHistoryFilter.Clear();
			for (int i = 0; i < _searchHistory.Count; i++)
			{
				if (_searchHistory[i].StartsWith(_backEnd.CurrentFilter.SearchPattern, StringComparison.CurrentCultureIgnoreCase)
					&& !_searchHistory[i].Equals(_backEnd.CurrentFilter.SearchPattern))
				{
					_searchHistoryFilter.Add(_searchHistory[i]);
				}
			}
		}

		public void AddCurrentSearchPatternToHistory()
		{
			// Trimmed, and inserted at the front only if it is new, so an existing entry keeps its
			// place. An eleventh entry pushes the oldest out.
			string searchPattern = _backEnd.CurrentFilter.SearchPattern.Trim();
			if (!_searchHistory.Contains(searchPattern))
			{
				_searchHistory.Insert(0, searchPattern);
				if (_searchHistory.Count > 10)
				{
					_searchHistory.RemoveAt(_searchHistory.Count - 1);
				}
			}
		}

		public void SelectSearchPatternFromHistory(string selectedSearchHistory)
		{
			// Moves the chosen entry to the front and applies it as the search text.
			_searchHistory.Remove(selectedSearchHistory);
			_searchHistory.Insert(0, selectedSearchHistory);
			_backEnd.CurrentFilter.SearchPattern = selectedSearchHistory;
		}

		public void TriggerBrowserItemExecute(uint recordId)
		{
			// Does nothing without listeners.
			if (BrowserItemExecute == null)
			{
				return;
			}

			IDbObject dbObject = _backEnd.GetDbObject(recordId);
			if (dbObject == null)
			{
				return;
			}

			// An unpurchased purchase-music item is not executed.
			PurchaseMusicItem purchaseMusicItem = PurchaseMusicItem.Create(dbObject);
			if (purchaseMusicItem != null && !purchaseMusicItem.IsPurchaseMusicPurchased())
			{
				return;
			}

			// The offline status is refreshed just before the missing-media test.
			dbObject.Record.UpdateOfflineStatus();
			if ((dbObject.Record.StatusFlags & DbRecordStatusFlags.UnavailableMedia) != 0)
			{
				// Missing media: offer to relink the (master) clip
				IList<IDbObject> relinkObjects = new List<IDbObject> { dbObject };
				// For a sub record the master is relinked when the query service can resolve it.
				DbSubRecord subRecord = dbObject.Record as DbSubRecord;
				if (subRecord != null)
				{
					IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
					if (assetDbQuery != null)
					{
						IDbObject superObject = assetDbQuery.GetDbObject(subRecord.SuperRecordId);
						if (superObject != null)
						{
							relinkObjects = new List<IDbObject> { superObject };
						}
					}
				}

				IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
				if (missingMediaModel != null && missingMediaModel.ShowRelinkNotification())
				{
					// The handler unsubscribes itself when called, so each relink gets one
					// subscription.
					missingMediaModel.RelinkMissingMedia += OnRelinkMissingMedia;
					missingMediaModel.RelinkMedia(relinkObjects);
				}
				return;
			}

			// In the scenes view, executing a scene can turn it into a library clip.
			if (IsScenesViewActive && dbObject.Record != null && (dbObject.Record.StatusFlags & DbRecordStatusFlags.Flag10) != 0)
			{
				if (!IsFeatureEnabled[PixieFeatureenum.Feature_MB_ScenesCreateClip.ToString()])
				{
					return;
				}

				if (BraverenMessageBox.Show(
						Application.Current.MainWindow,
						StringTranslator.GetString("ScenesView.MsgCreateClip"),
						StringTranslator.GetString("mainLibraryNameString"),
						MessageBoxButton.YesNo,
						MessageBoxResult.Yes) != MessageBoxResult.Yes)
				{
					return;
				}

				// An invalid id means no clip was created, and nothing runs.
				uint clipRecordId = MediaBrowserBackEnd.CreateLibraryClip(dbObject);
				if (clipRecordId == DbRecord.InvalidId)
				{
					return;
				}

				// The new clip is executed instead, after leaving the scenes view and selecting
				// it.
				dbObject = GetDbObject(clipRecordId);
				IsScenesViewActive = false;
				SingleSelect(clipRecordId);
			}

			BrowserItemExecute(this, new BrowserItemExecuteEventArgs(new List<IDbObject> { dbObject }, null));
		}

		public void Create3DTitle(string value, string fileName, double duration, object param)
		{
			Excute3DTitleEditorParameter? parameter = param as Excute3DTitleEditorParameter?;
			// Needs the parameter and a record id.
			if (!parameter.HasValue || !parameter.Value.RecordId.HasValue)
			{
				return;
			}

			// Runs asynchronously on the application dispatcher.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(() =>
			{
				IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
				IDbObject dbObject = assetDbQuery.GetDbObject(parameter.Value.RecordId.Value);
				IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
				if (docManager == null)
				{
					return;
				}

				uint documentId = uint.MaxValue;
				// Opens the file path if it exists, otherwise the record by Guid; uint.MaxValue
				// marks a failed open.
				if (File.Exists(fileName))
				{
					documentId = docManager.OpenDocument(fileName, false);
				}
				if (documentId == uint.MaxValue)
				{
					documentId = docManager.OpenDocument(dbObject.Record.Guid, false);
				}
				if (documentId == uint.MaxValue)
				{
					return;
				}

				IDocument document = docManager.GetDocument(documentId);
				// The archive node's text is replaced with the value read from the editor's output
				// file.
				XmlNode archiveNode = parameter.Value.Doc.SelectSingleNode("InitializationData/BinaryArchive");
				if (archiveNode == null)
				{
					return;
				}

				archiveNode.InnerText = value;
				ISetInitialDataCommand cmd = CreateCommand<ISetInitialDataCommand>();
				cmd.TargetObjectId = document.RootObjectId;
				cmd.InitialData = parameter.Value.Doc.InnerXml;
				// The changed XML is applied to the root object as initial data.
				CommandSequence.Execute(cmd);
				document.Refresh();

				// The document is saved to fileName and closed, then the file is imported into the
				// asset database.
				docManager.SaveDocument(documentId, fileName, false, true, false);
				docManager.CloseDocument(documentId);

				IAssetDbImport assetDbImport = PublicInterface.Get<IAssetDbImport>();
				DbFileRecord importedRecord = null;
				assetDbImport.ImportFile(fileName, true, ref importedRecord);
			}));
		}

		private void Excute3DTitleCallBack(object obj)
		{
			Excute3DTitleEditorParameter? parameter = obj as Excute3DTitleEditorParameter?;
			// Needs the parameter and an existing output file.
			if (!parameter.HasValue || !File.Exists(parameter.Value.OutFile))
			{
				return;
			}

			FileStream stream = null;
			try
			{
				stream = new FileStream(parameter.Value.OutFile, FileMode.Open);
			}
			catch (FileNotFoundException)
			{
				return;
			}

			int length = Convert.ToInt32(stream.Length);
			byte[] buffer = new byte[length];
			stream.Read(buffer, 0, length);
			stream.Close();
			// The file bytes are decoded as UTF-16.
			string value = Encoding.Unicode.GetString(buffer);

			// Defaults to 3 and an empty save path. A read or parse error keeps these, and the
			// empty path ends the call below.
			double duration = 3;
			string saveFile = string.Empty;
			try
			{
				XmlDocument settingsDocument = new XmlDocument();
				settingsDocument.XmlResolver = null;
				settingsDocument.Load(parameter.Value.SettingsFile);
				// Duration and SaveFile come from the attributes of the settings file's first
				// element.
				XmlElement root = settingsDocument.FirstChild as XmlElement;
				duration = Convert.ToDouble(root.GetAttribute("Duration"));
				saveFile = root.GetAttribute("SaveFile");
			}
			catch (FileNotFoundException)
			{
			}
			catch (XmlException)
			{
			}
			catch (FormatException)
			{
			}
			catch (OverflowException)
			{
			}

			if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(saveFile))
			{
				return;
			}

			Create3DTitle(value, saveFile, duration, parameter.Value);
		}

		private bool Excute3DTitle(BrowserItemExecuteEventArgs e)
		{
			IList<IDbObject> dbObjects = e.ExecutedDbObjects;
			IOperatorInitializationData initializationData = null;

			// An effect record supplies its initialization data straight from the effect manager.
			DbFxRecord fxRecord = dbObjects.Count < 1 ? null : dbObjects[0].Record as DbFxRecord;
			if (fxRecord != null)
			{
				IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
				initializationData = effectManager.GetInitializationData(new OperatorId(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid));
			}

			DbFileRecord fileRecord = dbObjects.Count < 1 ? null : dbObjects[0].Record as DbFileRecord;
			// A title project file qualifies only when its root clip is the 3D title effect;
			// otherwise it is closed and false is returned.
			if (fileRecord != null && fileRecord.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleProject))
			{
				IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
				IDocument document = docManager.OpenReadOnlyDocument(fileRecord.FullPath);
				if (document != null)
				{
					IBaseClip clip = document.GetObject(document.RootObjectId).As<IBaseClip>();
					IAccessProperty accessProperty = document.GetObject(document.RootObjectId).As<IAccessProperty>();
					IDbObject clipDbObject = SequenceHelper.GetClipDbObject(clip);
					fxRecord = clipDbObject == null ? null : clipDbObject.Record as DbFxRecord;
					if (fxRecord == null || fxRecord.EffectGuid != JalreVia.Title3DID)
					{
						docManager.CloseDocument(document.DocumentId);
						return false;
					}

					// The video initialization data of the project's root object is used.
					initializationData = accessProperty == null ? null : accessProperty.GetInitializationData(SourceCategories.Video);
					docManager.CloseDocument(document.DocumentId);
				}
			}

			// With no usable XML nothing is launched.
			if (initializationData == null || initializationData.XML == null)
			{
				return false;
			}

			JalreVia.Execute3DTitle(
				initializationData,
				(ref XmlElement settings) =>
				{
					IFolderSettingsInspectorControlPanelModel folderSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
					// A save path is asked for only when starting from an effect, not from an
					// existing file.
					settings.SetAttribute("bQuerySaveFile", (fileRecord == null).ToString());
					settings.SetAttribute("Filter", StringTranslator.GetString("Titler.3DTitleProject") + "|*" + TitleEditorAssetTypes.TitleFileType);
					settings.SetAttribute("InitialDirectory", folderSettings.TitleFilesFolder);
					settings.SetAttribute("FileName", JalreVia.GetNew3DTitleFileName());
					settings.SetAttribute("OpenFile", fileRecord == null ? string.Empty : fileRecord.FullPath);
				},
				(ref Excute3DTitleEditorParameter param) =>
				{
					// Stores the effect record id, which Create3DTitle later uses to open the
					// record.
					param.RecordId = fxRecord.Id;
				},
				Excute3DTitleCallBack);
			return true;
		}

		public bool TryExecute3DTitleItem(BrowserItemExecuteEventArgs e)
		{
			IList<IDbObject> dbObjects = e.ExecutedDbObjects;
			DbFxRecord fxRecord = dbObjects.Count < 1 ? null : dbObjects[0].Record as DbFxRecord;
			DbFileRecord fileRecord = dbObjects.Count < 1 ? null : dbObjects[0].Record as DbFileRecord;

			// Only a single item that is the 3D title effect or a title project is handled.
			if (dbObjects.Count == 1)
			{
				if ((fxRecord != null && fxRecord.EffectGuid == JalreVia.Title3DID)
					|| (fileRecord != null && fileRecord.AssetType == AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleProject)))
				{
					return Excute3DTitle(e);
				}
			}
			return false;
		}

		private void OnRelinkMissingMedia(IList<uint> changedIds)
		{
			IMissingMediaModel missingMediaModel = PublicInterface.Get<IMissingMediaModel>();
			if (missingMediaModel != null)
			{
				// Unsubscribes so this handler runs once per relink request, then resets the view.
				missingMediaModel.RelinkMissingMedia -= OnRelinkMissingMedia;
			}
			UpdateView(true);
		}

		public void TriggerBrowserItemTapped(uint recordId)
		{
			// Does nothing without listeners or an unresolved id.
			if (BrowserItemTapped == null)
			{
				return;
			}

			IDbObject dbObject = _backEnd.GetDbObject(recordId);
			if (dbObject == null)
			{
				return;
			}

			BrowserItemTapped(this, new BrowserItemTappedEventArgs(dbObject));
		}

		/// <summary>
		/// Select one asset
		/// </summary>
		/// <param name="recordId"></param>
		public void SingleSelect(uint recordId)
		{
			// Reselecting the sole selected item is skipped. The pending triggered item is cleared
			// so a later sync cannot override this choice.
			if (_selectionModel.SelectedItems.Count != 1 || _selectionModel.SelectedItems[0] != recordId)
			{
				_triggerSelectItem = DbRecord.InvalidId;
				_selectionModel.SetSelectedItem(recordId);
				_selectionModel.TriggerSelectionChangeEnded();
			}
			// Activation happens every call.
			_selectionModel.SetCurrentItemActivate(recordId);
		}

		public void NotifyPrePreviewItem()
		{
            // Sends the first selected id, or uint.MaxValue when nothing is selected.
            if (_selectionModel.SelectedItems.Count > 0)
			{
				if (PrePreviewItem != null)
				{
                    PrePreviewItem(this, new BrowserItemEventArgs(_selectionModel.SelectedItems[0]));
				}
			}
            else if (PrePreviewItem != null)
            {
                PrePreviewItem(this, new BrowserItemEventArgs(uint.MaxValue));
            }
		}

		public void NotifyEndPreviewItem()
		{
			if (PrePreviewItem != null)
			{
                // Signals the end through PrePreviewItem with uint.MaxValue - 1.
                PrePreviewItem(this, new BrowserItemEventArgs(uint.MaxValue - 1));
            }
		}

		private void SelectFirstItemOnNextViewChange()
		{
			// SetTriggeredSelection consumes the flag after the next view sync.
			_triggerSelectFirstItem = true;
		}

		#endregion

        public bool IsPurchaseMusicHttpWebConnection(uint recordId)
        {
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (assetDbQuery != null)
            {
                IDbObject dbObct = assetDbQuery.GetDbObject(recordId);
                PurchaseMusicItem PMI = PurchaseMusicItem.Create(dbObct);
                // True when the item is not a purchase-music item or has a web connection; false
                // when the query service is missing.
                if (PMI == null || PMI.IsHttpWebConnection())
                    return true;
            }
            return false;
        }

        public bool IsPurchaseMusicAll()
        {
            if (!String.IsNullOrEmpty(CurrentViewFilterPresetLabel))
            {
                // Matches labels of the form "<provider>: <all string>".
                String[] vStr = CurrentViewFilterPresetLabel.Split(':');
                if (vStr.Length > 1)
                {
                    if (vStr[0].Equals(StringTranslator.GetString("customFilterLabelTripleScoopMusicString")) ||
                        vStr[0].Equals(StringTranslator.GetString("customFilterLabelMuserkMusic")))
                    {
                        // Leading spaces after ':' are ignored.
                        return (vStr[1].TrimStart(' ') == StringTranslator.GetString("navHeaderCategoryAllString"));
                    }
                }
            }
            return false;
        }

	    public bool TryOpenLibraryEditor(IList<IDbObject> dbObjects)
		{
			// Only the first object is passed, and a handler must be attached and return true.
			return dbObjects.Count > 0 && OpenLibraryEditorHandlerEvent != null && OpenLibraryEditorHandlerEvent(dbObjects[0]);
		}

		public event OpenLibraryEditorHandler OpenLibraryEditorHandlerEvent;

        /// <summary>
        /// Multcam Button 执行
        /// </summary>
        public void OnMultiCam()
        {   
            // The sorted list is passed so objects arrive in display order.
            OnMultiCam(SelectedDbObjectsSorted);    //这样从上到下，产生mts
        }

        /// <summary>
        /// Multcam Button 执行
        /// </summary>
        public void OnMultiCam(Object objdata)
        {
            IEditorModelManager cm = PublicInterface.Get<IEditorModelManager>();
            if (cm != null)
            {
                GBMess gb = new GBMess(DebugUser.Perf.Misc.OpenEditor, "OpenEditor from MultiCam", TAUManager.TauMessResult, "OpenEditor");
                GBMess.DisposeOnIdle(gb);

                string eventId = "MultiCam";

                // Asks for an editor model for the "MultiCam" event and initializes it once.
                IEditorModel model = cm.GetEditorModel(objdata, eventId, null);
                if (model != null && !model.IsInitialized)
                {
                    using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "Initialize Model (" + model.ToString() + ")"))
                    {
                        model.Initialize(default(MVCInfo));
                    }
                    // The new model is nested under this model's parent.
                    this.ParentModel.AddNestedModel(model);
                }
            }
        }

        /// <summary>
        /// Used for mediualibraryview Item display element display information update 
        /// </summary>
        /// <param name="itemList"></param>
        public void UpdateExpendItemInformation(BraverenObservableCollection<object> itemList, int favoriteCount)
        {
            // Passes the list and favorite count to the back end, which sets the expanded index
            // range.
            _backEnd.UpdateExpendInformation(itemList, favoriteCount);
        }

        /// <summary>
        /// Used for mediualibraryview Item display element display information update 
        /// </summary>
        public void ResetExpandItemInformation()
        {
            // Both indexes go back to 0.
            _backEnd.FirstExpendItemIndex = 0;
            _backEnd.LastExpendItemIndex = 0;
        }

        #endregion Public Interface

        #region Ribbon "edit" group support

        private void UpdateOfflineStatus()
        {
            foreach (IDbObject dbObject in SelectedDbObjects)
            {
                // Each selected record re-checks its offline status.
                dbObject.Record.UpdateOfflineStatus();
            }
        }

        #endregion Ribbon "edit" group support

        #region MediaBrowser Overrides

        private void OnSelectedItemsChanged(object sender, EventArgs e)
        {
            IList<IDbObject> selectedInfo = SelectedDbObjects;
            if (selectedInfo.Count == 0)
            {
                // An empty selection also clears the current item.
                _selectionModel.CurrentItem = DbRecord.InvalidId;
            }

            // The inspector gets the resolved objects.
            _inspectorModel.Assets = selectedInfo.Cast<object>().ToList();

            UpdateOfflineStatus();

            UpdateSceneStatus();

            // The selection is written into the current preset only when settings are used and not
            // being read.
            if (UseStoredSettings && !_readingOptions)
            {
                _presets.SaveCurrentSelectionToPreset(CurrentViewFilterPreset.Name, this);
                SaveOptions(LibraryOptionsBlock.Display);
            }

            if (BrowserSelectionChanged != null)
            {
                BrowserSelectionChanged(this, new BrowserSelectionChangedEventArgs(selectedInfo));
            }


            if (SelectionChangeEnded != null)
            {
                // SelectionChangeEnded is sent right after, with the selection resolved again.
                SelectionChangeEnded(this, new BrowserSelectionChangedEventArgs(SelectedDbObjects));
            }
        }

        private void OnDeleteProject(object sender, EventArgs e)
        {
            // Clears the selection only when someone listens for the end event.
            if (SelectionChangeEnded != null)
            {
                SelectionModel.ClearSelectedItems(true);
                SelectionChangeEnded(this, new BrowserSelectionChangedEventArgs(SelectedDbObjects));
            }
        }
        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string property = e.PropertyName;

            // Keeps the current preset's active item in step.
            if (property == "ActiveItem")
                _presets.CurrentPreset.ActiveItem = _selectionModel.ActiveItem;
        }


	    internal void OnBackEndPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // If CurrentView changes, we need to refresh the view
            if (args.PropertyName == "CurrentView")
            {
                // _isViewUpdateImmediate is true only during UpdateViewImmediate's back-end call,
                // which makes that sync synchronous.
                RefreshView(_isViewUpdateImmediate);
            }
            else
            {
                // Other back-end properties are forwarded through the dispatcher under the same
                // name.
                SendNotifyPropertyChanged(args.PropertyName);
            }
		}

		public void NotifyPropertyChanged(string info)
		{
			// Synchronous, on the calling thread.
			OnPropertyChanged(info);
		}

		private void SendNotifyPropertyChanged(string propName)
		{
			// PropertyChanged is a UI notification and has to be invoked on the main thread.
			if (_uiDispatcher != null)
			{
				// Always asynchronous; with no dispatcher the notification is dropped.
				_uiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string>(NotifyPropertyChanged), propName);
			}
		}

		private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ScenesViewMasterRecordId")
			{
				// A master change is announced as IsScenesViewActive.
				SendNotifyPropertyChanged("IsScenesViewActive");
			}
			UpdateSceneStatus();
			// Every filter change refreshes the view and saves both display and preset blocks.
			UpdateView(false);
            SaveOptions(LibraryOptionsBlock.Display | LibraryOptionsBlock.Presets);
		}

		void ResetView()
		{
			// Off the UI thread the clear is run synchronously at Send priority, so the list is
			// empty before any batch is added.
			if (_uiDispatcher != null && !_uiDispatcher.CheckAccess())
			{
				// GenericCollectionView.Reset should only run in main thread
				_uiDispatcher.Invoke(DispatcherPriority.Send, new Action(() =>
					{
						_uiViewDbRecordIds.Clear();
					})
				);
				return;
			}

			_uiViewDbRecordIds.Clear();
		}
		
		public void RefreshGroupKey()
		{
			// Each setter whose key is already Content flips GroupOrder instead, so the final
			// order depends on how many keys were already Content.
			AllMediaGroupKey = BrowserSortKey.Content;
			PhotosGroupKey = BrowserSortKey.Content;
			VideoGroupKey = BrowserSortKey.Content;
			AudioGroupKey = BrowserSortKey.Content;
			MissingMediaGroupKey = BrowserSortKey.Content;
			StudioMovieProjectsGroupKey = BrowserSortKey.Content;
			StudioDiscProjectsGroupKey = BrowserSortKey.Content;
			StudioProjectPackagesGroupKey = BrowserSortKey.Content;
		}

        #endregion  MediaBrowser Overrides

        #region Command Methods

        public void UpdateView(bool reset)
        {
            // Also needs a dispatcher.
            if (IsUpdateViewEnabled && UiDispatcher != null)
            {
                _backEnd.RefreshRecordView(reset);
            }
        }

        public bool UpdateViewImmediate(bool reset)
        {
            bool result = false;
            if (IsUpdateViewEnabled)
            {
                // The flag marks the back end's CurrentView notification as needing a synchronous
                // sync, and is cleared right after.
                _isViewUpdateImmediate = true;
                result = _backEnd.RefreshRecordViewImmediate(reset);
                _isViewUpdateImmediate = false;
            }
            return result;
        }

        public object GetPropertyForRecord(uint recordId, string propName)
        {
            // A pass-through to the back end.
            return _backEnd.GetPropertyForRecord(recordId, propName);
        }

        public void CommitRecord(uint recordId)
        {
            _backEnd.CommitRecord(recordId);
        }

        public IDbObject GetDbObject(uint recordId)
        {
            return _backEnd.GetDbObject(recordId);
        }

        public void RefreshCachedDbObject(uint recordId)
        {
            _backEnd.RefreshCachedDbObject(recordId);
        }

        public bool GetSubRecordClipInOut(DbSubRecord subRecord, out MTime clipIn, out MTime clipOut)
        {
            // The back end fills the sub record's in and out times.
            return _backEnd.GetSubRecordClipInOut(subRecord, out clipIn, out clipOut);
        }

        private void RefreshView(bool immediate)
        {
            // Paused updates are ignored.
            if (!IsUpdateViewEnabled)
            {
                return;
            }

            if (immediate)
            {
                // Cancels any pending delayed refresh, then syncs on the UI thread, invoking if
                // called off it.
                KillRefreshTimer();
                if (_uiDispatcher != null)
                {
                    if (_uiDispatcher.CheckAccess())
                    {
                        SyncListToDbViewLocked(immediate);
                    }
                    else
                        _uiDispatcher.Invoke(new Action<bool>(SyncListToDbViewLocked), immediate);
                }
                else
                    SyncListToDbViewLocked(immediate);
            }
            else
            {
                // Otherwise a one-shot 200 ms timer is armed, and requests arriving meanwhile are
                // merged into it.
                if (_refreshTimer == null)
                {
                    _refreshTimer = new Timer(OnRefreshTimerElapsed, null, 200, -1);
                }
            }
        }

        private void OnRefreshTimerElapsed(object state)
        {
            // Runs on a pool thread and syncs through the dispatcher with immediate set, so the
            // differential update runs right there.
            KillRefreshTimer();
            DispatchSync();
        }

        private void KillRefreshTimer()
        {
            if (_refreshTimer != null)
            {
                _refreshTimer.Dispose();
                _refreshTimer = null;
            }
        }

        private void DispatchSync()
        {
            // Make sure we do this on the ui thread
            if (_uiDispatcher != null)
            {
                // Without a dispatcher the sync is skipped.
                _uiDispatcher.Invoke(DispatcherPriority.Normal, new Action<bool>(SyncListToDbViewLocked), true);
            }
        }

        private void SyncListToDbViewLocked(bool immediate)
        {
            Dbg.Traceln("SyncListToDbViewLocked(): Refreshing view");
            // Holds the back end's view lock so CurrentView stays unchanged during the sync.
            lock (_backEnd.CurrentViewLock)
            {
                SyncListToDbView(immediate);
            }
        }

        //RichLibraryModel在切换文件夹时，全量刷新list。会短时间内产生大量事件。
        //插入。删除，修改
        void Deduplication(WrappedBraverenObservableCollection<uint> items)
        {
            // Keeps the first occurrence of each id and rebuilds the list in order.
            List<uint> tempItems = new List<uint>();
            foreach (uint val in items)
            {
                if (tempItems.Contains(val))
                    continue;

                tempItems.Add(val);
            }
            _uiViewDbRecordIds.Clear();
            _uiViewDbRecordIds.AddRange(tempItems);

        }
        private bool IsPurchaseMusicResetView(List<uint> srcList)
        {
            // Forces a reset when an all-items purchase-music view changes its item count.
            if (srcList != null && srcList.Count != _currentUiViewItemCount && IsPurchaseMusicAll())
            {
                return true;
            }
            return false;
        }

        public void SyncListToDbView(bool immediate)
        {
            // Unselect items that are not displayed
            List<int> toBeRemoved = new List<int>();
            // Collects the positions of selected ids no longer in CurrentView and removes them.
            int i = 0;
            foreach (uint recordId in _selectionModel.SelectedItems)
            {
                if (!_backEnd.CurrentView.Contains(recordId))
                {
                    toBeRemoved.Add(i);
                }
                i++;
            }

            _selectionModel.RemoveItemsAt(toBeRemoved);
            if (toBeRemoved.Count > 0)
            {
                // The end event fires only if something was removed.
                _selectionModel.TriggerSelectionChangeEnded();
            }

            // Retrieve, assign db objects
            var selectedInfo = SelectedDbObjects;
            _inspectorModel.Assets = selectedInfo.Cast<object>().ToList();

            // Make sure that we don't try applying an old view (too expensive to be interrupted)
            List<uint> srcList = new List<uint>(_backEnd.CurrentView);

            // The view is copied while the lock is held. Each pass takes a number from a static
            // counter, and queued batches for an older number are dropped.
            _currentSyncSequenceNum = _syncSequenceCounter++;
            
            // Resets when the back end asks, when the count moves by more than 1000, or on the
            // music rule. For example, 200 to 1500 items resets, while 200 to 900 does not.
            var resetView = _backEnd.NeedViewReset ||
                            System.Math.Abs(srcList.Count - _currentUiViewItemCount) > SmallUpdateThreshold || IsPurchaseMusicResetView(srcList);
            // Recorded now so the next pass compares against this count.
            _currentUiViewItemCount = srcList.Count;
            // A reset refills the list in batches.
            if (resetView)
            {
                // We need to clear the entire view, do a "reset"
                DispatchViewReset(srcList, _currentSyncSequenceNum);
            }
            else
            {
                // Immediate calls replace the list on this thread; others queue the update at
                // ApplicationIdle.
                if (immediate)
                {
                    DifferentialViewUpdate(_currentSyncSequenceNum, srcList);
                }
                else
                {
                    DispatchViewUpdates(srcList, _currentSyncSequenceNum);
                }

            }
        }

        private void SetTriggeredSelection()
        {
            // Check if we should select a new pattern
            if (_triggerSelectItemPattern != null)
            {
                // A pattern is tried once and cleared whether or not a record matches.
                uint recordId;
                if (PublicInterface.Get<IAssetDbQuery>().FindRecord(_triggerSelectItemPattern, out recordId))
                {
                  
                    _selectionModel.SetSelectedItem(recordId);
                    _selectionModel.SetCurrentItemActivate(recordId);
                    _selectionModel.TriggerSelectionChangeEnded();

                    _triggerSelectItemPattern = null;
                }

                _triggerSelectItemPattern = null;       // Don't try again
            }
            else if (_triggerSelectFirstItem)
            {
                _triggerSelectFirstItem = false;
                // Selects the first displayed item, if any.
                if (AssetRecordView.Count > 0)
                {
                    _selectionModel.SetSelectedItem(AssetRecordView[0]);
                    _selectionModel.SetCurrentItemActivate(AssetRecordView[0]);
                    _selectionModel.TriggerSelectionChangeEnded();
                }
            }
            else if (_triggerSelectItem != DbRecord.InvalidId)
            {
                // Selects the queued single id and then clears it.
                _selectionModel.SetSelectedItem(_triggerSelectItem);
                _selectionModel.SetCurrentItemActivate(_triggerSelectItem);
                _selectionModel.TriggerSelectionChangeEnded();
                _triggerSelectItem = DbRecord.InvalidId;
            }
        }

        /// <summary>
        /// Pushes the given records to the clipboard.
        /// </summary>
        public IClipboardObject PushToClipboard(IList<uint> recordIds)
        {
            // A pass-through to the back end.
            return _backEnd.PushToClipboard(recordIds);
        }

        #endregion

        #region Private Interface

        private static void SaveAllPendingOptions()
        {
			// Saves every pending model synchronously under the list's lock; each save removes its
			// model from the list.
			lock (_optionSavePendingModels)
			{
				while(_optionSavePendingModels.Count > 0)
				{
					Dbg.TracelnSettings(_optionSavePendingModels[0], "SaveAllPendingOptions(): library model has unsaved options");
					_optionSavePendingModels[0].DoSaveOptions();
				}
			}
        }

		/// <summary>
		/// Models with unsaved blocks; the list also serves as the lock for saving.
		/// </summary>
		private static List<MediaLibraryModel> _optionSavePendingModels = new List<MediaLibraryModel>();
		private static bool _isExitSaveThread = false;
        /// <summary>
        /// Set when a model first registers; cleared by the save thread.
        /// </summary>
        private static bool _doSaveOptions = false;
        /// <summary>
        /// False while DoSaveOptions runs.
        /// </summary>
        private static bool _isSaveFinished = true;
        private void DispatchViewReset(List<uint> srcList, uint requestSequenceNum)
        {
            // Without a dispatcher nothing is reset.
            if (_uiDispatcher == null)
            {
                return;
            }

            ResetView();

            // Batches of 50000: the first is added synchronously, the rest at ApplicationIdle. For
            // example, 120000 ids give 0-49999 now, then 50000-99999 and 100000-119999.
            for (int i = 0; i < srcList.Count; i += MaxUIViewItemCount)
            {
                int endIndex = Math.Min(i + MaxUIViewItemCount, srcList.Count) - 1;

                if (i == 0)
                {
                    _uiDispatcher.Invoke(DispatcherPriority.Send, new Action<uint, List<uint>, int, int>(ProcessViewUpdateBatch), requestSequenceNum, srcList, i, endIndex);
                }
                else
                {
                    _uiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action<uint, List<uint>, int, int>(ProcessViewUpdateBatch), requestSequenceNum, srcList, i, endIndex);
                }
            }

            // Queued after the batches at the same priority, so it runs after them and finishes
            // the sync.
            _uiDispatcher.BeginInvoke(
                DispatcherPriority.ApplicationIdle,
                new System.Action(() =>
                {
                    _backEnd.NeedViewReset = false;
                    SetTriggeredSelection();
                    SendNotifyPropertyChanged("AssetRecordView");
                    HandleDirtyActiveItem();
                }));
        }

        private void ProcessViewUpdateBatch(uint requestSequenceNum, List<uint> addedItems, int start, int end)
        {
            // A batch from an older sync is dropped.
            if (_currentSyncSequenceNum > requestSequenceNum)
            {
                return;
            }

            using (new GBMess(6u, 31u, "_uiViewDbRecordIds.AddRange"))
            {
                // end is inclusive, so end - start + 1 items are added.
                _uiViewDbRecordIds.AddRange(addedItems.GetRange(start, end - start + 1));
            }
        }

        private void DispatchViewUpdates(IList<uint> srcList, uint requestSequenceNum)
        {
            // Queued at ApplicationIdle; the sequence check drops it if a newer sync has started.
            UiDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action<uint, IList<uint>>(DifferentialViewUpdate), requestSequenceNum, srcList);
        }


        private void DifferentialViewUpdate(uint requestSequenceNum, IList<uint> srcList)
        {
            // Stale requests are dropped.
            if (_currentSyncSequenceNum > requestSequenceNum)
            {
                return;
            }

            // The list is then cleared and refilled with the new ids in one go.
            Deduplication(_uiViewDbRecordIds);
            _uiViewDbRecordIds.Clear();
            _uiViewDbRecordIds.AddRange(srcList);

            _backEnd.NeedViewReset = false;
            SetTriggeredSelection();
            SendNotifyPropertyChanged("AssetRecordView");
            HandleDirtyActiveItem();
        }

        /// <summary>
        /// If the active record is dirty, notifies "ActiveRecordDirty" so that dependents (e.g. duration) are refreshed.
        /// </summary>
        private void HandleDirtyActiveItem()
        {
            // Does nothing unless a rename touched the active item.
            if (_activeRecordDirty == false)
            {
                return;
            }
            // Announced through the dispatcher, then the flag is cleared.
            SendNotifyPropertyChanged("ActiveRecordDirty");
            _activeRecordDirty = false;                    
        }


        private void RaiseRecordChanged(AssetDbChangedEventArgs e)
        {
            // Runs on the UI thread when posted from OnRecordChanged.
            if (RecordChanged != null)
            {
                RecordChanged(this, e);
            }
        }

        private void RaiseItemToolsChanged()
        {
            // Raised by tool enable changes and the tool-state read.
            if (ItemToolsChanged != null)
            {
                ItemToolsChanged(this, new EventArgs());
            }
        }

        public void RaiseUpdateLeftPanelTab(IDbObject dbo)
        {
            // Does nothing without listeners.
            if (UpdateNavigationTab != null)
                UpdateNavigationTab(dbo);
        }
        public void RaiseMultiCamOpened()
        {
            // Does nothing without listeners.
            if (MultiCamSDKOpened != null)
            {
                MultiCamSDKOpened(this, new EventArgs());
            }
        }

        public void OnLibraryItemUnlocked(List<uint> changedIds)
        {
            // Does nothing without listeners.
            if (LibraryItemUnlocked != null)
            {
                LibraryItemUnlocked(changedIds);
            }
        }

        public void OnDragStarted(uint recordId)
        {
            // Does nothing without listeners.
            if (DragStarted != null)
            {
                DragStarted(this, new BrowserItemEventArgs(recordId));
            }
        }

        internal void OnRecordChanged(object sender, AssetDbChangedEventArgs e)
        {
            // A rename of the active item sets a flag that HandleDirtyActiveItem acts on after the
            // next sync.
            if (e.Action == AssetDbChangedAction.RecordRenamed && _selectionModel != null)
            {
                if (e.RecordIds.Contains(_selectionModel.ActiveItem))
                {
                    _activeRecordDirty = true;
                }
            }

            // Forward to interested parties
            if (RecordChanged != null && _uiDispatcher != null)
            {
                // Forwarded through the dispatcher only when someone listens.
                _uiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<AssetDbChangedEventArgs>(RaiseRecordChanged), e);
            }
        }

        //返回Change Caption MenuItem点击时候的执行函数
        public void ExecuteChangeCaption(uint recordId)
        {
            // Copied to a local so the check and the call use the same delegate.
            EventHandler<BrowserItemEventArgs> changeCaption = ChangeCaption;

            if (changeCaption != null)
            {
                changeCaption(this, new BrowserItemEventArgs(recordId));
            }
        }

        #endregion

		#region Application Services Access

		public IPixieHelper IsFeatureEnabled
		{
			// Looked up once and then cached.
			get { return _isFeatureEnabled ?? (_isFeatureEnabled = PublicInterface.Get<IPixieHelper>()); }
		}

		#endregion

        #region Multcam集成
        public void ApplyRatingToSelectedItems(int rating)
        {
            // One command covers all selected records and runs even when none are added.
            IAssetDbRecordSetRatingCmd cmd = CreateCommand<IAssetDbRecordSetRatingCmd>();
            cmd.Rating = rating;
            // Records are re-read through the asset database, and any that do not resolve are
            // skipped.
            foreach (IDbObject dbObj in SelectedDbObjects)
            {
                if (dbObj.Record != null)
                {
                    AddEditRecords(dbObj.Record, ref cmd);
                }

            }
            CommandSequence.Execute(cmd);
        }

        private void AddEditRecords(DbRecord record, ref IAssetDbRecordSetRatingCmd cmd)
        {
            DbSubRecord subRecord = record as DbSubRecord;
            uint recordId = record.Id;

            var  assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            // Looks the record up again by id.
            DbRecord targetRec = GetRecord(recordId, assetDbQuery);

            if (targetRec != null) {
                cmd.Records.Add(targetRec);
            }
        }

        private DbRecord GetRecord(uint recordId, IAssetDbQuery assetDbQuery)
        {
            // Returns null for an unknown id.
            IDbObject dbObj = assetDbQuery.GetDbObject(recordId);
            if (dbObj == null)
                return null;
            else
                return dbObj.Record;
        }

        public void ApplyCaptionToRecord(DbRecord record, String caption)
        {
            // A single command sets the caption on the given record.
            IAssetDbRecordSetTitleCmd cmd = CreateCommand<IAssetDbRecordSetTitleCmd>();
            cmd.Title = caption;
            cmd.Record = record;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// The tag String should always in English.
        /// </summary>
        public void AddTagsToSelectedItems(string systemTagClassId, IList<string> tags)
        {
            IList<IDbObject> dboList = SelectedDbObjects;

            // Nothing runs when the selection is empty.
            if (dboList == null || dboList.Count == 0)
                return;

            IAssetDbRecordAddTagsCmd cmd = CreateCommand<IAssetDbRecordAddTagsCmd>();
            cmd.Tags = tags;
            // A null system tag class comes from the overloads without one.
            cmd.SysTagClassId = systemTagClassId;
            foreach (IDbObject dbObj in dboList)
            {
                cmd.Records.Add(dbObj.Record);
            }

            CommandSequence.Execute(cmd);
        }

        public void AddTagsToSelectedItems(IList<string> tags)
        {
            // Uses no system tag class.
            AddTagsToSelectedItems(null, tags);
        }

        public void RemoveTagsFromItem(IList<string> tags, uint recordId)
        {
            // Uses no system tag class.
            RemoveTagsFromItem(null, tags, recordId);
        }

        public void RemoveTagsFromItem(string systemTagClassId, IList<string> tags, uint recordId)
        {
            IAssetDbRecordRemoveTagsCmd cmd = CreateCommand<IAssetDbRecordRemoveTagsCmd>();
            cmd.Tags = tags;
            cmd.SysTagClassId = systemTagClassId;

            IDbObject iDbObj = GetDbObject(recordId);
            // The command runs only if the id resolves.
            if (iDbObj != null)
            {
                cmd.Records.Add(iDbObj.Record);
                CommandSequence.Execute(cmd);
            } 
        }

        public void RemoveTagsFromSelectedItems(IList<string> tags)
        {
            // Uses no system tag class.
            RemoveTagsFromSelectedItems(null, tags);
        }

        public void RemoveTagsFromSelectedItems(string systemTagClassId, IList<string> tags)
        {
            IAssetDbRecordRemoveTagsCmd cmd = CreateCommand<IAssetDbRecordRemoveTagsCmd>();
            cmd.Tags = tags;
            cmd.SysTagClassId = systemTagClassId;

            // Runs even when nothing is selected.
            foreach (IDbObject iDbObj in SelectedDbObjects)
            {
                cmd.Records.Add(iDbObj.Record);
            }
            CommandSequence.Execute(cmd);
        }

        public void RemoveTagsFromItems(string systemTagClassId, IList<string> tags, IList<IDbObject> records)
        {
            IAssetDbRecordRemoveTagsCmd cmd = CreateCommand<IAssetDbRecordRemoveTagsCmd>();
            cmd.Tags = tags;
            cmd.SysTagClassId = systemTagClassId;
            
            // Every given object must carry a record.
            foreach (IDbObject iDbObj in records)
            {
                cmd.Records.Add(iDbObj.Record);
            }
            CommandSequence.Execute(cmd);
        }


        /// <summary>
        /// Related to column view correction
        /// </summary>
        public void RemoveAllCorrectionFromItem(IDbObject dbObject)
        {
            // Acts only on records whose file was replaced.
            if (dbObject != null && ((dbObject.Record.StatusFlags & DbRecordStatusFlags.FileIsReplaced) != 0))
            {
                IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
                if (docManager == null)
                {
                    return;
                }
                // The replacement is dropped first; the preview history is then reset for this
                // clip.
                docManager.RemoveReplacement(dbObject.Record.Guid);

                //Preview media should be removed in history
                ISettings setting = PublicInterface.Get<ISettings>();
                // Without a settings service the history is left untouched.
                if (setting == null)
                {
                    return;
                }

                Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo> previewClipSettingsDict = new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>();
                Collection<Guid> previewClipSettingsList = new Collection<Guid>();
                previewClipSettingsDict = setting.ReadObjectBin("MediaEditor", 
                        "PreviewClipHistoryD", 
                        new Dictionary<Guid, PreviewMediaPlayerModel.PreviewClipSettingsInfo>());
                previewClipSettingsList = setting.ReadObjectBin("MediaEditor", 
                        "PreviewClipHistoryL", 
                        new Collection<Guid>());
                PreviewMediaPlayerModel.PreviewClipSettingsInfo previewClipSettings =
                    new PreviewMediaPlayerModel.PreviewClipSettingsInfo();
                // The mark-in and mark-out cover the whole clip: 0 to positive infinity.
                MTime markIn = (MTime)0.0;
                MTime markOut = (MTime)double.PositiveInfinity;

                previewClipSettings.MarkIn = markIn;
                previewClipSettings.MarkOut = markOut;
                // An existing entry is overwritten but keeps its place in the order list.
                if (previewClipSettingsDict.ContainsKey(dbObject.Record.Guid))
            	{
                    previewClipSettingsDict[dbObject.Record.Guid] = previewClipSettings;
            	}
                else
            	{
                    previewClipSettingsDict.Add(dbObject.Record.Guid, previewClipSettings);
                    previewClipSettingsList.Add(dbObject.Record.Guid);
                    // The history keeps the newest 1000 entries, dropping the oldest first.
                    while (previewClipSettingsList.Count > 1000)
            	    {
                        previewClipSettingsDict.Remove(previewClipSettingsList[0]);
                        previewClipSettingsList.RemoveAt(0);
                    }
            	}
                // Both the map and its order list are written back.
                setting.WriteObjectBin("MediaEditor", 
                        "PreviewClipHistoryD", 
                        previewClipSettingsDict);
                setting.WriteObjectBin("MediaEditor", 
                        "PreviewClipHistoryL", 
                        previewClipSettingsList);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// If the item count changes by more than this, a full reset is used instead of a
        /// differential update.
        /// </summary>
        private const int SmallUpdateThreshold = 1000;
        /// <summary>
        /// Batch size for reset refills.
        /// </summary>
        private const int MaxUIViewItemCount = 50000;
        /// <summary>
        /// Mask tested against action flags to keep items on locked records.
        /// </summary>
        private const int AvailableForLockedRecord = 0xE040;

        private ShowAndHideType _filesDisplayKey;
        private bool _isMultiCamTrack;
        private bool _isMultiCamModel;
        private ItemActionCallback _OnMultiCamTrackRemove;
        private bool _activeRecordDirty;
        private IPixieHelper _isFeatureEnabled;
        /// <summary>
        /// Dirty option blocks waiting to be written for this instance.
        /// </summary>
        private LibraryOptionsBlock _optionSavePending;
        private MediaBrowserBackEnd _backEnd;
        private SelectionModel<uint> _selectionModel;
        private AssetInspectorModel _inspectorModel;
        private Dispatcher _uiDispatcher;
        private bool _isZooming;
        /// <summary>
        /// The list the UI binds to; only the sync path changes it.
        /// </summary>
        private WrappedBraverenObservableCollection<uint> _uiViewDbRecordIds;
        private uint _focusRecord;
        private bool _disableFocusRecord;
        private Timer _refreshTimer;
        /// <summary>
        /// Shared save thread.
        /// </summary>
        private static Thread _saveOptionsThread;
        private bool _useSettings;
        private ISettings _settings;
        /// <summary>
        /// True while ReadOptions runs; it blocks SaveOptions and preset saves.
        /// </summary>
        private bool _readingOptions;
        private ViewSettings _currentViewSettings;
        private BrowserColumnList _columns;
        private ItemDisplayOptions _itemDisplayOptions;
        private ThumbnailOptions _thumbnailOptions;
        private double _searchHistoryPopupHorizontalOffset;
        private ReadOnlyCollection<string> _searchHistoryReadOnly;
        /// <summary>
        /// Static cache over the static filter list.
        /// </summary>
        private static ReadOnlyCollection<CustomFilterDescription> _customFiltersReadOnly;
        /// <summary>
        /// Static and reassigned by each constructor.
        /// </summary>
        private static IAssetTypeRegistry _assetTypeRegistry;
        private bool _isViewUpdateImmediate;
        private bool _isActive;
        /// <summary>
        /// Sequence number of this instance's latest sync, used to drop stale batches.
        /// </summary>
        private uint _currentSyncSequenceNum;
        /// <summary>
        /// Item count at the last sync, used for the reset threshold.
        /// </summary>
        private int _currentUiViewItemCount;
        private string _settingsCategory;
        private uint _audioAssetType;
        private uint _videoAssetType;
        private uint _pictureAssetType;
        private AssetTypeSet _projectBundlesAssetTypes;
        private VariationRecordHandler _variationHandler;
        private bool _canShowScenes;
        private bool _triggerSelectFirstItem;
        private DbSubClipKeyPattern _triggerSelectItemPattern;
        /// <summary>
        /// Static counter, so sequence numbers rise across all instances.
        /// </summary>
        private static uint _syncSequenceCounter;
        /// <summary>
        /// Hash code of the last deactivated model.
        /// </summary>
        private static int _lastDeactivatedLibraryModelHashCode;

        /// <summary>
        /// Size per display style.
        /// </summary>
        private Dictionary<ItemDisplayStyle, double> _itemDisplaySize = new Dictionary<ItemDisplayStyle, double>();
        private Dictionary<string, BrowserColumnModelCreateDelegate> _availableColumns = new Dictionary<string, BrowserColumnModelCreateDelegate>();
        private List<BrowserSortKey> _availableColumnSortKeys = new List<BrowserSortKey>();
        private bool _isItemPlayEnabled = true;
        private ObservableCollection<string> _searchHistoryFilter = new ObservableCollection<string>();
        private List<string> _searchHistory = new List<string>();
        private List<ItemAction> _actions = new List<ItemAction>();
        private List<BrowserItemToolDescription> _toolDescriptions = new List<BrowserItemToolDescription>();
        /// <summary>
        /// Single record to select after the next sync; InvalidId means none.
        /// </summary>
        private uint _triggerSelectItem = DbRecord.InvalidId;
        private static List<ItemAction> _staticActions = new List<ItemAction>();
        private static List<CustomFilterDescription> _customFilters = new List<CustomFilterDescription>();

        #endregion
    }
}
