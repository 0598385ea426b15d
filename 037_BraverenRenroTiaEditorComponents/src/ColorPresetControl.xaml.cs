/*
 * Lets the user pick, apply and save color grading presets for the EffectModel held in
 * DataContext. On load it builds a folder path from ColorGradingType, has the model fill
 * _presetList from that folder, and selects the matching entry. Setting PresetIndex applies the
 * choice through the model: entry 0 restores defaults, and any other entry loads a preset file,
 * with ApplyFxtPreset and LoadFileFailed passed in as callbacks. The model's "UpdateColorPreset"
 * notifications and a successful save realign the index without applying anything again.
 * _presetList and _presetIndex are shared with the model, whose methods receive them by ref.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for ColorPresetControl.xaml
    /// </summary>
    public partial class ColorPresetControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Index of the selected entry in _presetList, where 0 is the "no preset" entry. The
        /// resync, save and load-failure paths change this field directly rather than through
        /// PresetIndex, so no preset is applied again.
        /// </summary>
        private int _presetIndex = 0;
        /// <summary>
        /// Starts with only the translated "no preset" entry. InitCombobox and SavePreset get it by
        /// ref to add saved preset names after it.
        /// </summary>
        private ObservableCollection<string> _presetList = new ObservableCollection<string>() { StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineColorEditControl.NoPreset") };
        /// <summary>
        /// Stays empty until OnLoaded fills it from GetDirectoryPath.
        /// </summary>
        private string _directoryPath = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Decides the preset folder, the tip text given to save and apply (the type's integer
        /// value as text), and whether matching uses the HSL rule.
        /// </summary>
        public TimelineMediaEditorModel.ColorType ColorGradingType
        {
            get { return (TimelineMediaEditorModel.ColorType)GetValue(ColorGradingTypeProperty); }
            set { SetValue(ColorGradingTypeProperty, value); }
        }

        public static readonly DependencyProperty ColorGradingTypeProperty = DependencyProperty.Register("ColorGradingType", typeof(TimelineMediaEditorModel.ColorType), typeof(ColorPresetControl));

        public ObservableCollection<string> PresetList
        {
            get { return _presetList; }
        }
        public int PresetIndex
        {
            get
            {
                return _presetIndex;
            }
            set
            {
                // Assigning the value that is already selected does nothing, so no preset is
                // applied twice.
                if (_presetIndex != value)
                {
                    _presetIndex = value;
                    OnPropertyChanged("PresetIndex");
                    EffectModel model = DataContext as EffectModel;
                    model.PresetIndex = _presetIndex;

                    // Entry 0 resets the model to defaults and loads no file.
                    if (_presetIndex == 0)
                    {
                        EffectModel.ApplyDefaultPreset(model);
                        return;
                    }

                    // Check param availability
                    if (_presetIndex < 0 || _presetIndex > _presetList.Count - 1)
                    {
                        return;
                    }

                    // The selected name is turned into a file path inside _directoryPath. The
                    // model is handed ApplyFxtPreset and LoadFileFailed to call as it needs.
                    string path = EffectModel.GetSavePath(_presetList[_presetIndex], _directoryPath, false);
                    EffectModel.ApplyCustomPreset(model, path, ((int)ColorGradingType).ToString(), ApplyFxtPreset, LoadFileFailed);
                }
            }
        }

        public ColorPresetControl()
        {
            InitializeComponent();
        }

        /// <summary> 
        /// Occurs when the control becomes loaded. 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Init data
            _directoryPath = GetDirectoryPath();
            // The directory must be set before InitCombobox, because both the list contents and
            // the match depend on it.
            EffectModel model = DataContext as EffectModel;
            if (model != null)
            {
                // The handler is removed again in OnUnloaded, so a model that outlives the control
                // stops calling into it.
                model.PropertyChanged += OnEffectModelPropertyChanged;
                model.InitCombobox(_directoryPath, ref _presetList);
                // The match goes through the setter, so a new nonzero index is applied at once. A
                // result equal to the current index applies nothing.
                PresetIndex = model.GetMatchIndexInPresetAndOldIndex(_presetList, _directoryPath, ColorGradingType == TimelineMediaEditorModel.ColorType.HSLTuning);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            EffectModel model = DataContext as EffectModel;
            if (model != null)
            {
                model.PropertyChanged -= OnEffectModelPropertyChanged;
            }
        }

        private void OnEffectModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Basic_Video controls ignore these notifications. For other types only the backing
            // field is reset, so the model's current settings are left as they are while the model
            // and the binding are told the new index.
            if (e.PropertyName == "UpdateColorPreset" && ColorGradingType != TimelineMediaEditorModel.ColorType.Basic_Video)
            {
                EffectModel model = DataContext as EffectModel;
                _presetIndex = model.GetMatchIndexInPresetAndOldIndex(_presetList, _directoryPath, ColorGradingType == TimelineMediaEditorModel.ColorType.HSLTuning);
                model.PresetIndex = _presetIndex;
                OnPropertyChanged("PresetIndex");
            }
        }

        private void savePresetButton_Click(object sender, RoutedEventArgs e)
        {
            EffectModel model = DataContext as EffectModel;
            if (model == null)
                return;

            string dialogTitle = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineColorEditControl.ColorPresetSaveTitle");
            string tip = ((int)ColorGradingType).ToString();
            // SavePreset may add to the list and move the index through ref. The binding is
            // refreshed only when the save reports success.
            bool isSaved = model.SavePreset(_directoryPath, dialogTitle, tip, this, ref _presetList, ref _presetIndex);
            if (isSaved)
            {
                OnPropertyChanged("PresetIndex");
            }
        }

        /// <summary>
        /// Maps each grading type to a subfolder of the user's Personal folder. A type not listed
        /// leaves PresetPath empty, so the Personal folder itself is returned.
        /// </summary>
        private string GetDirectoryPath()
        {
            string PresetPath = String.Empty;
            switch (ColorGradingType)
            {
                case TimelineMediaEditorModel.ColorType.Basic_Video:
                    PresetPath = "Pinnacle\\My Color Preset\\Basic";
                    break;
                case TimelineMediaEditorModel.ColorType.ToneCurve_Video:
                    PresetPath = "Pinnacle\\My Color Preset\\Tone Curve";
                    break;
                case TimelineMediaEditorModel.ColorType.HSLTuning:
                    PresetPath = "Pinnacle\\My Color Preset\\HSL Tuning";
                    break;
                case TimelineMediaEditorModel.ColorType.ColorWheel:
                    PresetPath = "Pinnacle\\My Color Preset\\Color Wheel";
                    break;
            }
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PresetPath);
            return folderPath;
        }

        /// <summary>
        /// Finds the first preset in the effect's property bag whose name equals the selected entry
        /// and runs a preset command for it. Returns true as soon as a name matches, even if no
        /// command was created or run. Returns false for a bad index, a missing model, bag or
        /// preset list, or no matching name.
        /// </summary>
        private bool ApplyFxtPreset()
        {
            if (_presetIndex < 0 || _presetIndex > _presetList.Count - 1)
            {
                return false;
            }
            EffectModel model = DataContext as EffectModel;
            if (model == null || model.EffectPropertyBag == null || model.EffectPropertyBag.Presets == null)
            {
                return false;
            }
            foreach (IOperatorPreset preset in model.EffectPropertyBag.Presets)
            {
                if (_presetList[_presetIndex] == preset.PresetName)
                {
                    ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
                    IEffectPropertyPresetCommand cmd = registry.CreateCommand<IEffectPropertyPresetCommand>();
                    if (cmd != null)
                    {
                        cmd.EffectId = model.TheEffect.ObjectId;
                        cmd.EffectDuration = model.TheEffectProperty.Duration;
                        cmd.SetPresetName(preset.PresetName);

                        // The command runs only if the sequence lock is taken; otherwise it is
                        // skipped without error.
                        if (model.CommandSequence.TryLockContext(cmd, 0))
                        {
                            model.CommandSequence.Execute(cmd);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        private void LoadFileFailed()
        {
            string caption = StringTranslator.GetString("PanoramaPresets.LoadFileFailedCaption");
            string messageText = StringTranslator.GetString("PanoramaPresets.FileDeleted");
            // The message box is shown over the main window, and the code continues once it is
            // closed.
            BraverenMessageBox.Show(Application.Current.MainWindow, messageText, caption, MessageBoxButton.OK);

            // The entry whose file could not be loaded is removed from the list, and the
            // selection falls back to the "no preset" entry.
            _presetList.RemoveAt(_presetIndex);
            // Set on the field, not through PresetIndex, so ApplyDefaultPreset does not run. The
            // model and the binding are updated by hand below.
            _presetIndex = 0;
            EffectModel model = DataContext as EffectModel;
            if (model != null)
            {
                model.PresetIndex = _presetIndex;
            }
            OnPropertyChanged("PresetIndex");
        }
    }
}
