/*
 * Hosts every open editor in one window and keeps three collections in step. _openEditors lists
 * every tracked editor in the order it was opened; _tabs maps full-sized editors to their
 * EditorTab, with a matching EditorLine in _lines; _editorWindows maps modal editors to their
 * EditorWindow. OpenNewEditor gets a model from IEditorModelManager, finds its view, builds a tab
 * or a window, tracks the model, and then shows it through ShowFullsizedEditorView and
 * ActivateEditor, which sets _currentEditor, swaps the hosted tab and refreshes undo and redo.
 * When an editor shuts down, OnEditorShuttingDown takes all of this apart and activates the last
 * editor still open. Closing goes through TryToCloseItDown, which lets PreviewClosing cancel and
 * then asks each editor, newest first, to save and close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Desktop.Control_Panel;

namespace DesktopNS
{
    /// <summary>
    /// The program's main window. It holds the full-sized editors, one EditorTab each, and shows
    /// the current one; an editor opened as modal gets its own EditorWindow over the desktop.
    /// DesktopRegistration publishes the one instance as IDesktop and IValuePropertyQueryCommand.
    /// </summary>
    public class Desktop : Window, IDesktop, IValuePropertyQueryCommand
    {
        /// <summary>
        /// Every tracked editor, whether in a tab or a window, in the order it was first tracked.
        /// The last entry becomes current when the current editor closes, and shutdown walks the
        /// list from the end.
        /// </summary>
        private readonly List<IEditorModel> _openEditors = new List<IEditorModel>();
        /// <summary>
        /// Editors shown in the main area; modal editors are kept in _editorWindows instead.
        /// </summary>
        private readonly Dictionary<IEditorModel, EditorTab> _tabs = new Dictionary<IEditorModel, EditorTab>();
        private readonly Dictionary<IEditorModel, EditorWindow> _editorWindows = new Dictionary<IEditorModel, EditorWindow>();
        /// <summary>
        /// Registered open-file filters, in registration order: filter text, default folder and
        /// editor type.
        /// </summary>
        private readonly List<Tuple<string, string, Type>> _openFileFilters = new List<Tuple<string, string, Type>>();
        /// <summary>
        /// One EditorLine per tab, bound to the line selector; a modal editor gets no line of its
        /// own.
        /// </summary>
        private readonly ObservableCollection<EditorLine> _lines = new ObservableCollection<EditorLine>();

        private readonly ContentControl _editorHost = new ContentControl();
        private readonly Canvas _canvas = new Canvas();
        private readonly EditorRunningMessage _runningMessage = new EditorRunningMessage();
        private readonly EditingLineSelector _lineSelector = new EditingLineSelector();
        private readonly EditorNavControl _nav = new EditorNavControl();
        private readonly AuthoringModeModel _authoringModeModel = new AuthoringModeModel();
        /// <summary>
        /// Both commands are bound to handlers in the constructor and handed to each EditorTab, so
        /// a tab's close or cancel reaches this window.
        /// </summary>
        private readonly RoutedCommand _closeEditorCommand = new RoutedCommand("CloseEditor", typeof(Desktop));
        private readonly RoutedCommand _cancelEditorCommand = new RoutedCommand("CancelEditor", typeof(Desktop));
        private readonly ModelCommand _undoCommand;
        private readonly ModelCommand _redoCommand;
        private readonly ModelCommand _closeAppCommand;

        private IEditorModel _currentEditor;
        private BackgroundJobControl _backgroundJobControl;
        private ModelCommand _projectNoteCommand;
        /// <summary>
        /// Set while TryToCloseItDown is closing editors. It makes a second call return at once and
        /// stops OnEditorShuttingDown from activating another editor.
        /// </summary>
        private bool _isDesktopClosing;
        private bool _isFirstLaunch;
        private bool _uiAutomation;
        private bool _isEditorRunning;
        private bool _featuresButtonEnabled = true;
        private string _messageText;

        public Desktop()
        {
            Title = "RenroTia";
            Width = 1280;
            Height = 800;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The window makes itself the main window only when an Application object exists.
            if (Application.Current != null)
                Application.Current.MainWindow = this;

            // The header holds the editing lines (one per full-sized editor) and the current
            // line's navigation; the running-editor message and the overlay canvas lie over the
            // editor area.
            _runningMessage.Visibility = Visibility.Collapsed;
            _lineSelector.DataContext = _lines;
            DockPanel header = new DockPanel();
            // A DockPanel gives the remaining space to its last child. So the line selector fills
            // the header to the left of the navigation, and the editor area fills everything below
            // the header.
            DockPanel.SetDock(_nav, Dock.Right);
            header.Children.Add(_nav);
            header.Children.Add(_lineSelector);
            // Grid children share one cell, and later ones are drawn on top: the canvas lies over
            // the message, which lies over the hosted tab.
            Grid editorArea = new Grid();
            editorArea.Children.Add(_editorHost);
            editorArea.Children.Add(_runningMessage);
            editorArea.Children.Add(_canvas);
            DockPanel root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);
            root.Children.Add(editorArea);
            Content = root;

            _undoCommand = new ModelCommand(UndoCommandExecute, UndoCommandCanExecute);
            _redoCommand = new ModelCommand(RedoCommandExecute, RedoCommandCanExecute);
            _closeAppCommand = new ModelCommand(delegate(object p) { CloseDesktop(); });
            CommandBindings.Add(new CommandBinding(_closeEditorCommand, OnCloseEditorExecuted));
            CommandBindings.Add(new CommandBinding(_cancelEditorCommand, OnCancelEditorExecuted));
            InputBindings.Add(new KeyBinding(_undoCommand, new KeyGesture(Key.Z, ModifierKeys.Control)));
            InputBindings.Add(new KeyBinding(_redoCommand, new KeyGesture(Key.Y, ModifierKeys.Control)));
            InputBindings.Add(new KeyBinding(new ModelCommand(ExecuteOpen), new KeyGesture(Key.O, ModifierKeys.Control)));

            // The first start of the program is the one that finds no mark in the settings;
            // PostInit sets the mark, so IsFirstLaunch holds for this one session only.
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // A missing key reads as false, so a fresh settings store means a first launch.
                _isFirstLaunch = !settings.ReadSettingBool("Desktop", "Launched", false);
                _uiAutomation = settings.ReadSettingBool("Desktop", "UIAutomation", false);
            }
            // Both flags start from the first-launch state, but other code can still set them.
            IsNeedToAddDefaultEffects = _isFirstLaunch;
            IsNeedToAddProjectBinSample = _isFirstLaunch;

            CreateControlPanelPages();
        }

        /// <summary>
        /// The desktop's settings pages: each publishes its own interface as it is made; the
        /// control panel lists all but the import page that is never shown.
        /// </summary>
        private void CreateControlPanelPages()
        {
            // The runtime page is published as IPreviewSettings before it joins the list, so one
            // instance serves both uses.
            RuntimeInspectorControlPanelModel runtime = new RuntimeInspectorControlPanelModel();
            PublicInterface.Publish<IPreviewSettings>(runtime);
            // Built only for what its constructor does; the instance is not kept.
            new ImporterInvisibleControlPanelModel();

            // pages and headers are parallel arrays: entry i of one goes with entry i of the
            // other, so index 2 pairs FolderSettingsInspectorControlPanelModel with
            // StorageSettings. A page added without a header at the same index makes the loop
            // throw IndexOutOfRangeException.
            IModel[] pages = new IModel[]
            {
                new ProjectSettingsInspectorControlPanelModel(),
                runtime,
                new FolderSettingsInspectorControlPanelModel(),
                new ImporterControlPanelModel(),
                new AudioVideoInspectorControlPanelModel(),
                new KeyboardControlPanelModel(),
                new StartupPageSettingModel(),
                new ColorThemeModel(),
                _authoringModeModel,
                new SkinInspectorControlPanelModel(),
                new ResetRalveTiaInspectorControlPanelModel(),
                new RestorePurchaseInspectorControlPanelModel(),
            };
            string[] headers = new string[]
            {
                "ProjectSettings", "RuntimeSettings", "StorageSettings", "Import", "AudioVideo", "Keyboard", "StartupPage",
                "ColorTheme", "AuthoringMode", "Skin", "ResetRalveTia", "RestorePurchase",
            };
            IControlPanel controlPanel = PublicInterface.Get<IControlPanel>();
            // Without a control panel the pages still exist and IPreviewSettings is still
            // published, but no page is listed.
            if (controlPanel == null)
                return;
            string group = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.Preferences");
            for (int i = 0; i < pages.Length; i++)
            {
                // The translation key is built from the header; index 5 looks up
                // DesktopNS.Desktop.ControlPanel.Keyboard.
                string header = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel." + headers[i]);
                controlPanel.Register(ControlPanel.SortType.SystemPreferences, group, header, i, pages[i], string.Empty);
            }
        }

        public string Description
        {
            get { return "Desktop"; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised for this window's own bindable values, such as CurrentEditor, IsEditorRunning and
        /// IsFeaturesButtonEnabled.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The job panel: a window of its own that follows this one (its Owner).
        /// </summary>
        public BackgroundJobControl BackgroundJobControl
        {
            get { return _backgroundJobControl; }
            set
            {
                _backgroundJobControl = value;
                // Each non-null assignment builds a new BackgroundJobWindow owned by this window,
                // without showing it, and the control learns that window through OwnerWindow.
                // Assigning null only clears the field.
                if (value != null)
                {
                    BackgroundJobWindow window = new BackgroundJobWindow();
                    window.Owner = this;
                    window.Content = value;
                    value.OwnerWindow = window;
                }
            }
        }

        /// <summary>
        /// Runs CloseDesktop; EditorWindow's Alt+F4 goes through it.
        /// </summary>
        public System.Windows.Input.ICommand CloseAppCommand
        {
            get { return _closeAppCommand; }
        }

        /// <summary>
        /// The command that opens the project's note, as the editor that owns it handed it on.
        /// </summary>
        public ModelCommand ProjectNoteCommand
        {
            get { return _projectNoteCommand; }
        }

        /// <summary>
        /// False while an export runs: the features buttons are not to be used then.
        /// </summary>
        public bool IsFeaturesButtonEnabled
        {
            get { return _featuresButtonEnabled; }
        }

        #region IDesktop

        public IAuthoringModeModel AuthoringModeModel
        {
            get { return _authoringModeModel; }
        }

        public Canvas GetDesktopCanvas()
        {
            return _canvas;
        }

        public Window[] GetNestedWindows()
        {
            // A snapshot of the owned windows, such as modal editor windows once they are shown,
            // and the job window.
            return OwnedWindows.Cast<Window>().ToArray();
        }

        /// <summary>
        /// In init mode nothing is shown and no editor opens (no message loop runs). Otherwise the
        /// window shows with the movie editor on a new project, then the editors of the last
        /// session come back.
        /// </summary>
        public void Start(bool _initMode)
        {
            if (_initMode)
                return;

            Show();
            // The movie editor opens on an empty data collection before the last session's editors
            // return, so it is tracked ahead of them.
            OpenNewEditor(new Collection<IDbObject>(), "Movie", false, null, false, null);
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            // IsDesktopCrashRepairing is passed on to the manager as the restore mode.
            if (manager != null)
                manager.RestoreEditors(IsDesktopCrashRepairing);
        }

        public void PostInit()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            // Writing this mark makes every later start read IsFirstLaunch as false.
            if (settings != null)
                settings.WriteSettingBool("Desktop", "Launched", true);

            // A purchase or registration that went through may have switched features on.
            IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();
            if (pixie != null)
                pixie.PixieDialogClosed += OnPixieDialogClosed;
        }

        private void OnPixieDialogClosed(bool success)
        {
            // FeatureActivated fires, with 0, only when the dialog closed with success and a
            // handler is subscribed.
            if (success && FeatureActivated != null)
                FeatureActivated(0);
        }

        public void RegisterEditorOpenFileFilter(String Filter, String DefaultFolder, Type EditorType)
        {
            // Order matters: ExecuteOpen starts its dialog in the folder of the first
            // registration.
            _openFileFilters.Add(Tuple.Create(Filter, DefaultFolder, EditorType));
        }

        public void AddFullSizedEditorUI(IEditorModel editorModel)
        {
            // A view is looked up only for an editor without a tab. If the view is not an
            // IEditorView, nothing is added or shown.
            if (!_tabs.ContainsKey(editorModel))
            {
                IEditorView view = ModelViewManager.GetView(editorModel) as IEditorView;
                if (view == null)
                    return;
                AddFullSizedEditorUIWithOutShow(editorModel, view);
            }
            ShowFullsizedEditorView(editorModel, false);
        }

        /// <summary>
        /// The view is initialized here (it builds its child views then), once, when its editor
        /// gets its tab; a view handed in for an editor that has one already is left as it is.
        /// </summary>
        public void AddFullSizedEditorUIWithOutShow(IEditorModel editorModel, IEditorView editorView)
        {
            // This check keeps a view from being initialized a second time for the same editor.
            if (_tabs.ContainsKey(editorModel))
                return;
            editorView.Initialize(new MVCInfo());
            EditorTab tab = new EditorTab(editorModel, editorView, _closeEditorCommand, _cancelEditorCommand);
            tab.ContentControl.Content = editorView.UIElement;
            _tabs.Add(editorModel, tab);
            EditorLine line = new EditorLine();
            line.SetRootEditor(editorModel);
            // Activating a line activates its root editor through ActivateEditor.
            line.OnActivate += delegate(EditorLine l) { ActivateEditor(l.Root); };
            _lines.Add(line);
            // Tracking comes last, once the tab and the line exist for ActivateEditor and
            // OnEditorShuttingDown to find.
            Track(editorModel);
        }

        public IEditorModel OpenNewEditor(object objData, string hint, bool bModal, IModel contextNavigationModel, bool shutdownContextNavigationModel, ICommandSequence ParentCommandSequence)
        {
            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager == null)
                return null;
            IEditorModel model;
            using (new GBMess(DebugUser.Perf.Misc.OpenEditor, "OpenNewEditor " + hint))
                model = manager.GetEditorModel(objData, hint, ParentCommandSequence);
            if (model == null)
                return null;

            // Applied even to an editor that is already open.
            if (contextNavigationModel != null)
                model.SetContextNavigationModel(contextNavigationModel, shutdownContextNavigationModel);

            // An editor that is open already (a single editor handed out again) keeps its view.
            if (_tabs.ContainsKey(model) || _editorWindows.ContainsKey(model))
            {
                ShowFullsizedEditorView(model, bModal);
                return model;
            }

            IEditorView view = ModelViewManager.GetView(model) as IEditorView;
            if (view == null)
            {
                model.Shutdown();
                return null;
            }
            if (bModal)
            {
                view.Initialize(new MVCInfo());
                // The window is 80% of the desktop's size, at least 900 by 700. A 1280 by 800
                // desktop gives 1024 by 700, since 640 is below the minimum height. Before layout,
                // ActualWidth and ActualHeight are 0, which gives 900 by 700.
                EditorWindow window = new EditorWindow(model, view, new Size(Math.Max(ActualWidth * 0.8, 900), Math.Max(ActualHeight * 0.8, 700)));
                // The window shows the line of the editor it was opened from.
                EditorLine line = LineOf(_currentEditor);
                if (line != null)
                    window.SetEditingLine(line);
                _editorWindows.Add(model, window);
                // The window is only registered here; ShowFullsizedEditorView shows it.
                Track(model);
            }
            else
            {
                AddFullSizedEditorUIWithOutShow(model, view);
            }
            ShowFullsizedEditorView(model, bModal);
            return model;
        }

        public void ShowFullsizedEditorView(IEditorModel editor, bool bModal)
        {
            EditorWindow window;
            if (_editorWindows.TryGetValue(editor, out window))
            {
                // Owner and the Apply and Cancel handlers are set only while the window is not
                // visible, so showing it again while it is open adds no second set of handlers.
                if (!window.IsVisible)
                {
                    window.Owner = this;
                    window.Apply += OnEditorWindowApply;
                    window.Cancel += OnEditorWindowCancel;
                    window.Show();
                }
                // Activate brings the window to the front even when it was already showing.
                window.Activate();
                ActivateEditor(editor);
            }
            else if (_tabs.ContainsKey(editor))
            {
                // A tab editor is only activated. An editor found in neither map is left alone.
                ActivateEditor(editor);
            }
        }

        public void ActivateEditor(IEditorModel editor)
        {
            // Only tracked editors can become current; a null or unknown editor is ignored before
            // any event fires.
            if (editor == null || !_openEditors.Contains(editor))
                return;
            // Raised before the switch, even when the editor is already current.
            if (EditorActivating != null)
                EditorActivating(this, new EditorActivatingEventArgs(editor));

            // The previous editor is switched off only when it is a different one, so reactivating
            // the same editor never marks it inactive.
            if (_currentEditor != null && _currentEditor != editor)
                _currentEditor.IsActive = false;
            _currentEditor = editor;

            EditorTab tab;
            // Only a tab editor changes the hosted content, the title, the line marks and the
            // navigation. For a modal editor the main area keeps showing the last tab.
            if (_tabs.TryGetValue(editor, out tab))
            {
                _editorHost.Content = tab;
                Title = editor.EditorWindowName;
                foreach (EditorLine line in _lines)
                    line.IsActive = line.Root == editor;
                // A new line control is made each time and replaces the navigation's previous
                // child.
                EditorLineControl lineControl = new EditorLineControl();
                lineControl.DataContext = LineOf(editor);
                _nav.EditingLineHolder.Child = lineControl;
            }
            editor.IsActive = true;

            IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
            if (manager != null)
                manager.SaveActiveEditor(editor);
            // Undo and redo depend on the current editor's command sequence, so their enabled
            // state is refreshed after every switch.
            _undoCommand.OnCanExecuteChanged();
            _redoCommand.OnCanExecuteChanged();
            OnPropertyChanged("CurrentEditor");
        }

        public IEditorModel CurrentEditor
        {
            get { return _currentEditor; }
        }

        public IEnumerable<IEditorModel> GetOpenEditors()
        {
            // Returns a copy, so callers can keep it while editors open and close.
            return _openEditors.ToArray();
        }

        public int GetEditorIndex(IEditorModel model)
        {
            // Returns -1 for an editor that is not open.
            return _openEditors.IndexOf(model);
        }

        /// <summary>
        /// Closes the window when every editor let itself be closed.
        /// </summary>
        public void CloseDesktop()
        {
            // When TryToCloseItDown succeeds it has set _isDesktopClosing, so the OnClosing that
            // Close triggers goes straight through.
            if (TryToCloseItDown())
                Close();
        }

        public bool IsDesktopClosing
        {
            get { return _isDesktopClosing; }
        }

        public bool IsDesktopCrashRepairing { get; set; }

        public bool IsFirstLaunch
        {
            get { return _isFirstLaunch; }
        }

        public event CancelEventHandler PreviewClosing;

        public event EventHandler<EditorActivatingEventArgs> EditorActivating;

        public Boolean bUIAutomation
        {
            get { return _uiAutomation; }
        }

        public void CleanupMemoryNow()
        {
            // The first collection queues finalizers, the wait runs them, and the second
            // collection frees what they released.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Frees what can be freed and logs, per group, the memory still in use.
        /// </summary>
        public void CheckFromMemoryLeaks(string GroupName)
        {
            CleanupMemoryNow();
            PrintMemoryLeaks(GroupName);
        }

        public void PrintMemoryLeaks(string Group)
        {
            // false reads the heap size without forcing another collection; CheckFromMemoryLeaks
            // collects first.
            System.Diagnostics.Trace.WriteLine("Desktop: memory in use after " + Group + ": " + GC.GetTotalMemory(false) + " bytes");
        }

        /// <summary>
        /// Shows the wait message until the effect group is loaded: the system effects only, or
        /// all effects. Nothing shows when that group is loaded already.
        /// </summary>
        public void ShowEffectSystemWaitMessage(Boolean bBlockCallingThread, Boolean bOnlySystemEffects)
        {
            OperatorLoadingPriority prio = bOnlySystemEffects ? OperatorLoadingPriority.System : OperatorLoadingPriority.Content;
            IEffectManager effman = PublicInterface.Get<IEffectManager>();
            // The effect manager must also be an IOperatorBaseManager, or this cast throws
            // InvalidCastException.
            if (effman == null || ((IOperatorBaseManager)effman).IsPrioGroupInitialized(prio))
                return;

            WaitForSystemEffectsMessageWindow window = new WaitForSystemEffectsMessageWindow(prio);
            // WPF refuses an Owner window that has never been shown, so the owner is set only
            // while this window is visible.
            if (IsVisible)
                window.Owner = this;
            // ShowDialog returns only when the message window closes; Show returns at once.
            if (bBlockCallingThread)
                window.ShowDialog();
            else
                window.Show();
        }

        public event Action<UInt32> FeatureActivated;

        public void EnableStudio()
        {
            // A disabled window blocks input to everything it contains.
            IsEnabled = true;
        }

        public void DisableStudio()
        {
            IsEnabled = false;
        }

        public bool IsNeedToAddDefaultEffects { get; set; }
        public bool IsNeedToAddProjectBinSample { get; set; }

        /// <summary>
        /// Stops every player that plays in the current editor or in the models nested in it.
        /// </summary>
        public void StopPlayer()
        {
            if (_currentEditor != null)
                StopPlayers(_currentEditor);
        }

        private static void StopPlayers(IModel model)
        {
            // Checks the model itself and then recurses into each nested model, so players at any
            // depth are stopped.
            IPreviewMediaPlayerModel player = model as IPreviewMediaPlayerModel;
            if (player != null && player.IsPlaying)
                player.Stop();
            // Iterating over a copy lets the loop go on even if stopping a player changes
            // NestedModels.
            foreach (IModel nested in model.NestedModels.ToArray())
                StopPlayers(nested);
        }

        public void MinimalizeDeskTop()
        {
            WindowState = WindowState.Minimized;
        }

        public void ActiveDeskTop()
        {
            // Only a minimized window is restored; a maximized window stays maximized.
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Activate();
        }

        public void UpdateFeaturesButtonStateWhenExport(Boolean isEnabled)
        {
            // Notifies only when the value actually changes.
            if (_featuresButtonEnabled != isEnabled)
            {
                _featuresButtonEnabled = isEnabled;
                OnPropertyChanged("IsFeaturesButtonEnabled");
            }
        }

        /// <summary>
        /// The PreviewClosing handlers may cancel; then each editor saves and closes (asking the
        /// user), and the first that refuses stops the shutdown.
        /// </summary>
        public bool TryToCloseItDown()
        {
            // Returns true at once while closing is under way, which lets the Close that follows
            // CloseDesktop pass through OnClosing.
            if (_isDesktopClosing)
                return true;
            CancelEventArgs args = new CancelEventArgs();
            if (PreviewClosing != null)
                PreviewClosing(this, args);
            if (args.Cancel)
                return false;

            _isDesktopClosing = true;
            // Newest editors go first. The copy lets OnEditorShuttingDown remove closed editors
            // from _openEditors during the loop.
            foreach (IEditorModel editor in _openEditors.ToArray().Reverse())
            {
                // Editors already shutting down are skipped; a false from SaveAndClose stops the
                // shutdown.
                if (!editor.IsShuttingDown && !editor.SaveAndClose(true))
                {
                    // The flag is cleared so a later attempt can run. Editors closed before the
                    // refusal stay closed.
                    _isDesktopClosing = false;
                    return false;
                }
            }
            return true;
        }

        public Boolean IsEditorRunning
        {
            get { return _isEditorRunning; }
            set
            {
                if (_isEditorRunning != value)
                {
                    _isEditorRunning = value;
                    // The running message is visible exactly while this is true.
                    _runningMessage.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    OnPropertyChanged("IsEditorRunning");
                }
            }
        }

        public String MessageText
        {
            get { return _messageText; }
            set
            {
                if (_messageText != value)
                {
                    _messageText = value;
                    // The text goes straight to the running message control.
                    _runningMessage.MessageText = value;
                    OnPropertyChanged("MessageText");
                }
            }
        }

        public System.Windows.Input.ICommand UndoCommand
        {
            get { return _undoCommand; }
        }

        public System.Windows.Input.ICommand RedoCommand
        {
            get { return _redoCommand; }
        }

        public void AddProjectNoteCommand(ModelCommand openProjectNoteCommand)
        {
            // A later call replaces the previous command.
            _projectNoteCommand = openProjectNoteCommand;
            OnPropertyChanged("ProjectNoteCommand");
        }

        /// <summary>
        /// A file name opens that file; anything else asks for one with the registered filters,
        /// starting in the first filter's folder.
        /// </summary>
        public void ExecuteOpen(object parameter)
        {
            string file = parameter as string;
            // Any parameter that is not a non-empty string opens the dialog.
            if (String.IsNullOrEmpty(file))
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                // Each registration adds its filter text in order, joined by a | character. With
                // no registrations the filter is empty and no folder is set.
                dialog.Filter = String.Join("|", _openFileFilters.Select(f => f.Item1).ToArray());
                if (_openFileFilters.Count > 0)
                    dialog.InitialDirectory = _openFileFilters[0].Item2;
                // A null or false result means the dialog was cancelled.
                if (dialog.ShowDialog(this) != true)
                    return;
                file = dialog.FileName;
            }
            // The file name goes to the manager with the hint File, not modal, with no context
            // model and no parent command sequence.
            OpenNewEditor(file, "File", false, null, false, null);
        }

        #endregion

        #region IValuePropertyQueryCommand

        /// <summary>
        /// The current editor acts on the request; only the movie editor takes such requests.
        /// </summary>
        public void QueryCommand(ValuePropertyQueryCommandBaseParameter p)
        {
            // The request is ignored when there is no current editor or the current editor is not
            // an IMovieEditorModel.
            IMovieEditorModel movieEditor = _currentEditor as IMovieEditorModel;
            if (movieEditor != null)
                movieEditor.QueryCommand(p);
        }

        #endregion

        private void Track(IEditorModel model)
        {
            // Tracking an editor twice would subscribe its handlers twice, so an editor that is
            // already known is left as it is.
            if (_openEditors.Contains(model))
                return;
            _openEditors.Add(model);
            model.ShuttingDown += OnEditorShuttingDown;
            model.PropertyChanged += OnEditorPropertyChanged;
        }

        /// <summary>
        /// A closed editor leaves the desktop; the one opened before it becomes current.
        /// </summary>
        private void OnEditorShuttingDown(object sender, ModelShuttingDownEventArgs e)
        {
            IEditorModel model = (IEditorModel)sender;
            // The handlers are removed first, so the desktop keeps no subscription on the closing
            // editor.
            model.ShuttingDown -= OnEditorShuttingDown;
            model.PropertyChanged -= OnEditorPropertyChanged;
            _openEditors.Remove(model);
            _editorWindows.Remove(model);
            EditorTab tab;
            if (_tabs.TryGetValue(model, out tab))
            {
                _tabs.Remove(model);
                // The main area is cleared only when it is showing the closing editor's tab.
                if (_editorHost.Content == tab)
                {
                    _editorHost.Content = null;
                    _nav.EditingLineHolder.Child = null;
                }
                EditorLine line = LineOf(model);
                if (line != null)
                {
                    // The line's root is detached before the line leaves the list.
                    line.SetRootEditor(null);
                    _lines.Remove(line);
                }
            }
            if (_currentEditor == model)
            {
                _currentEditor = null;
                // The last editor still tracked becomes current, whether in a tab or a window.
                // While the desktop is closing, no editor is activated and CurrentEditor is
                // announced as null.
                if (_openEditors.Count > 0 && !_isDesktopClosing)
                    ActivateEditor(_openEditors[_openEditors.Count - 1]);
                else
                    OnPropertyChanged("CurrentEditor");
            }
        }

        private EditorLine LineOf(IEditorModel root)
        {
            // Returns null when no line has this root, as for modal editors.
            return _lines.FirstOrDefault(l => l.Root == root);
        }

        private void OnEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == _currentEditor && e.PropertyName == "Dirty")
            {
                // Only a Dirty change of the current editor triggers this. The refresh is queued
                // on the dispatcher rather than run inside the editor's own PropertyChanged call.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    _undoCommand.OnCanExecuteChanged();
                    _redoCommand.OnCanExecuteChanged();
                }));
            }
        }

        /// <summary>
        /// OK (false) saves and closes; the close button (true) asks before it saves.
        /// </summary>
        private void OnEditorWindowApply(EditorWindow window, bool close)
        {
            if (window.Model != null)
                window.Model.SaveAndClose(close);
        }

        private void OnEditorWindowCancel(EditorWindow window)
        {
            if (window.Model != null)
                window.Model.CancelAndClose();
        }

        private IEditorModel EditorOf(ExecutedRoutedEventArgs e)
        {
            IEditorModel model = e.Parameter as IEditorModel;
            // A command parameter that is an editor wins; otherwise the current editor is used.
            return model ?? _currentEditor;
        }

        private void OnCloseEditorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IEditorModel model = EditorOf(e);
            if (model != null)
                model.SaveAndClose(true);
            // Marked as handled so the routed command goes no further.
            e.Handled = true;
        }

        private void OnCancelEditorExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IEditorModel model = EditorOf(e);
            if (model != null)
                model.CancelAndClose();
            e.Handled = true;
        }

        private ICommandSequence CurrentSequence()
        {
            ICommandSequenceHolder holder = _currentEditor as ICommandSequenceHolder;
            // Returns null when there is no current editor or it holds no command sequence; undo
            // and redo then do nothing.
            return holder != null ? holder.CommandSequence : null;
        }

        private void UndoCommandExecute(object parameter)
        {
            ICommandSequence seq = CurrentSequence();
            if (seq != null)
                seq.Wind(-1);
        }

        private bool UndoCommandCanExecute(object parameter)
        {
            ICommandSequence seq = CurrentSequence();
            // Undo also requires the editor's IsUndoEnable, which redo does not check.
            return seq != null && seq.UndoCount > 0 && _currentEditor.IsUndoEnable();
        }

        private void RedoCommandExecute(object parameter)
        {
            ICommandSequence seq = CurrentSequence();
            if (seq != null)
                seq.Wind(1);
        }

        private bool RedoCommandCanExecute(object parameter)
        {
            ICommandSequence seq = CurrentSequence();
            return seq != null && seq.RedoCount > 0;
        }

        /// <summary>
        /// Closing the window by its frame goes through the same checks as CloseDesktop.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // If any editor refuses, the close is cancelled and the window stays open.
            if (!TryToCloseItDown())
                e.Cancel = true;
            base.OnClosing(e);
        }
    }
}
