/*
 * Hosts the full-size media library view. It places embedded library, tag, collection, project-bin
 * and inspector controls into its panes, shows or hides panes from the VisibleParts flags, and
 * saves and restores the tree column width as the editor model is activated and deactivated. The
 * Refresh button copies the current effect records into _effectRecodes, deletes the effect
 * repository file, then resets and reloads the watchers. When the watcher service later reports
 * Refreshed while _isRefresh is set, names, tags, ratings and other metadata are copied from that
 * snapshot onto the rebuilt records. A fixed table of effect GUID triples and sound-file names
 * marks matching records as favorites while the desktop's IsNeedToAddDefaultEffects flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    ///     Interaction logic for FullSizeLibraryControl.xaml
    /// </summary>
    internal partial class FullSizeLibraryControl : RichLibraryControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribed in the constructor and unsubscribed by ReleaseWatcher or the finalizer; the
        /// watcher lookups below go through it by name.
        /// </summary>
        private IAssetWatcherService _watcherService;
        private IDesktop _desktop;
        /// <summary>
        /// True between OnEditorModelActivated and OnEditorModelDeactivated; each of the two
        /// returns early when this flag shows the other has not run.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Tag editor panel margin seen at the previous timer tick; the timer compares against it
        /// to tell when the margin has stopped changing.
        /// </summary>
        private Thickness _taggingPanelMargin;
        /// <summary>
        /// Remembers the info toggle so that the next activation restores the inspector's
        /// full-resolution detail.
        /// </summary>
        private bool _isInspectorVisible;
        /// <summary>
        /// Set by the Refresh button and cleared once the metadata copy runs after a Refreshed
        /// event, or when the refresh throws.
        /// </summary>
        private bool _isRefresh;
        private IAddNewTag _addNewTagControl;
        /// <summary>
        /// Snapshot of effect records taken before a refresh; SearchPreEffect returns indexes into
        /// it and UpdataEffectRecords reads entries at those indexes.
        /// </summary>
        private List<IDbObject> _effectRecodes;
        /// <summary>
        /// Lower-case file names. FilesInDirectory lowercases disk names before comparing, while
        /// IsDefaultEffects compares record file names exactly as stored.
        /// </summary>
        private List<string> soundEffectsList = new List<string>();
        /// <summary>
        /// Table of effect GUID triples, each with a sub-id, filled once by AddEffectToList.
        /// </summary>
        private List<EffectStruct> effectList = new List<EffectStruct>();

        public FullSizeLibraryControl()
        {
            InitializeComponent();

            InitCommands();
            // Must run before the default-effect pass below, which reads both tables.
            AddEffectToList();

            barToolButtonBox.ToolPanel = barToolPanel;

            SetNavPanelAndTabs(filterPane, libraryPresetTabs);

            GotoLastNewItemButton = gotoNewItemButton;


            // The watcher setup below is skipped when the watcher service is not available.
            _watcherService = PublicInterface.Get<IAssetWatcherService>();
            _desktop = PublicInterface.Get<IDesktop>();

            if (_watcherService != null)
            {
                _watcherService.WatcherActivity += OnWatcherRefreshActivity;

                if (refreshToggleButton != null)
                {
                    // The Refresh button stays disabled until the effect watcher has finished its
                    // first scan, and OnWatcherRefreshActivity enables it later; with no effect
                    // watcher it stays disabled here.
                    var effectWatcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

                    refreshToggleButton.IsEnabled = (effectWatcher != null)? effectWatcher.IsInitialUpdateCompleted : false;

                    // Default effects are marked here only when the first scan is already done;
                    // otherwise the flag stays set and OnWatcherRefreshActivity handles it on a
                    // later Refreshed event.
                    if ((_desktop != null) && _desktop.IsNeedToAddDefaultEffects)
                    {
                        if (refreshToggleButton.IsEnabled)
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
        /// Fills the default tables. Several entries share effect and engine GUIDs and differ only
        /// in the UI GUID, so each triple is always compared as a whole. Only the third entry has a
        /// SubIdPath of 1; the rest use 0.
        /// </summary>
        private void AddEffectToList()
        {
            EffectStruct effectStruct = new EffectStruct("6c2ca959-73cf-4344-b013-ff17f80b05f5", "eb0e1cd4-3e90-48a3-a3aa-6af094afa8c4", "e0a27d86-5e80-48e6-94fa-3f986e3dd045", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("6c2ca959-73cf-4344-b013-ff17f80b05f5", "eb0e1cd4-3e90-48a3-a3aa-6af094afa8c4", "ebd44088-cef4-45f4-b223-6089a90949eb", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("8a8c3277-8305-464c-8ef8-579fbd725580", "de43a45f-212e-41fe-8ffb-0f0203d79579", "77a462ea-5ec3-43e2-b92b-acfcb8e411e4", 1);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("00000000-a9c0-41d4-b6d5-4b640dfc052c", "35e7ce00-4872-11d0-90c3-0000e8ce8250", "00000000-a9c0-41d4-b6d5-4b640dfc052c", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("00000013-a9c0-41d4-b6d5-4b640dfc052c", "35e7ce00-4872-11d0-90c3-0000e8ce8250", "00000013-a9c0-41d4-b6d5-4b640dfc052c", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("7d2d28a7-51d4-4821-bd4c-6f15feae901c", "de43a45f-212e-41fe-8ffb-0f0203d79579", "da90fb62-8837-4f06-ba36-63eb58a3034b", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "ed429700-4662-4c69-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "acdafa74-b826-0a50-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "67f8e279-a438-a452-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "32343388-c65a-45ba-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "5108b793-cd96-884e-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "7896809e-b6a0-5a92-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "1d00d5a0-99ce-e4e8-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "215622ba-f8c6-a5f3-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "a23a35ba-53cd-e13b-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "bb86fad4-45df-5b36-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            effectStruct = new EffectStruct("56dc2c0d-98f9-4508-8dac-aea2f11b2229", "de43a45f-212e-41fe-8ffb-0f0203d79579", "223c99db-d913-cf0b-a36c-790b4e764b5d", 0);
            effectList.Add(effectStruct);

            soundEffectsList.Add("seawaves.wav");
            soundEffectsList.Add("windhowl.wav");
            soundEffectsList.Add("planeflyby.wav");
            soundEffectsList.Add("splash.wav");          
        }

        /// <summary>
        /// Decides membership by record kind. An effect record must match a table triple whose
        /// SubIdPath is 0. A sub-record is judged by its parent effect record's triple and its
        /// first sub-id. A file record is judged by its file name. Null objects and other record
        /// kinds give false. Each table string is parsed into a Guid on every comparison.
        /// </summary>
        private Boolean IsDefaultEffects(IDbObject dbObject)
        {
            if (dbObject != null)
            {
                if (dbObject.Record is DbFxRecord)
                {
                    DbFxRecord dbFxRecord = dbObject.Record as DbFxRecord;

                    for (int i = 0; i < effectList.Count; i++)
                    {
                       if (dbFxRecord.EffectGuid.CompareTo(new Guid(effectList[i].EffectGuid)) == 0)                              
                       {
                           if (dbFxRecord.EngineGuid.CompareTo(new Guid(effectList[i].EngineGuid)) == 0)
                           {
                               if (dbFxRecord.UIGuid.CompareTo(new Guid(effectList[i].UiGuid)) == 0)
                               {
                                   // A top-level effect record only matches entries with SubIdPath
                                   // 0, so the third table entry, whose SubIdPath is 1, can match
                                   // only a sub-record.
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
                    DbSubRecord dbSubRecord = dbObject.Record as DbSubRecord;

                    for (int j = 0; j < effectList.Count; j++)
                    {                       
                        // The parent does not depend on j; a sub-record whose parent is not an
                        // effect record never matches.
                        DbFxRecord dbFxRecordPath = (dbSubRecord.SuperRecord as DbFxRecord);
                        if (dbFxRecordPath != null)
                        {
                            Guid effectGuidPath = dbFxRecordPath.EffectGuid;
                            Guid engineGuidPath = dbFxRecordPath.EngineGuid;
                            Guid uiGuidPath = dbFxRecordPath.UIGuid;

                            if (effectGuidPath.CompareTo(new Guid(effectList[j].EffectGuid)) == 0)
                            {
                                if (engineGuidPath.CompareTo(new Guid(effectList[j].EngineGuid)) == 0)
                                {
                                    if (uiGuidPath.CompareTo(new Guid(effectList[j].UiGuid)) == 0)
                                    {
                                       // The first triple match decides the result. Example: with
                                       // a parent matching the third entry (SubIdPath 1), a path
                                       // [1] gives true and [2] gives false; an empty path gives
                                       // true whatever the entry holds.
                                       if (dbSubRecord.SubIdPath.Length != 0)
                                       {   
                                           return (dbSubRecord.SubIdPath[0] == effectList[j].SubIdPath);
                                       }
                                       else
                                       {
                                           return true;
                                       }
                                    }
                                }
                            }
                        }
                    }
                  
                }
                else if (dbObject.Record is DbFileRecord)
                {
                    DbFileRecord dbFileRecord = dbObject.Record as DbFileRecord;

                    for (int j = 0; j < soundEffectsList.Count; j++)
                    {
                        // Exact, case-sensitive comparison against the lower-case list.
                        if (dbFileRecord.FileName.Equals(soundEffectsList[j]))
                        {
                            return true;
                        }
                    }
                    
                }
                
            }
            return false;
        }

        /// <summary>
        /// Marks the listed sound files as favorites. Only files inside the immediate
        /// subdirectories of fullName are checked, not files directly in fullName or at deeper
        /// levels. Each match is fetched through the sound-effect folder watcher and saved to the
        /// asset database with JalreVia.IsNeedRefresh set.
        /// </summary>
        private void FilesInDirectory(string fullName)
        {
            List<DirectoryInfo> dirInfoList = new List<DirectoryInfo>();
            IFolderWatcher watchFoldersEffect = _watcherService.GetWatcherByName("soundeffectfolders") as IFolderWatcher;
            IAssetDb assetDb = PublicInterface.Get<IAssetDb>();

            DirectoryInfo directoryInfo = new DirectoryInfo(fullName);
            dirInfoList.Add(directoryInfo);                  

            foreach (DirectoryInfo directory in dirInfoList)
            {
                // Access and I/O errors are swallowed and a missing folder returns; either way,
                // listing stops for this folder and the caller moves on to its next watch folder.
                try
                {
                    foreach (FileSystemInfo systemInfo in directory.GetFileSystemInfos())
                    {
                        if (systemInfo is DirectoryInfo)
                        {
                            DirectoryInfo dirInfo = systemInfo as DirectoryInfo;
                            FileInfo[] files = dirInfo.GetFiles("*.*");

                            foreach (FileInfo file in files)
                            {
                                for (int i = 0; i < soundEffectsList.Count; i++ )
                                {
                                    // Disk names are lowercased, so "Splash.WAV" matches
                                    // "splash.wav".
                                    if (file.Name.ToLower().Equals(soundEffectsList[i]))
                                    {
                                        IDbObject dbPathObject = watchFoldersEffect.GetSoundRecord(file.FullName);

                                        if (dbPathObject != null)
                                        {
                                            if (dbPathObject.Record != null)
                                            {
                                                JalreVia.IsNeedRefresh = true;
                                                dbPathObject.Record.IsFavorites = true;
                                                assetDb.UpdateRecord(dbPathObject.Record);
                                            }    
                                        }
                                    }
                                }
                                
                            }
                        }                      
                    }
                }
                catch (UnauthorizedAccessException ) // Not enough rights to browse
                {
                }
                catch (DirectoryNotFoundException )
                {
                    return;
                }
                catch (IOException )
                {
                }
            }      
        }

        /// <summary>
        /// Runs FilesInDirectory once for each folder registered with the sound-effect folder
        /// watcher; does nothing if that watcher is absent.
        /// </summary>
        private void RefreshSoundEffectsRecordView()
        {
            IFolderWatcher watchFolders = _watcherService.GetWatcherByName("soundeffectfolders") as IFolderWatcher;

            if (watchFolders != null)
            {
                foreach (WatchFolder watchFolder in watchFolders.Folders)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(watchFolder.Path);
                    FilesInDirectory(directoryInfo.FullName);                
                }
            }
        }

        /// <summary>
        /// Marks as favorite every effect record from the effect watcher that IsDefaultEffects
        /// accepts, saving each one; a null record list is treated as empty.
        /// </summary>
        private void RefreshEffectsRecordView()
        {
            IAssetDb assetDb = PublicInterface.Get<IAssetDb>();

            IEffectWatcher watchFolders = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            IEnumerable<IDbObject> effectRecords = watchFolders.GetDbFxRecords();

            List<IDbObject> dbObjectList;
            if (effectRecords != null)
            {
                dbObjectList = new List<IDbObject>(effectRecords);
            }
            else
            {
                dbObjectList = new List<IDbObject>();
            }

            for (int i = 0; i < dbObjectList.Count; i++)
            {
                IDbObject dbObject = dbObjectList[i];
                if (IsDefaultEffects(dbObject))
                {
                    JalreVia.IsNeedRefresh = true;
                    dbObject.Record.IsFavorites = true;
                    assetDb.UpdateRecord(dbObject.Record);
                }
            }                
        }
        /// <summary>
        /// Finalizer fallback for the unsubscription that ReleaseWatcher performs.
        /// </summary>
        ~FullSizeLibraryControl()
        {
            if (_watcherService != null)
            {
                _watcherService.WatcherActivity -= OnWatcherRefreshActivity;
            }
        }

        /// <summary>
        /// Detaches from watcher activity so that refresh events stop reaching this control.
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

       public override void AddEmbeddedLibraryControl(UIElement libraryControl)
       {
           mediaLibraryBorder.Child = libraryControl;
       }

       /// <summary>
       /// Keeps the control as IAddNewTag for FocusTaggingPanel and wires its close request to
       /// ToggleTaggingPanel, so closing from inside the tag editor flips the panel just as the
       /// button does.
       /// </summary>
       public override void AddEmbeddedTagControl(UIElement tagControl)
       {
           tagEditorContainer.Child = tagControl;
           _addNewTagControl = tagControl as IAddNewTag;
           ICloseUserControlView userControl = tagControl as ICloseUserControlView;

           if (userControl != null)
           {
               userControl.CloseUserControlView += ToggleTaggingPanel;
           }
       }

       public override void AddEmbeddedCollectionsControl(UIElement collectionsControl, UIElement addCollectionControl)
       {
           filterPane.CollectionsControl = collectionsControl;
           filterPane.CollectionsHeaderControl = addCollectionControl;
       }

        public override void AddEmbeddedProjectBinsControl(UIElement projectbinsControl, UIElement addprojectBinControl)
       {
           filterPane.ProjectBinsControl = projectbinsControl;
           filterPane.ProjectBinsHeaderControl = addprojectBinControl;
       }

        public override void AddEmbeddedInspectorControl(UIElement inspectorControl)
       {
           assetInspectorBorder.Child = inspectorControl;
       }

        public void ShowFilterPane()
       {
           filterPane.Visibility = Visibility.Visible;
       }

        public void HideFilterPane()
       {
           filterPane.Visibility = Visibility.Collapsed;
       }

        public void ShowMenus()
       {
           menuButtonPane.Visibility = Visibility.Visible;
       }

        public void HideMenus()
       {
           menuButtonPane.Visibility = Visibility.Collapsed;
       }

        public void ShowZoomSlider(Boolean isEnabled)
       {
           iconZoomSlider.Visibility = Visibility.Visible;
           iconZoomSlider.IsEnabled = isEnabled;
       }

        public void HideZoomSlider()
       {
           iconZoomSlider.Visibility = Visibility.Collapsed;
       }

        public void ShowStatusText()
       {
           statusText.Visibility = Visibility.Visible;
       }

        public void HideStatusText()
       {
           statusText.Visibility = Visibility.Collapsed;
       }


       /// <summary>
       /// The inspector is set to full resolution only while the info toggle is on and the editor
       /// model is active.
       /// </summary>
       private void ActivateInspectorModel()
       {
           LibModel.InspectorModel.Detail = AssetInspectorLevelOfDetail.FullResolution;
       }
   
       private void DeactivateInspectorModel()
       {
           LibModel.InspectorModel.Detail = AssetInspectorLevelOfDetail.NoResolution;
       }


        /// <summary>
        /// Runs once per activation: repeated calls return until OnEditorModelDeactivated clears
        /// _isLoaded. A stored tree width of 0.0, which is also the read default, leaves the XAML
        /// width in place.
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
                return;
            }

            _isLoaded = true;


            if (_isInspectorVisible)
            {
                ActivateInspectorModel();
            }

            InitVisibleParts();

            if (Settings != null)
            {
                double savedColumnWidth = Settings.ReadSettingDouble("MediaLibrary2", "TreeWidth", 0.0);
                if (savedColumnWidth != 0.0)
                {
                    if (mediaLibraryTopLevelGrid != null && mediaLibraryTopLevelGrid.ColumnDefinitions.Count > 0)
                    {
                        mediaLibraryTopLevelGrid.ColumnDefinitions[0].Width = new GridLength(savedColumnWidth);
                    }
                }
            }
        }

        protected override void ActivateSearchBox()
        {
            searchBox.MoveFocus(new TraversalRequest (FocusNavigationDirection.First));
        }

        /// <summary>
        /// Counterpart of activation: turns off inspector detail and stores the first column's
        /// actual width under the same settings key before clearing _isLoaded.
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

            DeactivateInspectorModel();

            if (Settings != null)
            {
                if (mediaLibraryTopLevelGrid != null && mediaLibraryTopLevelGrid.ColumnDefinitions.Count > 0)
                {
                    Settings.WriteSettingDouble(
                        "MediaLibrary2", "TreeWidth", mediaLibraryTopLevelGrid.ColumnDefinitions[0].ActualWidth);
                }
            }

            _isLoaded = false;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each pane is tested against its bit in VisibleParts, and a cleared bit hides the pane.
        /// The zoom slider is shown but disabled when items display as a list. Finally the tagging
        /// button is synced with the panel's visibility.
        /// </summary>
        protected override void InitVisibleParts()
        {
            if ((VisibleParts & MediaLibraryStatePanes.FilterPane) == MediaLibraryStatePanes.None)
            {
                HideFilterPane();
            }
            else
            {
                ShowFilterPane();
            }

            if ((VisibleParts & MediaLibraryStatePanes.Menus) == MediaLibraryStatePanes.None)
            {
                HideMenus();
            }
            else
            {
                ShowMenus();
            }

            if ((VisibleParts & MediaLibraryStatePanes.ZoomSlider) == MediaLibraryStatePanes.None)
            {
                HideZoomSlider();
            }
            else
            {
                ShowZoomSlider(LibModel.ItemDisplay != ItemDisplayStyle.List);
            }

            if ((VisibleParts & MediaLibraryStatePanes.StatusText) == MediaLibraryStatePanes.None)
            {
                HideStatusText();
            }
            else
            {
                ShowStatusText();
            }

            SetTaggingButtonState();
        }

        private void OnTaggingButtonClicked(object sender, RoutedEventArgs e)
        {
            ToggleTaggingPanel();
        }
    
        /// <summary>
        /// State 1 means the tagging panel is shown, 0 that it is hidden.
        /// </summary>
        public override Boolean IsTaggingPanelVisible
        {
            get {                return taggingButton.State == 1 ;}
        }

        /// <summary>
        /// Sets the button to stat before toggling, so the toggle leaves it at the opposite value
        /// of stat.
        /// </summary>
        protected override void OnClickTaggingButton(int stat)
        {
            taggingButton.State = stat;
            ToggleTaggingPanel();
       }

        /// <summary>
        /// Flips the button state, turns on item auto-sizing and starts a 500 ms timer that turns
        /// auto-sizing off once the panel margin stops changing. When the panel is not yet visible,
        /// item growth is capped at the current display size. Each call creates its own timer, and
        /// that timer stops itself.
        /// </summary>
        public override void ToggleTaggingPanel()
        {
            taggingButton.State = (taggingButton.State == 1) ? 0 : 1;
            SetTaggingButtonStat(taggingButton.State);

            ((ElasticTagEditorView)_addNewTagControl).IsHeaderVisible = true;
            LibView.IsAutoSizingItems = true;

            if (tagEditorPanel.Visibility != Visibility.Visible)
            {
                LibView.AutoSizingMaxItemSize = LibModel.ItemDisplaySize;
            }

            // Baseline for the first tick: if the margin is unchanged after 500 ms, the first tick
            // already stops the timer.
            _taggingPanelMargin = tagEditorPanel.Margin;

            DispatcherTimer dt = new DispatcherTimer();
            dt.Tick += OnTaggingPanelTimerTick;
            dt.Interval = TimeSpan.FromMilliseconds(500);
            dt.Start();
        }

        /// <summary>
        /// Opens the panel if it is closed, then asks the embedded tag control, when it supports
        /// IAddNewTag, to start a new tag.
        /// </summary>
        public override void FocusTaggingPanel()
        {
            if (taggingButton.State == 0)
            {
                ToggleTaggingPanel();
            }
            if (_addNewTagControl != null)
            {
                _addNewTagControl.AddNewTag();
            }
        }

        /// <summary>
        /// Stops auto-sizing only when two successive readings give the same margin; until then it
        /// stores the new margin and waits for the next tick.
        /// </summary>
        private void OnTaggingPanelTimerTick(object sender, EventArgs e)
        {
            if (tagEditorPanel.Margin.Equals(_taggingPanelMargin))
            {
                LibView.IsAutoSizingItems = false;
                ((DispatcherTimer)sender).Stop();
            }

            _taggingPanelMargin = tagEditorPanel.Margin;
        }

        /// <summary>
        /// Derives the button state from the panel's visibility: 1 when visible, 0 otherwise.
        /// </summary>
        protected override void SetTaggingButtonState()
        {
            taggingButton.State = (tagEditorPanel.Visibility != Visibility.Visible) ? 0 : 1;
        }

        /// <summary>
        /// Both property-view handlers expect DataContext to be an IRichLibraryModel.
        /// </summary>
        private void OnPropertyViewEditClicked(object sender, RoutedEventArgs e)
        {
            IRichLibraryModel libModel = DataContext as IRichLibraryModel;
            libModel.OpenSelectedItemsInEditor();
        }

        private void OnPropertyViewInfoClicked(object sender, RoutedEventArgs e)
        {
            IRichLibraryModel richLibraryModel = DataContext as IRichLibraryModel;
            InfoPlayerWindow.EnsureVisible(richLibraryModel.LibraryModel, InfoPlayerMode.Info);
        }

        /// <summary>
        /// Flips the button's state; 1 turns the inspector to full resolution and records this in
        /// _isInspectorVisible for the next activation.
        /// </summary>
        private void OnInfoToggleClicked(object sender, RoutedEventArgs e)
        {
            StateButton button = sender as StateButton;
            button.State = (button.State == 0) ? 1 : 0;

            if (button.State == 1)
            {
                ActivateInspectorModel();

                _isInspectorVisible = true;
            }
            else
            {
                DeactivateInspectorModel();

                _isInspectorVisible = false;
            }
        }

        /// <summary>
        /// Runs the query below for asset ids and asks each returned record to update its offline
        /// status; ids without an object or record are skipped.
        /// </summary>
        private void RefreshLibraryMedia()
        {          
            IAssetDbQuery assetDbQueryGetObject = PublicInterface.Get<IAssetDbQuery>();
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
     
            if ((assetDbQueryGetObject != null) && (assetDbQuery != null))
            {
                List<UInt32> assetIdList = assetDbQuery.Query("<SELECT />");

                foreach (UInt32 id in assetIdList)
                {
                    IDbObject dbObject = assetDbQueryGetObject.GetDbObject(id);
                    if (dbObject != null)
                    {
                        if (dbObject.Record != null)
                        {
                            dbObject.Record.UpdateOfflineStatus();
                        }
                    }
               }
            }
        }

        /// <summary>
        /// Copies the effect watcher's current records into _effectRecodes before the refresh
        /// resets them; a null result gives an empty snapshot.
        /// </summary>
        private void StoreEffectRecords()
        {
            if (_watcherService == null)
            {
                return;
            }

            IEffectWatcher effectWather = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            
            IEnumerable<IDbObject> effectRecords = effectWather.GetDbFxRecords();

            if (effectRecords != null)
            {
                _effectRecodes = new List<IDbObject>(effectRecords);
            }
            else
            {
                _effectRecodes = new List<IDbObject>();
            }
        }

        /// <summary>
        /// Finds the snapshot index holding the old copy of nowEffect. With no parent, this is the
        /// first snapshot effect record with the same effect, engine and UI GUIDs. With a parent,
        /// it starts at the parent's index and moves forward by the sub-record's first sub-id.
        /// Example: parent at 4, SubIdPath [2], 10 entries gives 6; with [7] the sum 11 is out of
        /// range, so 4 is kept. Returns -1 when there is no snapshot.
        /// </summary>
        private int SearchPreEffect(IDbObject nowEffect, IDbObject parentEffect)
        {
            int index = -1;
            if (_effectRecodes != null)
            {
                if (parentEffect == null)
                {
                    if (nowEffect != null && nowEffect.Record is DbFxRecord)
                    {
                        DbFxRecord tmpFx = nowEffect.Record as DbFxRecord;                     
                        IDbObject value = _effectRecodes.Find(x => x != null && x.Record is DbFxRecord && (x.Record as DbFxRecord).EffectGuid == tmpFx.EffectGuid && 
                                                                         (x.Record as DbFxRecord).EngineGuid == tmpFx.EngineGuid &&
                                                                         (x.Record as DbFxRecord).UIGuid == tmpFx.UIGuid);                   
                        index = _effectRecodes.IndexOf(value);
                    }
                }
                else
                {
                    if (parentEffect.Record is DbFxRecord)
                    {
                        DbFxRecord parentFx = parentEffect.Record as DbFxRecord;
                        IDbObject value = _effectRecodes.Find(x => x != null && x.Record is DbFxRecord && (x.Record as DbFxRecord).EffectGuid == parentFx.EffectGuid &&
                                                                         (x.Record as DbFxRecord).EngineGuid == parentFx.EngineGuid &&
                                                                         (x.Record as DbFxRecord).UIGuid == parentFx.UIGuid);
                        index = _effectRecodes.IndexOf(value);
                        if (index >= 0)
                        {
                            if (nowEffect.Record is DbSubRecord)
                            {
                                DbSubRecord dbSubRecord = nowEffect.Record as DbSubRecord;
                                // Assumes sub-records follow their parent in the snapshot in
                                // sub-id order, so the offset lands on the matching entry.
                                // An empty SubIdPath keeps the parent's index.
                                if (dbSubRecord.SubIdPath.Length > 0 && index + dbSubRecord.SubIdPath[0] < _effectRecodes.Count)
                                {
                                    index = index + dbSubRecord.SubIdPath[0];
                                }
                            }
                        }
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Copies status flags, names, times, favorite mark and rating from the old record onto the
        /// new one. Old tags and collection system tags are appended to whatever the new record
        /// already holds, and the result is saved through the effect watcher. Any null object or
        /// record makes this a no-op.
        /// </summary>
        private void UpdateDbRecode(IDbObject nowRecode, IDbObject preRecode)
        {
            if (_watcherService == null || nowRecode == null || preRecode == null || nowRecode.Record == null || preRecode.Record == null)
            {
                return;
            }
            IEffectWatcher effectWatcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

            nowRecode.Record.StatusFlags = preRecode.Record.StatusFlags;
            nowRecode.Record.DisplayName = preRecode.Record.DisplayName;
            nowRecode.Record.DisplayGroupName = preRecode.Record.DisplayGroupName;
            nowRecode.Record.ModificationTime = preRecode.Record.ModificationTime;
            nowRecode.Record.CreationTime = preRecode.Record.CreationTime;
            nowRecode.Record.IsFavorites = preRecode.Record.IsFavorites;
            nowRecode.Record.Rating = preRecode.Record.Rating;

            foreach (string tag in preRecode.Record.TagList)
            {
                nowRecode.Record.TagList.Add(tag);
            }

            foreach (string systemtag in preRecode.Record.GetSystemTags(SystemTagsClass.Collection))
            {
                nowRecode.Record.GetSystemTagList(SystemTagsClass.Collection).Add(systemtag);
            }

            effectWatcher.UpdateDbFxRecord(nowRecode.Record);
        }

        /// <summary>
        /// Walks the rebuilt records in order. Each effect record becomes the parent for the
        /// sub-records that follow it, so a sub-record is matched relative to the last effect
        /// record seen. Needs the snapshot that StoreEffectRecords takes on the Refresh click.
        /// </summary>
        private void UpdataEffectRecords()
        {
            if (_watcherService == null)
            {
                return;
            }

            IEffectWatcher effectWather = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;
            IEnumerable<IDbObject> effectRecords = effectWather.GetDbFxRecords();

            IDbObject parentEffect = null;
            int index = 0;

            if (effectRecords != null)
            {
                foreach (IDbObject effect in effectRecords)
                {
                    if (effect.Record is DbFxRecord)
                    {
                        parentEffect = effect;

                        index = SearchPreEffect(effect, null);

                        if (index >= 0 && index < _effectRecodes.Count)
                        {
                            IDbObject preEffect = _effectRecodes[index];
                            UpdateDbRecode(effect, preEffect);
                        }                        
                    }
                    else if (effect.Record is DbSubRecord)
                    {                       
                            index = SearchPreEffect(effect, parentEffect);

                            if (index >= 0 && index < _effectRecodes.Count)
                            {
                                IDbObject preEffect = _effectRecodes[index];
                                UpdateDbRecode(effect, preEffect);
                            }
                        
                    }

                }    
            }          
        }

        /// <summary>
        /// Snapshots effect metadata, deletes the effect repository file and resets effects. Then
        /// it updates offline status, reloads the database entries and both folder watchers, and
        /// reloads effects. The button stays disabled and _isRefresh stays set until
        /// OnWatcherRefreshActivity sees Refreshed; only a thrown exception re-enables the button
        /// here.
        /// </summary>
        private void OnRefreshToggleClicked(object sender, RoutedEventArgs e)
        {           
            IRichLibraryModel lib = this.DataContext as IRichLibraryModel;
            refreshToggleButton.IsEnabled = false;
            _isRefresh = true;

            ISettings stg = PublicInterface.Get<ISettings>();

            try
            {
                if (_watcherService != null && stg != null && lib != null)
                {
                    StoreEffectRecords();

                    // The settings service expands the symbolic prefix, and the repository file
                    // name is appended to the resulting folder.
                    string effectReposPath = stg.ExpandSymbolicPath("?{UserCompanyVersData}EffectDB/") + "EffectRepository.xmp";

                    if (File.Exists(effectReposPath))
                    {
                        File.Delete(effectReposPath);
                    }

                    IEffectWatcher effectWather = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

                    if (effectWather != null)
                    {
                        effectWather.ResetEffects();
                    }

                    RefreshLibraryMedia();

                    IDbEntryWatcher dbWatcher = _watcherService.GetWatcherByName("DbEntryWatcher") as IDbEntryWatcher;
                    if (dbWatcher != null)
                    {
                        dbWatcher.ReloadDbEntry();
                    }

                    IFolderWatcher watchFolders = _watcherService.GetWatcherByName("watchfolders") as IFolderWatcher;
                    if (watchFolders != null)
                    {
                        watchFolders.ReloadFolder();
                    }

                    IFolderWatcher watchFolderSound = _watcherService.GetWatcherByName("soundeffectfolders") as IFolderWatcher;
                    if (watchFolderSound != null)
                    {
                        watchFolderSound.ReloadFolder();
                    }


                    if (effectWather != null)
                    {
                        effectWather.ReLoadEffects();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                _isRefresh = false;
                refreshToggleButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The body runs on the application dispatcher through Invoke, which blocks the raising
        /// thread until it finishes; the body reads and sets the Refresh button.
        /// </summary>
        void OnWatcherRefreshActivity(object sender, AssetWatcherActivityEventArgs e)
        {
            if (e.Activity == AssetWatcherActivity.Refreshed)
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
                {
                    var effectWatcher = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

                    // Metadata is restored only for a refresh started here and only once the
                    // effect watcher has finished its scan; clearing _isRefresh keeps later
                    // Refreshed events from copying again.
                    if(effectWatcher.IsInitialUpdateCompleted && _isRefresh)
                    {
                        UpdataEffectRecords();
                        _isRefresh = false;
                    }

                    refreshToggleButton.IsEnabled = effectWatcher.IsInitialUpdateCompleted;

                    IEffectWatcher watchFolders = _watcherService.GetWatcherByName("EffectWatcher") as IEffectWatcher;

                    // While the desktop flag is set, default effects and sounds are marked on
                    // every Refreshed event. The flag is cleared only once the effect watcher's
                    // first scan is complete, so records that appear later are still marked.
                    if ((_desktop != null) && _desktop.IsNeedToAddDefaultEffects)
                    {
                        RefreshEffectsRecordView();
                        RefreshSoundEffectsRecordView();
                    }

                    if ((_desktop != null) && _desktop.IsNeedToAddDefaultEffects)
                    {
                        if (watchFolders.IsInitialUpdateCompleted)
                        {
                            _desktop.IsNeedToAddDefaultEffects = false;
                        }
                    }
        
                    return null;
                }), null);
            }
        }

        private void OnQuickImportClicked(object sender, RoutedEventArgs e)
        {
            View.LaunchQuickImport();
        }
        
    /// <summary>
    /// One row of the default-effect table, with GUIDs kept as strings and parsed on comparison.
    /// SubIdPath must be 0 to match a top-level effect record; for a sub-record it must equal the
    /// first sub-id unless the sub-record's path is empty.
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

        public string EffectGuid
        {
            get { return effectGuid; }
            set { effectGuid = value; }
        }

        public string EngineGuid
        {
            get { return engineGuid; }
            set { engineGuid = value; }
        }

        public string UiGuid
        {
            get { return uiGuid; }
            set { uiGuid = value; }
        }

        public uint SubIdPath
        {
            get { return subIdPath; }
            set { subIdPath = value; }
        }   
    }
    }
}
