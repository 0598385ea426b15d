/*
 * Lets the user pick and save effect presets through a combo box, backed by the EffectModel in
 * DataContext. On load it works out whether saving is allowed and which save command to use, and
 * it builds the preset folder from the name of the audio correction being edited. When the combo
 * loads, the model fills _presetList and picks the index to show, and the control subscribes to
 * the model's changes; unloading removes that subscription. Choosing an entry past the model's
 * built-in presets loads a custom preset file, and a failed load warns the user and drops the
 * entry. _presetList and _presetIndex are passed to the model by ref, so both sides work on the
 * same list and index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Reflection;
using System.ComponentModel;
using Braveren.TaltaNia;
using System.IO;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class EffectSettingsPresetsControl : UserControl, INotifyPropertyChanged
    {
        private string _directoryPath = string.Empty;
        #region Constructor
        public EffectSettingsPresetsControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
        }
        #endregion
        #region Event      
        public void OnLoaded(object sender, System.EventArgs e)
        {
            // True when CanSave is set or an audio correction name is being edited. For example,
            // CanSave false with a non-empty corrections name still gives true.
            CanSavePresets = CanSave || !((String.IsNullOrWhiteSpace(GetCurEditAudioCorrections())));

            // A bound SaveCommand takes precedence; otherwise the control's own
            // SaveCorrectionsPreset is wrapped in a ModelCommand.
            if (SaveCommand == null)
            {
                SavePresetsCommand = new ModelCommand(SaveCorrectionsPreset);
            }
            else
            {
                SavePresetsCommand = SaveCommand;
            }
            // Stored once here and used later by ComboLoaded, PresetIndex and
            // SaveCorrectionsPreset. It is empty when no audio correction is being edited.
            _directoryPath = GetDirectoryPath();         
        }       
        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handler that ComboLoaded adds. The model is read from DataContext at the
            // time of unloading.
            if (model != null)
            {
                model.PropertyChanged -= new PropertyChangedEventHandler(OnEffectModelPropertyChanged);
            }
        }
        private void ComboLoaded(object sender, System.EventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }

            // The list is filled only when the template popup and its ScrollViewer are both found.
            Popup popup = VisualTree.FindChild(combo, "PART_Popup") as Popup;
            if (popup == null || popup.Child == null)
            {
                return;
            }

            ScrollViewer scrollViewer = VisualTree.FindChild<ScrollViewer>(popup.Child);
            if (scrollViewer == null)
            {
                return;
            }
            // Switches the dropdown to pixel-based rather than item-by-item scrolling.
            scrollViewer.CanContentScroll = false;

            if (model != null)
            {
                // The model fills _presetList by ref from the folder. The entry names then go back
                // to the model to choose the index, and assigning through PresetIndex runs its
                // setter.
                model.InitCombobox<ExtendedPresetListEntry>(_directoryPath, ref _presetList);
                model.PropertyChanged += new PropertyChangedEventHandler(OnEffectModelPropertyChanged);
                ObservableCollection<string> presets = new ObservableCollection<string>(_presetList.Select((preset) => preset.PresetName));
                PresetIndex = model.GetMatchIndexInPresetAndOldIndex(presets, _directoryPath);
            }
        }
        private void OnEffectModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Recomputes the index and writes the field directly, which skips the PresetIndex
            // setter and so loads no preset file. It then pushes the index to the model and
            // notifies the binding.
            if (e.PropertyName == "UpdateCorrectionPreset")
            {
                if (model != null)
                {
                    ObservableCollection<string> presets = new ObservableCollection<string>(_presetList.Select((preset) => preset.PresetName));
                    _presetIndex = model.GetMatchIndexInPresetAndOldIndex(presets, _directoryPath);
                    model.PresetIndex = _presetIndex;
                    OnPropertyChanged("PresetIndex");
                }
            }
        }
        public static readonly DependencyProperty CanSaveProperty =
            DependencyProperty.Register("CanSave", typeof(bool), typeof(EffectSettingsPresetsControl));

        public bool CanSave
        {
            get { return (bool)GetValue(CanSaveProperty); }
            set { SetValue(CanSaveProperty, value); }
        }

        public static readonly DependencyProperty SaveCommandProperty =
            DependencyProperty.Register("SaveCommand", typeof(ICommand),
                typeof(EffectSettingsPresetsControl),
                new PropertyMetadata(null));

        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        public static readonly DependencyProperty TextMarginProperty =
            DependencyProperty.Register("TextMargin", typeof(Thickness),
                typeof(EffectSettingsPresetsControl),
                new PropertyMetadata(new Thickness(0)));

        public Thickness TextMargin
        {
            get { return (Thickness)GetValue(TextMarginProperty); }
            set { SetValue(TextMarginProperty, value); }
        }
        /// <summary>
        /// Null whenever DataContext is missing or is not an EffectModel, so each use here checks
        /// for null first.
        /// </summary>
        private EffectModel model
        {
            get
            {
                if (this.DataContext == null)
                {
                    return null;
                }
                return this.DataContext as EffectModel;
            }
        }
        #endregion
        #region Property
        public bool _canSavePresets = false;
        public bool CanSavePresets
        {
            get
            {
                return _canSavePresets;
            }
            set
            {
                if (_canSavePresets != value)
                {
                    _canSavePresets = value;
                    OnPropertyChanged("CanSavePresets");
                }
            }
        }
        public ICommand _savePresetsCommand = null;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the same command is set again.
        /// </summary>
        public ICommand SavePresetsCommand
        {
            get
            {
                return _savePresetsCommand;
            }
            set
            {
                _savePresetsCommand = value;
                OnPropertyChanged("SavePresetsCommand");
            }
        }
        /// <summary>
        /// Exposed as Presets for binding and handed to the model by ref in InitCombobox and
        /// SavePreset.
        /// </summary>
        private ObservableCollection<ExtendedPresetListEntry> _presetList = new ObservableCollection<ExtendedPresetListEntry>();
        public ObservableCollection<ExtendedPresetListEntry> Presets
        {
            get
            {
                return _presetList;
            }
        }
        private int _presetIndex;
        public int PresetIndex
        {
            get
            {
                return _presetIndex;
            }
            set
            {
                // A value is accepted only when a model with presets exists, the value is below
                // _presetList.Count, and it differs from the current index. For example, with 5
                // entries a value of 5 is ignored.
                if (model != null && model.Presets != null && (value) < _presetList.Count && _presetIndex != value)
                {
                    _presetIndex = value;
                    model.PresetIndex = _presetIndex;
                    // A value of -1 gives no selected entry, so CurrentPreset is left unchanged.
                    ExtendedPresetListEntry selected = value >= 0 ? _presetList[_presetIndex] : null;
                    // Indexes at or past model.Presets.Count are custom entries listed after the
                    // built-in ones. With 3 built-in presets, index 3 is the first custom entry;
                    // its file is loaded from _directoryPath, with LoadFileFailed as the failure
                    // callback.
                    if (_presetIndex >= model.Presets.Count)
                    {
                        string presetPath = EffectModel.GetSavePath(_presetList[_presetIndex].PresetName, _directoryPath);
                        EffectModel.ApplyCustomPreset(model, presetPath, GetCurEditAudioCorrections(), null, LoadFileFailed);
                    }
                    if (value >= 0 && _presetList.Contains(selected))
                    {
                        model.CurrentPreset = selected;
                    }
                    OnPropertyChanged("PresetIndex");
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Reads CurEditEffect and CurEditCorrections from ParentModel by reflection, so any parent
        /// type with those properties works. It returns the corrections text only for the Audio
        /// category when CurEditEffect's text is "Corrections", and an empty string otherwise.
        /// </summary>
        public String GetCurEditAudioCorrections()
        {
            if (model == null || model.EffectCategory != SourceCategories.Audio)
            {
                return String.Empty;
            }

            PropertyInfo curEditEffect = model.ParentModel.GetType().GetProperty("CurEditEffect");
            if (curEditEffect == null || curEditEffect.GetValue(model.ParentModel) == null ||
                curEditEffect.GetValue(model.ParentModel).ToString() != "Corrections")
            {
                return String.Empty;
            }

            PropertyInfo curEditCorrections = model.ParentModel.GetType().GetProperty("CurEditCorrections");
            if (curEditCorrections != null && curEditCorrections.GetValue(model.ParentModel) != null)
            {
                return curEditCorrections.GetValue(model.ParentModel).ToString();
            }
            return String.Empty;
        }

        private void SaveCorrectionsPreset(object Parameter)
        {
            string title = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineCorrectionsEditControl.CorrectionsPresetSaveTitle");
            // SavePreset gets the list and index by ref. PresetIndex change is raised only when it
            // returns true, so the combo shows the updated selection.
            if (model != null && (model.SavePreset<ExtendedPresetListEntry>(_directoryPath, title, GetCurEditAudioCorrections(), this, ref _presetList, ref _presetIndex) == true))
            {
                OnPropertyChanged("PresetIndex");
            }
        }

        private string GetDirectoryPath()
        {
            if (model == null)
            {
                return String.Empty;
            }
            string containingFolder = String.Empty;
            string effectName = GetCurEditAudioCorrections();
            // A name of only whitespace counts as empty, so no folder is built.
            if (effectName.Trim().Equals(String.Empty))
            {
                return containingFolder;
            }

            // The folder is a fixed two-level subfolder under the user's Personal folder, followed
            // by the correction name. Path.Combine joins the pieces.
            containingFolder = "Pinnacle\\My Corrections Preset\\" + effectName;
            string directoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), containingFolder);
            return directoryPath;
        }

        // The file of the selected preset could not be loaded.
        // Warn the user and drop the entry from the preset list.
        private void LoadFileFailed()
        {
            // Tell user
            string title = StringTranslator.GetString("Corrections.Audio.LoadFileFailedCaption");
            string text = StringTranslator.GetString("Corrections.Audio.FileDeleted");
            // The message box is owned by the main window and blocks until OK is pressed.
            BraverenMessageBox.Show(Application.Current.MainWindow, text, title, MessageBoxButton.OK);

            // Drop the entry; the selection falls back to the first entry.
            if (_presetList.Count > _presetIndex)
            {
                // The index is reset through the field rather than the PresetIndex setter, so no
                // preset file is loaded again. It is then pushed to the model and the binding is
                // notified.
                _presetList.RemoveAt(_presetIndex);
                _presetIndex = 0;
                if (model != null)
                {
                    model.PresetIndex = _presetIndex;
                }
                OnPropertyChanged("PresetIndex");
            }
        }
    }
}
