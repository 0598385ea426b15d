/*
 * Builds the shared base of a WPF media library browser control, taking its RichLibraryModel from
 * DataContext and its nested MediaLibraryModel through that. A model change tracker calls
 * OnModelHandlerInstalled and OnModelHandlerReleased to attach and detach the model, view filter,
 * selection and navigation handlers, and passes model property changes to OnModelPropertyChanged.
 * Changes to IsActive then run OnEditorModelActivated or OnEditorModelDeactivated, which add or
 * remove item actions, clipboard handlers, tab syncing and the ItemPlay routed handler, with
 * _isLoaded guarding against running twice. Users trigger tab management, dropped-file import,
 * copy and cut, the library commands and a timed "go to new item" button. Derived controls supply
 * panel layout through the abstract members and virtual hooks. View, SetNavPanelAndTabs and
 * LibView have to be set before activation or command use, because those paths use _view,
 * _tabControl and _libraryView without null checks.
 */
using System;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Abstract base for the library panels; it raises PropertyChanged through SendPropertyChanged
    /// and serves as its own tracker target type.
    /// </summary>
    internal abstract class RichLibraryControl : UserControl, INotifyPropertyChanged, IModelChangeTrackerTarget<RichLibraryControl>
    {
        /// <summary>
        /// Set through LibView; PlayActiveItem reads it directly, so it must be assigned before any
        /// play command runs.
        /// </summary>
        private MediaLibraryView _libraryView;
        /// <summary>
        /// Created lazily on the first read of TAUMediaLibraryInfo from whatever LibModel is at
        /// that time, and kept afterwards.
        /// </summary>
        private TAUMediaLibraryInfo _tauLibraryInfo;
        /// <summary>
        /// Built in the constructor with OnModelPropertyChanged as its property callback; exposed
        /// through ChangeTracker.
        /// </summary>
        private ModelChangeTracker<RichLibraryControl> _libModelTracker;
        /// <summary>
        /// May stay null when the settings interface is not published; the constructor only traces
        /// that case.
        /// </summary>
        private ISettings _settings;
        private RichLibraryView _view;
        /// <summary>
        /// Defaults to All; the VisibleParts setter stores the value and then reruns
        /// InitVisibleParts.
        /// </summary>
        private BrowserLayoutParts _visibleParts = BrowserLayoutParts.All;
        /// <summary>
        /// Runs once before the first instance is built, so the tracker's type-level Init precedes
        /// any tracker construction.
        /// </summary>
        static RichLibraryControl()
        {
            ModelChangeTracker<RichLibraryControl>.Init();
        }

        /// <summary>
        /// Only wires events here; nothing is read from DataContext yet, because the model arrives
        /// later through the tracker.
        /// </summary>
        public RichLibraryControl()
        {
            // Returns null when no settings service is registered; the control still works, only
            // without settings access.
            _settings = PublicInterface.Get<ISettings>();
            if (_settings == null)
            {
                Dbg.Traceln("Couldn't get ISettings interface - won't read / write settings");
            }
            // The installed and released events below are where the model handlers are actually
            // attached and detached.
            _libModelTracker = new ModelChangeTracker<RichLibraryControl>(this, OnModelPropertyChanged);
            _libModelTracker.ModelHandlerInstalled += new EventHandler<EventArgs>(OnModelHandlerInstalled);
            _libModelTracker.ModelHandlerReleased += new EventHandler<ReleaseModelEventArgs>(OnModelHandlerReleased);
            // Loaded may show the goto button for a recent item; Unloaded stops the hide timer so
            // it does not fire while detached.
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);

            // Used to create a MediaClips clipboard
            _clipboardManager = new ClipboardManager(this, ClipboardManager.Activation.WithFocus);
        }

        /// <summary>
        /// Derived Libraryies to implement how the command should be handled for their respective panel
        /// </summary>
        protected abstract void OnClickTaggingButton(int stat);
        
        /// <summary>
        /// Implemented per panel to open the given navigation category.
        /// </summary>
        public abstract void ExpandCategory(NavigationModel.GroupCategory category);

        /// <summary>
        /// Read by OnLibraryModelPropertyChanged so the tagging panel is closed, never opened, when
        /// the scenes view becomes active.
        /// </summary>
        public abstract bool IsTaggingPanelVisible { get; }

        public abstract void ToggleTaggingPanel();

        public abstract void FocusTaggingPanel();

        /// <summary>
        /// The AddEmbedded methods let a host place shared sub-controls into the layout of each
        /// derived panel.
        /// </summary>
        public abstract void AddEmbeddedLibraryControl(UIElement libraryControl);
        
        public abstract void AddEmbeddedTagControl(UIElement tagControl);

        public abstract void AddEmbeddedCollectionsControl(UIElement collectionsControl, UIElement addCollectionControl);

        public abstract void AddEmbeddedProjectBinsControl(UIElement projectbinsControl, UIElement addprojectBinControl);

        public abstract void AddEmbeddedInspectorControl(UIElement inspectorControl);

        /// <summary>
        /// Called when the view shuts down, so the watcher service lets go of this control.
        /// </summary>
        internal abstract void ReleaseWatcher();

        /// <summary>
        /// Forwards the tagging button state to the view; View must be set first.
        /// </summary>
        protected void SetTaggingButtonStat(int stat)
        {
            _view.SetTaggingStat(stat);
        }

        /// <summary>
        /// The getter is protected, so outside code can assign the view but not read it back.
        /// </summary>
        public RichLibraryView View
        {
            protected get
            {
                return _view;
            }
            set
            {
                _view = value;
                if(_view != null)
                {
                    // Routes tagging button clicks on the view to the derived
                    // OnClickTaggingButton.
                    _view._onClickTaggingButton += OnClickTaggingButton;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Delegates pasting to the navigation panel, so SetNavPanelAndTabs has to have run first.
        /// </summary>
        public void OnPaste(IDataObject objectData)
        {
            _navPanel.OnPaste(objectData);
        }

        /// <summary>
        /// Stores the panel and tabs, then hooks add-tab, close-tab, pin and right-click; each of
        /// these handlers then acts on LibModel or RichLibModel.
        /// </summary>
        public void SetNavPanelAndTabs(NavigationPanel navPanel, ExtendedTabControl tabs)
        {
            _navPanel = navPanel;
            _tabControl = tabs;
            _tabControl.AddNewTabClick += OnAddNewTabClicked;
            _tabControl.AddHandler(ExtendedTabItem.CloseTabClickEvent, new RoutedEventHandler(OnCloseTabClicked));
            _tabControl.AddHandler(ExtendedTabItem.PinButtonClickEvent, new RoutedEventHandler(OnPinButtonClicked));
            // Right-click only asks the model to recompute whether tab commands can run, so a
            // context menu shows current states.
            _tabControl.AddHandler(MouseRightButtonDownEvent, new RoutedEventHandler(OnMouseRightDownTabClick));
        }
        
        private NavigationPanel _navPanel;
        private ExtendedTabControl _tabControl;

        #region goto button
        /// <summary>
        /// Write-only; the setter detaches the click handler from the previous button before
        /// attaching it to the new one, so only one button reacts.
        /// </summary>
        public Button GotoLastNewItemButton
        {
            set
            {
                if (_gotoLastNewItemButton != null)
                {
                    _gotoLastNewItemButton.Click -= OnGotoNewItemButtonClicked;
                }
                _gotoLastNewItemButton = value;
                _gotoLastNewItemButton.Click += OnGotoNewItemButtonClicked;
            }
        }
        private Button _gotoLastNewItemButton;
        /// <summary>
        /// Created on the first call to ShowNewItemButton that finds time left, then reused.
        /// </summary>
        private DispatcherTimer _hideButtonTimer;
        #endregion

        // Accessors ------------------------------------------------------------

        public TAUMediaLibraryInfo TAUMediaLibraryInfo
        {
            // The value reflects the model at first access; later model changes do not rebuild it.
            get
            {
                if(_tauLibraryInfo == null)
                {
                    _tauLibraryInfo = new TAUMediaLibraryInfo(LibModel);
                }
                return _tauLibraryInfo;
            }
        }

        /// <summary>
        /// Setting the value rebuilds the layout at once through the InitVisibleParts hook.
        /// </summary>
        public BrowserLayoutParts VisibleParts
        {
            get
            {
                return _visibleParts;
            }
            set
            {
                _visibleParts = value;
                InitVisibleParts();
            }
        } 

        public ModelChangeTracker<RichLibraryControl> ChangeTracker
        {
            get { return _libModelTracker; }
        }

        // Commands -------------------------------------------------------------

        public ModelCommand EditCaption { get; private set; }
        /// <summary>
        /// These commands stay null until InitCommands runs.
        /// </summary>
        public ModelCommand DeleteSelectedItems { get; private set; }
        public ModelCommand PlayActiveItemInPlace { get; private set; }
        public ModelCommand PlayActiveItemInWindow { get; private set; }
        public ModelCommand PlayActiveItemInFullScreenWindow { get; private set; }
        public ModelCommand ShowHideTaggingPanel { get; private set; }
        public ModelCommand FocusSearchBar { get; private set; }

		// Clipboard---------------------------------------------------------------------
		// Fields ---------------------------------------------------------------

		private ClipboardManager _clipboardManager;

        /// <summary>
        /// Null whenever DataContext is not a RichLibraryModel; LibModel then also yields null
        /// through the null-conditional access.
        /// </summary>
        protected RichLibraryModel RichLibModel => DataContext as RichLibraryModel;

        // Helpers ------------------------------------------------------------

        protected MediaLibraryModel LibModel => RichLibModel?.NestedLibraryModel;

        public MediaLibraryView LibView
        {
            get => _libraryView;
            set => _libraryView = value;
        }
        protected ISettings Settings => _settings;

        // setter of import drop zone ---------------------------------------------------
        protected void SetImportDropZone(UIElement dropZoneElement)
        {
            // Each call builds a new DropManager for the given element and hooks its CanDrop and
            // Dropped events.
            _dropManager = new DropManager(dropZoneElement);
            _dropManager.CanDrop += OnCanDrop;
            _dropManager.Dropped += OnDropped;
        }

        // Implementation -------------------------------------------------------

        private void OnCanDrop(object sender, DropEventArgs e)
        {
            // Only file lists are accepted, shown as a copy; any other data shows the no-drop
            // cursor.
            if(e.DragEventArgs.Data.GetDataPresent(DataFormats.FileDrop) == true)
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Runs a single import job for all dropped files: BeginJob with the file count, one
        /// PrepareFileImport and ImportFile pair per file, then EndJob. For example, three dropped
        /// files give TotalFileCount 3 and three prepare and import pairs. A MediaImportException
        /// on one file is caught so the loop continues with the next file.
        /// </summary>
        private void OnDropped(object sender, DropEventArgs e)
        {
            var droppedFiles = (string[])DataObjectHelper.GetData(e.DragEventArgs.Data, DataFormats.FileDrop);
            // Null when the drop carried no file list, in which case nothing is imported.
            if(droppedFiles != null)
            {
                IMediaImportAccess importService = PublicInterface.Get<IMediaImportAccess>();
                // Without the import service the drop is ignored.
                if(importService != null)
                {
                    var summary = new MediaImportJobSummary();
                    summary.TotalFileCount = droppedFiles.Length;
                    // Both flags ask the job to add the files to the latest-import collection and
                    // to keep it.
                    summary.KeepLatestImportCollection = true;
                    summary.AddToLatestImportCollection = true;

                    importService.BeginJob(summary);

                    foreach(var droppedFile in droppedFiles)
                    {
                        importService.PrepareFileImport(droppedFile, null);
                        try
                        {
                            importService.ImportFile(null);
                        }
                        catch(MediaImportException)
                        { } // handled in media import service
                    }

                    // Closes the job after the loop, also when some files raised
                    // MediaImportException.
                    importService.EndJob(false, null, false);
                }
            }
        }
        private DropManager _dropManager;
        // event handlers -----------------------------------------------------------


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Covers an item added before the control loaded, so the goto button still shows for
            // the time that is left.
            ShowNewItemButton();
        }

        // TabControl event handlers ---------------------------------------------
        public void OnTabControlLoaded(object sender, RoutedEventArgs e)
        {
            BringCurrentTabItemIntoView();
        }

        private void BringCurrentTabItemIntoView()
        {
            // With one preset or none there is no tab strip worth scrolling; for example, Count 1
            // returns at once.
            if(LibModel.ViewFilterPresets.Count <= 1)
            {
                return;
            }
            // Make sure that the active tab has focus.
            if(_tabControl.SelectedIndex >= 0)
            {
                // The container can be null when the tab item is not generated yet, in which case
                // nothing is focused.
                var tab = _tabControl.ItemContainerGenerator.ContainerFromIndex(_tabControl.SelectedIndex) as TabItem;
                if(tab != null)
                {
                    // Bring the active tab into view.
                    tab.BringIntoView();
                    tab.Focus();
                }
            }
        }

        /// <summary>
        /// Finds the index of the current preset with == and selects that tab; if no preset
        /// matches, the tab selection stays unchanged.
        /// </summary>
        private void SelectCurrentPresetTab()
        {
            // Sync the tab selection.
            for(int i = 0; i < LibModel.ViewFilterPresets.Count; i++)
            {
                if(LibModel.ViewFilterPresets[i] == LibModel.CurrentViewFilterPreset)
                {
                    // Setting SelectedIndex can raise SelectionChanged, and OnTabSelectionChanged
                    // then sees the preset is already current and skips a switch.
                    _tabControl.SelectedIndex = i;
                    BringCurrentTabItemIntoView();
                    break;
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The timer exists only after the button was shown once.
            if (_hideButtonTimer != null)
            {
                _hideButtonTimer.Stop();
            }
        }

        /// <summary>
        /// The model first tries to handle the selected items without an editor; only if it returns
        /// false is the editor opened, and then only when OpenEditorOnExecute is set.
        /// </summary>
        private void OnBrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            if (RichLibModel.ProcessSelectedItemsWithoutEditor())
            {
                return;
            }

            if (RichLibModel.OpenEditorOnExecute)
            {
                RichLibModel.OpenSelectedItemsInEditor();
            }
        }

        /// <summary>
        /// Runs when the tracker installs the model: it hands LibModel to the "model" data
        /// provider, attaches the filter, model, selection and navigation handlers, runs activation
        /// when the model is already active, and then enables view updates with an immediate
        /// refresh.
        /// </summary>
        private void OnModelHandlerInstalled(object sender, EventArgs e)
        {
            if (LibModel == null)
            {
                return;
            }

            // I have no idea why this should be necessary. We should be able to just use IsInitialized().
            BraverenObjectDataProvider dataProvider = Resources["model"] as BraverenObjectDataProvider;
            // Requires a BraverenObjectDataProvider under the "model" resource key; any other
            // value makes dataProvider null here.
            dataProvider.ObjectInstance = LibModel;
            dataProvider.Refresh();

            // Attaches to the filter object current at this moment.
            LibModel.CurrentViewFilter.PropertyChanged += OnFilterPropertyChanged;

            LibModel.PropertyChanged += OnLibraryModelPropertyChanged;
            LibModel.SelectionModel.SelectionChanged += OnLibrarySelectionChanged;
            LibModel.SelectionModel.SingleItemReselected += OnLibraryItemReselected;
            RichLibModel.NavigationModel.PropertyChanged += OnNavigationModelPropertyChanged;

            // Activation is otherwise driven only by later IsActive changes, so an already active
            // model would miss it without this check.
            if (RichLibModel.IsActive)
            {
                OnEditorModelActivated();
            }
            // Updates are enabled only after the handlers are attached and activation has run, so
            // the first refresh reaches them.
            LibModel.IsUpdateViewEnabled = true;
            LibModel.UpdateViewImmediate(false);
        }

        /// <summary>
        /// Detaches exactly the handlers added in OnModelHandlerInstalled; it does not call
        /// OnEditorModelDeactivated itself.
        /// </summary>
        private void OnModelHandlerReleased(object sender, EventArgs e)
        {
            if (LibModel == null)
            {
                return;
            }

            LibModel.CurrentViewFilter.PropertyChanged -= OnFilterPropertyChanged;
            LibModel.PropertyChanged -= OnLibraryModelPropertyChanged;

            LibModel.SelectionModel.SelectionChanged -= OnLibrarySelectionChanged;
            LibModel.SelectionModel.SingleItemReselected -= OnLibraryItemReselected;
            RichLibModel.NavigationModel.PropertyChanged -= OnNavigationModelPropertyChanged;
        }

        /// <summary>
        /// Raises PropertyChanged only when someone is subscribed.
        /// </summary>
        protected void SendPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        protected void OnItemDisplayHideOffline(object sender, RoutedEventArgs e)
        {
            // XOR toggles the HideOffline flag while the other display flags stay as they are: set
            // becomes cleared and cleared becomes set.
            LibModel.ItemDisplayOptions ^= ItemDisplayOptions.HideOffline;
        }

        protected void OnItemSortByFileName(object sender, RoutedEventArgs e)
        {
            LibModel.SortKey = BrowserSortKey.Name;
        }

        protected void OnItemSortByRating(object sender, RoutedEventArgs e)
        {
            LibModel.SortKey = BrowserSortKey.Rating;
        }

        protected void OnItemSortReverse(object sender, RoutedEventArgs e)
        {
            // Flips the direction: Ascending becomes Descending, and any other value becomes
            // Ascending.
            LibModel.SortOrder = LibModel.SortOrder == System.ComponentModel.ListSortDirection.Ascending ? 
                System.ComponentModel.ListSortDirection.Descending : System.ComponentModel.ListSortDirection.Ascending;
        }

        // Model Tracker --------------------------------------------------------

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Called by the tracker for model property changes; only VisibleParts and IsActive are
            // acted on.
            if(e.PropertyName == "VisibleParts")
            {
                InitVisibleParts();
            }
            else if(e.PropertyName == "IsActive")
            {
                // Activation and deactivation pair up through _isLoaded, so repeated IsActive
                // notifications do not stack handlers.
                if(RichLibModel.IsActive)
                {
                    OnEditorModelActivated();
                }
                else
                {
                    OnEditorModelDeactivated();
                }
            }
        }

        /// <summary>
        /// True once the activation wiring is in place and false after deactivation; it does not
        /// follow the Loaded event.
        /// </summary>
        private bool _isLoaded;

        protected virtual void OnEditorModelActivated()
        {
            // In some cases, this can be get called multiple times for the same model.. Most notably when docking
            // in WPF 4.5 and above (but not 4.0, and/or not in .NET 3.5, for all we know.. This has been going on for
            // a long time).

            // This includes .NET 4.8.
            // UI elements can work in WPF without being added to a visual tree, but there are a few exceptions.
            // For example, ScrollViewers[1]. In this view, they are used in the search panel (search funcionality hints),
            // and, I believe, the tagging panel. And when that happens (the item is not in a visual tree), we end up here,
            // re-registering for ItemPlay, like the method below. There might be more to it, but this is the bit that
            // seems to have a noticable effect on how things behave.

            // The logic below guards against the situation stated above.

            // [1] https://docs.microsoft.com/en-us/dotnet/api/system.windows.controls.scrollviewer

            Dbg.Traceln("OnEditorModelActivated()");

            // _isLoaded becomes true below even when _view is null, so a later activation
            // registers nothing until a deactivation resets the flag.
            if (_view != null && !_isLoaded)
            {
                _view.RegisterItemActions();
                // Double-click or Enter on a browser item reaches OnBrowserItemExecute only while
                // the model is active.
                LibModel.BrowserItemExecute += OnBrowserItemExecute;

                _clipboardManager.Cut += OnClipboardCut;
                _clipboardManager.Copy += OnClipboardCopy;
                _clipboardManager.Activated += OnClipboardActivate;

                // Tabs are synced before subscribing to SelectionChanged, so this initial
                // selection does not go through OnTabSelectionChanged.
                SelectCurrentPresetTab();

                _tabControl.SelectionChanged += OnTabSelectionChanged;

                // Even when visible properties says Hidden, ItemPlayed event is raised by nimble timeline.
                AddHandler(BrowserItemControlBase.ItemPlayEvent, new BrowserItemPlayRoutedEventHandler(OnItemPlayRoutedEvent));
            }

            _isLoaded = true;
        }

        /// <summary>
        /// Undoes each registration made in OnEditorModelActivated, and also hides the info player
        /// window.
        /// </summary>
        protected virtual void OnEditorModelDeactivated()
        {
            if (_view != null && _isLoaded)
            {
                _view.UnregisterItemActions();
                LibModel.BrowserItemExecute -= OnBrowserItemExecute;

                _clipboardManager.Cut -= OnClipboardCut;
                _clipboardManager.Copy -= OnClipboardCopy;
                _clipboardManager.Activated -= OnClipboardActivate;

                InfoPlayerWindow.HideWindow();

                _tabControl.SelectionChanged -= OnTabSelectionChanged;

                // A new delegate for the same instance and method compares equal, so this removes
                // the handler added during activation.
                RemoveHandler(BrowserItemControlBase.ItemPlayEvent, new BrowserItemPlayRoutedEventHandler(OnItemPlayRoutedEvent));
            }

            _isLoaded = false;
        }

        /// <summary>
        /// Wraps the routed event so view listeners can change the play mode, then copies the
        /// possibly changed mode back into the routed arguments for the item that raised it.
        /// </summary>
        private void OnItemPlayRoutedEvent(object sender, BrowserItemPlayRoutedEventArgs e)
        {
            BrowserItemPlayEventArgs ea = new BrowserItemPlayEventArgs(e.DbObject, e.Mode);
            _view.RaiseItemPlayStarting(ea);
            e.Mode = ea.Mode;
        }

        /// <summary>
        /// Reacts to display style, preset and scenes view changes coming from the library model.
        /// </summary>
        private void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
                case "ItemDisplay":
                    InitVisibleParts();
                    break;

                case "CurrentViewFilterPreset":
                    SelectCurrentPresetTab();
                    break;

                case "IsScenesViewActive":
                    // The panel is toggled only when it is visible, so the toggle can only close
                    // it.
                    if (LibModel.IsScenesViewActive && IsTaggingPanelVisible)
                    {
                        ToggleTaggingPanel();
                    }
                    break;
            }
        }

        // Clipboard ----------------------------------------------------------

        private void OnLibrarySelectionChanged(object sender, EventArgs e)
        {
            ActivateClipboard();
        }

        private void OnLibraryItemReselected(object sender, EventArgs e)
        {
            ActivateClipboard();
        }

        /// <summary>
        /// The clipboard is activated only when at least one item is selected; an empty selection
        /// leaves it as it is.
        /// </summary>
        private void ActivateClipboard()
        {
            if(LibModel.SelectionModel.SelectedItems.Count > 0)
            {
                _clipboardManager.Activate();
            }
        }

        private void OnClipboardActivate(object sender, ClipboardEventArgs e)
        {
            ClipboardManager mgr = sender as ClipboardManager;
            // Copy is enabled only while the selection is not empty.
            mgr.CanCopy = LibModel.SelectionModel.SelectedItems.Count > 0;
        }

        private void OnClipboardCut(object sender, ClipboardEventArgs e)
        {
            // Removes the selection from the active collections, then fills the clipboard exactly
            // as a copy does.
            RichLibModel.RemoveSelectedItemsFromActiveCollections();
            OnClipboardCopy(sender, e);
        }

        private void OnClipboardCopy(object sender, ClipboardEventArgs e)
        {
            e.DataObject = CreateDataObjectForCopyOperation();
        }

        /// <summary>
        /// Packs the selection in two formats: the database object list and the model's clipboard
        /// objects for the selected records, both stored without serialization.
        /// </summary>
        private IDataObject CreateDataObjectForCopyOperation()
        {
            DataObject dataObject = new DataObject();

            // Put SelectedDbObjects in a DataObject
            DataObjectHelper.SetDataNonSerialized(dataObject, DragDropFormats.DbObjectList, LibModel.SelectedDbObjects);

            // Put ClipboardObjects in a DataObject
            DataObjectHelper.SetDataNonSerialized(
                dataObject,
                DragDropFormats.Braveren_PinnacleServices_IClipboardObject,
                LibModel.PushToClipboard(LibModel.SelectedRecords));

            return dataObject;
        }

        // Filter -------------------------------------------------------------

        private void OnFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Check WPF thread context
            if (!Dispatcher.CheckAccess())
            {
                // Invoke blocks until the handler has run on the UI thread; the return keeps the
                // switch from running a second time on the calling thread.
                Dispatcher.Invoke(new Action<object, PropertyChangedEventArgs>(OnFilterPropertyChanged),
                    new object[] { sender, e });
                return;
            }

            switch(e.PropertyName)
            {
                // Each filter change refreshes only its matching button through the virtual hooks;
                // other property names are ignored.
                case "NamedPatterns":
                    SetTaggingButtonState();
                    break;

                case "Rating":
                    SetRatingButtonState();
                    break;

                case "SearchPattern":
                    SetSearchButtonState();
                    break;

                case "MediaTypeMask":
                    BringCurrentTabItemIntoView();
                    break;
            }
        }

        // Commands -----------------------------------------------------------

        protected void InitCommands()
        {
            // Create and initialize view commands from XAML file.
            // Note that we need an instance to read from, only to get the command names.  The
            // actual view commands are attached to the control in this method.

            ResourceDictionary resDict = new ResourceDictionary();
            // If the dictionary entry is not a ViewCommandList, viewCommands is null and the
            // commands are created but never registered.
            resDict.Source = new Uri("pack://application:,,,/X_MediaBrowserComponents;component/RichLibraryCommon/RichLibraryViewCommands.xaml");
            ViewCommandList viewCommands = resDict["richLibraryViewCommands"] as ViewCommandList;

            // Instantiate model commands.
            EditCaption = new ModelCommand(EditCaptionExec, null);
            DeleteSelectedItems = new ModelCommand(DeleteSelectedItemsExec, null);
            PlayActiveItemInPlace = new ModelCommand(PlayActiveItemInPlaceExec, null);
            PlayActiveItemInWindow = new ModelCommand(PlayActiveItemInWindowExec, null);
            PlayActiveItemInFullScreenWindow = new ModelCommand(PlayActiveItemInFullScreenWindowExec, null);
            ShowHideTaggingPanel = new ModelCommand(ShowHideTaggingPanelExec, null);
            FocusSearchBar = new ModelCommand(FocusSearchBarExec, null);

            // Set commands.
            if (viewCommands != null)
            {
                // The string keys tie each command to its named entry in the loaded command list.
                viewCommands.SetModelCommand("Library.EditCaption", EditCaption);
                viewCommands.SetModelCommand("Library.DeleteSelected", DeleteSelectedItems);
                viewCommands.SetModelCommand("Library.PlayActiveItemInPlace", PlayActiveItemInPlace);
                viewCommands.SetModelCommand("Library.PlayActiveItemInWindow", PlayActiveItemInWindow);
                viewCommands.SetModelCommand("Library.PlayActiveItemInFullScreenWindow", PlayActiveItemInFullScreenWindow);
                viewCommands.SetModelCommand("Library.ShowHideTaggingPanel", ShowHideTaggingPanel);
                viewCommands.SetModelCommand("Library.Find", FocusSearchBar);
                // Registers the filled list on this control so the commands route through it.
                CommandRegistry.SetViewCommands(this, viewCommands);
            }
        }
        /// <summary>
        /// Renames only with exactly one selected record, and only when captions are displayed or
        /// the grid style is used; for example, a list view with the Caption flag cleared does
        /// nothing.
        /// </summary>
        public void EditCaptionExec(object param)
        {
            // Support renaming only for a single selection record.
            if (LibModel.SelectedRecords.Count == 1)
            {
                if ((LibModel.ItemDisplayOptions & ItemDisplayOptions.Caption)
                    != ItemDisplayOptions.None || LibModel.ItemDisplay == ItemDisplayStyle.Grid)
                {
                    LibModel.ExecuteChangeCaption(LibModel.SelectionModel.ActiveItem);
                }
            }
        }

        /// <summary>
        /// Checks in order: multi-cam or scenes view does nothing, a collection filter removes from
        /// that collection, a project bin filter removes from that bin, user-owned items are
        /// deleted, and anything else beeps.
        /// </summary>
        public void DeleteSelectedItemsExec(object param)
        {
            // No deletion of items in Multi Cam and other special cases
            if(RichLibModel.IsMultiCam)
            {
                return;
            }

            if(LibModel.IsScenesViewActive)
            {
                return;
            }

            string collectionName = LibModel.CurrentViewFilter.GetFirstCollectionName();
            string projectBinName = LibModel.CurrentViewFilter.GetFirstProjectBinName();

            if(!string.IsNullOrEmpty(collectionName))
            {
                // With an empty selection nothing happens here, and no beep plays.
                if(LibModel.SelectedRecords.Count > 0)
                {
                    // Remove the items from the current user collection.
                    _view.RemoveSelectedItemsFromCollection(collectionName);
                }
            }
            else if(!string.IsNullOrEmpty(projectBinName))
            {
                if(LibModel.SelectedRecords.Count > 0)
                {
                    // Remove the items from the current project bin.
                    _view.RemoveSelectedItemsFromProjectBin(projectBinName);
                }
            }
            else if(LibModel.AreSelectedItemsUserOwned)
            {
                _view.DeleteSelectedItems();
            }
            else
            {
                // Play a beep if no commands can be executed.
                SystemSounds.Beep.Play();
            }
        }

        private void ShowHideTaggingPanelExec(object param)
        {
            ToggleTaggingPanel();
        }

        private void FocusSearchBarExec(object param)
        {
            ActivateSearchBox();
        }

        public void PlayActiveItemInWindowExec(object param)
        {
            PlayActiveItem(false, false);
        }

        public void PlayActiveItemInFullScreenWindowExec(object param)
        {
            PlayActiveItem(false, true);
        }

        public void PlayActiveItemInPlaceExec(object param)
        {
            PlayActiveItem(true, false);
        }

        /// <summary>
        /// Looks up the active row's database object and stops unless it is playable or
        /// previewable; the item's control then previews it. The three commands pass (true, false)
        /// for in place, (false, false) for a window and (false, true) for full screen.
        /// </summary>
        private void PlayActiveItem(bool inPlace, bool fullScreen)
        {
            uint activeRow = LibModel.SelectionModel.ActiveItem;

            var dbObject = LibModel.GetDbObject(activeRow);
            if(!LibModel.IsItemPlayable(dbObject) && !LibModel.IsItemPreviewable(dbObject))
            {
                return;
            }

            // When no BrowserItemControlBase exists for the active item, nothing plays.
            if (_libraryView.GetControlForItem(LibModel.SelectionModel.ActiveItem) is BrowserItemControlBase control)
            {
                control.PreviewItem(inPlace, fullScreen);
            }
        }

        /// <summary>
        /// Adds and activates a new preset, then tries the sample bin, then bin index 0, and falls
        /// back to selecting projects when both fail.
        /// </summary>
        protected void OnAddNewTabClicked(object sender, RoutedEventArgs e)
        {
            if(LibModel == null)
            {
                return;
            }

            // Add a new preset to the end of the tab list.
            RichLibModel.AddAndActivateNewPreset(NavigationModel.GroupCategory.None);

            // Set views to 'All' for new tabs
            if (!RichLibModel.SelectProjectBinsSample())
            {
                if (!RichLibModel.SelectProjectBin(0))
                {
                    RichLibModel.NavigationModel.SelectProjects();
                }
            }
        }

        protected void OnCloseTabClicked(object sender, RoutedEventArgs e)
        {
            TabItem tabItem = e.OriginalSource as TabItem;
            // The tab header is the preset info, and the preset is deleted by its name.
            ViewFilterPresetInfo presetInfo = tabItem.Header as ViewFilterPresetInfo;

            LibModel.DeleteViewFilterPreset(presetInfo.Name);
        }

        protected void OnPinButtonClicked(object sender, RoutedEventArgs e)
        {
            // Save tabs to settings, while preserving current options.
            LibModel.SaveOptions(LibraryOptionsBlock.ViewPresets);
        }

        protected void OnMouseRightDownTabClick(Object sender, RoutedEventArgs e)
        {
            // Right-click only asks the model to recompute whether the tab commands can run.
            RichLibModel.OnCanExecuteTabCommandsChanged();
        }

        protected void OnTabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores deselection-only changes and any change before the library is initialized.
            if(e.AddedItems.Count < 1 || LibModel == null || !LibModel.IsLibraryInitialized)
            {
                return;
            }
            ViewFilterPresetInfo presetInfo = e.AddedItems[0] as ViewFilterPresetInfo;
            // Avoid performing a switch when there is no need.  The selection can sometimes
            // change in the tab switch function itself, in which case we want to avoid redundant
            // switch preset calls.
            if(LibModel.CurrentViewFilterPreset != presetInfo)
            {
                LibModel.SwitchViewFilterPreset(presetInfo.Name);
            }
        }

        private void OnGotoNewItemButtonClicked(object sender, RoutedEventArgs e)
        {
            RichLibModel.NavigationModel.NavigateToLastAddedItem();
        }

        /// <summary>
        /// Only LastAddedRecordInfo matters; BeginInvoke queues ShowNewItemButton on the control's
        /// dispatcher, so the change may come from any thread.
        /// </summary>
        private void OnNavigationModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "LastAddedRecordInfo")
            {
                return;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(ShowNewItemButton));
        }

        /// <summary>
        /// Shows the button for five minutes after the item's DateAdded. For example, an item added
        /// two minutes ago leaves three minutes, so the button shows and hides when the timer
        /// fires. An item older than five minutes leaves the button as it is.
        /// </summary>
        void ShowNewItemButton()
        {
            LastAddedRecordInfo info = RichLibModel.NavigationModel.LastAddedRecordInfo;
            if (info == null || _gotoLastNewItemButton == null)
            {
                return;
            }

            DateTime showUntil = info.DateAdded + TimeSpan.FromMinutes(5);
            TimeSpan remaining = showUntil - DateTime.Now;
            // Zero or negative remaining time means the window is already over.
            if (remaining.Ticks > 0)
            {
                _gotoLastNewItemButton.Visibility = Visibility.Visible;
                _gotoLastNewItemButton.SetValue(CustomToolTipService.ContentProperty,
                    String.Format(StringTranslator.GetString("FullSizeLibraryControl.GotoNewContentString"),
                    info.Name));

                // The timer is built once and reused on later calls, with its interval set to the
                // current remaining time on each call. It stops after hiding the button.
                if (_hideButtonTimer == null)
                {
                    // The Stop, Interval and Start calls below reset the countdown to the current
                    // remaining time, whether the timer was just built or was already running.
                    _hideButtonTimer = new DispatcherTimer(remaining, DispatcherPriority.Normal,
                        (object s, EventArgs args) =>
                        {
                            _hideButtonTimer.Stop();
                            _gotoLastNewItemButton.Visibility = Visibility.Hidden;
                        }, Dispatcher);
                }
                _hideButtonTimer.Stop();
                _hideButtonTimer.Interval = remaining;
                _hideButtonTimer.Start();
            }
        }

        // Virtuals for derived implementors --------------------------------------

        protected virtual void InitVisibleParts()
        { }

        protected virtual void SetTaggingButtonState()
        { }

        protected virtual void SetRatingButtonState()
        { }

        protected virtual void SetSearchButtonState()
        { }

        protected virtual void ActivateSearchBox()
        { }
    }
}
