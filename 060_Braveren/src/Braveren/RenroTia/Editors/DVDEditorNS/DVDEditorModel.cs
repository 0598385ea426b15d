/*
 * Runs the DVD flavour of the movie editor: it adds a menu overlay, a menu preview, a menu list, a
 * chapter list and a toolbar as nested models, and keeps them tied to the current document, DVD
 * project and selected menu. The constructor builds and wires those nested models and shares its
 * two commands with the preview. Setting Document hands the new document to every nested DVD
 * component, subscribes to its Changed event and re-reads the root DVD project. Opening or closing
 * the player, or a document change, passes fresh menu info down to nested models. Editing a menu
 * opens a nested menu editor and pauses document hooks until it shuts down. The objData setter
 * turns a project record, media list, sequence or file path into a loaded or new project.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.DVDEditorComponents;

namespace Braveren.RenroTia.Editors.DVDEditorNS
{
    /// <summary>
    /// Builds on the movie editor model and adds the DVD menu and chapter handling; the nested
    /// models it creates in its constructor are released in Shutdown.
    /// </summary>
    public class DVDEditorModel : MovieEditorNS.MovieEditorModel, IDVDEditorModel, IContextNavigationModel
    {
        #region Implementation

        #region Member variables

        // Member variables
        int _prevResolutionX = -1;

        // Object private fields
        ModelCommand _showSimulatorCommand = null;
        /// <summary>
        /// Created in the constructor with CanExecEditMenu as its can-execute test. OpenPlayer and
        /// ClosePlayer raise OnCanExecuteChanged on it after they change SelectedMenu, so it must
        /// exist before either is called.
        /// </summary>
        ModelCommand _editMenuCommand = null;
        /// <summary>
        /// Always accessed through DVDMenuListModel. The constructor sets it once, and Shutdown
        /// uses the field to detach handlers.
        /// </summary>
        IDVDMenuListModel _dvdMenuListModel = null;
        IDVDChapterListModel _dvdChapterListModel = null;
        /// <summary>
        /// Created before the preview model because the DVDMenuPreviewModel constructor takes it.
        /// </summary>
        IMenuOverlayModel _menuOverlayModel = null;
        /// <summary>
        /// Owned here. Suspended, resumed and unloaded by this class, and returned by
        /// GetPreviewModel in Menu viewer mode.
        /// </summary>
        DVDMenuPreviewModel _dvdMenuPreviewModel = null;
        IDVDToolbarModel _dvdToolbarModel = null;
        /// <summary>
        /// Starts at zero length and changes only through the private SelectedMenuDuration setter,
        /// which raises a change only on a real difference.
        /// </summary>
        MTime _selectedMenuDuration = new MTime(0);
        /// <summary>
        /// NaN is a legal value meaning no stored height. CreateMetaDataBag omits it and the setter
        /// rejects only infinity.
        /// </summary>
        double _dvdMenuHeight;
        /// <summary>
        /// Filled on first read of AppDispatcher and reused afterwards.
        /// </summary>
        System.Windows.Threading.Dispatcher _appDispatcher;
        /// <summary>
        /// Root DVD project of the current document. UpdateProject sets it from the Document setter
        /// and clears it when the document is null.
        /// </summary>
        IDVDProject _project;
        uint _pictureAssetType;
        uint _videoAssetType;
        /// <summary>
        /// Resolved once in the constructor. The objData setter compares library records against it
        /// to recognise an existing project.
        /// </summary>
        uint _dvdProjectAssetType;
        /// <summary>
        /// This id and the custom menu id below are the two asset types treated as menus by
        /// AddMediaToMenuList and OnBrowserDragStarted.
        /// </summary>
        uint _dvdMenuAssetType;
        uint _dvdMenuAssetTypeCustom;
        /// <summary>
        /// Written only through the SelectedMenu property so the preview header is refreshed on
        /// each assignment.
        /// </summary>
        IDVDMenu _selectedMenu;
        /// <summary>
        /// Translated once in the constructor and used as the prefix of the preview header, e.g.
        /// "Menu 1".
        /// </summary>
        string _menuString;

        #endregion

        /// <summary>
        /// Returns the list of the menus names in the model
        /// </summary>
        public List<string> GetMenuListNames()
        {
            // Returns null rather than an empty list when there is no menu list model or list, so
            // callers can tell "no list" from "no menus".
            if (_dvdMenuListModel != null && _dvdMenuListModel.MenuList != null)
            {
                List<string> menuNames = new List<string>();

                foreach (IMenuListItem menuListItem in _dvdMenuListModel.MenuList)
                {
                    // Each list item is resolved through the document by object id. Items whose
                    // lookup returns null are skipped, so the result can be shorter than MenuList.
                    IObjectSnapshot objectSnapshot = Document.GetObject(menuListItem.ObjectId);
                    if (objectSnapshot != null)
                        menuNames.Add(objectSnapshot.Name);
                }
                return menuNames;
            }
            return null;
        }

        /// <summary>
        /// Returns the list of the menus unique names in the model
        /// </summary>
        public List<string> GetMenuListUniqueNames()
        {
            // Same null and skip rules as GetMenuListNames, but collects UniqueName instead of
            // Name.
            if (_dvdMenuListModel != null && _dvdMenuListModel.MenuList != null)
            {
                List<string> menuUniqueNames = new List<string>();

                foreach (IMenuListItem menuListItem in _dvdMenuListModel.MenuList)
                {
                    // Only resolved snapshots contribute, so the order follows MenuList with
                    // missing objects dropped.
                    IObjectSnapshot objectSnapshot = Document.GetObject(menuListItem.ObjectId);
                    if (objectSnapshot != null)
                        menuUniqueNames.Add(objectSnapshot.UniqueName);
                }
                return menuUniqueNames;
            }
            return null;
        }
        #region Settings

        /// <summary>
        /// Settings section key. LoadNavigationSettings and SaveNavigationSettings read and write
        /// under it.
        /// </summary>
        protected override string GetSettingsPath()
        {
            return ("DVDEditorModel");
        }

        /// <summary>
        /// Save default open dvd folder
        /// Called when a new folder is set from open dialog
        /// </summary>
        /// <param name="newFolder">The new project folder chosen</param>
        public override void SaveDefaultOpenFolder(string newFolder)
        {
            // If no folder settings panel is registered, the chosen folder is not stored anywhere.
            var folderSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (folderSettings != null)
            {
                folderSettings.DvdDocumentsFolder = newFolder;
                // The assigned folder is persisted only through this SaveChanges call.
                folderSettings.SaveChanges();
            }
        }
        #endregion

        #region IModel

        /// <summary>
        /// Places the editor into active state.
        /// Active editor means the model is actually visible in the UI and music will be played
        /// </summary>
        public override bool IsActive
        {
            set
            {
                // The base state is updated first so the activation handler below sees the new
                // value through IsActive.
                base.IsActive = value;

                OnIsActiveChanged(value);
            }
            get
            {
                return base.IsActive;
            }
        }

        #endregion

        #region Private implementation

        /// <summary>
        /// Appends the DVD menu tab in the library if not there
        /// </summary>
        private void AddLibraryDvdMenuTab()
        {
            // Without a browser model no tab can be added, and activation continues without one.
            if (BrowserModel != null)
            {
                ISettings settings = PublicInterface.Get<ISettings>();
                // The preset name is remembered in settings, with "DVDMenuTab" as the fallback
                // when none has been stored yet.
                string presetName = settings.ReadSettingString(DVDEditorSettings.Path, "DVDMenuTab", "DVDMenuTab");

                // A preset is created only when the remembered name no longer exists. The
                // generated name is written back so the next activation finds it and skips
                // creation.
                if (!BrowserModel.PresetExists(presetName))
                {
                    presetName = BrowserModel.AddNewPreset();
                    settings.WriteSettingString(DVDEditorSettings.Path, "DVDMenuTab", presetName); // Remember its name

                    // The disc menu filter is applied only to a newly created preset. An existing
                    // preset keeps whatever filter it has.
                    BrowserModel.ActivatePreset(presetName, DVDEditorRegistration.DiscMenuFilter);
                }
            }
        }

        // IsActive property changed event handler 
        // Handle sequence new on activation
        private void OnIsActiveChanged(bool IsActive)
        {
            // Activation makes sure the library tab exists and resumes the preview. Deactivation
            // suspends it.
            if (IsActive)
            {
                AddLibraryDvdMenuTab();

                if (_dvdMenuPreviewModel != null)
                {
                    _dvdMenuPreviewModel.Resume();
                }
            }
            else
            {
                // ExecuteShowSimulator sets SuspendClosed around showing the player window, so a
                // deactivation raised during that call leaves the preview running.
                if (_dvdMenuPreviewModel != null && !SuspendClosed)
                {
                    _dvdMenuPreviewModel.Suspend();
                }
            }
        }

        /// <summary>
        /// Gets NewCommand
        /// </summary>
        /// <returns></returns>
        protected override ICommand GetNewCommand()
        {
            // Uses the factory's shared command, so every DVD editor instance exposes the same New
            // command.
            return DVDEditorModelFactory.NewCommand;
        }

        #endregion

        #region Registered player programs API

        /// <summary>
        /// Determines of the player has been opened for a particular menu
        /// </summary>
        public bool IsPlayerOpen()
        {
            // True only when a preview model exists and it reports a loaded asset.
            if (_dvdMenuPreviewModel != null && _dvdMenuPreviewModel.IsAssetLoaded)
                return true;
            return false;
        }

        /// <summary>
        ///  Opens the player with a preview menu. Allows the simulation of the dvd project
        /// </summary>
        public void OpenPlayer(IDocument document, IDVDProject project, IDVDMenu selectedMenu)
        {
            // Any null argument makes the call a no-op, so the selection, preview and command
            // state stay unchanged.
            if (document == null || project == null || selectedMenu == null)
                return;

            // Update menu Id
            SelectedMenu = selectedMenu;

            // The document is pushed to the preview only while no asset is loaded. Later calls for
            // another menu reuse the loaded document and only change the selection and info.
            if (_dvdMenuPreviewModel != null && !(_dvdMenuPreviewModel.IsAssetLoaded))
            {
                // The preview is loaded with the whole document starting at time zero.
                _dvdMenuPreviewModel.SetDocument(document, null, false, new MTime(0));
                // Render mode is switched only when the player's playee implements IDVDPlayee.
                // Other playees keep their current mode.
                if (_dvdMenuPreviewModel.Player != null && _dvdMenuPreviewModel.Player.Playee != null && _dvdMenuPreviewModel.Player.Playee is IDVDPlayee)
                    ((_dvdMenuPreviewModel.Player.Playee as IDVDPlayee).RenderMode) = IMGMode.Normal;
            }

            // Gather info about menu, current menu type
            SelectedMenuDuration = selectedMenu.Duration;

            // Player called after menu selection, set in this function
            UpdateMenuInfo(project, selectedMenu);

            // Update menu commands
            _editMenuCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Updates the dvd menu infos of the models based on the current menu selected
        /// </summary>
        public void UpdateMenuInfo(IDVDProject project, IDVDMenu selectedMenu)
        {
            // Without a timeline there is no video format to query with, so the nested models keep
            // their current menu info.
            if (TimelineModel == null)
                return;

            // Menu info is computed for the timeline's current video format, so a format change
            // yields different info for the same menu.
            VideoFormat videoFormat = TimelineModel.VideoFormat;
            using (new GBMess(RD.User, RD.DVDEditorPerformance, "DVD Editor: get button info from img"))
            {
                // Asks the DVD info service for the menu's info in the context of the project and
                // format.
                IDVDMenuInfo menuInfo = PublicInterface.Get<IDVDInfo>().GetMenuInfo(project, selectedMenu, videoFormat);
                // When no info comes back, nested models keep their previous info, unlike
                // ClosePlayer, which explicitly clears it to null.
                if (menuInfo != null)
                {
                    UpdateDVDMenuInfoOnNestedModels(this, menuInfo);
                }
            }
        }

        /// <summary>
        /// Closes the dvd project simulation
        /// </summary>
        public void ClosePlayer()
        {
            // Clearing the selection goes through the setter, which blanks the preview header.
            SelectedMenu = null;

            if (_dvdMenuPreviewModel != null)
            {
                // After unloading, OpenPlayer's IsAssetLoaded check lets the next call load the
                // document into the preview again.
                _dvdMenuPreviewModel.Unload();
            }

            // Every nested IBaseDVDEditorModel gets null menu info, so none keeps showing data for
            // the closed menu.
            UpdateDVDMenuInfoOnNestedModels(this, null);

            // Update menu commands
            _editMenuCommand.OnCanExecuteChanged();
        }

        #endregion

        #region Descriptor

        /// <summary>
        ///  Gets the description of the model. Used for the name of the model for TAU support
        /// </summary>
        public override string Description
        {
            // Fixed text used as this model's name for TAU support.
            get { return "DVD Editor Model"; }
        }

        #endregion

        #region ShowSimulatorCommand

        /// <summary>
        /// Gets ShowSimulatorCommand
        /// </summary>
        public ICommand ShowSimulatorCommand
        {
            // Created in the constructor with no can-execute callback, and also handed to the
            // preview model.
            get { return _showSimulatorCommand; }
        }

        /// <summary>
        /// ExecuteShowSimulator
        /// </summary>
        /// <param name="parameter">
        /// </param>
        private void ExecuteShowSimulator(object parameter)
        {
            // Nothing happens without both a document and a sequence.
            if (Document != null && Sequence != null)
            {
                // Test if sequence is empty
                if (DVDEditorModelFactory.IsSequenceEmpty(Sequence))
                {
                    // An empty sequence shows a message box and returns, so no simulator window is
                    // opened for an empty project.
                    string caption = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.SimulatePlay.EmptyProjectTitle");
                    string message = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.SimulatePlay.EmptyProjectMsg");
                    BraverenMessageBox.Show(Application.Current.MainWindow, message, caption, MessageBoxButton.OK, MessageBoxResult.OK);
                    return;
                }
                else
                {
                    // The document manager's instance for this document id becomes
                    // CurrentActiveObject for the command invocation.
                    IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();

                    // Update the current active object (command invocation)
                    CurrentActiveObject = docManager.GetDocument(Document.DocumentId);

                    // While the player window is being shown, OnIsActiveChanged sees SuspendClosed
                    // set and does not suspend the menu preview.
                    SuspendClosed = true;
                    // The measurement object is handed to DisposeOnIdle instead of being disposed
                    // here.
                    GBMess.DisposeOnIdle(new GBMess(DebugUser.Perf.Misc.OpenEditor, "Open DVD Simulator", new GBMessResult(TAUManager.TauMessResult), "OpenEditor"));
                    InfoPlayerWindow.EnsureVisible(this, InfoPlayerMode.InfoAndPlayerAsPlayer, Application.Current.MainWindow, true);
                    // Cleared again once EnsureVisible returns, so normal deactivation suspends
                    // the preview as before.
                    SuspendClosed = false;
                }
            }
        }

        #endregion

        #region EditMenuCommand

        /// <summary>
        /// Gets EditMenuCommand
        /// </summary>
        public ICommand EditMenuCommand
        {
            // Created in the constructor and shared with the preview model, so both surfaces use
            // the same can-execute state.
            get { return _editMenuCommand; }
        }

        /// <summary>
        /// ExecuteEditMenu
        /// </summary>
        /// <param name="parameter">
        /// </param>
        private void ExecuteEditMenu(object parameter)
        {
            // Created before the try so the finally block can always hand it to DisposeOnIdle,
            // whether or not an editor opens.
            GBMess pixieMess = new GBMess(DebugUser.Perf.Misc.OpenEditor, "DVD Editor: edit menu open time", new GBMessResult(TAUManager.TauMessResult), "OpenEditor");

            try
            {
                // Repeats the can-execute test because the command can be invoked without checking
                // CanExecute first.
                if (CanExecEditMenu(parameter))
                {
                    IEditorModelManager editorModelManager = PublicInterface.Get<IEditorModelManager>();
                    if (editorModelManager != null)
                    {
                        // The selected menu is also an object snapshot. Its object id is the only
                        // object passed to the editor manager.
                        ID[] objIDs = { (SelectedMenu as IObjectSnapshot).ObjectId };
                        ObjectsInDocument selectedObject = new ObjectsInDocument(Document, objIDs);
                        using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "GetEditorModel"))
                        {
                            // The manager returns the editor for this single object, bound to this
                            // model's CommandSequence. A null result leaves the DVD editor
                            // untouched.
                            var menuEditor = editorModelManager.GetEditorModel(selectedObject, null, CommandSequence);
                            if (menuEditor != null)
                            {
                                // Stop player before activating menu editor
                                ClosePlayer();

                                // Disable frequent resimulation and re enable after nested editor is properly initialized
                                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "UnHookDocumentChanges"))
                                {
                                    // Nested component models stop reacting to document changes
                                    // while the menu editor is open. OnMenuEditorShuttingDown
                                    // hooks them again.
                                    UnHookDocumentChanges(this, true);
                                }

                                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "OnNestedEditorOpened"))
                                {
                                    // Informs the base class that a nested editor is now open,
                                    // before it is initialised and added.
                                    OnNestedEditorOpened(menuEditor);
                                }

                                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "SetContextNavigationModel"))
                                {
                                    // The menu editor gets no context navigation model.
                                    menuEditor.SetContextNavigationModel(null, false);
                                }

                                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "editor.Initialize"))
                                {
                                    // Initialize runs only once per editor instance, so a reused
                                    // editor is not initialised twice.
                                    if (!menuEditor.IsInitialized)
                                    {
                                        menuEditor.Initialize(new MVCInfo());
                                    }
                                }

                                // When the nested editor closes we need to close the current one (since it is currently open but disabled)
                                menuEditor.ShuttingDown -= OnMenuEditorShuttingDown;
                                // Removing before adding keeps exactly one subscription when the
                                // manager returns an editor that was opened before.
                                menuEditor.ShuttingDown += OnMenuEditorShuttingDown;

                                using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "AddNestedModel"))
                                {
                                    // Dispatch focus changes to the nested editor
                                    AddNestedModel(menuEditor);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on every path, including early exits and exceptions.
                GBMess.DisposeOnIdle(pixieMess);
            }
        }

        /// <summary>
        /// True exactly when a menu is selected. OpenPlayer and ClosePlayer raise
        /// OnCanExecuteChanged after they change the selection.
        /// </summary>
        bool CanExecEditMenu(object parameter)
        {
            return ((SelectedMenu != null));
        }

        /// <summary>
        /// Undoes ExecuteEditMenu in reverse: unsubscribe, remove the nested model, leave nested
        /// mode, then re-enable document hooks.
        /// </summary>
        void OnMenuEditorShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            // Stop listening
            IEditorModel editor = sender as IEditorModel;
            // The sender is taken to be the editor subscribed in ExecuteEditMenu.
            editor.ShuttingDown -= OnMenuEditorShuttingDown;

            // Stop listening on our dispatcher
            RemoveNestedModel(editor);

            // Force an OnNestedEditorClosed event - can't wait for OnNestedModelClosed because this editor supports secondary editors
            // and we cant leave us in nested mode until this editor is really closed
            OnNestedEditorClosed(this, e);

            // Re-enable document change hooks on the nested models
            UnHookDocumentChanges(this, false);
        }

        #endregion

        #region Library menu commands

        protected override void ExecuteInsertToTimeline(object parameter)
        {
            // Menu records go to the menu list. Any other selection falls back to the movie
            // editor's insert behaviour.
            if (!AddMediaToMenuList(BrowserSelectedDbObjects))
            {
                base.ExecuteInsertToTimeline(parameter);
            }
        }

        protected override void ExecuteSendToTimeline(object parameter)
        {
            // Same split as insert: menu records are appended to the menu list, anything else uses
            // the base send behaviour.
            if (!AddMediaToMenuList(BrowserSelectedDbObjects))
            {
                base.ExecuteSendToTimeline(parameter);
            }
        }

        /// <summary>
        /// All or nothing: iterates the browser's current selection and returns false at the first
        /// non-menu record, so a mixed selection goes wholly to the timeline. Example: two menus
        /// are appended and true is returned; a menu plus a video returns false with nothing
        /// appended.
        /// </summary>
        bool AddMediaToMenuList(IList<IDbObject> dbObjects)
        {
            IList<IDbObject> menuObjects = new List<IDbObject>();

            foreach (IDbObject dbObject in BrowserSelectedDbObjects)
            {
                // Both the standard and the custom menu asset types count as menus.
                if (dbObject.Record.AssetType == _dvdMenuAssetType || dbObject.Record.AssetType == _dvdMenuAssetTypeCustom)
                {
                    menuObjects.Add(dbObject);
                }
                else
                {
                    // Menu list accepts only menu filters
                    return false;
                }
            }

            // An empty selection or a missing menu list model returns false, which hands the call
            // to the base timeline handling.
            if (DVDMenuListModel != null && menuObjects.Count > 0)
            {
                DVDMenuListModel.AppendMenuToList(menuObjects);
                return true;
            }

            return false;
        }

        public IDVDMenuListModel DVDMenuListModel
        {
            get
            {
                return _dvdMenuListModel;
            }
            // Only the constructor assigns it.
            private set
            {
                _dvdMenuListModel = value;
            }
        }

        public IDVDChapterListModel DVDChapterListModel
        {
            get { return _dvdChapterListModel; }
        }

        public IMenuOverlayModel MenuOverlayModel
        {
            get { return _menuOverlayModel; }
        }

        public DVDMenuPreviewModel DVDMenuPreviewModel
        {
            get { return _dvdMenuPreviewModel; }
        }

        public IDVDToolbarModel DVDToolbarModel
        {
            get
            {
                return _dvdToolbarModel;
            }
        }

        /// <summary>
        /// Duration of the menu last opened in the player. OpenPlayer sets it.
        /// </summary>
        public MTime SelectedMenuDuration
        {
            get
            {
                return _selectedMenuDuration;
            }
            private set
            {
                // Change notification is raised only for a different value, so reopening the same
                // menu does not notify.
                if (_selectedMenuDuration != value)
                {
                    _selectedMenuDuration = value;
                    OnPropertyChanged("SelectedMenuDuration");
                }
            }
        }

        /// <summary>
        /// Update the selected menu name in display
        /// It gets the selected menu name on top of the preview panel
        /// </summary>
        private void UpdateSelectedMenuName()
        {
            // Check if there is a project
            if (_project == null || SelectedMenu == null || SelectedMenu.ObjectId.IsInvalid())
            {
                // The header is cleared when there is no project, no selected menu or an invalid
                // menu id.
                _dvdMenuPreviewModel.Name = string.Empty;
                return;
            }

            // The menu's position in the project is zero-based, so +1 gives the shown number:
            // index 0 is shown as "Menu 1" and index 2 as "Menu 3".
            ID projectId = (SelectedMenu as IObjectSnapshot).ObjectId;

            // Get the selected menu index
            uint selectedMenuIndex = _project.GetMenuIndex(projectId);

            // Update the Preview panel header with the Menu name in format "Menu 1"
            _dvdMenuPreviewModel.Name = string.Format("{0} {1}", _menuString,
                (selectedMenuIndex + 1).ToString());
        }
        #endregion

        #region Public IDVDEditorModel Interface

        /// <summary>
        /// Exposes the base class's UpdatePlayerPosition through the IDVDEditorModel interface
        /// without changing its behaviour.
        /// </summary>
        void IDVDEditorModel.UpdatePlayerPosition(MTime newPosition)
        {
            base.UpdatePlayerPosition(newPosition);
        }
        #endregion

        #region Pixie's mosaic support over

        /// <summary>
        /// Set DualMode on/off
        /// </summary>
        public override bool IsDualMode
        {
            // Pass-through to the base value, which the setter keeps in step with the menu
            // preview.
            get
            {
                return base.IsDualMode;
            }
            set
            {
                // The inequality check ends the round trip: the preview raises IsDualMode,
                // OnDVDMenuPreviewModelPropertyChanged assigns the same value back, and this test
                // stops it.
                if (base.IsDualMode != value)
                {
                    base.IsDualMode = value;
                    // The preview follows the editor only when it exists.
                    if (_dvdMenuPreviewModel != null)
                        _dvdMenuPreviewModel.IsDualMode = IsDualMode;

                }
            }
        }

        #endregion

        #region DVD-Specific methods

        /// <summary>
        /// Gets or sets the height of the DVD menu panel
        /// </summary>
        public double DVDMenuHeight
        {
            // NaN means no explicit height. It is what LoadNavigationSettings and RestoreMetadata
            // assign when nothing is stored.
            get
            {
                return _dvdMenuHeight;
            }
            set
            {
                // Infinite values are ignored. NaN never compares equal, so assigning NaN always
                // stores it and raises DVDMenuHeight even when it was already NaN.
                if ((_dvdMenuHeight != value) && (!double.IsInfinity(value)))
                {
                    _dvdMenuHeight = value;
                    OnPropertyChanged("DVDMenuHeight");
                }
            }
        }

        #endregion

        #region IMovieEditorModel

        /// <summary>
        /// Gets a value indicating whether the mask is supported in DVD Editor.
        /// The current value is false as this feature is not supported yet. To activate you need to refactor the mask code from _MEAA.
        /// </summary>
        public override bool IsMaskEnable
        {
            // Always false for this editor, whatever the base class reports.
            get
            {
                return false; // Masks are not supported in DVD editor yet
            }
        }

        #endregion

        #region Override Base Class Methods

        protected override string GetDocumentsFolder(IFolderSettingsInspectorControlPanelModel settings)
        {
            // Without a settings panel, an empty folder path is returned.
            if (settings == null)
            {
                return string.Empty;
            }

            string DocumentsFolder = settings.DvdDocumentsFolder;
            string DefaultFolder = settings.DefaultDocumentsFolder;

            // The DVD folder is preferred, with the general default folder as the fallback passed
            // to the base helper.
            return GetOrCreateDocumentsFolder(DocumentsFolder, DefaultFolder);
        }

        protected override void SetDocumentsFolder(IFolderSettingsInspectorControlPanelModel settings, string documentFolder)
        {
            if (settings != null)
            {
                // Only the property is updated. Unlike SaveDefaultOpenFolder, no SaveChanges call
                // is made here.
                settings.DvdDocumentsFolder = documentFolder;
            }
        }

        protected override string ProjectName { get { return StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel"); } }
        protected override string GetProjectFileExtensionWhPrefix(string extension)
        {
            // The DVD prefix is placed in front of the supplied extension string.
            return (ProjectFileTypes.DVDFileExtPrefix + extension);
        }
        protected override uint ProjectAssetTypeId
        {
            // The type id is looked up on each read rather than taken from _dvdProjectAssetType.
            get { return AssetDbHelper.GetTypeId("DVDProject"); }
        }
        protected override ITimelineModel CreateTimelineModel()
        {
            // The timeline is created as an IDVDTimelineModel, which the constructor later passes
            // to the nested DVD models.
            return ClassTypeImplementingInterface.CreateInstance<IDVDTimelineModel>();
        }
        protected override string ModelName
        {
            // Also the key used when registering and unregistering with TAUManager.
            get { return "DVDEditorModel"; }
        }
        protected override IDocument Document
        {
            get
            {
                return base.Document;
            }
            set
            {
                // The old document's Changed handler is removed before anything else, so changes
                // to a replaced document no longer reach OnDocument_Changed.
                if (Document != null)
                {
                    Document.Changed -= OnDocument_Changed;
                }

                if (value != null)
                {
                    // Nested component models get the new document before the base property
                    // changes, each looked up again by document id.
                    UpdateDocumentOnNestedModels(this, value.DocumentId);
                }
                else
                {
                    // A null document detaches all nested component models and unloads the menu
                    // preview.
                    RemoveDocumentFromNestedModels(this);
                }

                // Only after the base stores the new value does the Document getter return it,
                // which the subscription below relies on.
                base.Document = value;

                if (Document != null)
                {
                    // Subscribes to the document now stored in the base, which is the one later
                    // detached in Shutdown or on the next assignment.
                    Document.Changed += OnDocument_Changed;
                }

                // Update project
                UpdateProject(value);
            }
        }
        private void OnDocument_Changed(object sender, DocumentChangedEventArgs e)
        {
            // The work is queued on the application dispatcher at Send priority. The conditions
            // are evaluated when it runs, not when the event fires.
            AppDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new Action(() =>
            {
                // Only Modified changes are handled, and only while a document and project are
                // present.
                if (Document != null && e.ChangeType == DocumentChangeType.Modified && _project != null)
                {
                    // The selection is re-read from the project's Selected flags. When no menu is
                    // flagged this becomes null and the header is cleared, but menu info is left
                    // as is.
                    SelectedMenu = GetSelectedMenu();
                    if (SelectedMenu != null)
                    {
                        UpdateMenuInfo(_project, SelectedMenu);
                    }
                }
            }));
        }

        /// <summary>
        /// Get the menu selected
        /// </summary>
        /// <returns>The selected menu (null if no any)</returns>
        private IDVDMenu GetSelectedMenu()
        {
            // Without a project there is nothing to scan.
            if (_project == null)
            {
                return null;
            }

            IDVDMenu menuSel = null;
            // Linear scan over the project's menus. The first one flagged Selected wins, and null
            // is returned when none is.
            uint menuCount = _project.MenuCount;
            for (uint i = 0; i < menuCount; ++i)
            {
                IDVDMenu menuTmp = _project.GetMenu(i);

                if (menuTmp.Selected)
                {
                    menuSel = menuTmp;
                    break;
                }
            }

            return menuSel;
        }

        protected override void OpenPlayerWithDocument(IPreviewMediaPlayerModel preview, IDocument document)
        {
            // The preview gets this editor's sequence rather than the document root.
            ISequence sequence = GetSequence(document);
            if (sequence != null)
            {
                // Playback starts at the timeline scrubber position, or at zero when there is no
                // timeline.
                preview.SetClip(sequence, (MTime)(TimelineModel != null ? TimelineModel.ScrubberTime : 0));
            }
        }

        protected override bool IsThisMyFactory(IEditorModelFactory Factory)
        {
            // Type test only: any instance of DVDEditorModelFactory or a subclass is accepted.
            return (Factory is DVDEditorModelFactory);
        }

        protected override void SetName()
        {
            string editorName;
            // An unsaved project gets the translated "New" label, a saved one its file name, both
            // after the translated title and ": ".
            if (string.IsNullOrEmpty(FilePath))
            {
                editorName = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.New");
            }
            else
            {
                // GetFileName keeps only the last path segment, extension included.
                editorName = System.IO.Path.GetFileName(FilePath);
            }

            Name = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Title") + ": " + editorName;
        }

        /// <summary>
        /// The implementation for the GetPreviewModel method
        /// </summary>
        /// <param name="viewerMode"></param>
        /// <returns></returns>
        protected override IGenericPreviewModel GetPreviewModel(PlayerBarViewModes viewerMode)
        {
            // Menu mode uses the DVD menu preview when it exists. All other modes, or a missing
            // preview, use the base choice.
            if (viewerMode == PlayerBarViewModes.Menu && _dvdMenuPreviewModel != null)
                return _dvdMenuPreviewModel;
            
            return base.GetPreviewModel(viewerMode);
        }

        protected override void CleanupRenderFiles()
        {
            // The base cleans its own render files first, then the menu preview's player does the
            // same.
            base.CleanupRenderFiles();

            // Cleanup render files for DVD MenuPreview
            if (DVDMenuPreviewModel != null && DVDMenuPreviewModel.Player != null)
            {
                // Only reached when both the preview and its player exist.
                DVDMenuPreviewModel.Player.CleanupRenderFiles();
            }
        }

        /// <summary>
        /// Gets the application dispatcher
        /// </summary>
        private System.Windows.Threading.Dispatcher AppDispatcher
        {
            get
            {
                // Read once from Application.Current on first use and cached afterwards.
                if (_appDispatcher == null)
                {
                    _appDispatcher = Application.Current.Dispatcher;
                }
                return _appDispatcher;
            }
        }

        /// <summary>
        /// Gets or sets the selected menu and updates its displayed name
        /// </summary>
        private IDVDMenu SelectedMenu
        {
            get
            {
                return _selectedMenu;
            }
            set
            {
                // Every assignment, even of the same menu, refreshes the preview header.
                _selectedMenu = value;
                UpdateSelectedMenuName();
            }
        }

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DVDEditorModel()
        {
            // Asset type ids are resolved once per instance and compared by value later.
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _dvdProjectAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDProject);
            _dvdMenuAssetType = AssetDbHelper.GetTypeId(DVDEditorAssetTypes.DVDMenu);
            _dvdMenuAssetTypeCustom = AssetDbHelper.GetTypeId(TitleEditorAssetTypes.MenuProject);

            // Both commands are built before the preview model so the same instances can be handed
            // to it.
            _editMenuCommand = new ModelCommand(new ModelCommandExecute(ExecuteEditMenu), new ModelCommandCanExecute(CanExecEditMenu));
            _showSimulatorCommand = new ModelCommand(new ModelCommandExecute(ExecuteShowSimulator), null);

            // Enable speed shuttle feature
            TimelineModel.Features |= TimelineFeatures.SpeedShuttle;

            // Add timeline property changed handler
            TimelineModel.PropertyChanged += new PropertyChangedEventHandler(OnTimelineModel_PropertyChanged);

            // Create and add nested menu overlay model
            _menuOverlayModel = ClassTypeImplementingInterface.CreateInstance<IMenuOverlayModel>();
            // Each nested model is added after it is configured.
            AddNestedModel(_menuOverlayModel);

            // Create and add nested menu preview model
            _dvdMenuPreviewModel = new DVDMenuPreviewModel(_menuOverlayModel);
            // The preview's buttons use these same command objects, so can-execute changes raised
            // here reach them.
            _dvdMenuPreviewModel.EditMenuCommand = _editMenuCommand;
            _dvdMenuPreviewModel.ShowSimulatorCommand = _showSimulatorCommand;
            // Dual mode changes made in the preview flow back through this handler into
            // IsDualMode.
            _dvdMenuPreviewModel.PropertyChanged += OnDVDMenuPreviewModelPropertyChanged;
            // The preview starts with the editor's current dual mode.
            _dvdMenuPreviewModel.IsDualMode = IsDualMode;
            // Added only after its events and commands are set.
            AddNestedModel(_dvdMenuPreviewModel);

            // Set Player quality
            UpdateMenuPlayerQuality();

            // Create and add nested menu list model
            DVDMenuListModel = ClassTypeImplementingInterface.CreateInstance<IDVDMenuListModel>();
            // Mirrors list emptiness and selected menu colour into the preview.
            DVDMenuListModel.PropertyChanged += OnDVDMenuListModelPropertyChanged;
            // Activating the menu list switches the viewer to Menu mode.
            DVDMenuListModel.MenuListActivated += OnMenuListActivated;
            // The menu list gets the timeline as its DVD timeline.
            DVDMenuListModel.TimelineModel = TimelineModel as IDVDTimelineModel;
            AddNestedModel(DVDMenuListModel);

            // Create and add nested chapter list model
            _dvdChapterListModel = ClassTypeImplementingInterface.CreateInstance<IDVDChapterListModel>();
            // Gets the same DVD timeline as the menu list.
            _dvdChapterListModel.TimelineModel = TimelineModel as IDVDTimelineModel; // Add references to the models that should not have any interactions
            // Receives the timeline preview's player.
            _dvdChapterListModel.TimelinePlayerModel = TimelinePreviewModel.M_Player;
            // A chapter request for the menu view switches the viewer to Menu mode.
            _dvdChapterListModel.RequestMenuView += OnRequestMenuView;
            // Added after its references and handlers are set.
            AddNestedModel(_dvdChapterListModel);

            // Tell menu list to refresh chapter list when the menu list changes
            DVDMenuListModel.ChapterListModel = _dvdChapterListModel;

            // Create and add nested menu toolbar model
            _dvdToolbarModel = ClassTypeImplementingInterface.CreateInstance<IDVDToolbarModel>();
            // The toolbar is given only the timeline.
            _dvdToolbarModel.TimelineModel = TimelineModel as IDVDTimelineModel; // Add references to the models that should not have any interactions
            // Last nested model added, after the menu list and chapter list wiring.
            AddNestedModel(_dvdToolbarModel);

            // Load strings
            _menuString = StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Menu");

            // Register Model for TAU.  ModelName will be the key.
            TAUManager.RegisterObject(ModelName, this);
        }

        #endregion

        /// <summary>
        /// The implementation for the LoadNavigationSettings method
        /// </summary>
        protected override void LoadNavigationSettings()
        {
            // Missing settings fall back to the "DVDMenu" mode and NaN heights.
            ISettings settings = PublicInterface.Get<ISettings>();
            // Do not init the dvdmenu height to a default value to prevent it's Min/Max constraints from being invoked
            if (IsFeatureEnabled[PixieFeatureenum.PIX_UI_Player2.ToString()])
            {
                // Stored values are used only when the feature flag is on.
                NavigationMode = settings != null ? settings.ReadSettingString(GetSettingsPath(), "NavigationMode", "DVDMenu") : "DVDMenu";
                NavigationHeight = settings != null ? settings.ReadSettingDouble(GetSettingsPath(), "NavigationHeight", double.NaN) : double.NaN;
                // Set through the property, so a stored infinity is ignored and NaN leaves the
                // height unset.
                DVDMenuHeight = settings != null ? settings.ReadSettingDouble(GetSettingsPath(), "DVDMenuHeight", double.NaN) : double.NaN;
            }
            else
            {
                // Disable dvd menu for builds without pixie p2 UI feature
                NavigationMode = "DVDMenu";
                // With the feature off, stored values are ignored and both heights are NaN.
                NavigationHeight = double.NaN;
                // Goes through the setter, so a change notification is raised even when the height
                // was already NaN.
                DVDMenuHeight = double.NaN;
            }
        }

        protected override void SaveNavigationSettings()
        {
            // The base saves its own navigation values first. Only the DVD menu height is added
            // here.
            base.SaveNavigationSettings();

            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // Written whatever its value, including NaN.
                settings.WriteSettingDouble(GetSettingsPath(), "DVDMenuHeight", DVDMenuHeight);
            }
        }

        /// <summary>
        /// Listens for "IsDualMode" property changes on our nested DVD Menu preview model
        /// </summary>
        void OnDVDMenuPreviewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the preview's IsDualMode change is mirrored. Other properties are ignored.
            if (e.PropertyName == "IsDualMode")
            {
                // Sender is expected to be the preview this model subscribed to in its
                // constructor.
                DVDMenuPreviewModel dvdMenuPreviewModel = sender as DVDMenuPreviewModel;

                // Goes through the IsDualMode setter, whose inequality check makes the echo from
                // the preview a no-op.
                IsDualMode = dvdMenuPreviewModel.IsDualMode;
            }
        }

        /// <summary>
        /// Listens for "IsMenuListEmpty" property changes on our nested DVD Menu List model
        /// </summary>
        void OnDVDMenuListModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only two property names are mirrored from the menu list into the preview. Every
            // other name falls through.
            switch (e.PropertyName)
            {
                case "IsMenuListEmpty":
                    // The preview follows whether the menu list has any menus.
                    _dvdMenuPreviewModel.IsMenuListEmpty = DVDMenuListModel.IsMenuListEmpty;
                    break;

                case "SelectedMenuColor":
                    // The list's colour is cast to a WPF Brush before the preview gets it.
                    _dvdMenuPreviewModel.MenuColor = (System.Windows.Media.Brush)DVDMenuListModel.SelectedMenuColor;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Only a VideoFormat change can alter the player quality, so other timeline properties are
        /// ignored.
        /// </summary>
        void OnTimelineModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "VideoFormat")
            {
                // Recomputes quality for the new format's width.
                UpdateMenuPlayerQuality();
            }
        }

        /// <summary>
        /// Maps the timeline's horizontal resolution to the menu player's forced display quality.
        /// </summary>
        private void UpdateMenuPlayerQuality()
        {
            // Without a timeline there is no format and nothing changes.
            if (TimelineModel != null)
            {
                VideoFormat vf = TimelineModel.VideoFormat;
                // PixelX is nullable. A format with no width leaves quality unchanged.
                if (vf.PixelX != null)
                {
                    // Zero or negative widths are ignored.
                    int pixelX = (int)vf.PixelX;
                    if (pixelX <= 0)
                        return;
                    // Repeating the last width is skipped, e.g. two VideoFormat changes that both
                    // give 720 do the work once.
                    if (pixelX == _prevResolutionX)
                        return;
                    // The width is recorded before the player check, so a later call with the same
                    // width returns early even if no player was present this time.
                    _prevResolutionX = pixelX;

                    if (_dvdMenuPreviewModel != null && _dvdMenuPreviewModel.Player != null)
                    {
                        // Widths above 1280 force full HD display quality, so 1920 gives DQ_Full
                        // while 1280 or 720 give DQ_Auto.
                        _dvdMenuPreviewModel.Player.ForceDisplayQuality = (pixelX > 1280) ? RTDisplayQuality.DQ_Full : RTDisplayQuality.DQ_Auto;
                    }
                }
            }
        }

        #region Interface IXWindowModelControl <implementation>

        /// <summary>
        /// Shut down this model.
        /// </summary>
        public override bool Shutdown()
        {
            // Unregister Model for TAU. 
            TAUManager.UnregisterObject(ModelName);

            // Handlers are detached and the preview unloaded before base shutdown runs.
            if (_dvdMenuPreviewModel != null)
            {
                _dvdMenuPreviewModel.PropertyChanged -= OnDVDMenuPreviewModelPropertyChanged;
                // Releases what the preview has loaded.
                _dvdMenuPreviewModel.Unload();
            }

            if (_dvdChapterListModel != null)
            {
                // Detaches the chapter list's menu view request.
                _dvdChapterListModel.RequestMenuView -= OnRequestMenuView;
            }

            if (_dvdMenuListModel != null)
            {
                // Both menu list handlers added in the constructor are removed.
                _dvdMenuListModel.PropertyChanged -= OnDVDMenuListModelPropertyChanged;
                _dvdMenuListModel.MenuListActivated -= OnMenuListActivated;
            }

            if (TimelineModel != null)
            {
                // Stops quality updates from timeline format changes.
                TimelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;
            }

            if (Document != null)
            {
                // Matches the subscription made in the Document setter.
                Document.Changed -= OnDocument_Changed;
            }

            // The handlers above are already detached even when the base reports failure.
            if (!base.Shutdown())
                return false;

            return true;
        }

        #endregion

        #region Interface IAppPartModel <implementation>

        /// <summary>
        /// Load a document.
        /// </summary>
        public override object objData
        {
            // Chooses what to load from the value's runtime type: library objects, a sequence to
            // convert, an existing file path, or anything else, which yields an empty project.
            set
            {
                // Null is ignored and the current document stays.
                if (value == null)
                {
                    return;
                }

                IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
                // Without a document manager nothing is created or opened.
                if (documentManager == null)
                {
                    return;
                }

                // A list of library objects takes precedence over the other cases. An empty list
                // falls through to the later type checks.
                var dbObjects = value as IList<IDbObject>; //UI list sends collection of DbObjects
                if (dbObjects != null && dbObjects.Count > 0)
                {
                    ///For existing dvd project
                    foreach (IDbObject dbObject in dbObjects)
                    {
                        DbFileRecord dbFileRecord = dbObject.Record as DbFileRecord;

                        // The first record of the DVD project asset type is opened.
                        if (dbFileRecord != null && dbFileRecord.AssetType == _dvdProjectAssetType)
                        {
                            // If opening fails, a fresh empty project replaces it.
                            if (!this.OpenDocFile(dbFileRecord.FullPath))
                            {
                                CreateEmptyProject();
                            }
                            // Returns after the first project record, so further objects in the
                            // list are ignored.
                            return;
                        }
                    }

                    ///For first media object 
                    if (Document == null)
                    {
                        // Stereo (channels 0 and 1) 16 bit independent PCM at 44,100 samples per
                        // second; the same settings are used in CreateEmptyProject.
                        AudioFormat outputFormat = new AudioFormat();
                        outputFormat.AudioType = AudioType.PCM;
                        outputFormat.Channels = Routings.Channel0 | Routings.Channel1;
                        outputFormat.SamplesPerSecond = 44100;

                        // Uses document index 1 and the first video format preset, whatever the
                        // user has selected. CreateEmptyProject uses the selected preset instead.
                        uint documentId = documentManager.NewDVDProjectDocument(
                            1,
                            VideoFormatPresets.Presets[0].VideoSourceInfo.VideoFormat,
                            outputFormat,
                            GetAutoNamedFilePath()
                            );
                        // When lookup or sequence retrieval fails, the new document is not
                        // attached and the editor keeps its current state.
                        IDocument document = documentManager.GetDocument(documentId);
                        if (document != null)
                        {
                            // FilePath is taken from the document's file name before the document
                            // and sequence are set.
                            this.FilePath = GetFilenamefromDisk(document.FileName);
                            ISequence sequence = GetSequence(document);
                            if (sequence != null)
                            {
                                // Attaches the new document and its sequence together.
                                SetDocumentAndSequence(document, sequence);
                                return;
                            }
                        }
                    }

                    ///For drag and drop existing model
                    else
                    {
                        // With a document already loaded, the dropped media is inserted into the
                        // existing timeline.
                        InsertMediaToTimeline(dbObjects);
                    }
                }
                else if (value is ICreateDVDFromSequence)
                {
                    // Add default Destination DVD model compatibility - create an dvd project from a sequence
                    ICreateDVDFromSequence movieSequence = value as ICreateDVDFromSequence;

                    // Check the sequence given
                    bool isSequenceEmpty = true;
                    // A missing object or missing sequence counts as empty.
                    if (movieSequence != null && movieSequence.Sequence != null)
                    {
                        isSequenceEmpty = DVDEditorModelFactory.IsSequenceEmpty(movieSequence.Sequence);
                    }

                    // An empty sequence gives a blank project instead of a conversion.
                    if (isSequenceEmpty)
                    {
                        CreateEmptyProject();
                    }
                    else
                    {
                        // Builds the DVD project from the given sequence's object id.
                        CreateFromSequence(movieSequence.Sequence);
                    }
                }
                else if (value is string && File.Exists(value as string))
                {
                    // An existing file is opened directly. A failed open falls back to an empty
                    // project.
                    if (!this.OpenDocFile(value as string))
                    {
                        CreateEmptyProject();
                    }
                }
                else
                {
                    // Any other value, including a path that does not exist, creates an empty
                    // project.
                    CreateEmptyProject();
                }
            }
        }

        private void CreateEmptyProject()
        {
            // The current document and sequence are cleared first, so a failure below leaves the
            // editor without a document.
            SetDocumentAndSequence(null, null);
            AudioFormat outputFormat = new AudioFormat();
            outputFormat.AudioType = AudioType.PCM;
            outputFormat.Channels = Routings.Channel0 | Routings.Channel1;
            outputFormat.SamplesPerSecond = 44100;

            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();

            // Only the SD branch passes this index.
            uint documentIndex = 1;

            // The video format comes from the preset selected in the project settings panel.
            int indexPreset = PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>().SelectedPresetNumber;

            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            // Returns after clearing, so the editor stays with no document.
            if (documentManager == null)
            {
                return;
            }

            uint documentId;
            // The HD option feature flag decides which document manager call creates the project.
            if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.PIX_Video3_HD_Option_Feature) == false)
            {
                // SD version
                documentId = documentManager.NewDVDProjectDocument(
               documentIndex,
               VideoFormatPresets.Presets[indexPreset].VideoSourceInfo.VideoFormat,
               outputFormat,
               GetAutoNamedFilePath()
               );
            }
            else
            {
                // HDSKU version
                documentId = documentManager.NewDVDProjectDocumentHDSKU(
                VideoFormatPresets.Presets[indexPreset].VideoSourceInfo.VideoFormat,
                outputFormat,
                GetAutoNamedFilePath()
                );
            }

            IDocument document = documentManager.GetDocument(documentId);
            if (document != null)
            {
                // A null file name leaves FilePath as it was.
                if (document.FileName != null)
                {
                    this.FilePath = GetFilenamefromDisk(document.FileName);
                }
                // The document is attached only when its sequence can be found.
                ISequence sequence = GetSequence(document);
                if (sequence != null)
                {
                    SetDocumentAndSequence(document, sequence);
                }
            }
        }

        /// <summary>
        /// Creates a DVD project from an existing movie sequence, without the audio and preset
        /// settings that CreateEmptyProject passes.
        /// </summary>
        private void CreateFromSequence(ISequence movieSequence)
        {
            // Cleanup things
            SetDocumentAndSequence(null, null);

            // As in CreateEmptyProject, a missing manager returns after the cleanup, leaving no
            // document.
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
            if (documentManager == null)
            {
                return;
            }

            uint documentId = documentManager.NewDVDProjectDocument(
                movieSequence.ObjectId,
                GetAutoNamedFilePath()
                );
            IDocument document = documentManager.GetDocument(documentId);
            if (document != null)
            {
                // FilePath changes only when the new document reports a file name.
                if (document.FileName != null)
                {
                    this.FilePath = GetFilenamefromDisk(document.FileName);
                }
                ISequence sequence = GetSequence(document);
                if (sequence != null)
                {
                    // Attached only when a sequence is found in the new document.
                    SetDocumentAndSequence(document, sequence);
                }
            }
        }

        /// <summary>
        ///  Returns the sequence of the provided document
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        protected override ISequence GetSequence(IDocument document)
        {
            // A null document yields no sequence.
            if (document == null)
            {
                return null;
            }

            // A custom sequence id, when present, takes priority over the project's buckets.
            ID customSequencerId = GetCustomSequenceId();
            if (customSequencerId != null)
            {
                return document.GetObject(customSequencerId).As<ISequence>();
            }

            // Otherwise the root object must be a DVD project.
            IObjectSnapshot rootObject = document.GetObject(document.RootObjectId);
            if (rootObject.Is<IDVDProject>())
            {
                IDVDProject project = rootObject.As<IDVDProject>();

                // Get the first bucket of the dvd menu
                if (project.BucketCount > 0)
                {
                    // The sequence of bucket 0 is used. A project with no buckets yields null.
                    return project.GetBucket(0).GetSequence();
                }
            }

            // Also reached when the root is not a DVD project.
            return null;
        }

        /// <summary>
        /// Generates an auto named project file and returns its full path
        /// </summary>
        /// <returns></returns>
        protected override string GetAutoNamedFilePath()
        {
            // Builds a project file name from the translated "new project" label plus the DVD
            // extension in the DVD folder.
            var settings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();

            // Get unique project filepath
            string defaultProjectPath = Path.Combine(settings.DvdDocumentsFolder, StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.NewProject") + ProjectFileTypes.DVDFileTypeExtended);
            // Whatever file name AutonameFile returns for that DVD-folder path is kept, and only
            // that name is placed under TempDocumentsFolder.
            string autoProjectPath = Path.Combine(settings.TempDocumentsFolder, Path.GetFileName(FileUtil.AutonameFile(defaultProjectPath)));

            return autoProjectPath;
        }

        /// <summary>
        /// Keeps _project in step with the document's root object.
        /// </summary>
        private void UpdateProject(IDocument document)
        {
            if (document != null)
            {
                IObjectSnapshot rootObject = document.GetObject(document.RootObjectId);
                if (rootObject.Is<IDVDProject>())
                {
                    // Set only when the root is an IDVDProject. A non-null document whose root is
                    // something else leaves the previous project in place.
                    _project = rootObject.As<IDVDProject>();
                    return;
                }
            }
            else
            {
                // Only a null document clears the project.
                _project = null;
            }
        }

        /// <summary>
        /// Update the DVD Menu Info on all the nested node models
        /// </summary>
        /// <param name="Model">The node model</param>
        /// <param name="NewDVDMenuInfo">The new dvd menu info</param>
        private void UpdateDVDMenuInfoOnNestedModels(IModel Model, IDVDMenuInfo NewDVDMenuInfo)
        {
            // Only direct nested models are visited, not nested models of nested models.
            if (Model.HasNestedModels)
            {
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    // Models not implementing IBaseDVDEditorModel are skipped.
                    if (nestedModel is IBaseDVDEditorModel)
                    {
                        (nestedModel as IBaseDVDEditorModel).DVDMenuInfo = NewDVDMenuInfo;
                    }
                }
            }
        }

        /// <summary>
        /// Update the Document on all the nested node models
        /// </summary>
        /// <param name="Model">The node model</param>
        /// <param name="NewDocumentId">The new document id</param>
        private void UpdateDocumentOnNestedModels(IModel Model, uint NewDocumentId)
        {
            // Nothing is updated when there are no nested models or no document manager.
            if (Model.HasNestedModels)
            {
                IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
                if (documentManager == null)
                {
                    return;
                }
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    // Only DVD component models take a document. Each gets the manager's instance
                    // for the given id.
                    if (nestedModel is IBaseDVDEditorComponentsModel)
                    {
                        // Sometimes the new document is not using the new dvd project. Always look for the new document based on the new document id - the DVD project of the new document
                        (nestedModel as IBaseDVDEditorComponentsModel).Document = documentManager.GetDocument(NewDocumentId);
                    }
                }
            }
        }

        /// <summary>
        /// Disable hooking and unhooking the document changed on the nested node models
        /// </summary>
        /// <param name="Model">The node model</param>
        /// <param name="unhook">Set it to true to disable document changes, set it to false to enable hooking</param>
        private void UnHookDocumentChanges(IModel Model, bool unhook)
        {
            // Walks the direct nested models only, like the other helpers here.
            if (Model.HasNestedModels)
            {
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    if (nestedModel is IBaseDVDEditorComponentsModel)
                    {
                        IBaseDVDEditorComponentsModel dvdEditorModel = nestedModel as IBaseDVDEditorComponentsModel;
                        // true disables document change handling and false enables it again.
                        // ExecuteEditMenu and OnMenuEditorShuttingDown call it as a pair.
                        if (unhook)
                        {
                            dvdEditorModel.UnHookDocumentChanges();
                        }
                        else
                        {
                            dvdEditorModel.HookDocumentChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove the document from nested node models
        /// </summary>
        /// <param name="Model">The node model</param>
        private void RemoveDocumentFromNestedModels(IModel Model)
        {
            // Called from the Document setter when the new value is null.
            if (Model.HasNestedModels)
            {
                foreach (IModel nestedModel in Model.NestedModels)
                {
                    // DVD component models lose their document.
                    if (nestedModel is IBaseDVDEditorComponentsModel)
                    {
                        (nestedModel as IBaseDVDEditorComponentsModel).Document = null;
                    }
                    else if (nestedModel == DVDMenuPreviewModel)
                    {
                        // The preview is not a component model, so it is unloaded instead.
                        DVDMenuPreviewModel.Unload();
                    }
                }
            }
        }

        /// <summary>
        /// Update navigation mode when starting to drag a DVD menu.
        /// </summary>
        protected override void OnBrowserDragStarted(object sender, BrowserItemEventArgs e)
        {
            // The base handling runs first, then the dragged record's asset type is looked up in
            // the library.
            base.OnBrowserDragStarted(sender, e);
            uint assetType = BrowserModel.LibraryModel.GetDbObject(e.RecordId).Record.AssetType;
            // Dragging either kind of menu switches the navigation area to the DVD menu view.
            if (assetType == _dvdMenuAssetType || assetType == _dvdMenuAssetTypeCustom)
            {
                NavigationMode = "DVDMenu";
            }
        }

        /// <summary>
        /// Raised by the menu list. It switches the viewer to the menu preview.
        /// </summary>
        private void OnMenuListActivated(object sender)
        {
            ViewerMode = PlayerBarViewModes.Menu;
        }

        /// <summary>
        /// Raised by the chapter list, with the same effect as menu list activation.
        /// </summary>
        private void OnRequestMenuView(object sender)
        {
            ViewerMode = PlayerBarViewModes.Menu;
        }

        /// <summary>
        /// OnCommandExecuted callback, set the player mode to DVD when necessary
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            // Base handling runs before any view switching here.
            base.OnCommandExecuted(sender, e);

            // Switch view mode according to recently executed command
            ICommandInfo command = e.CustomCommandInfo;

            // These three command types switch to the timeline view even for simulated commands,
            // since this test comes before the Simulate check.
            if (command.CommandType == typeof(IDVDAdjustProgramCommand) ||
                command.CommandType == typeof(IDVDLinkButtonToPositionCommand) ||
                command.CommandType == typeof(IDVDBucketAnchorMoveCommand))
            {
                ViewerMode = PlayerBarViewModes.Timeline;
            }

            // Simulated commands stop here, so they cause no requery and no switch to the menu
            // view.
            if (command.Simulate)
            {
                return;
            }

            // Asks WPF to re-evaluate CanExecute on commands now that the document changed.
            CommandManager.InvalidateRequerySuggested();

            // Change the player to DVD menu
            if (command.CommandType == typeof(IDVDAddItemsCommand) ||
                command.CommandType == typeof(IDVDPopulateSceneSelectionCommand) ||
                command.CommandType == typeof(IDVDMenuSelectButtonCommand) ||
                command.CommandType == typeof(IDVDLinkButtonToPositionCommand) ||
                command.CommandType == typeof(IDVDBucketAnchorSetCommand) ||
                command.CommandType == typeof(IDVDProgramChainSelectCommand))
            {
                // Applied after the timeline switch above, so the later assignment wins: a
                // non-simulated IDVDLinkButtonToPositionCommand ends in Menu mode, a simulated one
                // in Timeline mode.
                ViewerMode = PlayerBarViewModes.Menu;
            }
        }

        #endregion

        /// <summary>
        /// Restores navigation layout from the sequence's stored metadata, falling back to settings
        /// when none is stored.
        /// </summary>
        protected override void RestoreMetadata()
        {
            if (Sequence != null && Document != null)
            {
                // Metadata is read from the document's snapshot of the current sequence.
                IObjectSnapshot seq_snap = Document.GetObject(Sequence.ObjectId) as IObjectSnapshot;
                if (seq_snap != null)
                {
                    // A sequence without stored metadata uses the values from settings instead.
                    string seqMetadata = seq_snap.GetMetadata("MovieEditorMetadata") as string;

                    if (seqMetadata != null)
                    {
                        // Create & populate bag
                        ValuePropertyBag mov_vpbag = CreateMetaDataBag();
                        // The bag starts from the current values and the stored XML is merged over
                        // it.
                        mov_vpbag.XMLMerge(seqMetadata);

                        // Reset default properties
                        NavigationMode = (mov_vpbag.GetProperty("NavigationMode") as ValuePropertyString).Value;

                        // A missing or non-double height gives NaN, meaning no explicit height.
                        ValuePropertyBase navigationModeHeight = mov_vpbag.GetProperty("NavigationHeight");
                        if (navigationModeHeight is ValuePropertyDouble)
                        {
                            NavigationHeight = (navigationModeHeight as ValuePropertyDouble).Value;
                        }
                        else
                        {
                            NavigationHeight = double.NaN;
                        }

                        // Same rule as the navigation height, applied to the DVD menu height.
                        ValuePropertyBase dvdMenuHeight = mov_vpbag.GetProperty("DVDMenuHeight");
                        if (dvdMenuHeight is ValuePropertyDouble)
                        {
                            DVDMenuHeight = (dvdMenuHeight as ValuePropertyDouble).Value;
                        }
                        else
                        {
                            DVDMenuHeight = double.NaN;
                        }
                    }
                    else
                    {
                        LoadNavigationSettings();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the metadata bag that RestoreMetadata merges into, with the current values nested
        /// under "MovieEditorModel".
        /// </summary>
        protected override ValuePropertyBag CreateMetaDataBag()
        {
            // Create and populate Sequence metadata bag
            ValuePropertyBag mov_vpbag = new ValuePropertyBag("MovieEditorModel");

            ValuePropertyString strBagNavigationMode = new ValuePropertyString("NavigationMode", "Navigation Mode",
                    "Hint", string.Empty, false, true, false, false, string.Empty, null);
            strBagNavigationMode.Value = this.NavigationMode;
            mov_vpbag.AddProperty(strBagNavigationMode);

            if (!double.IsNaN(NavigationHeight))
            {
                // Only real heights are stored. The range is 0 to double.MaxValue with 0.01 steps.
                ValuePropertyDouble strBagNavigationHeight = new ValuePropertyDouble("NavigationHeight", string.Empty, 0, double.MaxValue, 0, 0.01, true, true, false);
                strBagNavigationHeight.Value = NavigationHeight;
                mov_vpbag.AddProperty(strBagNavigationHeight);
            }

            if (!double.IsNaN(DVDMenuHeight))
            {
                // NaN menu heights are omitted, so restoring such metadata yields NaN again.
                ValuePropertyDouble strBagDVDMenuHeight = new ValuePropertyDouble("DVDMenuHeight", string.Empty, 0, double.MaxValue, 0, 0.01, true, true, false);
                strBagDVDMenuHeight.Value = DVDMenuHeight;
                mov_vpbag.AddProperty(strBagDVDMenuHeight);
            }

            // Outer bag that wraps the inner one.
            ValuePropertyBag VPBag = new ValuePropertyBag("MovieEditorMetadata");

            // Only the wrapper is returned, with the inner bag as its single child.
            VPBag.Add(mov_vpbag);
            return VPBag;
        }

        /// <summary>
        /// Gets a description of the container
        /// </summary>
        public override string Describe
        {
            // Fixed container description.
            get
            {
                return "DVDEditorModel";
            }
        }
        #endregion

        #region IContextNavigationModel

        /// <summary>
        /// Fires when the editing object changes based on menu editor model state
        /// </summary>
        public event Action<IContextNavigationModel, object, string> EditingObjectChanged;

        /// <summary>
        /// Set by ExecuteShowSimulator before the player window opens.
        /// </summary>
        public object CurrentActiveObject { get; private set; }
        #endregion

        #region Public Properties & Methods

        public override ToolBarVisibleItemsCollection ToolBarVisibleItems
        {
            get
            {
                // Built on first read and reused. The dynamic transition mode button is the one
                // item marked hidden.
                if (_toolBarVisibleItems == null)
                {
                    _toolBarVisibleItems = new ToolBarVisibleItemsCollection("DVDToolbarVisibleItems")
                    {
                        Items = { { "dynamicTransitionModeButton", false } }
                    };
                }
                return _toolBarVisibleItems;
            }
        }
        #endregion
    }
}
