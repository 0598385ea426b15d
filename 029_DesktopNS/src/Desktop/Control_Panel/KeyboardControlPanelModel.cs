/*
 * Implements the keyboard-shortcut editor behind the control panel. ReadSettings loads the stored
 * command list into CommandRegistry.UserSettings, and SetCommandsSource turns it into editable
 * copies in CommandsList. The selected command drives its deduplicated gesture list and the
 * selected gesture. A captured key press becomes NewGesture, which drives the conflict list. The
 * command objects assign, remove and reset gestures on the copies only. ApplyChanges writes the
 * copies back into the source list, updates the registry, saves the settings and rebuilds the
 * copies; CancelChanges only rebuilds them.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Desktop.Control_Panel
{
    internal class KeyboardControlPanelModel : Model, IKeyboardControlPanelModel
    {
        /// <summary>
        /// Set to true by the assign, remove and reset commands when they alter gestures, and
        /// cleared only by Reset.
        /// </summary>
        bool _hasChanges;

        /// <summary>
        /// List that CommandsList was copied from and that ApplyChanges writes edits back into; it
        /// stays null until ReadSettings runs.
        /// </summary>
        IList<ViewCommand> _commandsSource;

        ContextGesture _newGesture;
        /// <summary>
        /// While true, assigning the already selected command to SelectedCommand still rebuilds its
        /// gesture list; UpdateSelectedCommandGestures clears it again.
        /// </summary>
        public bool _isUpdateSelectedCommand = false;


        /// <summary>
        /// If a handler returns false, ApplyChanges stops before touching the source list or the
        /// settings.
        /// </summary>
        public event Func<bool> OnApplyChanges;

        public event Func<bool> OnCancelChanges;

        /// <summary>
        /// If a handler returns true, the SelectedCommandGestures setter keeps the current
        /// SelectedGesture instead of picking the first gesture.
        /// </summary>
        public event Func<bool> OnSelectedCommandGesturesChanged;

        public KeyboardControlPanelModel()
        {
            // Modify NewGesture based on pressed key
            _modifyNewGestureCommand = new ModelCommand(ExecuteModifyNewGesture, CanExecuteModifyNewGesture);

            // Assign Gesture Command
            _assignGestureCommand = new ModelCommand(ExecuteAssignGesture, CanExecuteAssignGesture);

            // Remove Gesture Command
            _removeSelectedGestureCommand = new ModelCommand(ExecuteRemoveSelectedGesture, CanExecuteRemoveSelectedGesture);

            // Reset Selected Command Command
            _resetSelectedCommandCommand = new ModelCommand(ExecuteResetSelectedCommand, CanExecuteResetSelectedCommand);

            // Reset All Commands Command
            _resetAllCommandsCommand = new ModelCommand(ExecuteResetAllCommands, CanExecuteResetAllCommands);

            // At this point _commandsSource is still null, so CommandsList starts empty until
            // UpdateFromSettings is called.
            Reset();
        }

        /// <summary>
        /// True if the model's state has been modified (ignoring commands list changes)
        /// </summary>
        public bool HasChanges
        {
            get { return _hasChanges; }
            set
            {
                if (_hasChanges != value)
                {
                    _hasChanges = value;
                    OnPropertyChanged("HasChanges");
                }
            }
        }

        public ObservableCollection<ViewCommand> CommandsList { get; set; }

        ViewCommand _selectedCommand;
        public ViewCommand SelectedCommand
        {
            get { return _selectedCommand; }
            set
            {
                // This is a reference comparison, so reselecting the same row does nothing unless
                // _isUpdateSelectedCommand is set.
                if (_selectedCommand != value)
                {
                    _selectedCommand = value;
                    OnPropertyChanged("SelectedCommand");
                    OnSelectedCommandChanged();
                }
                else if (_isUpdateSelectedCommand)
                {
                    UpdateSelectedCommandGestures();
                }
            }
        }

        IList<ContextGesture> _selectedCommandGestures;
        public bool SelectedCommandHasGestures
        {
            get { return _selectedCommandGestures != null && _selectedCommandGestures.Count > 0; }
        }
        public IList<ContextGesture> SelectedCommandGestures
        {
            get { return _selectedCommandGestures; }
            set
            {
                _selectedCommandGestures = value;
                OnPropertyChanged("SelectedCommandGestures");
                OnPropertyChanged("SelectedCommandHasGestures");

                // An empty or null list leaves SelectedGesture unchanged; otherwise the first
                // gesture is selected, which after an assign is the newly inserted one.
                if (_selectedCommandGestures != null && _selectedCommandGestures.Count > 0)
                {
                    if (OnSelectedCommandGesturesChanged != null && OnSelectedCommandGesturesChanged())
                    {
                        return;
                    }

                    SelectedGesture = _selectedCommandGestures[0];
                }
            }
        }

        ContextGesture _selectedGesture;
        public ContextGesture SelectedGesture
        {
            get { return _selectedGesture; }
            set
            {
                if (_selectedGesture != value)
                {
                    _selectedGesture = value;
                    OnPropertyChanged("SelectedGesture");
                    // The remove command can run only while a gesture is selected, so its
                    // CanExecute state is refreshed here.
                    _removeSelectedGestureCommand.OnCanExecuteChanged();
                }
            }
        }

        public bool IsNewGestureEmpty
        {
            get
            {
                if(NewGesture == null) 
                    return true;

                // Both parts at None means no key has been captured, which keeps the assign
                // command disabled.
                return ((NewGesture.Key == Key.None) && (NewGesture.Modifiers == ModifierKeys.None));
            }
        }

        public ContextGesture NewGesture
        {
            get { return _newGesture; }
            set
            {
                if (_newGesture != value)
                {
                    _newGesture = value;
                    OnPropertyChanged("NewGesture");

                    // Conflicts are recomputed for every new gesture; if none are found,
                    // SelectedConflictingCommand keeps its previous value.
                    ConflictingCommands = GetConflictingCommands(value);
                    if (ConflictingCommands.Count > 0)
                    {
                        SelectedConflictingCommand = ConflictingCommands[0];
                    }
                    _assignGestureCommand.OnCanExecuteChanged();
                }
            }

        }

        IList<ViewCommand> _conflictingCommands;

        public bool HasConflictingCommands
        {
            get { return _conflictingCommands != null && _conflictingCommands.Count > 0; }
        }

        public IList<ViewCommand> ConflictingCommands
        {
            get { return _conflictingCommands; }
            set
            {
                _conflictingCommands = value;
                OnPropertyChanged("ConflictingCommands");
                OnPropertyChanged("HasConflictingCommands");
            }
        }

        ViewCommand _selectedConflictingCommand;
        public ViewCommand SelectedConflictingCommand
        {
            get { return _selectedConflictingCommand; }
            set
            {
                if (_selectedConflictingCommand != value)
                {
                    _selectedConflictingCommand = value;
                    OnPropertyChanged("SelectedConflictingCommand");
                }
            }
        }

        /// <summary>
        /// Copies each command and each gesture so that edits do not reach the source list until
        /// ApplyChanges. Only published commands appear, and only the first command for each Area
        /// and DisplayName pair is kept. For example, two published commands in area "Edit" named
        /// "Copy" give one row carrying the first command's gestures.
        /// </summary>
        private void SetCommandsSource(IList<ViewCommand> commandsSource)
        {
            CommandsList = new ObservableCollection<ViewCommand>();
            _commandsSource = commandsSource;

            if (_commandsSource != null)
            {
                // Currently published commands are displayed
                foreach (ViewCommand cmd in commandsSource)
                {
                    if (cmd.IsPublished)
                    {
                        // This is a linear search of the rows built so far, so building the list
                        // takes time quadratic in the number of commands.
                        var view = (from x in CommandsList
                            where x.Area == cmd.Area && x.DisplayName == cmd.DisplayName
                            select x).FirstOrDefault();
                        if (view == null)
                        {
                            ViewCommand command = new ViewCommand
                            {
                                Name = cmd.Name,
                                DisplayName = cmd.DisplayName,
                                Area = cmd.Area,
                                Description = cmd.Description
                            };
                            foreach (ContextGesture gesture in cmd.ContextGestures)
                            {
                                ContextGesture newGestures = new ContextGesture
                                {
                                    Context = gesture.Context,
                                    Key = gesture.Key,
                                    Modifiers = gesture.Modifiers,
                                    ProcessRepeat = gesture.ProcessRepeat
                                };
                                command.ContextGestures.Add(newGestures);
                            }
                            CommandsList.Add(command);
                        }
                    }
                }
            }

            // CommandsList is replaced rather than changed in place, so the view has to be told to
            // bind to the new collection.
            OnPropertyChanged("CommandsList");
        }

        /// <summary>
        /// Also called after a gesture is added or removed, because the command's gesture list
        /// changed in place while the SelectedCommand reference stayed the same.
        /// </summary>
        private void OnSelectedCommandChanged()
        {
            UpdateSelectedCommandGestures();

            _assignGestureCommand.OnCanExecuteChanged();
            _modifyNewGestureCommand.OnCanExecuteChanged();
            _resetSelectedCommandCommand.OnCanExecuteChanged();
            _resetAllCommandsCommand.OnCanExecuteChanged();
        }

        /// <summary>
        /// Compares only Key and Modifiers and ignores Context, keeping the first occurrence. For
        /// example, Ctrl+S defined in two contexts is listed once. A null command gives an empty
        /// list.
        /// </summary>
        private IList<ContextGesture> GetCommandDistinctGestures(ViewCommand command)
        {
            IList<ContextGesture> selectedGestures = new List<ContextGesture>();
            if (command != null)
            {
                foreach (ContextGesture gesture in command.ContextGestures)
                {
                    // Ignore duplicated gestures
                    if (selectedGestures.Count((x) => x.Key == gesture.Key && x.Modifiers == gesture.Modifiers) == 0)
                    {
                        selectedGestures.Add(gesture);
                    }
                }
            }
            return selectedGestures;
        }

        private void UpdateSelectedCommandGestures()
        {
            SelectedCommandGestures = GetCommandDistinctGestures(_selectedCommand);

            _isUpdateSelectedCommand = false;
        }

        /// <summary>
        /// Returns every row with at least one gesture that matches Key and Modifiers in any
        /// context; this can include the selected command itself. A null gesture gives an empty
        /// list.
        /// </summary>
        private IList<ViewCommand> GetConflictingCommands(ContextGesture gesture)
        {
            IList<ViewCommand> conflictingCommands = new List<ViewCommand>();

            if (gesture == null)
            {
                return conflictingCommands;
            }

            foreach (ViewCommand command in CommandsList)
            {
                foreach (ContextGesture cmdgesture in command.ContextGestures)
                {
                    if (cmdgesture.Key == gesture.Key && cmdgesture.Modifiers == gesture.Modifiers)
                    {
                        conflictingCommands.Add(command);
                        // Stops after the first match, so each command appears in the result at
                        // most once.
                        break;
                    }
                }
            }

            return conflictingCommands;
        }

        #region Modify New Gesture Command

        readonly ModelCommand _modifyNewGestureCommand;

        public ICommand ModifyNewGestureCommand { get { return _modifyNewGestureCommand; } }

        private void ExecuteModifyNewGesture(object parameter)
        {
            EventCommandParameter<object, KeyEventArgs> commandParam = EventCommandParameter<object, KeyEventArgs>.Cast(parameter);
            // A parameter that does not wrap a KeyEventArgs gives null and is ignored.
            if (commandParam != null)
            {
                KeyEventArgs keyEvents = commandParam.EventArgs;
                // The event is marked handled before the repeat check, so repeated key presses are
                // also kept from other handlers.
                keyEvents.Handled = true;

                // Auto-repeat from a held key is ignored, so holding a key does not rebuild the
                // gesture over and over.
                if (keyEvents.IsRepeat)
                {
                    return;
                }

                // Modifiers are read from the live state of the left and right keys on the
                // keyboard device, and either side counts.
                ModifierKeys modifiers = ModifierKeys.None;

                if ((keyEvents.KeyboardDevice.GetKeyStates(Key.LeftAlt) & KeyStates.Down) == KeyStates.Down ||
                    (keyEvents.KeyboardDevice.GetKeyStates(Key.RightAlt) & KeyStates.Down) == KeyStates.Down)
                {
                    modifiers |= ModifierKeys.Alt;
                }

                if ((keyEvents.KeyboardDevice.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) == KeyStates.Down ||
                   (keyEvents.KeyboardDevice.GetKeyStates(Key.RightCtrl) & KeyStates.Down) == KeyStates.Down)
                {
                    modifiers |= ModifierKeys.Control;
                }

                if ((keyEvents.KeyboardDevice.GetKeyStates(Key.LeftShift) & KeyStates.Down) == KeyStates.Down ||
                   (keyEvents.KeyboardDevice.GetKeyStates(Key.RightShift) & KeyStates.Down) == KeyStates.Down)
                {
                    modifiers |= ModifierKeys.Shift;
                }

                // When Alt is held, WPF reports Key.System and puts the real key in SystemKey. For
                // example, Alt+F gives Key.System with SystemKey F, and so the gesture Alt+F.
                Key key = keyEvents.Key == Key.System ? keyEvents.SystemKey : keyEvents.Key;
                // Pressing Alt or Ctrl alone, or Delete, leaves the current gesture unchanged; the
                // Shift keys are not in this check.
                if (key == Key.LeftAlt || key == Key.RightAlt || key == Key.LeftCtrl || key == Key.RightCtrl || key == Key.Delete)
                {
                    return;
                }
                NewGesture = new ContextGesture(null, key, modifiers);
            }
        }

        private bool CanExecuteModifyNewGesture(object parameter)
        {
            return this.SelectedCommand != null;
        }
        #endregion

        #region Assign Gesture Command

        readonly ModelCommand _assignGestureCommand;
        public ICommand AssignGestureCommand { get { return _assignGestureCommand; } }

        private void ExecuteAssignGesture(object parameter)
        {
            // The context is set to an empty string before the gesture is stored. Inserting at
            // index 0 puts the gesture first, so the refresh below selects it.
            NewGesture.Context = "";
            SelectedCommand.ContextGestures.Insert(0, NewGesture);

            OnSelectedCommandChanged();

            // The fresh, empty gesture disables assigning until another key is captured and
            // recomputes the conflicts.
            NewGesture = new ContextGesture();

            HasChanges = true;
            this.OnPropertyChanged("HasPanelUnsavedChanges");
        }

        private bool CanExecuteAssignGesture(object parameter)
        {
             return SelectedCommand != null && !IsNewGestureEmpty;
        }
        #endregion
 
        #region Remove Selected Gesture Command

        readonly ModelCommand _removeSelectedGestureCommand;

        public ICommand RemoveSelectedGestureCommand
        {
            get { return _removeSelectedGestureCommand; }
        }

        private void ExecuteRemoveSelectedGesture(object parameter)
        {
            // Matches are collected first and removed afterwards, because removing items from a
            // list during foreach over it would throw. Every gesture with the same Key and
            // Modifiers is removed in every context, in line with the deduplicated display.
            IList<ContextGesture> gestureList = new List<ContextGesture>();
            foreach (ContextGesture gesture in SelectedCommand.ContextGestures)
            {
                if (gesture.Key == SelectedGesture.Key &&
                    gesture.Modifiers == SelectedGesture.Modifiers)
                {
                    gestureList.Add(gesture);
                }
            }

            foreach (ContextGesture gesture in gestureList)
            {
                SelectedCommand.ContextGestures.Remove(gesture);
            }

            // The gesture list is refreshed and the panel marked as changed only if something was
            // actually removed.
            if (gestureList.Count > 0)
            {
                OnSelectedCommandChanged();

                HasChanges = true;
            }
            this.OnPropertyChanged("HasPanelUnsavedChanges");
        }

        private bool CanExecuteRemoveSelectedGesture(object parameter)
        {
            return SelectedCommand != null && SelectedGesture != null;
        }
        #endregion

        #region Reset Selected Command Command

        readonly ModelCommand _resetSelectedCommandCommand;
        public ICommand ResetSelectedCommandCommand { get { return _resetSelectedCommandCommand; } }

        private void ExecuteResetSelectedCommand(object parameter)
        {
            // HasChanges is set only when the registry call returns true, but the view is
            // refreshed either way.
            if (CommandRegistry.ResetCommandGestures(SelectedCommand))
            {
                HasChanges = true;
            }
            OnSelectedCommandChanged();
            this.OnPropertyChanged("HasPanelUnsavedChanges");
        }

        private bool CanExecuteResetSelectedCommand(object parameter)
        {
            // Enabled only while the registry reports that the selected command's gestures differ
            // from the defaults.
            return SelectedCommand != null &&
                !CommandRegistry.IsCommandHasDefaultGestures(SelectedCommand);
        }
        #endregion
        #region Reset All Commands Command

        readonly ModelCommand _resetAllCommandsCommand;
        public ICommand ResetAllCommandsCommand { get { return _resetAllCommandsCommand; } }

        private void ExecuteResetAllCommands(object parameter)
        {
            // Resets every row, not only the selected one, and marks changes if any single reset
            // returns true.
            foreach (ViewCommand command in CommandsList)
            {
                if (CommandRegistry.ResetCommandGestures(command))
                {
                    HasChanges = true;
                }
            }
            OnSelectedCommandChanged();
            this.OnPropertyChanged("HasPanelUnsavedChanges");
        }

        private bool CanExecuteResetAllCommands(object parameter)
        {
            // True as soon as one row is not at its defaults; an empty CommandsList gives false.
            foreach (ViewCommand command in CommandsList)
            {
                if (!CommandRegistry.IsCommandHasDefaultGestures(command))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


        public void UpdateFromSettings()
        {
            ReadSettings();
        }

        /// <summary>
        /// Reads the list stored under the "ControlPanel" section, keyed by this class's full name.
        /// A stored list replaces the registry's user settings. Either way the rows are rebuilt
        /// from the registry. Without a settings service nothing happens.
        /// </summary>
        private void ReadSettings()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // Update model
                ViewCommandList commandList = settings.ReadObjectBin<ViewCommandList>
                    ("ControlPanel", this.GetType().FullName, null);

                if (commandList != null)
                {
                    CommandRegistry.UserSettings = commandList;
                }

                SetCommandsSource(CommandRegistry.UserSettings);
            }
        }

        /// <summary>
        /// Returns false when no settings service exists; otherwise returns the result of the
        /// write, under the same section and key that ReadSettings uses.
        /// </summary>
        bool WriteSettings()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return false;
            }
            return settings.WriteObjectBin("ControlPanel", this.GetType().FullName, CommandRegistry.UserSettings, false);
        }

        /// <summary>
        /// Reset all content
        /// </summary>
        private void Reset()
        {
            // Rebuilds fresh copies from the same source, which discards any edits not yet
            // applied. SelectedCommand is cleared first so that the later setters start from an
            // empty selection.
            SetCommandsSource(_commandsSource);

            SelectedCommand = null;
            SelectedCommandGestures = new List<ContextGesture>();

            SelectedGesture = null;

            ConflictingCommands = new List<ViewCommand>();
            SelectedConflictingCommand = null;

            NewGesture = new ContextGesture();

            HasChanges = false;
        }

        #region IApplyCancel
        /// <summary>
        /// Copies each row's gesture objects back into every published source command with the same
        /// Area and DisplayName, then updates the registry and saves. The result is the result of
        /// the save, and Reset runs even when the save fails.
        /// </summary>
        public bool ApplyChanges()
        {
            if (OnApplyChanges != null && !OnApplyChanges())
            {
                return false;
            }

            foreach (ViewCommand cmd in _commandsSource)
            {
                if (cmd.IsPublished)
                {
                    var view = (from x in CommandsList
                                where x.Area == cmd.Area && x.DisplayName == cmd.DisplayName
                                select x).First();
                    // Clearing first makes the source command's gestures match the row exactly, in
                    // the same order.
                    cmd.ContextGestures.Clear();
                    foreach (ContextGesture gesture in view.ContextGestures)
                    {
                        cmd.ContextGestures.Add(gesture);
                    }
                }
            }

            CommandRegistry.Update();

            bool res = WriteSettings();
            
            // Rebuilding the rows here keeps later edits from touching the gesture objects that
            // were just stored in the source.
            Reset();

            return res;
        }

        /// <summary>
        /// Discards all unapplied edits by rebuilding the copies and always reports success.
        /// </summary>
        public bool CancelChanges()
        {
            Reset();
            return true;
        }

        #endregion
    }
}
