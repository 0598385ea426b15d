/*
 * Keeps the DVD editor toolbar's cached selection (selected menu, selected button UID, its names
 * and whether it is linked) in step with the document, and exposes WPF commands that link, unlink,
 * insert links for, rename, set thumbnails on, and cycle through the buttons of that menu.
 * Document notifications reach UpdateSelectedButton or UpdateNoMenus, which refresh the caches and
 * raise CanExecuteChanged only when the selected UID or link state actually changes. Timeline and
 * player property changes decide when the link commands are re-queried: scrubber moves during
 * scrubbing, playback or a simulated command are deferred through a flag and flushed once that
 * ends. Each action builds a fresh command object, checks CanDo, locks the command context and
 * executes it through CommandSequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using JT = Braveren.RenroTia.ElromexTools;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{

    public class DVDToolbarModel : BaseDVDEditorModel, IDVDToolbarModel
    {

        #region Fields

        // Set when scrubber time changed while playing or simulating; handled once that ends.
        private bool _scrubberTimeNeedsUpdating;

        // Tracks simulate mode
        private bool _isCmdExecSimMode;

        /// <summary>
        /// Player whose IsPlaying changes flush a deferred scrubber update; assign it through
        /// TimelinePlayerModel so the event handler moves with the instance.
        /// </summary>
        private IBasePlayerModel _timelinePlayerModel;
        /// <summary>
        /// Timeline that supplies the scrubber time and magnetic snap frames used as link and
        /// thumbnail positions; its ScrubberTime and IsScrubbing changes drive the link-command
        /// refresh.
        /// </summary>
        private IDVDTimelineModel _timelineModel;

        /// <summary>
        /// Create's CanExecute depends on the scrubber position and is refreshed by
        /// RefreshLinkCmds; remove's CanExecute depends on the selected button and on executed link
        /// commands.
        /// </summary>
        private ModelCommand _createLinkForSelectedButton;
        private ModelCommand _removeLinkForSelectedButton;

        /// <summary>
        /// Same inputs as the create command, so it is refreshed together with create whenever the
        /// scrubber settles.
        /// </summary>
        private ModelCommand _insertLinkForSelectedButton;

        /// <summary>
        /// Created without a CanExecute predicate; they only move the selection within the regular
        /// buttons of the cached menu.
        /// </summary>
        private ModelCommand _selectNextButton;
        private ModelCommand _selectPreviousButton;

        /// <summary>
        /// Enabled only when the feature check passes and a linked button is selected.
        /// </summary>
        private ModelCommand _setThumbnailForSelectedButton;

        private ModelCommand _setButtonNameCommand;

        /// <summary>
        /// Translated placeholder shown in both name properties whenever no button is selected;
        /// fetched once in the constructor.
        /// </summary>
        private string _noButtonSelectedString;

        /// <summary>
        /// Starts as true so the view matches the placeholder names assigned in the constructor.
        /// </summary>
        private bool _isNoButtonSelected = true;
        private string _selectedButtonName = string.Empty;
        private string _selectedEditButtonName = string.Empty;
        /// <summary>
        /// Local cache of selected button uid
        /// </summary>
        private uint? _selectedButtonUID;
        /// <summary>
        /// Local cache of selected menu
        /// </summary>
        private IDVDMenu _selectedMenu;
        /// <summary>
        /// Local cache of if selected button is linked
        /// </summary>
        private bool _isButtonLinked;

        /// <summary>
        /// Filled lazily by IsFeatureEnabled on first access.
        /// </summary>
        private IPixieHelper _isFetureEnabled;

        #endregion Fields

        #region Constructors

        public DVDToolbarModel() : base()
        {
            // The name setters below raise PropertyChanged here because the placeholder differs
            // from the empty-string defaults of the backing fields.
            _noButtonSelectedString = StringTranslator.GetString("DVDEditorComponents.NoButtonSelected");

            // Set up pr0ps
            SelectedButtonName = _noButtonSelectedString;
            SelectedEditButtonName = _noButtonSelectedString;
            IsNoButtonSelected = true;
            // Create commands
            _createLinkForSelectedButton = new ModelCommand(ExecuteCreateLinkForSelectedButton, CanExecuteCreateLinkForSelectedButton);
            _removeLinkForSelectedButton = new ModelCommand(ExecuteRemoveLinkForSelectedButton, CanExecuteRemoveLinkForSelectedButton);

            _insertLinkForSelectedButton = new ModelCommand(ExecuteInsertLinkForSelectedButton, CanExecuteInsertLinkForSelectedButton);

            _selectNextButton = new ModelCommand(ExecuteSelectNextButton);
            _selectPreviousButton = new ModelCommand(ExecuteSelectPreviousButton);
            _setThumbnailForSelectedButton = new ModelCommand(ExecuteSetThumbnailForSelectedButton, CanExecuteSetThumbnailForSelectedButton);
            _setButtonNameCommand = new ModelCommand(ExecuteSetButtonNameCommand, CanExecuteSetButtonNameCommand);

        }

        #endregion Constructors


        #region Local Properties

        /// <summary>
        /// Unhooks the previous player before storing the new one, so a replaced player no longer
        /// triggers updates; assigning null just detaches. The getter is private.
        /// </summary>
        public IBasePlayerModel TimelinePlayerModel
        {
            private get { return _timelinePlayerModel; }
            set
            {
                if (_timelinePlayerModel != null)
                {
                    _timelinePlayerModel.PropertyChanged -= OnTimelinePlayerModel_PropertyChanged;
                }
                _timelinePlayerModel = value;
                if (_timelinePlayerModel != null)
                {
                    _timelinePlayerModel.PropertyChanged += OnTimelinePlayerModel_PropertyChanged;
                }
            }
        }

        private void OnTimelinePlayerModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the transition to not playing matters: a scrubber change that was deferred
            // during playback is applied now, exactly once.
            if (e.PropertyName == "IsPlaying" && TimelinePlayerModel != null)
            {
                if (!TimelinePlayerModel.IsPlaying)
                {
                    if (_scrubberTimeNeedsUpdating)
                    {
                        UpdateScrubberTime();
                    }
                }
            }
        }

        /// <summary>
        /// Same swap pattern as the player: the old timeline's handler is removed before the new
        /// one is attached, and null detaches.
        /// </summary>
        public IDVDTimelineModel TimelineModel
        {
            private get { return _timelineModel; }
            set
            {
                if (_timelineModel != null)
                {
                    _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;
                }
                _timelineModel = value;
                if (_timelineModel != null)
                {
                    _timelineModel.PropertyChanged += OnTimelineModel_PropertyChanged;
                }
            }
        }

        private void OnTimelineModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_timelineModel == null)
            {
                return;
            }
            // ScrubberTime changes are ignored while scrubbing (the IsScrubbing edge refreshes
            // later), deferred while playing or simulating, and otherwise refresh the link
            // commands at once.
            if (e.PropertyName == "ScrubberTime")
            {
                if (_timelineModel.IsScrubbing)
                {
                    // Handled in IsScrubbing part below.
                    return;
                }
                // Example: during playback the scrubber changes three times; each sets the flag
                // without refreshing, and when IsPlaying turns false the player handler refreshes
                // once.
                if (_isCmdExecSimMode || (TimelinePlayerModel != null && TimelinePlayerModel.IsPlaying))
                {
                    // playing; wait until play stops.
                    _scrubberTimeNeedsUpdating = true;
                    return;
                }
                UpdateScrubberTime();
            }
            else if (e.PropertyName == "IsScrubbing")
            {
                // Only the end of scrubbing refreshes, so dragging the scrubber does not re-query
                // CanDo on every intermediate position.
                if (!_timelineModel.IsScrubbing)
                {
                    // stopped scrubbing, can change command state.
                    UpdateScrubberTime();
                }
            }
        }

        /// <summary>
        /// When command stops scrubbing or plays, scrubberTime may be changed.
        /// React to that, mainly for changing the commands cache dirty.
        /// </summary>
        private void UpdateScrubberTime()
        {
            // The flag is cleared first, so whichever path flushes it (playback stop, scrubbing
            // end, or a real command execution) consumes the deferral.
            _scrubberTimeNeedsUpdating = false;
            RefreshLinkCmds();
        }

        /// <summary>
        /// Stores whether the executing command is a simulation; that value stays until the next
        /// command execution and makes ScrubberTime changes deferred in the meantime. A real
        /// execution flushes a pending scrubber update before the base handling runs.
        /// </summary>
        protected override void OnCommandExecuting(object sender, CommandExecutingEventArgs e)
        {
            _isCmdExecSimMode = e.CustomCommandInfo.Simulate;
            if (!_isCmdExecSimMode)
            {
                // Execute Do: Is time dirty?
                if (_scrubberTimeNeedsUpdating)
                {
                    UpdateScrubberTime();
                }
            }
            base.OnCommandExecuting(sender, e);
        }
        #endregion Local Properties

        #region Commands

        #region Link Related Commands

        public ICommand CreateLinkForSelectedButton
        {
            get { return _createLinkForSelectedButton; }
        }

        private void ExecuteCreateLinkForSelectedButton(object parameter)
        {
            CreateLinkForSelectedButton_Do(false);
        }

        /// <summary>
        /// CanExecute builds a fresh command on every query and only asks CanDo; see the remarks on
        /// CreateLinkForSelectedButton_Do.
        /// </summary>
        private bool CanExecuteCreateLinkForSelectedButton(object parameter)
        {
            return CreateLinkForSelectedButton_Do(true);
        }

        /// <summary>
        /// Do or test Can Do
        /// </summary>
        /// <param name="CanDoTestOnly">If true, then do check, else run command</param>
        /// <returns>Result of CanDo test if checking, or true if command ran</returns>
        /// <remarks>
        /// This is done since the commands can't run if the same command of same type runs
        /// in cantest, but not complete, state.
        /// </remarks>
        private bool CreateLinkForSelectedButton_Do(bool CanDoTestOnly)
        {
            // See if cmd can do, and if so, run it and return true
            if (Document == null || TimelineModel == null)
            {
                // Without a document or timeline there is no project id or position, so the
                // command reports disabled and does nothing.
                return false;
            }
            var command = CreateCommand<IDVDLinkButtonToPositionCommand>();
            command.DVDProjectId = Document.RootObjectId;
            command.BucketId = BucketId;
            command.Simulate = false;
            if (!_selectedButtonUID.HasValue)
            {
                return false;
            }
            command.LinkUID = _selectedButtonUID.Value;
            // The link is placed at the current scrubber time, snapped by the timeline's magnetic
            // frames.
            command.Position = (MTime)TimelineModel.ScrubberTime;
            command.SnapFrames = TimelineModel.MagneticFrames;
            // In test mode the result is CanDo alone; the run path re-checks CanDo, then needs
            // TryLockContext to succeed before executing, and returns true once Execute has been
            // called.
            if (CanDoTestOnly)
            {
                return command.CanDo();
            }
            if (!command.CanDo())
            {
                return false;
            }
            if (!CommandSequence.TryLockContext(command, 0))
            {
                return false;
            }
            CommandSequence.Execute(command);
            return true;
        }

        public ICommand RemoveLinkForSelectedButton
        {
            get { return _removeLinkForSelectedButton; }
        }

        private void ExecuteRemoveLinkForSelectedButton(object parameter)
        {
            RemoveLinkForSelectedButton_Do(false);
        }

        private bool CanExecuteRemoveLinkForSelectedButton(object parameter)
        {
            // Checking the cached UID first skips building a command when nothing is selected.
            return _selectedButtonUID.HasValue  && RemoveLinkForSelectedButton_Do(true);
        }

        /// <summary>
        /// Do or test Can Do
        /// </summary>
        /// <param name="CanDoTestOnly">If true, then do check, else run command</param>
        /// <returns>Result of CanDo test if checking, or true if command ran</returns>
        private bool RemoveLinkForSelectedButton_Do(bool CanDoTestOnly)
        {
            // See if cmd can do, and if so, run it and return true
            if (Document == null)
            {
                return false;
            }
            // Removal needs no timeline or bucket: only the project id and the selected link UID.
            var command = CreateCommand<IDVDLinkDeleteCommand>();
            command.DVDProjectId = Document.RootObjectId;
            command.Simulate = false;

            if (!_selectedButtonUID.HasValue)
            {
                return false;
            }
            command.LinkUID = _selectedButtonUID.Value;
            if (CanDoTestOnly)
            {
                return command.CanDo();
            }
            if (!command.CanDo())
            {
                return false;
            }
            // A failed context lock leaves the document unchanged and returns false, the same as a
            // failed CanDo.
            if (!CommandSequence.TryLockContext(command, 0))
            {
                return false;
            }
            CommandSequence.Execute(command);
            return true;
        }

        public ICommand InsertLinkForSelectedButton
        {
            get { return _insertLinkForSelectedButton; }
        }

        private void ExecuteInsertLinkForSelectedButton(object parameter)
        {
            InsertLinkForSelectedButton_Do(false);
        }

        private bool CanExecuteInsertLinkForSelectedButton(object parameter)
        {
            return InsertLinkForSelectedButton_Do(true);
        }

        /// <summary>
        /// Do or test Can Do
        /// </summary>
        /// <param name="CanDoTestOnly">If true, then do check, else run command</param>
        /// <returns>Result of CanDo test if checking, or true if command ran</returns>
        /// <remarks>
        /// This is done since the commands can't run if the same command of same type runs
        /// in cantest, but not complete, state.
        /// </remarks>
        private bool InsertLinkForSelectedButton_Do(bool CanDoTestOnly)
        {
            // See if cmd can do, and if so, run it and return true
            if (Document == null || TimelineModel == null)
            {
                return false;
            }
            // Built from the same inputs as the create-link command (project, bucket, link UID,
            // scrubber position, snap frames), but as an insert-link command.
            var command = CreateCommand<IDVDMenuInsertLinkCommand>();
            command.DVDProjectId = Document.RootObjectId;
            command.BucketId = BucketId;
            command.Simulate = false;
            if (!_selectedButtonUID.HasValue)
            {
                return false;
            }
            command.LinkUID = _selectedButtonUID.Value;
            command.Position = (MTime)TimelineModel.ScrubberTime;
            command.SnapFrames = TimelineModel.MagneticFrames;
            if (CanDoTestOnly)
            {
                return command.CanDo();
            }
            if (!command.CanDo())
            {
                return false;
            }
            if (!CommandSequence.TryLockContext(command, 0))
            {
                return false;
            }
            CommandSequence.Execute(command);
            return true;
        }

        #endregion Link Related Commands

        #region SelectPreviewButton Commands

        public ICommand SelectNextButton
        {
            get { return _selectNextButton; }
        }

        private void ExecuteSelectNextButton(object parameter)
        {
            DoSelectNextCmd(true);
        }

        public ICommand SelectPreviousButton
        {
            get { return _selectPreviousButton; }
        }

        private void ExecuteSelectPreviousButton(object parameter)
        {
            DoSelectNextCmd(false);
        }

        /// <summary>
        /// Cycles through the ordered regular-button UIDs with wrap-around. Example: UIDs [10, 20,
        /// 30] with 30 selected and SelectNext true gives index 3, which wraps to 0 and selects 10;
        /// selecting previous from 10 gives -1, which wraps to 2 and selects 30.
        /// </summary>
        private void DoSelectNextCmd(bool SelectNext)
        {
            if (_selectedMenu == null || Project == null)
            {
                return;
            }

            uint? selectedUID = null;

            // Menu Link ORDERED list
            IList<uint> LinkUIDs = GetMenuLinkUIDs(_selectedMenu);

            if (_selectedButtonUID.HasValue)
            {
                // Get the next button in the list
                int ndx = LinkUIDs.IndexOf(_selectedButtonUID.Value);

                // The current UID is missing from the list when it is not a Regular button, since
                // GetMenuLinkUIDs drops other types; the call then changes nothing.
                if (ndx == -1)
                {
                    // shouldn't happen...
                    return;
                }
                if (SelectNext)
                {
                    ndx++;
                    if (ndx >= LinkUIDs.Count)
                    {
                        ndx = 0;
                    }
                }
                else
                {
                    ndx--;
                    if (ndx < 0)
                    {
                        ndx = LinkUIDs.Count - 1;
                    }
                }
                selectedUID = LinkUIDs[ndx];
            }
            else if (LinkUIDs.Count > 0)
            {
                // With no current selection the first regular button is chosen; an empty list
                // leaves selectedUID null and nothing is selected.
                selectedUID = LinkUIDs[0];
            }
            // Nothing to select
            if (!selectedUID.HasValue)
            {
                return;
            }

            // Get Menu index in Project
            uint menuCount = Project.MenuCount;
            uint? ndxMenu = null;

            // The cached menu is located in the project by UID; if no menu matches, no command is
            // issued.
            for (uint i = 0; i < menuCount; i++)
            {
                if (Project.GetMenu(i).UID == _selectedMenu.UID)
                {
                    ndxMenu = i;
                    break;
                }
            }
            if (!ndxMenu.HasValue)
            {
                return;
            }

            // Now create the command!

            var command = CreateCommand<IDVDMenuSelectButtonCommand>();
            command.DVDProjectId = Project.ObjectId;
            command.MenuIndex = ndxMenu.Value;
            command.RefID = (int)Project.Link_GetRenderID(selectedUID.Value);
            command.ButtonSelectionType = SelectionType.Select;

            CommandSequence.Execute(command);


        }

        /// <summary>
        /// Reads page GetPageIndex (always 0) in button-index order and keeps only Regular buttons,
        /// which is the order DoSelectNextCmd cycles through.
        /// </summary>
        private IList<uint> GetMenuLinkUIDs(IDVDMenu menu)
        {
            List<uint> list = new List<uint>();

            uint nButtons = menu.Page_GetNButtons(GetPageIndex);
            for (uint i = 0; i < nButtons; i++)
            {
                uint uid = menu.Page_GetLinkUID(GetPageIndex, i);
                if (Project.Link_GetType(uid) == eMenuButtonType.Regular)
                {
                    list.Add(uid);
                }
            }

            return list;
        }

        #endregion SelectPreviewButton Commands

        #region Other Commands

        public ICommand SetThumbnailForSelectedButton
        {
            get { return _setThumbnailForSelectedButton; }
        }

        private void ExecuteSetThumbnailForSelectedButton(object parameter)
        {
            // The thumbnail is taken at the current scrubber time; if CanDo or the context lock
            // fails the call returns without any change or report.
            var command = CreateCommand<IDVDMenuSetButtonThumbnailCommand>();
            command.DVDProjectId = Document.RootObjectId;
            command.Simulate = false;
            if (!_selectedButtonUID.HasValue)
            {
                return;
            }
            command.LinkUID = _selectedButtonUID.Value;
            command.ThumbnailPosition = (MTime)TimelineModel.ScrubberTime;

            if (command.CanDo())
            {
                if (CommandSequence.TryLockContext(command, 0))
                {
                    CommandSequence.Execute(command);
                }
            }
        }

        /// <summary>
        /// Can execute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        /// <remarks>This is setup to use local cached props to pass status</remarks>
        private bool CanExecuteSetThumbnailForSelectedButton(object parameter)
        {
            // When the helper is available, a feature property change is raised for the key and
            // the command is disabled if the helper reports the feature as off; with no helper
            // this check is skipped.
            if (IsFeatureEnabled != null)
            {
                IsFeatureEnabled.RaiseFeaturePropertyChanged(JT.PixieFeatureenum.f5432897.ToString());
                if (IsFeatureEnabled[JT.PixieFeatureenum.f5432897.ToString()] == false)
                    return false;
            }
            
            // Uses only the cached selection and link state from UpdateSelectedButton, not the
            // command's CanDo.
            return _selectedButtonUID.HasValue && _isButtonLinked;
        }


        #endregion other cmds

        #region member functions

        public ICommand SetButtonNameCommand
        {
            get { return _setButtonNameCommand; }
        }
        private void ExecuteSetButtonNameCommand(object parameter)
        {

            // Parameters that are not strings are ignored; a string is passed to the command as
            // given and applied only if CanDo and the context lock both succeed.
            if (parameter is string)
            {
                string buttonName = parameter as string;

                var command = CreateCommand<IDVDMenuSetButtonNameCommand>();
                command.DVDProjectId = Document.RootObjectId;
                command.Simulate = false;
                if (!_selectedButtonUID.HasValue)
                {
                    return;
                }
                command.LinkUID = _selectedButtonUID.Value;
                command.ButtonName = buttonName;
                if (command.CanDo() && CommandSequence.TryLockContext(command, 0))
                {
                    CommandSequence.Execute(command);
                }
            }
        }
        private bool CanExecuteSetButtonNameCommand(object parameter)
        {
            return  _selectedButtonUID.HasValue;
        }

        public bool IsNoButtonSelected
        {
            // Only set from the selection-update methods; notification fires only when the value
            // actually changes.
            get { return _isNoButtonSelected; }
            private set
            {
                if (_isNoButtonSelected != value)
                {
                    _isNoButtonSelected = value;
                    OnPropertyChanged("IsNoButtonSelected");
                }
            }
        }

        public string SelectedButtonName
        {
            // Display name of the selected button, or the placeholder when none is selected.
            get { return _selectedButtonName; }
            set
            {
                if (_selectedButtonName != value)
                {
                    _selectedButtonName = value;
                    OnPropertyChanged("SelectedButtonName");
                }
            }
        }

        /// <summary>
        /// This is just a string for edit box
        /// </summary>
        public string SelectedEditButtonName
        {
            // Filled from the button's template name, while SelectedButtonName holds the display
            // name.
            get { return _selectedEditButtonName; }
            set
            {
                if (_selectedEditButtonName != value)
                {
                    _selectedEditButtonName = value;
                    OnPropertyChanged("SelectedEditButtonName");
                }
            }
        }

        #endregion member functions

        #region Button Selection Arrow Tooltips

        // The DVDMenuListViewControl uses these properties, because it cannot translate itself
        public string PART_DownButtonToolTipText
        {
            // The up and down arrows share one translated text and one caption, looked up on every
            // read.
            get { return StringTranslator.GetString("DVDEditorComponents.Toolbar.ChangeButtonToolTip"); }
        }

        public string PART_UpButtonToolTipText
        {
            get { return StringTranslator.GetString("DVDEditorComponents.Toolbar.ChangeButtonToolTip"); }
        }

        public string PART_DownButtonToolTipCaption
        {
            get { return StringTranslator.GetString("DVDEditorComponents.Toolbar.ChangeButtonToolTipCaption"); }
        }

        public string PART_UpButtonToolTipCaption
        {
            get { return StringTranslator.GetString("DVDEditorComponents.Toolbar.ChangeButtonToolTipCaption"); }
        }

        #endregion Button Selection Arrow Tooltips
        #endregion Commands

        #region Implementation of IModel

        public override void InitializeModel()
        {
        }

        /// <summary>
        /// Clears the cached menu, then caches the first menu marked Selected and reads its
        /// selected button. With no menus at all the selection is reset and commands are forced to
        /// refresh; the link commands are re-queried in every case once a project exists.
        /// </summary>
        public override void OnDocumentSet()
        {
            if (Project == null)
            {
                return;
            }
            uint menuCount = Project.MenuCount;
            _selectedMenu = null;
            // Search for selected menu
            for (uint i = 0; i < menuCount; ++i)
            {
                IDVDMenu menu = Project.GetMenu(i);
                if (menu.Selected)
                {
                    _selectedMenu = menu;
                    UpdateSelectedButton(menu);
                    break;
                }
            }
            if (menuCount == 0)
            {
                UpdateNoMenus(true);
            }
            UpdateScrubberTime();
        }

        protected override void ForceDocumentUpdate()
        {
            // Runs the same change scan as a document change notification.
            UpdateDocument();
        }

        public override void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs ChangedArgs)
        {
            base.OnDocumentChangedUIThread(SenderDocument, ChangedArgs);
            // Refresh and TransformationApplied notifications are skipped; every other change type
            // scans the document's changed objects.
            if (ChangedArgs.ChangeType == DocumentChangeType.Refresh
                || ChangedArgs.ChangeType == DocumentChangeType.TransformationApplied)
            {
                return;
            }
            UpdateDocument();
        }

        private void UpdateDocument()
        {
            if (Document == null)
            {
                return;
            }
            // The first added or modified menu that is Selected becomes the cached menu and ends
            // the scan, so later changes in the same batch are not examined. A deletion resets the
            // selection only when it removes the cached menu and leaves the project with no menus.
            foreach (ObjectChangedInfo info in Document.Refresh())
            {
                switch (info.ChangeType)
                {
                    case ObjectChangeType.Add:
                    case ObjectChangeType.Modified:
                        {
                            IObjectSnapshot snapshot = Document.GetObject(info.ObjectId);
                            if (snapshot != null && snapshot.Is<IDVDMenu>())
                            {
                                IDVDMenu menu = snapshot.As<IDVDMenu>();
                                if (menu.Selected)
                                {
                                    _selectedMenu = menu;
                                    UpdateSelectedButton(menu);
                                    return;
                                }
                            }
                            break;
                        }
                    case ObjectChangeType.Deleted:
                        {
                            if (_selectedMenu != null
                                && _selectedMenu.ObjectId == info.ObjectId)
                            {
                                if (Project != null && Project.MenuCount == 0)
                                {
                                    UpdateNoMenus(false);
                                }
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Updates if no menus
        /// </summary>
        private void UpdateNoMenus(bool forceRefresh)
        {
            // Clears every cached selection value; CanExecute is re-raised when forced or when a
            // button was selected before. Example: forceRefresh false with no previous button
            // raises nothing.
            _selectedMenu = null;
            uint? oldButtonUID = _selectedButtonUID;
            SelectedButtonName = _noButtonSelectedString;
            SelectedEditButtonName = _noButtonSelectedString;
            IsNoButtonSelected = true;
            _selectedButtonUID = null;
            _isButtonLinked = false;
            if (forceRefresh || oldButtonUID != _selectedButtonUID)
            {
                RefreshCmdCanExec();
            }
        }


        public override string Description
        {
            get { return "DVD Toolbar Model"; }
        }

                /// <summary>
        /// Shutdown
        /// </summary>
        /// <returns>Result of base</returns>
        public override bool Shutdown()
        {
            // Unhook events
            if (_timelineModel != null)
            {
                _timelineModel.PropertyChanged -= OnTimelineModel_PropertyChanged;
            }
            if (_timelinePlayerModel != null)
            {
                _timelinePlayerModel.PropertyChanged -= OnTimelinePlayerModel_PropertyChanged;
            }
            return base.Shutdown();
        }
        #endregion Implementation of IModel

        #region update local props

        /// <summary>
        /// Scans page 0 for the first selected button and copies its display name, template name,
        /// link UID and whether its link target UID is nonzero; with none selected the caches go
        /// back to the placeholder state.
        /// </summary>
        private void UpdateSelectedButton(IDVDMenu menu)
        {
            uint nButtons = menu.Page_GetNButtons(GetPageIndex);

            bool foundSelectedButton = false;

            uint? oldButtonUID = _selectedButtonUID;
            bool   oldIsButtonLinked = _isButtonLinked;

            for (uint i = 0; i < nButtons; ++i)
            {

                if (menu.Page_Button_IsSelected(GetPageIndex, i))
                {
                    SelectedButtonName = menu.Page_Button_GetName(GetPageIndex, i); // display
                    SelectedEditButtonName = menu.Page_Button_GetTemplateName(GetPageIndex, i);
                    IsNoButtonSelected = false;
                    _selectedButtonUID = menu.Page_GetLinkUID(GetPageIndex, i);
                    foundSelectedButton = true;
                    // check if button is linked

                    uint targetUID = menu.Link_GetTargetUID(i);
                    _isButtonLinked = (targetUID != 0);
                    break;
                }
            }
            if (!foundSelectedButton)
            {
                SelectedButtonName = _noButtonSelectedString;
                SelectedEditButtonName = _noButtonSelectedString; // display
                IsNoButtonSelected = true;
                _selectedButtonUID = null;
                _isButtonLinked = false;
            }
            // A changed UID re-raises every selection-dependent command; an unchanged UID whose
            // link state changed re-raises only the thumbnail command.
            if (oldButtonUID != _selectedButtonUID)
            {
                RefreshCmdCanExec();
            }
            else if (oldIsButtonLinked != _isButtonLinked)
            {
                // Only the thumbnail command depends on the link state.
                _setThumbnailForSelectedButton.OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Every page lookup in this model uses page 0.
        /// </summary>
        private uint GetPageIndex { get { return 0; } }

        /// <summary>
        /// Re-raises CanExecuteChanged for the create, insert, remove, thumbnail and rename
        /// commands; the next/previous commands have no predicate and are not included.
        /// </summary>
        private void RefreshCmdCanExec()
        {
            RefreshLinkCmds();
            _removeLinkForSelectedButton.OnCanExecuteChanged();
            _setThumbnailForSelectedButton.OnCanExecuteChanged();
            _setButtonNameCommand.OnCanExecuteChanged();
        }

        private void RefreshLinkCmds()
        {
            using (new GBMess(RD.User, RD.DVDEditorPerformance, "RefreshLinkCmds"))
            {
                _createLinkForSelectedButton.OnCanExecuteChanged();
                _insertLinkForSelectedButton.OnCanExecuteChanged();
            }
        }
        #endregion update local props
        #region update commands - handle UndoList Commands

        /// <summary>
        /// Simulated executions or ones without command info are ignored; after a real link-delete
        /// or link-to-position command, the remove command's CanExecute is re-queried.
        /// </summary>
        protected override void OnCommandExecuted(object sender, CommandExecutedEventArgs e)
        {
            base.OnCommandExecuted(sender, e);
            if(e.CustomCommandInfo == null || e.CustomCommandInfo.Simulate)
            {
                return;
            }
            // Test last command(s) to see if need to refresh
            if (e.CustomCommandInfo.CommandType == typeof(IDVDLinkDeleteCommand)
                || e.CustomCommandInfo.CommandType == typeof(IDVDLinkButtonToPositionCommand))
            {
                _removeLinkForSelectedButton.OnCanExecuteChanged();
            }
        }
        #endregion update commands - handle UndoList Commands


        public IPixieHelper IsFeatureEnabled
        {
            // Fetched from PublicInterface on first read and cached; a null result is fetched
            // again on the next read.
            get { return _isFetureEnabled ?? (_isFetureEnabled = PublicInterface.Get<IPixieHelper>()); }
        }
    }

    #region Extensions
    public delegate void ListRefreshHandler();
    public delegate void ListUpdateZOrderHandler();
    #endregion
}
