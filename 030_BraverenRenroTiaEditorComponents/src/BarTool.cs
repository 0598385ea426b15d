/*
 * Connects a library panel tool to a smart slide or smart movie model. The constructor picks the
 * titles and creates the model for the chosen mode, and OnCanOpen screens the selected items.
 * OnOpening prepares the model and view once, puts the view into the given Border, hooks model and
 * view events and queues the dropped media. Model events then drive the toolbar actions: a
 * transformation start disables them, and its finish, depending on the model's last output action,
 * asks the library to close, opens the preview window or opens export. OnClose unhooks those
 * handlers and, through the static _closingState, may open the movie or export editor afterwards;
 * it uses the container and view stored by OnOpening, so OnOpening must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows;// for UIElement
using Microsoft.Win32;


using Braveren.RenroTia.EditorComponents.Smart.Controls;

using Braveren.RenroTia.Api;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.LocalizationTools;
using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.EditorComponents.Smart
{
    public class BarTool : ILibraryBarTool
    {
        #region Constructor and initialization

        public enum Mode
        {
            SmartSlide,
            SmartMovie
        };

        /// <summary>
        /// The actions are built before the mode switch, and each Mode value picks its own title,
        /// tooltip and model interface. The model gets the dispatcher of the constructing thread,
        /// so later work can be queued on it.
        /// </summary>
        public BarTool(IRichLibraryModel lib, Mode mode)
        {
            InitBarToolActions();
            CurrentMode = mode;
            switch (mode)
            {
                case Mode.SmartSlide:
                    Title = _smartSlideTitle;
                    Description = _smartSlideToolTip;
                    _smartModel = ClassTypeImplementingInterface.CreateInstance<ISlideSmartModel>();
                    _smartModel.UiDispatcher = Dispatcher.CurrentDispatcher;
                    break;
                case Mode.SmartMovie:
                    Title = _smartMovieTitle;
                    Description = _smartMovieToolTip;
                    _smartModel = ClassTypeImplementingInterface.CreateInstance<IMovieSmartModel>();
                    _smartModel.UiDispatcher = Dispatcher.CurrentDispatcher;
                    break;
            }
            _smartModel.Initialize(_mvcInfo);

            // The view is created lazily on the first OnOpening, and this flag records whether
            // that has happened.
            _isModelPrepared = false;
            m_Library = lib;
        }

        /// <summary>
        /// Opens the executed library items in a new editor, with a context navigator taken from
        /// the library, and registers that editor as nested in the smart model. Nothing happens
        /// while the library shows its scenes view, or when the editor manager or desktop service
        /// is unavailable.
        /// </summary>
        private void LibraryModel_BrowserItemExecute(object sender, BrowserItemExecuteEventArgs e)
        {
            IEditorModelManager mgr = PublicInterface.Get<IEditorModelManager>();

            if (mgr != null)
            {
                IRichLibraryModel LibraryModel = PublicInterface.Get<IRichLibraryModel>();
                if (m_Library != null && m_Library.LibraryModel != null && m_Library.LibraryModel.IsScenesViewActive)
                    return;
                IModel contextNavigator =  m_Library.CreateContextNavigator();
                IDesktop desktop = PublicInterface.Get<IDesktop>();

                if (desktop != null)
                {
                    IEditorModel newEditorModel = desktop.OpenNewEditor(e.ExecutedDbObjects, null, true, contextNavigator, false, null);
                    if(newEditorModel != null)
                        SmartModel.AddNestedModel(newEditorModel);
                }
            }
        }

        /// <summary>
        /// One LibraryToolAction is built per entry of SmartActionsUtil.SmartToolActions, copying
        /// its label, tooltip and id. OnAction maps a click back to its entry through the id, and
        /// SetActionButtonState and SetActionButtonFocus match on the label.
        /// </summary>
        private void InitBarToolActions()
        {
            _actions = new List<LibraryToolAction>();
            foreach (var sta in SmartActionsUtil.SmartToolActions)
            {
                var ta = new LibraryToolAction(sta.Label, sta.ToolTip, sta.Id);
                ta.PropertyChanged += OnLibraryToolActionPropertyChanged;
                _actions.Add(ta);
            }
        }

        public Mode CurrentMode { get; private set; }
        private IRichLibraryModel m_Library;

        #endregion Constructor and initialization

        #region ILibraryBarTool.ToolTitle string Title { get; set;}

        public string Title { get; private set; }
        private readonly string _smartSlideTitle = "SmartSlide";
        /// <summary>
        /// The tooltips are localized when the instance is created, while the titles are fixed
        /// literals.
        /// </summary>
        private readonly string _smartSlideToolTip = LocalizationHelper.GetString(typeof(BarTool).Namespace + "._smartSlideToolTip");
        private readonly string _smartMovieTitle = "SmartMovie";
        private readonly string _smartMovieToolTip = LocalizationHelper.GetString(typeof(BarTool).Namespace + "._smartMovieToolTip");

        #endregion ILibraryBarTool.ToolTitle string Title { get; set;}

        #region Model

        /// <summary>
        /// Members below use this without a null check, so the model created in the constructor
        /// must actually be a SmartModel.
        /// </summary>
        private SmartModel SmartModel { get { return _smartModel as SmartModel; } }
        private ISmartModel _smartModel;

        #endregion Model

        #region View

        private SmartView SmartView { get { return _view as SmartView; } }
        private IView _view;


        #endregion View

        #region State

        /// <summary>
        /// True only after OnOpening has created the view and that view has a UI element;
        /// OnActivatingEditor does nothing until then.
        /// </summary>
        private bool IsActive
        {
            get
            {
                if (!_isModelPrepared || _view == null || _view.UIElement == null) return false;
                return true;
            }
        }

        private bool _isModelPrepared;

        /// <summary>
        /// Static, so one value is shared by every BarTool instance. A successful Editor
        /// transformation sets it to EditMore, and OnClose resets it to None at its end.
        /// </summary>
        private static ClosingState _closingState = ClosingState.None;

        #endregion State

        #region PreviewWindow

        /// <summary>
        /// A loaded preview window is kept as it is. Otherwise any leftover window that was created
        /// but not loaded is closed and unhooked, and then a new window is created and hooked.
        /// </summary>
        private void InitPreviewWindow()
        {
            if (IsPreviewWindowOpened)
                return;
            DeinitPreviewWindow();
            _previewWindow = new PreviewWindow();
            RegisterPreviewWindowEventHandlers();
        }

        /// <summary>
        /// Close runs before the handlers are removed. If the Closed event fires during Close,
        /// OnPreviewWindowClosed nulls the field, and the second check then skips the unhooking.
        /// </summary>
        private void DeinitPreviewWindow()
        {
            if (_previewWindow != null)
                _previewWindow.Close();
            if (_previewWindow != null)
                UnRegisterPreviewWindowEventHandlers();
            _previewWindow = null;
        }

        private void RegisterPreviewWindowEventHandlers()
        {
            _previewWindow.Closed += OnPreviewWindowClosed;
            _previewWindow.InputReloadNeed +=
                OnRecompilationNeed;
        }

        private void UnRegisterPreviewWindowEventHandlers()
        {
            _previewWindow.InputReloadNeed -= OnRecompilationNeed;
            _previewWindow.Closed -= OnPreviewWindowClosed;
        }

        /// <summary>
        /// Requires the window to be loaded, not merely created.
        /// </summary>
        private bool IsPreviewWindowOpened
        {
            get { return _previewWindow != null && _previewWindow.IsLoaded; }
        }

        private PreviewWindow _previewWindow;

        #endregion PreviewWindow

        #region ILibraryBarTool callbacks methods


        /// <summary>
        /// Checks the possibility to open. If cannot, can return info message to display
        /// </summary>
        /// <param name="dbObjects">List of selected items to open</param>
        /// <param name="showMessageIfUnable">Flag indicates that message should be set as SmartModel.InfoMessage, if returns false</param>
        /// <returns></returns>
        public bool OnCanOpen(IList<IDbObject> dbObjects,bool showMessageIfUnable)
        {
            // One admissible item is enough to accept the whole list.
            if (IsObjectsAdmissible(dbObjects))
                return true;

            // FT17642;  Slide and Movie Designer should show individual clip name thumbnails downloading status message (in red) 
            if (SmartModel.IsAllMediaMissing(dbObjects))
                return false;

            // A message is only set when the all-missing check above has not already rejected the
            // list. In slide mode, items a smart movie could take get the slide-specific message;
            // in every other case the model supplies its own wrong-sources text.
            if (showMessageIfUnable)
            {
                bool isAcceptedWithSmartMovie = false;

                if (SmartModel.Mode == Mode.SmartSlide)
                {
                    isAcceptedWithSmartMovie = SmartModel.IsAcceptedWithSmartMovie(dbObjects);
                }
                SmartModel.InfoMessage = isAcceptedWithSmartMovie ?
                    LocalizationHelper.GetString(typeof(SmartModel).Namespace + ".SmartSlide.WrongSourcesForProject") : SmartModel.GetWrongSourcesMessage();
            }

            return false;
        }

        /// <summary>
        /// Callback method that should be called when user opens this tool.
        /// </summary>
        public void OnOpening(Border container, IList<IDbObject> dbObjects)
        {
            Dbg.Write(DbgLevel.General, "BarTool.OnOpening", "Start");
            _container = container;

            // A dispatcher is assigned before the first preparation only if the model has none,
            // using the thread that opens the tool.
            if (!_isModelPrepared && SmartModel.UiDispatcher == null)
                SmartModel.UiDispatcher = Dispatcher.CurrentDispatcher;

            // A model that still needs initialization, or has no theme items, is fully
            // initialized; otherwise it is only updated through ChangeSmartModel.
            if (SmartModel.ModelState == ModelStates.NeedInit || SmartModel.ThemeItems.Count == 0)
                SmartModel.InitModel();
            else
                SmartModel.ChangeSmartModel();
            SmartModel.Activate();

            // The view is created and initialized once per BarTool, and later openings reuse it.
            if (!_isModelPrepared)
            {
                _view = ModelViewManager.GetView(_smartModel);
                _view.Initialize(_mvcInfo);
                _isModelPrepared = true;
            }

            // An existing child of the container is left in place, so the view is only inserted
            // into an empty Border.
            if (container.Child == null)
            {
                container.Child = (UIElement)_view.UIElement;
            }

            // These subscriptions are added on each opening and removed in OnClose. Opening twice
            // without a close in between would subscribe twice, and each handler would then run
            // twice.
            SmartModel.DocumentChanged += OnSmartModel_DocumentChanged;
            SmartModel.TransformationStarted += OnSmartModel_TransformationStarted;
            SmartModel.TransformationFinished += OnSmartModel_TransformationFinished;
            SmartModel.CancelProgress += OnSmartModel_CancelProgress;
            SmartView.ToolBarFocusRequired += OnToolBarFocusRequired;

            if (_view.UIElement is IToolObserver)(_view.UIElement as IToolObserver).Opening();
            // The media are queued on the model dispatcher rather than added directly here.
            if (dbObjects != null)
            {
                AddMediaToSmart(dbObjects);
            }

            _exportTool = PublicInterface.Get<IExportTool>();
            // When no export tool is registered, the method returns here and UpdateActionButtons
            // is not called on that path.
            if (_exportTool == null) return;
            _exportTool.Shutdown += OnExportToolShutdown;

            UpdateActionButtons();
        }

        /// <summary>
        /// Activating some editor. For example SmartMovie editor for SmartSlide tool
        /// </summary>
        /// <param name="editor">Editor model that is opening</param>
        public void OnActivatingEditor(IEditorModel editor)
        {
            if (!IsActive)
                return;
            // Opening a movie editor while this tool is shown goes through CancelTransformation,
            // which may prompt the user.
            if (editor is IMovieEditorModel)
                CancelTransformation();
        }

        /// <summary>
        /// Callback method that should be called display checking. Updates button state.
        /// </summary>
        public void UpdateActionButtons()
        {
            // With an empty output document nothing changes; otherwise the Preview, Editor and
            // Export buttons all go back to the None state.
            if (SmartModel.OutputDocumentState == SmartDocumetState.Empty)
                return;
            SetActionButtonState(OutAction.Preview, false);
            SetActionButtonState(OutAction.Editor, false);
            SetActionButtonState(OutAction.Export, false);
        }

        #endregion ILibraryBarTool callbacks methods

        #region Drag And Drop in Smart window

        /// <summary>
        /// Method adds media objects to Smart Tool.
        /// </summary>
        /// <param name="dbObjects"></param>
        private void AddMediaToSmart(IList<IDbObject> dbObjects)
        {
            // Send is the highest dispatcher priority, so this work runs ahead of other pending
            // dispatcher items.
            SmartModel.UiDispatcher.BeginInvoke(DispatcherPriority.Send, (ThreadStart) (() =>
            {
                IList<IDbObject> restDbObjects;
                IList<IDbObject> audioObjects;
                // The list is split into audio items and the rest, and items placed in neither
                // list count as unsupported.
                SmartModel.SeparateMediaObjects(dbObjects, out restDbObjects, out audioObjects);

                if (restDbObjects.Count > 0)
                {
                    SmartModel.AddDbVideo(restDbObjects);
                }

                if (audioObjects.Count > 0)
                {
                    SmartModel.AddDbAudio(audioObjects);
                }

                // Any item left out of both lists triggers the partial message. For example, 5
                // items split into 3 video and 1 audio leave 1 rejected; 5 > 4, so the message is
                // set.
                if (dbObjects.Count > restDbObjects.Count + audioObjects.Count)
                {
                    SmartModel.InfoMessage = LocalizationHelper.GetString(typeof(SmartModel).Namespace +
                                                ".PartiallyWrongSourcesMessage");
                }
            }));
        }

        /// <summary>
        /// Folders are skipped, and the first audio, sound stage or mode-fitting graphic item
        /// returns true. An empty list, or one holding only folders, returns false.
        /// </summary>
        private bool IsObjectsAdmissible(IList<IDbObject> dbObjects)
        {
            foreach (var dbObject in dbObjects)
            {
                if ((dbObject.Record.StatusFlags & FileStateValue.FsvFolder) != 0)
                    continue;
                if (dbObject.Record.AssetType == SmartModel.AudioAssetType ||
                    dbObject.Record.AssetType == SmartModel.SoundStageAssetType)
                    return true;
                if (SmartModel.GraphicFitWithMode(dbObject))
                    return true;
            }
            return false;
        }

        #endregion  Drag And Drop in Smart window

        #region Model event handlers

        private void OnSmartModel_DocumentChanged(object sender, EventArgs e)
        {
            // A document change counts as a successful result for an open preview, and the actions
            // are then enabled or disabled from the model state.
            UpdatePreviewWindow(TransformationResult.Success);
            RefreshToolActions();
        }

        private void OnSmartModel_TransformationStarted(object sender, EventArgs e)
        {
            DisableToolActions();
        }

        private void OnSmartModel_TransformationFinished(object sender, TransformationResultEventArgs e)
        {
            // The model's LastOutAction decides what follows a success. Editor records EditMore
            // and raises NeedClose, so the library closes the panel and OnClose opens the movie
            // editor. Preview opens the preview window. Export closes any preview, marks the
            // Export button busy, saves the theme and opens export.
            if (e.Result == TransformationResult.Success)
            {
                if (SmartModel.LastOutAction == OutAction.Editor)
                {
                    // EditMore is recorded only when there is a listener for NeedClose; without
                    // one, the Editor action has no follow-up here.
                    if (NeedClose != null)
                    {
                        _closingState = ClosingState.EditMore;
                        NeedClose(this, new EventArgs());
                    }
                }
                else if (SmartModel.LastOutAction == OutAction.Preview)
                {
                    OpenDocumentPreview();
                }
                else if (SmartModel.LastOutAction == OutAction.Export)
                {
                    DeinitPreviewWindow();
                    SetActionButtonState(OutAction.Export, true);
                    SmartModel.SaveLastTheme();
                    OpenExportEditor();
                }
            }
            else if (e.Result == TransformationResult.Error && !IsPreviewWindowOpened)
            {
                SetActionButtonState(OutAction.Preview, false);
            }
            else
            {
                UpdatePreviewWindow(e.Result);
            }
            // The actions are re-enabled after every finish, whatever the result.
            EnableToolActions();
        }

        #endregion Model event handlers

        #region Method for changing LibraryToolActions state

        #region Handle IsFocusRequired

        private void OnLibraryToolActionPropertyChanged(
            object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // When any action's focus request is cleared, keyboard focus returns to the smart
            // control.
            if (e.PropertyName == "IsFocusRequired")
            {
                var libraryToolAction = sender as LibraryToolAction;
                if (libraryToolAction == null) return;
                if (!libraryToolAction.IsFocusRequired)
                    FocusSmartControl();
            }
        }

        private void FocusSmartControl()
        {
            SmartView.ReturnFocusToSmartControl();
        }

        #endregion Handle IsFocusRequired

        // Set property from ILibraryBarTool inteface
        public IEnumerable<LibraryToolAction> ToolActions { get { return _actions; } }

        /// <summary>
        /// Filled once in the constructor. ToolActions exposes these same instances, and their
        /// IsEnabled and State values are changed in place.
        /// </summary>
        private IList<LibraryToolAction> _actions;

        #region Enable / Disable buttons

        private void EnableToolActions()
        {
            foreach (var lta in _actions)
            {
                lta.IsEnabled = true;
            }
        }

        private void DisableToolActions()
        {
            foreach (var lta in _actions)
                lta.IsEnabled = false;
        }

        #endregion Enable / Disable buttons

        #region Update ToolActions state

        /// <summary>
        /// Changes action button state for transformation putcome action action
        /// </summary>
        private void SetActionButtonState(OutAction outAction, bool isInProgress)
        {
            // Takes the label of the definition for outAction and changes only the first action
            // with that label. Find returns null when no definition matches, so each OutAction
            // passed here needs an entry in SmartToolActions.
            string buttonLabel = (SmartActionsUtil.SmartToolActions.Find((action) => action.Action == outAction)).Label;
            foreach (var libraryToolAction in _actions)
            {
                if (libraryToolAction.Label.Equals(buttonLabel))
                {
                    if (isInProgress) libraryToolAction.State = LibraryToolAction.ActionState.Progress;
                    else libraryToolAction.State = LibraryToolAction.ActionState.None;
                    return;
                }
            }
        }

        /// <summary>
        /// ReFresh ToolActions according Model state
        /// </summary>
        private void RefreshToolActions()
        {
            // The actions are enabled only when the model can transform and its output document is
            // not empty.
            if (SmartModel.IsTransformationPossible && SmartModel.OutputDocumentState != SmartDocumetState.Empty)
                 EnableToolActions();
           else
               DisableToolActions();
        }

        #endregion Update ToolActions state

        #region ToolFocus Management

        /// <summary>
        /// Changes action button focus for transformation putcome action action
        /// </summary>
        private void SetActionButtonFocus(OutAction outAction, bool isFocused)
        {
            // Unlike SetActionButtonState, this changes every action whose label matches.
            string buttonLabel = (SmartActionsUtil.SmartToolActions.Find((action) => action.Action == outAction)).Label;
            foreach (var libraryToolAction in _actions)
                if (libraryToolAction.Label.Equals(buttonLabel))
                    libraryToolAction.IsFocusRequired = isFocused;
        }

        #endregion ToolFocus Management

        #endregion Method for changing LibraryToolActions state

        #region Called Methods

        private void OnSmartModel_CancelProgress(
            object sender, EventArgs e)
        {
            // Cancelling resets the Preview button unless a preview window is showing, and stops
            // background rendering in any existing window.
            if (!IsPreviewWindowOpened)
                SetActionButtonState(OutAction.Preview, false);
            if (_previewWindow != null)_previewWindow.CancelBackgroundRendering();
        }

        private void OnToolBarFocusRequired(object sender, ToolBarFocusRequiredEventArgs e)
        {
            SetActionButtonFocus(e.OutAction, e.IsFocusRequired);
        }

        #endregion Called Methods

        private void OnRecompilationNeed(object sender, EventArgs e)
        {
            // The preview window asked for fresh input, so the transformation restarts and the
            // window gets the current output state at once.
            SmartModel.StartTransformation();
            UpdatePreviewWindow();
        }

        private void OnPreviewWindowClosed(object sender, EventArgs e)
        {
            // Runs when the user closes the window or when DeinitPreviewWindow closes it. Clearing
            // the field makes IsPreviewWindowOpened false and lets InitPreviewWindow create a new
            // window.
            SetActionButtonState(OutAction.Preview, false);
            SmartView.FocusSmartControlZone(FocusedZone.MediaSelector);
            _previewWindow = null;
        }

        private void UpdatePreviewWindow(TransformationResult transformationResult)
        {
            // Does nothing until the window exists and is initialized; an empty output document
            // closes the window instead of updating it.
            if (_previewWindow == null || !_previewWindow.IsInitialized)
                return;
            if (SmartModel.OutputDocumentState == SmartDocumetState.Empty)
            {
                DeinitPreviewWindow();
                return;
            }
            _previewWindow.UpdatePreview(transformationResult, SmartModel.OutputDocumentState);
        }
        private void UpdatePreviewWindow()
        {
            // This overload passes only the output document state and no transformation result.
            if (_previewWindow == null)
                return;
            _previewWindow.SeSmartDocumetState(SmartModel.OutputDocumentState);
        }

        /// <summary>
        /// This is the event that the Library is listenning to to know when to close the panel.
        /// the parameter that can be send back is optional. It is used is the Smart Tool 
        /// </summary>
        public event EventHandler NeedClose;

        /// <summary>
        /// This is first called to see if the title isual that will be used for the top right part of the panel.
        /// It could be the name of the tool, or a selected library media file name.
        /// </summary>
        public string Label { get { return Title; } }

        public string Description { get; private set; }

        /// <summary>
        /// (Optional) The height of the lower part of the panel, specific to this tool
        /// </summary>
        public double Height { get { return 246; } }


        #region Closing

        /// <summary>
        /// Unhooks in reverse of OnOpening, then acts on _closingState: EditMore opens the movie editor
        /// and Export opens export. None is handled by neither case and only resets the state.
        /// </summary>
        public void OnClose()
        {
            Dbg.Write(DbgLevel.General, "BarTool.OnClose", "Start");
            if (_exportTool != null)
                _exportTool.Shutdown -= OnExportToolShutdown;

            // CancelTransformation may show a confirmation box before the tool is torn down.
            CancelTransformation();
            SmartModel.Deactivate();
            DeinitPreviewWindow();
            if (_view.UIElement is IToolObserver) (_view.UIElement as IToolObserver).Closing();

            // This is the Border stored by OnOpening; detaching the view here lets the next
            // OnOpening insert it again.
            _container.Child = null;

            SmartModel.DocumentChanged -= OnSmartModel_DocumentChanged;
            SmartModel.TransformationStarted -= OnSmartModel_TransformationStarted;
            SmartModel.TransformationFinished -= OnSmartModel_TransformationFinished;
            SmartModel.CancelProgress -= OnSmartModel_CancelProgress;
            SmartView.ToolBarFocusRequired -= OnToolBarFocusRequired;

            switch (_closingState)
            {
                case ClosingState.EditMore:
                    OpenMovieEditor();
                    break;
                case ClosingState.Export:
                    OpenExportEditor();
                    break;
            }
            // Reset here so that a later close does not open an editor again.
            _closingState = ClosingState.None;
        }

        /// <summary>
        /// Stop tranformation only with user prompt about razzult data lost
        /// </summary>
        private void CancelTransformation()
        {
            // Returns without prompting unless the output document state is Empty. On Yes, the
            // model cancels and every action leaves its progress state; on No, nothing changes.
            if (SmartModel.OutputDocumentState != SmartDocumetState.Empty) return;
            if (BraverenMessageBox.Show(
                    Application.Current.MainWindow,
                    LocalizationHelper.GetString(typeof (BarTool).Namespace + ".CanceligDialogMessage"),
                    LocalizationHelper.GetString(typeof(BarTool).Namespace + ".CanceligDialogCaption"),
                    MessageBoxButton.YesNo, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                SmartModel.CancelTransformation();
                foreach (var libraryToolAction in ToolActions)
                    libraryToolAction.State = LibraryToolAction.ActionState.None;
            }
        }



        #endregion Closing

        #region Open StudioControls

        private void OpenDocumentPreview()
        {
            // Reuses or creates the preview window and passes it the output state before loading.
            // OutputDocumentId must have a value here, since reading Value from an empty nullable
            // throws.
            InitPreviewWindow();
            UpdatePreviewWindow();

            bool forceRecomp = false;
            IRuntime runtime = PublicInterface.Get<IRuntime>();

            if (runtime != null)
            {
                // Recompilation is forced only when the runtime reports background rendering on
                // and RenderYellow is not below 100000. Without a runtime service it stays false.
                forceRecomp = (runtime.BGRender && !(runtime.RenderYellow < 100000));
            }

            _previewWindow.LoadPlayableData(SmartModel.OutputDocumentId.Value, forceRecomp);
        }

        private void OpenMovieEditor()
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();

            // Reached from OnClose when the close followed a successful Editor transformation; the
            // output document opens in a new editor of type "Movie".
            desktop.OpenNewEditor(SmartModel.OutputDocumentId, "Movie", false, null, false, null);
        }

        private void OpenExportEditor()
        {
            // Resolves the output document through the document manager and hands it to the export
            // factory. This runs after an Export transformation and from OnClose.
            IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();

            IDocument doc = documentManager.GetDocument(SmartModel.OutputDocumentId.Value);
            IExportEditorModelFactory factory = PublicInterface.Get<IExportEditorModelFactory>();

            factory.OpenExport(doc);
        }


        #endregion Open StudioControls

        #region OnActions

        /// <summary>
        /// Performs predifined action for toolbar or context menu
        /// </summary>
        public void OnAction(int actionId)
        {
            var smartToolAction = SmartActionsUtil.SmartToolActions.Find((el) => el.Id == actionId);
            // Unknown action ids are ignored.
            if (smartToolAction == null)
                return;
            SmartModel.ExecBarToolAction(smartToolAction.Action, null);

            OutAction outAction = smartToolAction.Action;
            // Preview pushes the output state to any open preview and marks the Preview button
            // busy. Every other action closes the preview and clears the Preview button.
            switch (outAction)
            {
                case OutAction.Preview:
                    UpdatePreviewWindow();
                    SetActionButtonState(OutAction.Preview, true);
                    break;
                default:
                    DeinitPreviewWindow();
                    SetActionButtonState(OutAction.Preview, false);
                    break;
            }
        }

        #endregion OnActions

        #region Export event handlers
        private IExportTool _exportTool;

        private void OnExportToolShutdown()
        {
            // Restores the theme saved before export, takes the Export button out of progress and
            // returns focus to the media selector.
            SmartModel.RestoreLastTheme();
            SetActionButtonState(OutAction.Export, false);
            SmartView.FocusSmartControlZone(FocusedZone.MediaSelector);
        }
        #endregion Export event handlers

        #region Fields MVC
        /// <summary>
        /// Set by OnOpening and used by OnClose.
        /// </summary>
        private Border _container;
        private MVCInfo _mvcInfo;
        #endregion Fields MVC
    }

}
