/*
 * Runs a compact media-library view in WPF. It places the library, collections and project-bin
 * controls into a filter pane and keeps a tagging button in step as the editor is activated and
 * deactivated. It also marks a fixed set of default effects and sound files as favourites in the
 * asset database. A user-started refresh saves the effect records, resets and reloads the
 * watchers, and then copies user metadata from the saved records onto the reloaded ones.
 * OnRefreshToggleClicked sets _isRefresh and stores the records. When the watcher service later
 * raises EffectsRefreshed, OnWatcherRefreshActivity finishes the copy on the UI dispatcher and
 * re-enables the refresh button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Controls;
using Braveren.AppFramework.WPF.Controls.FloatingWindow;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal partial class CompactLibraryControl : RichLibraryControl
    {
        /// <summary>
        /// Holds the current editor's ToString() text, taken once in the constructor; it stays null
        /// when no editor is current at that moment.
        /// </summary>
        private string currentModel;

        /// <summary>
        /// Holds the tagging button state saved at deactivation and restored at the next
        /// activation; until the first deactivation it is 0.
        /// </summary>
        private int _stateOnDeactivation;

        /// <summary>
        /// Makes activation and deactivation alternate. Activation sets it and deactivation clears
        /// it, so a repeated call of either one does nothing.
        /// </summary>
        private bool _isLoaded;

        #region Effects

        /// <summary>
        /// Stays null when no IAssetWatcherService is registered; it is set only in the
        /// constructor, right after the activity handler is attached.
        /// </summary>
        private IAssetWatcherService _watcherService;
        private IDesktop _desktop;
        /// <summary>
        /// Holds a copy of the effect records, taken by StoreEffectRecords before a reset.
        /// SearchPreEffect returns indices into this list and UpdataEffectRecords reads the old
        /// metadata from it.
        /// </summary>
        private List<IDbObject> _effectRecodes;
        /// <summary>
        /// Set when the user starts a refresh. The EffectsRefreshed handler copies metadata only
        /// while it is set and the initial update is complete, then clears it. An exception during
        /// the refresh also clears it.
        /// </summary>
        private bool _isRefresh;

        /// <summary>
        /// Lower-case file names of the default sound effects. They are compared with lower-cased
        /// file names found on disk and with DbFileRecord file names.
        /// </summary>
        private List<string> soundEffectsList = new List<string>();
        /// <summary>
        /// Default effect identities, each made of three GUID strings and a sub-id, filled by
        /// AddEffectToList.
        /// </summary>
        private List<EffectStruct> effectList = new List<EffectStruct>();

        #endregion

        public CompactLibraryControl()
        {
            InitializeComponent();

            #region Effects

            // Fills effectList and soundEffectsList. This must come before the default-effect
            // marking further down, which reads both lists.
            AddEffectToList();

            #endregion

            InitCommands();

            {
                var desktop = PublicInterface.Get<IDesktop>();
                if (desktop.CurrentEditor != null)
                {
                    currentModel = desktop.CurrentEditor.ToString();
                }
            }

            SetNavPanelAndTabs(filterPane, compactLibraryPresetTabs);

            GotoLastNewItemButton = gotoNewItemButton;

            {
                var assetWatcherService = PublicInterface.Get<IAssetWatcherService>();
                _desktop = PublicInterface.Get<IDesktop>();
                if (assetWatcherService != null)
                {
                    assetWatcherService.WatcherActivity += OnWatcherRefreshActivity;
                    _watcherService = assetWatcherService;
                    if (refreshToggleButton != null)
                    {
                        // The pattern match yields false when no watcher named "EffectWatcher"
                        // exists, so the button is enabled only when that watcher exists and has
                        // finished its initial update.
                        refreshToggleButton.IsEnabled =
                            _watcherService.GetWatcherByName("EffectWatcher") is IEffectWatcher effectWatcher &&
                            effectWatcher.IsInitialUpdateCompleted;
                        // Marks the defaults here only when the desktop asks for it and the effect
                        // watcher is ready, then clears the desktop flag so the work is not
                        // repeated. Otherwise the activity handler does it once EffectsRefreshed
                        // arrives.
                        if (_desktop != null && _desktop.IsNeedToAddDefaultEffects && refreshToggleButton.IsEnabled)
                        {
                            RefreshEffectsRecordView();
                            RefreshSoundEffectsRecordView();

                            _desktop.IsNeedToAddDefaultEffects = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fallback detach for when ReleaseWatcher was never called. While the handler stays
        /// attached, the service's event keeps a reference to this control.
        /// </summary>
        ~CompactLibraryControl()
        {
            if (_watcherService != null)
            {
                _watcherService.WatcherActivity -= OnWatcherRefreshActivity;
            }
        }

        /// <summary>
        /// Detaching a delegate that is not attached does nothing, so calling this more than once,
        /// or before the finalizer runs, is harmless.
        /// </summary>
        internal override void ReleaseWatcher()
        {
            if (_watcherService != null)
            {
                _watcherService.WatcherActivity -= OnWatcherRefreshActivity;
            }
        }

        public override void ExpandCategory(NavigationModel.GroupCategory category)
        {
            filterPane.NavigationModel.SetIsExpanded(category, true);
        }

        /// <summary>
        /// Assigning Child replaces whatever control the border held before.
        /// </summary>
        public override void AddEmbeddedLibraryControl(UIElement libraryControl)
        {
            mediaLibraryBorder.Child = libraryControl;
        }

        public override void AddEmbeddedTagControl(UIElement tagControl)
        {
            // Just leave the tag control inside the floating window in compact mode
        }

        public override void AddEmbeddedCollectionsControl(UIElement collectionsControl, UIElement addCollectionControl)
        {
            // navigation panel provides a UserControl with the content, and a CaptionHeaderControl for the group
            filterPane.CollectionsControl = collectionsControl;
            filterPane.CollectionsHeaderControl = addCollectionControl;
        }

        public override void AddEmbeddedProjectBinsControl(UIElement projectbinsControl, UIElement addprojectBinControl)
        {
            // navigation panel provides a UserControl with the content, and a CaptionHeaderControl for the group
            filterPane.ProjectBinsControl = projectbinsControl;
            filterPane.ProjectBinsHeaderControl = addprojectBinControl;
        }

        public override void AddEmbeddedInspectorControl(UIElement inspectorControl)
        {
        }

        /// <summary>
        /// Does nothing without a LibModel or when the control is already loaded, so repeated
        /// activations do not overwrite the tagging button state. The first activation after a
        /// deactivation restores the saved state and hands DataContext to the filter pane.
        /// </summary>
        protected override void OnEditorModelActivated()
        {
            base.OnEditorModelActivated();
            if (LibModel == null)
            {
                return;
            }

            if (_isLoaded)
            {
                return; // avoid needless taggingButton.State change
            }

            _isLoaded = true;
            InitVisibleParts();

            // On the very first activation this restores 0, the field's default value.
            taggingButton.State = _stateOnDeactivation;

            filterPane.DataContext = DataContext;
        }

        /// <summary>
        /// Undoes activation: it hides the info player, saves the tagging button state, and forces
        /// the button to Minimized while inactive. The saved value comes back at the next
        /// activation.
        /// </summary>
        protected override void OnEditorModelDeactivated()
        {
            base.OnEditorModelDeactivated();
            if (LibModel == null)
            {
                return;
            }

            if (!_isLoaded)
            {
                return;
            }

            _isLoaded = false;

            InfoPlayerWindow.HideWindow();

            _stateOnDeactivation = taggingButton.State;
            taggingButton.State = (int)TaggingButtonState.Minimized;
        }

        /// <summary>
        /// True resets the pane's pinned UI; false writes the current pin state to settings.
        /// </summary>
        public void RefreshPinned(bool isActive)
        {
            if (isActive)
            {
                filterPane.ResetIsPinnedUI();
            }
            else
            {
                filterPane.WritePinToSettings();
            }
        }

        #region Events

        private void OnLoaded(object sender, RoutedEventArgs args)
        {
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Visible Parts Related

        /// <summary>
        /// VisibleParts is a bit set. A zero ZoomSlider bit hides the slider; otherwise the slider
        /// is shown and enabled for every display style except List. The tagging indicator is
        /// refreshed afterwards in both cases.
        /// </summary>
        protected override void InitVisibleParts()
        {
            if (((int)VisibleParts & (int)MediaLibraryStatePanes.ZoomSlider) == 0)
            {
                HideZoomSlider();
            }
            else
            {
                bool enabled = LibModel.ItemDisplay != ItemDisplayStyle.List;
                ShowZoomSlider(enabled);
            }

            SetTaggingButtonState();
        }

        public void ShowZoomSlider(bool isEnabled)
        {
            iconZoomSlider.Visibility = Visibility.Visible;
            iconZoomSlider.IsEnabled = isEnabled;
        }

        public void HideZoomSlider()
        {
            iconZoomSlider.Visibility = Visibility.Collapsed;
        }

        private void OnQuickImportClicked(object sender, RoutedEventArgs e)
        {
            View.LaunchQuickImport();
        }

        protected override void SetTaggingButtonState()
        {
            // The filter counts as tag-filtered only when a "tags:" pattern exists and that
            // pattern is enabled.
            bool hasTags = LibModel.CurrentViewFilter.HasNamedPatterns(@"tags:") &&
                LibModel.CurrentViewFilter.GetNamedPatternEnabled(@"tags:");

            taggingButton.Tag = hasTags ? "Active" : "";
        }

        protected override void SetRatingButtonState()
        {
            // A rating of 0 means no rating filter; any other value tags the button "Active".
            ratingButton.Tag = LibModel.CurrentViewFilter.Rating != 0 ? "Active" : "";
        }

        protected override void ActivateSearchBox()
        {
            // Asking for the First direction moves keyboard focus to the first focusable element
            // inside the search box.
            searchBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        #endregion

        #region TaggingPanel
        public override bool IsTaggingPanelVisible
        {
            // True only in the Maximized state; any other value counts as hidden.
            get { return taggingButton.State == (int)TaggingButtonState.Maximized; }
        }

        /// <summary>
        /// Sets the given state and then toggles it, so the result is the opposite of stat. Passing
        /// Minimized leaves the panel Maximized, and passing Maximized leaves it Minimized.
        /// </summary>
        protected override void OnClickTaggingButton(int stat)
        {
            taggingButton.State = stat;
            ToggleTaggingPanel();
        }

        public override void ToggleTaggingPanel()
        {
            // Any state other than Maximized, including values outside the two named ones, becomes
            // Maximized.
            taggingButton.State = taggingButton.State == (int)TaggingButtonState.Maximized
                ? (int) TaggingButtonState.Minimized
                : (int) TaggingButtonState.Maximized;
        }

        /// <summary>
        /// Makes sure the panel is maximized, then finds the floating window named "TagEditor" and
        /// asks its content to start a new tag. It returns quietly when the resource is missing or
        /// is not a FloatingWindowItemCollection.
        /// </summary>
        public override void FocusTaggingPanel()
        {
            // Maximize the tagging panel
            if (taggingButton.State == (int)TaggingButtonState.Minimized)
            {
                ToggleTaggingPanel();
            }

            //Trigger the AddNewTag in the Tagging UserControl
            if (!(FindResource(@"LibraryFloatingWindows") is FloatingWindowItemCollection items))
            {
                return;
            }

            // First throws InvalidOperationException when the collection has no item named
            // "TagEditor".
            FloatingWindowItem floatingWindowItem = items.First(t => t.Name == "TagEditor");

            // AddNewTag is called only when the panel's element implements IAddNewTag.
            if (floatingWindowItem.PanelView.UIElement is IAddNewTag control)
            {
                control.AddNewTag();
            }
        }

        #endregion

        #region Effects

        private void RefreshSoundEffectsRecordView()
        {
            // Does nothing when no folder watcher named "soundeffectfolders" exists; otherwise
            // each watched folder is scanned through FilesInDirectory.
            if (_watcherService.GetWatcherByName("soundeffectfolders") is IFolderWatcher watcher)
            {
                foreach (WatchFolder item in watcher.Folders)
                {
                    DirectoryInfo di = new DirectoryInfo(item.Path);
                    FilesInDirectory(di.FullName);
                }
            }
        }

        /// <summary>
        /// The directories list holds only the starting folder, so the outer loop runs once. The
        /// scan looks only at files inside the folder's immediate subdirectories; files directly in
        /// the folder and in deeper levels are not examined. Each matching file's sound record is
        /// marked favourite and saved.
        /// </summary>
        private void FilesInDirectory(string fullName)
        {
            List<DirectoryInfo> directories = new List<DirectoryInfo>();
            IFolderWatcher watcher = _watcherService.GetWatcherByName("soundeffectfolders") as IFolderWatcher;
            IAssetDb pinAssetDb = PublicInterface.Get<IAssetDb>();

            DirectoryInfo paths = new DirectoryInfo(fullName);
            directories.Add(paths);
            // 遍历文件夹
            foreach (DirectoryInfo currentDirectory in directories)
            {
                try
                {
                    FileSystemInfo[] directoryInfo = currentDirectory.GetFileSystemInfos();
                    foreach (FileSystemInfo item in directoryInfo)
                    {
                        // 文件夹
                        if (item is DirectoryInfo subDirectory)
                        {
                            DirectoryInfo dir = item as DirectoryInfo;
                            // "*.*" returns every file in the subdirectory; the name check happens
                            // below.
                            FileInfo[] files = dir.GetFiles("*.*");
                            foreach (FileInfo file in files)
                            {
                                for (int i = 0; i < soundEffectsList.Count; i++)
                                {
                                    // Lower-casing makes the match case-insensitive: "Splash.WAV"
                                    // becomes "splash.wav" and matches the list entry.
                                    if (file.Name.ToLower().Equals(soundEffectsList[i]))
                                    {
                                        IDbObject currentItem = watcher.GetSoundRecord(file.FullName);
                                        if (currentItem != null && currentItem.Record != null)
                                        {
                                            // The refresh flag is raised before the record is
                                            // saved. The record is written back only when the
                                            // watcher returned a record object.
                                            JalreVia.IsNeedRefresh = true;
                                            currentItem.Record.IsFavorites = true;
                                            pinAssetDb.UpdateRecord(currentItem.Record);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException) { }
                catch (DirectoryNotFoundException)
                {
                    // A missing folder ends the scan. Access and IO errors are swallowed, and
                    // because the list holds a single directory, they end the scan too.
                    return;
                }
                catch (IOException) { }
            }
        }

        /// <summary>
        /// Searches for the default effects after 'Reset in Preferences'
        /// </summary>
        private void RefreshEffectsRecordView()
        {
            IAssetDb pinAssetDb = PublicInterface.Get<IAssetDb>();
            List<IDbObject> dbEffect = null;
            IEffectWatcher watcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            // GetDbFxRecords may return null, which is treated as an empty list, so nothing is
            // marked.
            IEnumerable<IDbObject> IdbObjects = watcher.GetDbFxRecords();
            if (IdbObjects != null)
            {
                dbEffect = new List<IDbObject>(IdbObjects);
            }
            else
            {
                dbEffect = new List<IDbObject>();
            }
            // Every record that IsDefaultEffects accepts is flagged favourite and saved through
            // the asset database, and JalreVia.IsNeedRefresh is set.
            for (int i = 0; i < dbEffect.Count; i++)
            {
                IDbObject currentItem = dbEffect[i];
                if (IsDefaultEffects(currentItem))
                {
                    JalreVia.IsNeedRefresh = true;
                    currentItem.Record.IsFavorites = true;
                    pinAssetDb.UpdateRecord(currentItem.Record);
                }
            }
        }

        /// <summary>
        /// Copies the current effect records into a new list, so _effectRecodes keeps the order and
        /// objects from before the reset. It returns without changing the list when there is no
        /// watcher service.
        /// </summary>
        private void StoreEffectRecords()
        {
            if (_watcherService == null) return;

            IEffectWatcher watcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            IEnumerable<IDbObject> fxRecords = watcher.GetDbFxRecords();
            if (fxRecords != null)
            {
                _effectRecodes = new List<IDbObject>(fxRecords);
            }
            else
            {
                _effectRecodes = new List<IDbObject>();
            }
        }

        /// <summary>
        /// Decides whether a record is one of the built-in defaults. A null object, or a record of
        /// any other type, gives false.
        /// </summary>
        private bool IsDefaultEffects(IDbObject dbObject)
        {
            if (dbObject != null)
            {
                if (dbObject.Record is DbFxRecord)
                {
                    DbFxRecord fxRecord = dbObject.Record as DbFxRecord;
                    for (int i = 0; i < effectList.Count; i++)
                    {
                        // Guid.CompareTo returns 0 only for equal values; the stored strings are
                        // parsed anew on each comparison.
                        if (fxRecord.EffectGuid.CompareTo(new Guid(effectList[i].EffectGuid)) == 0)
                        {
                            if (fxRecord.EngineGuid.CompareTo(new Guid(effectList[i].EngineGuid)) == 0)
                            {
                                if (fxRecord.UIGuid.CompareTo(new Guid(effectList[i].UiGuid)) == 0)
                                {
                                    // A DbFxRecord matches only entries with sub-id 0. The wind
                                    // howl entry (sub-id 1) therefore never matches a DbFxRecord
                                    // with its GUIDs, only one of its sub records.
                                    if (effectList[i].SubIdPath == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (dbObject.Record is DbSubRecord)
                {
                    // For sub records, the GUIDs of the parent DbFxRecord are compared. The first
                    // entry whose three GUIDs match decides the result.
                    DbSubRecord subRecord = dbObject.Record as DbSubRecord;
                    for (int i = 0; i < effectList.Count; i++)
                    {
                        if (subRecord.SuperRecord is DbFxRecord record)
                        {
                            _ = record.EffectGuid;
                            _ = record.EngineGuid;
                            _ = record.UIGuid;
                            if (record.EffectGuid.CompareTo(new Guid(effectList[i].EffectGuid)) == 0)
                            {
                                if (record.EngineGuid.CompareTo(new Guid(effectList[i].EngineGuid)) == 0)
                                {
                                    if (record.UIGuid.CompareTo(new Guid(effectList[i].UiGuid)) == 0)
                                    {
                                        // With a non-empty path, the result is whether its first
                                        // element equals the entry's sub-id: a wind-howl sub
                                        // record with path [1] gives true, [2] gives false. An
                                        // empty path counts as a match.
                                        if (subRecord.SubIdPath.Length > 0)
                                        {
                                            return subRecord.SubIdPath[0] == effectList[i].SubIdPath;
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (dbObject.Record is DbFileRecord fileRecord)
                {
                    // The file name is compared with Equals, so this check is case-sensitive,
                    // unlike the lower-cased comparison in FilesInDirectory.
                    for (int i = 0; i < soundEffectsList.Count; i++)
                    {
                        if (fileRecord.FileName.Equals(soundEffectsList[i]))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the index in _effectRecodes of the old record matching a reloaded one, or -1.
        /// Find yields null when nothing matches, and IndexOf(null) then gives -1 unless the list
        /// itself holds a null entry. It also returns -1 when the saved list is null, or when a
        /// non-null parent is not a DbFxRecord.
        /// </summary>
        private int SearchPreEffect(IDbObject nowEffect, IDbObject parentEffect)
        {
            int index = -1;
            if (_effectRecodes != null)
            {
                // With a parent, the old parent is located by its effect, engine and UI GUIDs. A
                // sub record's index is then offset by the first element of its SubIdPath.
                if (parentEffect != null)
                {
                    if (parentEffect.Record is DbFxRecord parentFx)
                    {
                        IDbObject target = _effectRecodes.Find(delegate (IDbObject x)
                        {
                            if (x != null && x.Record is DbFxRecord record)
                            {
                                return record.EffectGuid == parentFx.EffectGuid
                                    && record.EngineGuid == parentFx.EngineGuid
                                    && record.UIGuid == parentFx.UIGuid;
                            }
                            return false;
                        });

                        index = _effectRecodes.IndexOf(target);

                        // The offset assumes the saved list places a parent's sub records directly
                        // after it, in SubIdPath order.
                        if (index >= 0)
                        {
                            if (nowEffect.Record is DbSubRecord subRecord)
                            {
                                // An empty SubIdPath keeps the parent's index.
                                if (subRecord.SubIdPath.Length > 0 && index + subRecord.SubIdPath[0] < _effectRecodes.Count)
                                {
                                    // Example: parent at 4, SubIdPath[0] = 2 and 12 saved records
                                    // gives 6. With SubIdPath[0] = 9, 13 is not below 12, so the
                                    // index stays 4.
                                    index = index + subRecord.SubIdPath[0];
                                }
                            }
                        }
                    }
                }
                // don't have parent effect ?
                // maybe default effects, splash/planeflyby/sea waves/wind howl
                else if (nowEffect != null)
                {
                    // Without a parent, only a DbFxRecord can be matched, by its own GUIDs; a sub
                    // record with no parent yields -1.
                    if (nowEffect.Record is DbFxRecord tmpFx)
                    {
                        //查找 是否为预设 fx
                        IDbObject target = _effectRecodes.Find(delegate (IDbObject x)
                        {
                            if (x != null && x.Record is DbFxRecord record)
                            {
                                return record.EffectGuid == tmpFx.EffectGuid
                                    && record.EngineGuid == tmpFx.EngineGuid
                                    && record.UIGuid == tmpFx.UIGuid;
                            }
                            return false;
                        });

                        index = _effectRecodes.IndexOf(target);
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Copies user-visible metadata from the old record onto the new one, then saves it through
        /// the effect watcher. It returns without changes if either object or record is null, or if
        /// there is no watcher service.
        /// </summary>
        private void UpdateDbRecode(IDbObject nowRecode, IDbObject preRecode)
        {
            if (_watcherService == null
                || nowRecode == null
                || preRecode == null
                || nowRecode.Record == null
                || preRecode.Record == null) { return; }

            IEffectWatcher watcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

            nowRecode.Record.StatusFlags = preRecode.Record.StatusFlags;
            nowRecode.Record.DisplayName = preRecode.Record.DisplayName;
            nowRecode.Record.DisplayGroupName = preRecode.Record.DisplayGroupName;
            nowRecode.Record.ModificationTime = preRecode.Record.ModificationTime;
            nowRecode.Record.CreationTime = preRecode.Record.CreationTime;
            nowRecode.Record.IsFavorites = preRecode.Record.IsFavorites;
            nowRecode.Record.Rating = preRecode.Record.Rating;
            // Tags and collection system tags are appended, not replaced, so entries already on
            // the new record remain and the same tag can appear twice.
            foreach (string tagItem in preRecode.Record.TagList)
            {
                nowRecode.Record.TagList.Add(tagItem);
            }
            foreach (string systemtag in preRecode.Record.GetSystemTags(SystemTagsClass.Collection))
            {
                nowRecode.Record.GetSystemTagList(SystemTagsClass.Collection).Add(systemtag);
            }
            watcher.UpdateDbFxRecord(nowRecode.Record);
        }

        /// <summary>
        /// Walks the reloaded records in order. Each DbFxRecord becomes the current parent and is
        /// matched to its old counterpart by GUIDs; the sub records that follow are matched through
        /// that parent plus their SubIdPath offset.
        /// </summary>
        private void UpdataEffectRecords()
        {
            if (_watcherService == null) return;

            IEffectWatcher watcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            IEnumerable<IDbObject> fxRecords = watcher.GetDbFxRecords();

            IDbObject preDbParent = null;
            int preDbParentIndex = 0;
            if (fxRecords != null)
            {
                foreach (IDbObject recordItem in fxRecords)
                {
                    if (recordItem.Record is DbFxRecord)
                    {
                        preDbParent = recordItem;
                        preDbParentIndex = SearchPreEffect(recordItem, null);
                        // A negative index fails the first test, so the Count check never runs
                        // with an unmatched or null saved list.
                        if (preDbParentIndex >= 0 && preDbParentIndex < _effectRecodes.Count)
                        {
                            IDbObject preDbRecord = _effectRecodes[preDbParentIndex];
                            UpdateDbRecode(recordItem, preDbRecord);
                        }
                    }
                    else if (recordItem.Record is DbSubRecord)
                    {
                        // A sub record that appears before any DbFxRecord has a null parent and
                        // gets -1, so it is left unchanged.
                        preDbParentIndex = SearchPreEffect(recordItem, preDbParent);
                        if (preDbParentIndex >= 0 && preDbParentIndex < _effectRecodes.Count)
                        {
                            IDbObject preDbRecord = _effectRecodes[preDbParentIndex];
                            UpdateDbRecode(recordItem, preDbRecord);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reacts only to EffectsRefreshed, and only when an Application is running.
        /// Dispatcher.Invoke runs the delegate on the UI thread and blocks the caller until it
        /// returns, which is needed because the delegate sets refreshToggleButton.
        /// </summary>
        private void OnWatcherRefreshActivity(object sender, AssetWatcherActivityEventArgs e)
        {
            if (e.Activity == AssetWatcherActivity.EffectsRefreshed && Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (DispatcherOperationCallback)
                    delegate
                    {
                        IEffectWatcher effectWatcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
                        // Metadata is restored only for a refresh the user started, and only once
                        // the watcher has finished its initial update; the flag is then cleared so
                        // later events skip the restore.
                        if (effectWatcher.IsInitialUpdateCompleted && _isRefresh)
                        {
                            UpdataEffectRecords();
                            _isRefresh = false;
                        }

                        refreshToggleButton.IsEnabled = effectWatcher.IsInitialUpdateCompleted;

                        IEffectWatcher watcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
                        // Default marking repeats on each event while the desktop still asks for
                        // it. The flag is cleared only once the watcher has finished its initial
                        // update, so the marking is retried on later events until then.
                        if (_desktop != null && _desktop.IsNeedToAddDefaultEffects)
                        {
                            RefreshEffectsRecordView();
                            RefreshSoundEffectsRecordView();
                        }
                        if (_desktop != null && _desktop.IsNeedToAddDefaultEffects && watcher.IsInitialUpdateCompleted)
                        {
                            _desktop.IsNeedToAddDefaultEffects = false;
                        }

                        return null;
                    }, null);
            }
        }

        private void RefreshLibraryMedia()
        {
            // Both variables fetch the same registered service. The "<SELECT />" query returns
            // record ids, and each existing record recomputes its offline status.
            IAssetDbQuery pinAssetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            if (pinAssetDbQuery != null && assetDbQuery != null)
            {
                List<uint> idList = assetDbQuery.Query("<SELECT />");
                foreach (uint recordId in idList)
                {
                    IDbObject dbObject = pinAssetDbQuery.GetDbObject(recordId);
                    if (dbObject != null && dbObject.Record != null)
                    {
                        dbObject.Record.UpdateOfflineStatus();
                    }
                }
            }
        }

        /// <summary>
        /// Disables the button and sets _isRefresh. It then saves the effect records, deletes the
        /// repository file, resets effects, updates offline status, reloads database entries and
        /// both folder watchers, and finally reloads effects. The button stays disabled until the
        /// EffectsRefreshed handler enables it again.
        /// </summary>
        private void OnRefreshToggleClicked(object sender, RoutedEventArgs e) 
        {
            IRichLibraryModel libraryModel = DataContext as IRichLibraryModel;
            refreshToggleButton.IsEnabled = false;

            _isRefresh = true;
            ISettings settings = PublicInterface.Get<ISettings>();

            try
            {
                // If the watcher service, settings or library model is missing, none of the steps
                // run, and the button stays disabled with _isRefresh set.
                if (_watcherService != null && settings != null && libraryModel != null)
                {
                    // The records must be saved before ResetEffects, so the old metadata is still
                    // available to copy back when EffectsRefreshed arrives.
                    StoreEffectRecords();
                    string effectPath = settings.ExpandSymbolicPath(@"?{UserCompanyVersData}EffectDB/") + @"EffectRepository.xmp";

                    if (File.Exists(effectPath))
                    {
                        File.Delete(effectPath);
                    }

                    IEffectWatcher effectWatcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
                    if (effectWatcher != null)
                    {
                        effectWatcher.ResetEffects();
                    }

                    RefreshLibraryMedia();

                    if (_watcherService.GetWatcherByName("DbEntryWatcher") is IDbEntryWatcher dbEntryWatcher)
                    {
                        dbEntryWatcher.ReloadDbEntry();
                    }

                    if (_watcherService.GetWatcherByName("watchfolders") is IFolderWatcher watcher)
                    {
                        watcher.ReloadFolder();
                    }

                    if (_watcherService.GetWatcherByName("soundeffectfolders") is IFolderWatcher soundEffectsWatcher)
                    {
                        soundEffectsWatcher.ReloadFolder();
                    }

                    // Effects are reloaded last, after the database entries and both folder
                    // watchers have been reloaded.
                    if (effectWatcher != null) effectWatcher.ReLoadEffects();
                }
            }
            catch (Exception ex)
            {
                // On any exception the error is traced, and the flag and button are restored so
                // the user can try again.
                Trace.TraceError(ex.ToString());
                _isRefresh = false;
                refreshToggleButton.IsEnabled = true;
            }

        }

        /// <summary>
        /// Each entry holds effect, engine and UI GUID strings plus a sub-id; only the wind howl
        /// entry uses sub-id 1. The sound names are lower-case to match the lower-cased file names
        /// in FilesInDirectory.
        /// </summary>
        private void AddEffectToList()
        {
            // difolt effects
            EffectStruct tmpEffect = new EffectStruct("6c2ca959-73cf-4344-b013-ff17f80b05f5", "eb0e1cd4-3e90-48a3-a3aa-6af094afa8c4", "e0a27d86-5e80-48e6-94fa-3f986e3dd045", 0);
            effectList.Add(tmpEffect); //splash

            tmpEffect = new EffectStruct("6c2ca959-73cf-4344-b013-ff17f80b05f5", "eb0e1cd4-3e90-48a3-a3aa-6af094afa8c4", "ebd44088-cef4-45f4-b223-6089a90949eb", 0);
            effectList.Add(tmpEffect); //planeflyby

            tmpEffect = new EffectStruct("8a8c3277-8305-464c-8ef8-579fbd725580", "de43a45f-212e-41fe-8ffb-0f0203d79579", "77a462ea-5ec3-43e2-b92b-acfcb8e411e4", 1);
            effectList.Add(tmpEffect); //wind howl

            tmpEffect = new EffectStruct("00000000-a9c0-41d4-b6d5-4b640dfc052c", "35e7ce00-4872-11d0-90c3-0000e8ce8250", "00000000-a9c0-41d4-b6d5-4b640dfc052c", 0);
            effectList.Add(tmpEffect); //Cross Dissolve

            tmpEffect = new EffectStruct("00000013-a9c0-41d4-b6d5-4b640dfc052c", "35e7ce00-4872-11d0-90c3-0000e8ce8250", "00000013-a9c0-41d4-b6d5-4b640dfc052c", 0);
            effectList.Add(tmpEffect); //WhiteFill

            tmpEffect = new EffectStruct("7d2d28a7-51d4-4821-bd4c-6f15feae901c", "de43a45f-212e-41fe-8ffb-0f0203d79579", "da90fb62-8837-4f06-ba36-63eb58a3034b", 0);
            effectList.Add(tmpEffect); //Color Corrector

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "ed429700-4662-4c69-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Delay

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "acdafa74-b826-0a50-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Chorus

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "67f8e279-a438-a452-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Combiner

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "32343388-c65a-45ba-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Equalizer Band 1

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "5108b793-cd96-884e-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Filter

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "7896809e-b6a0-5a92-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //FlangeJ

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "1d00d5a0-99ce-e4e8-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //FuzzD

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "215622ba-f8c6-a5f3-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Gate

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "a23a35ba-53cd-e13b-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Pitch

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "bb86fad4-45df-5b36-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Reverb

            tmpEffect = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "223c99db-d913-cf0b-a36c-790b4e764b5d", 0);
            effectList.Add(tmpEffect); //Time Shifter

            //预设声音文件列表 
            soundEffectsList.Add("seawaves.wav");
            soundEffectsList.Add("windhowl.wav");
            soundEffectsList.Add("planeflyby.wav");
            soundEffectsList.Add("splash.wav");
        }

        /// <summary>
        /// Keeps the GUIDs as strings, which IsDefaultEffects parses with new Guid on every
        /// comparison. A SubIdPath of 0 selects the effect record itself; a non-zero value selects
        /// the sub record whose first path element equals it.
        /// </summary>
        private struct EffectStruct
        {
            private string effectGuid;
            private string engineGuid;
            private string uiGuid;
            private uint subIdPath;

            public EffectStruct(string _effectGuid, string _engineGuid, string _uiGuid, uint _subIdPath)
            {
                effectGuid = _effectGuid;
                engineGuid = _engineGuid;
                uiGuid = _uiGuid;
                subIdPath = _subIdPath;
            }


            public string EffectGuid { get => effectGuid; set => effectGuid = value; }
            public string EngineGuid { get => engineGuid; set => engineGuid = value; }
            public string UiGuid { get => uiGuid; set => uiGuid = value; }
            public uint SubIdPath { get => subIdPath; set => subIdPath = value; }

        }

        #endregion

        #region 旧节目中首次点击Collection框/选择文件列表上下滚动后，双击导入的文件后在本节目或新建节目中没有直接显示出来。

        /// <summary>
        /// Moves keyboard focus into the embedded library's "VirtualControl". Unless the click
        /// landed on a thumbnail label or on an item's Border, the expanded record is reset.
        /// </summary>
        private void mediaLibraryTopLevelGrid_MouseDown(object sender, MouseButtonEventArgs e) 
        {
            var virtualControl = VisualTree.FindChild(mediaLibraryBorder, "VirtualControl") as ContentControl;
            if (virtualControl != null)
            {
                virtualControl.Focus();
            }

            // A click on a thumbnail's label text returns early, so the current expanded record is
            // kept.
            var thumbnailLabel = e.OriginalSource as FastTextBlock;
            if (thumbnailLabel != null)
            {
                var itemControl = VisualTree.FindParent(thumbnailLabel, typeof(BrowserItemThumbnailControl)) as BrowserItemThumbnailControl;
                if (itemControl != null)
                {
                    return;
                }
            }

            // Only a Border whose DataContext is a BrowserItemModel counts as a click on an item.
            // Anything else sets ExpendRecordId to 0 on the media library model.
            if (!(e.OriginalSource is Border) ||
                    !((e.OriginalSource as Border).DataContext is BrowserItemModel))
            {
                var libraryModel = DataContext as IRichLibraryModel;
                if (libraryModel.LibraryModel is MediaLibraryModel model)
                {
                    model.ExpendRecordId = 0;
                }
            }
        }

        #endregion
    }
}
