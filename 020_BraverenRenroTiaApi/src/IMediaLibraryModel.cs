using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Library Model interface exposed to other "users" of the library
    /// </summary>
    public interface IMediaLibraryModel : ICommandEnabledModel, IModel, INotifyPropertyChanged, ICommandSequenceHolder,
        IPublicInterface, IFeatureService
    {
		/// <summary>
		/// Get all valid asset types based on the current app context and their expected states.
		/// </summary>
		AssetTypeSet AllAssetTypes { get; }

        AssetTypeSet AllPreviewableAssetTypes { get; }
		AssetTypeSet AllMediaAssetTypes { get; }
		AssetTypeSet ProjectAssetTypes { get; }
		AssetTypeSet ProjectBundlesAssetTypes { get; }
		AssetTypeSet FileAssetTypes { get; }

        /// <summary>
        /// Record ids of the current view; AssetRecordViewDbObjects exposes the same view as
        /// database objects.
        /// </summary>
        WrappedBraverenObservableCollection<uint> AssetRecordView { get; }
        IEnumerable<IDbObject> AssetRecordViewDbObjects { get; }

        #region Event Handlers

        event EventHandler<BrowserItemExecuteEventArgs> BrowserItemExecute;
        event EventHandler<BrowserItemTappedEventArgs> BrowserItemTapped;
        event EventHandler<BrowserSelectionChangedEventArgs> BrowserSelectionChanged;
        /// <summary>
        /// Separate from BrowserSelectionChanged so listeners can wait for a selection gesture to
        /// finish before doing heavier work.
        /// </summary>
        event EventHandler<BrowserSelectionChangedEventArgs> SelectionChangeEnded;
        event EventHandler<AssetDbChangedEventArgs> RecordChanged;
        event EventHandler<BrowserItemEventArgs> PrePreviewItem;
        event EventHandler<BrowserItemEventArgs> EndPreviewItem;
        event EventHandler<BrowserItemEventArgs> ChangeCaption;
        event EventHandler ItemToolsChanged;
        event EventHandler UsedMediaChanged;
        event EventHandler<BrowserItemEventArgs> DragStarted;
        event EventHandler MultiCamSDKOpened;
        #endregion

        /// <summary>
        /// Notify that the drag process has started.
        /// </summary>
        void OnDragStarted(uint recordId);

        /// <summary>
        /// Returns whether the provided DB record is used in the user's project.
        /// </summary>
        bool IsMediaUsed(DbRecord record);

        /// <summary>
        /// Recomputes which records count as used from the given container; listeners learn of it
        /// through UsedMediaChanged.
        /// </summary>
        void RefreshUsedMedia(IMediaContainer usedMediaContainer);

        /// <summary>
        /// Get the current filter object.
        /// </summary>
        IAssetFilter CurrentViewFilter { get; }

        string CurMaskSelectProjectBin { get; set; }

        IAssetInspectorModel InspectorModel { get; }
        string SettingsCategory { get; set; }

        IViewFilterPresetInfo CurrentViewFilterPreset { get; }
        string CurrentViewFilterPresetLabel { get; }
        void SetCurrentViewFilterPreset(string label, string categoryIcon);
        void SetCurrentViewFilterPreset(string label, string categoryIcon, string category);

        /// <summary>
        /// GroupKey is the active grouping, and the keys that follow keep one grouping per browser
        /// area so switching areas restores its own choice.
        /// </summary>
        BrowserSortKey GroupKey { get; set; }

        BrowserSortKey ProjectsGroupKey { get; set; }// allow projects group by

        BrowserSortKey CollectionsGroupKey { get; set; }

        BrowserSortKey MediaGroupKey { get; set; }
        BrowserSortKey ProjectBinGroupKey { get; set; }
        BrowserSortKey AllMediaGroupKey { get; set; }
        BrowserSortKey PhotosGroupKey { get; set; }
        BrowserSortKey VideoGroupKey { get; set; }
        BrowserSortKey AudioGroupKey { get; set; }
        BrowserSortKey ContentGroupKey { get; set; }
        BrowserSortKey MissingMediaGroupKey { get; set; }
		BrowserSortKey StudioMovieProjectsGroupKey { get; set; }
		BrowserSortKey StudioDiscProjectsGroupKey { get; set; }
		BrowserSortKey StudioProjectPackagesGroupKey { get; set; }
		/// <summary>
		/// Applies to grouping, while SortOrder below applies to sorting within groups.
		/// </summary>
		ListSortDirection GroupOrder { get; set; }

        ItemDisplayStyle ItemDisplay { get; set; }
        ItemDisplayOptions ItemDisplayOptions { get; set; }
        ThumbnailOptions ThumbnailOptions { get; set; }
        Dictionary<uint, IList> PresetsMap { get; }
        /// <summary>
        /// Expected to stay between ItemDisplayMinSize and ItemDisplayMaxSize.
        /// </summary>
        double ItemDisplaySize { get; set; }
        double ItemDisplayMinSize { get; }
        double ItemDisplayMaxSize { get; }
        double TextItemDisplaySize { get; }

        // Binding to change thumbnail instead of icon
        bool IsZooming { get; set; }

        /// <summary>
        /// Name kept as declared; it holds the id of the record currently expanded in the browser.
        /// </summary>
        uint ExpendRecordId { get; set; }
        SelectionModel<uint> SelectionModel { get; }
        IList<uint> SelectedRecords { get; set; }
        IList<IDbObject> SelectedDbObjects { get; set; }
        IList<IDbObject> SelectedDbObjectsSorted { get; }
        /// <summary>
        /// SortKey is the active sort, and the per-area keys keep each browser area's own choice.
        /// </summary>
        BrowserSortKey SortKey { get; set; }
        BrowserSortKey MediaSortKey { get; set; }
        BrowserSortKey AllMediaSortKey { get; set; }
        BrowserSortKey ProjectsSortKey { get; set; }
        BrowserSortKey ProjectBinsSortKey { get; set; }
        BrowserSortKey CollectionsSortKey { get; set; }
        BrowserSortKey ContentSortKey { get; set; }
        ListSortDirection SortOrder { get; set; }
        BrowserSortKey PhotoSortKey { get; set; }
        BrowserSortKey VideoSortKey { get; set; }
        BrowserSortKey AudioSortKey { get; set; }
        BrowserSortKey MissingMediaSortKey { get; set; }
		BrowserSortKey StudioMovieProjectSortKey { get; set; }
		BrowserSortKey StudioDiscProjectSortKey { get; set; }
		BrowserSortKey StudioProjectPackageSortKey { get; set; }
		bool UseStoredSettings { get; set; }
        bool IsLibraryInitialized { get; }
        bool AreSelectedItemsUserOwned { get; }
        bool CanShowScenesFromSelection { get; }
        bool IsScenesViewActive { get; set; }
        bool IsItemPlayEnabled { get; set; }
        /// <summary>
        /// Playable, previewable and editable are asked per object because each depends on the
        /// asset type and state.
        /// </summary>
        bool IsItemPlayable(IDbObject dbObject);
        bool IsItemPreviewable(IDbObject dbObject);
        bool IsItemEditable(IDbObject dbObject, string hint = null);
        BrowserColumnList Columns { get; }

        /// <summary>
        /// NOTE. None of these "Hover" items are used. Very temporary for DemoPlayer.
        /// </summary>
        uint HoverRecord { get; set; }
        /// <summary>
        /// Write-only; it is a switch rather than state to be read back.
        /// </summary>
        bool DisableHoverRecord { set; }

        bool IsUpdateViewEnabled { get; set; }

        /// <summary>
        /// Set library model active/inactive.
        /// </summary>
        bool IsActive { get; set; }

        /// <summary>
        /// Marks this instance as the library feeding the multi-camera editor, which takes its
        /// track-removal callback through OnMultiCamTrackRemove.
        /// </summary>
        bool IsMultiCamModel { get; set; }

        ItemActionCallback OnMultiCamTrackRemove { get; set; }

        void OnMultiCam(object objdata);
        bool IsMultiCamTrack { get; set; }

        /// <summary>
        /// Report whether the active library model has changed. This will not update
        /// until after this model has been deactivated.
        /// </summary>
        bool HasActiveLibraryModelChanged { get; }

        /// <summary>
        /// Selects the specified item and unselects all others.
        /// </summary>
        void SingleSelect(uint recordId);

        /// <summary>
        /// Launch changing caption.
        /// </summary>
        void ExecuteChangeCaption(uint recordId);

        /// <summary>
        /// Notification from Library View that a PlayPreview is about to start, 
        /// and will block while waiting for the user to definitively see the material
        /// </summary>
        void NotifyPrePreviewItem();

        /// <summary>
        /// Notification from Library View that the PlayPreview is ended, 
        /// and does not require user attention anymore
        /// </summary>
        void NotifyEndPreviewItem();

        /// <summary>
        /// Column model types are registered by type parameter, so the library creates the
        /// instances itself.
        /// </summary>
        void RegisterBrowserColumnModel<T>() where T : IBrowserColumnModel;
        IList<BrowserSortKey> AvailableColumnSortKeys { get; }

        /// <summary>
        /// Registers an additional item action for this library model.
        /// </summary>
        ItemAction RegisterItemAction(AssetTypeSet assetTypes, object tag, string label, ItemActionCallback actionCallback,
            double position);

        ItemAction RegisterItemAction(AssetTypeSet assetTypes, object tag, string label, ItemActionCallback actionCallback,
            double position, ItemActionOptions options);

        ItemAction RegisterItemAction(AssetTypeSet assetTypes, object tag, string label, ItemActionCallback actionCallback,
            double position, ItemActionOptions options, ItemActionFlags flags);

        /// <summary>
        /// Dynamic actions create their items through a callback each time, rather than using a
        /// fixed label and callback.
        /// </summary>
        ItemAction RegisterDynamicItemAction(AssetTypeSet assetTypes, object tag, string label, CreateItemActionsCallback createActionsCallback,
            double position);

        ItemAction RegisterDynamicItemAction(AssetTypeSet assetTypes, object tag, string label, CreateItemActionsCallback createActionsCallback,
            double position, ItemActionOptions options);

        ItemAction RegisterDynamicItemAction(AssetTypeSet assetTypes, object tag, string label, CreateItemActionsCallback createActionsCallback,
            double position, ItemActionOptions options, ItemActionFlags flags);

        /// <summary>
        /// Separators are identified only by position, so UnregisterSeparatorAction needs that same
        /// value.
        /// </summary>
        void RegisterSeparatorAction(AssetTypeSet assetTypes, double position);
        void RegisterSeparatorAction(AssetTypeSet assetTypes, double position, ItemActionOptions options);


        /// <summary>
        /// Removes an item action from this library model.
        /// </summary>
        void UnregisterItemAction(ItemActionCallback callback);
        void RefreshGroupKey();

        /// <summary>
        /// Removes a dynamic item action from this library model.
        /// </summary>
        void UnregisterItemAction(CreateItemActionsCallback callback);

        /// <summary>
        /// Removes the separator action at the specified position.
        /// </summary>
        void UnregisterSeparatorAction(double position);

        /// <summary>
        /// Gets the item actions available on this library model for the specified item.
        /// </summary>
        ReadOnlyCollection<ItemAction> GetRegisteredActions(uint recordId);

        /// <summary>
        /// Gets all the item actions available on this library model
        /// for EVERY item record. Used to find actions that are good to
        /// show in the CW toolbar.
        /// </summary>
        ReadOnlyCollection<ItemAction> GetRegisteredUniversalActions();

        /// <summary>
        /// Executes the item action with the specified tag against the specified item.
        /// </summary>
        void ExecuteAction(uint recordId, object tag);

        /// <summary>
        /// Executes the BrowserItemExecute action on the specified item
        /// </summary>
        void TriggerBrowserItemExecute(uint recordId);

        /// <summary>
        /// Executes the BrowserItemTapped action on the specified item
        /// </summary>
        void TriggerBrowserItemTapped(uint recordId);

        /// <summary>
        /// Tools are created through the delegate; SetBrowserItemToolEnabled addresses them by
        /// index in BrowserItemToolDescriptions.
        /// </summary>
        void RegisterBrowserItemTool(CreateBrowserItemToolDelegate createDelegate, string viewOptionLabel, BrowserItemToolOptions options);

        ReadOnlyCollection<BrowserItemToolDescription> BrowserItemToolDescriptions { get; }
        void SetBrowserItemToolEnabled(int toolIndex, bool isEnabled);
        IList<IBrowserItemToolModel> CreateBrowserItemToolModels();

        void RegisterCustomFilter(CustomFilterDescription filter);
        ReadOnlyCollection<CustomFilterDescription> CustomFilters { get; }

        IDbObject GetDbObject(uint recordId);

        /// <summary>
        /// Get the clip in/out Timecode associated with this DbSubrecord into the output params 
        /// </summary>
        bool GetSubRecordClipInOut(DbSubRecord subRecord, out MTime clipIn, out MTime clipOut);

        /// <summary>
        /// Commit (immediately) the local changes of a DB record to the AssetRecord table.
        /// </summary>
        /// <param name="recordId">The ID of the record to be updated to the AssetRecord table.</param>
        void CommitRecord(uint recordId);
        
        /// <summary>
        /// Rate by setting "Rating" for interactively selected DB records.
        /// </summary>
        /// <param name="rating">Rating value to set to the interactively selected DB records.</param>
        void ApplyRatingToSelectedItems(int rating);

        /// <summary>
        /// Set or create a tag to the interactively selected DB records.
        /// </summary>
        /// <remarks>None tag had been set before both OK and Cancel operation. </remarks>
        /// <param name="tags">Tags to be set to the interactively selected DB records.</param>
        void AddTagsToSelectedItems(IList<string> tags);

        /// <summary>
        /// Set or create system tag for interactively selected DB records.
        /// </summary>
        /// <remarks>
        /// 1. Call AddSelectedItemsTags(tags) is same is call AddSelectedItemTags(null, tags).
        /// 2. Call AddSelectedItemTags("tag/Genre",tags) to add tags as content of tag class "Genre". If tags including value created/set in the dialog, or it just content normal tag value by paring with "None".
        /// </remarks>
        /// <param name="systemTagClassId">Tag class name or ObjectID of tag class.</param>
        /// <param name="tags">Tags to be added into the interactively selected DB records.</param>
        void AddTagsToSelectedItems(string systemTagClassId, IList<string> tags);

        /// <summary>
        /// Delete tags from the interactively selected DB records.
        /// </summary>
        void RemoveTagsFromSelectedItems(IList<string> tags);

        /// <summary>
        /// Delete tag class from the interactively selected DB records.
        /// </summary>
        void RemoveTagsFromSelectedItems(string systemTagClassId, IList<string> tags);

        /// <summary>
        /// Delete system tags from records.
        /// </summary>
        /// <remarks>
        /// Checking all "matching" DB records!!! If tags is null or empty, then all tags in the systemTagClassId would be removed.
        /// </remarks>
        /// <param name="systemTagClassId"></param>
        /// <param name="tags"></param>
        /// <param name="records"></param>
        void RemoveTagsFromItems(string systemTagClassId, IList<string> tags, IList<IDbObject> records);

        /// <summary>
        /// Delete tags from the dedicated DB record.
        /// </summary>
        void RemoveTagsFromItem(IList<string> tags, uint recordId);

        /// <summary>
        /// Delete tag class from the dedicated DB record.
        /// </summary>
        void RemoveTagsFromItem(string systemTagClassId, IList<string> tags, uint recordId);

        void SaveOptions(LibraryOptionsBlock optionsBlock);
        /// <summary>
        /// Switches to the close view preset
        /// </summary>
        /// <param name="presetName"></param>
        void SwitchViewFilterPreset(string presetName);
        /// <summary>
        /// true moves to the next preset and false to the previous one.
        /// </summary>
        void SwitchViewFilterPreset(bool bForward);

        /// <summary>
        /// Add a new preset
        /// </summary>
        /// <param name="presetName"></param>
        void AddViewFilterPreset(string presetName);

        /// <summary>
        /// Delete a specifed preset
        /// </summary>
        /// <param name="presetName"></param>
        void DeleteViewFilterPreset(string presetName);

        string FindPresetByLabel(string presetLabel);

        /// <summary>
        /// Refreshes the database view at once instead of waiting, and reports whether it did.
        /// </summary>
        bool UpdateDbViewImmediate();

        void ApplyCaptionToRecord(DbRecord record, string caption);

        /// <summary>
        /// Raises LibraryItemUnlocked with the ids that changed.
        /// </summary>
        void OnLibraryItemUnlocked(List<uint> changedIds);
        event Action<List<uint>> LibraryItemUnlocked;

        void RefreshCachedDbObject(uint recordId);

        bool IsPurchaseMusicHttpWebConnection(uint recordId);
        bool IsPurchaseMusicAll();

        BrowserType GetCurrentBrowserType();

        /// <summary>
        /// Name kept as declared; favoriteCount is the number of favourite entries in the expanded
        /// item list.
        /// </summary>
        void UpdateExpendItemInformation(BraverenObservableCollection<object> itemList, int favoriteCount);
        /// <summary>
        /// Sets the content grouping without applying GroupOrder.
        /// </summary>
        void SetContentGroupKeyIgnoreGroupOrder(BrowserSortKey groupkey);

        bool TryExecute3DTitleItem(BrowserItemExecuteEventArgs e);
        void Create3DTitle(string value, string fileName, double duration, object param);
        List<uint> CurrentView { get; }

        bool DisplayProject { get; set; }

        /// Re-use code for Files drilldown view
        ShowAndHideType FilesDisplayKey { get; set; }

        event OpenLibraryEditorHandler OpenLibraryEditorHandlerEvent;
        bool TryOpenLibraryEditor(IList<IDbObject> dbObjects);

        //Media Import
        bool DoMediaImport(string targetFolder, string sysTag, List<string> files, bool isNeedImportPostMetaData = true);
        /// <summary>
        /// Takes a WPF data object, as from a drop or the clipboard, and imports into the library
        /// now shown.
        /// </summary>
        void DoMediaImportToCurLibrary(System.Windows.IDataObject data);

        /// <summary>
        /// 根据Id获得color correction
        /// 得到Item的Element数，判断数量,决定删除或增加新的Element
        /// </summary>
        void RemoveAllCorrectionFromItem(IDbObject dbObject);
    }
	
}
