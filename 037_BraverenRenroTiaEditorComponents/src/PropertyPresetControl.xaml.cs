/*
 * Lets the user pick, apply and save property presets for the EffectModel in its DataContext. On
 * load it builds the list, starting with a localized no-preset entry that the model extends,
 * subscribes to the model's PropertyChanged and selects the index the model matches. Setting
 * PresetIndex stores the index in the model and applies the default preset or a saved preset file.
 * A failed file load removes that entry and returns to index 0.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class PropertyPresetControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed by reference to the model's InitCombobox and SavePreset, so the model fills and
        /// extends this list; its positions are the values PresetIndex uses.
        /// </summary>
        private ObservableCollection<ExtendedPresetListEntry> _presetList = new ObservableCollection<ExtendedPresetListEntry>();
        public ObservableCollection<ExtendedPresetListEntry> PresetList
        { 
            get { return _presetList; }
        }

        private int _presetIndex;
        public int PresetIndex
        {
            get { return this._presetIndex; }
            set
            {
                // A value that is too high or unchanged, or a missing model or preset collection,
                // makes the assignment a no-op with no notification.
                if (model == null || model.Presets == null || value >= _presetList.Count || _presetIndex == value)
                {
                    return;
                }

                _presetIndex = value;
                model.PresetIndex = _presetIndex;
                // Index 0 is the no-preset entry that InitCombobox adds first to an empty list,
                // and it maps to the default preset.
                if (_presetIndex == 0)
                {
                    EffectModel.ApplyDefaultPreset(model);
                }
                else if (_presetIndex > model.Presets.Count)
                {
                    string path = EffectModel.GetSavePath(_presetList[_presetIndex].PresetName, _directoryPath, false, null);
                    // If the load fails, LoadFileFailed is called and removes this entry.
                    EffectModel.ApplyCustomPreset(model, path, EffectName, null, LoadFileFailed);
                }

                if (value >= 0)
                {
                    model.CurrentPreset = _presetList[_presetIndex];
                }
                OnPropertyChanged("PresetIndex");
            }
        }
        private string _directoryPath = string.Empty;
        private string EffectName = "Vedio";
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public PropertyPresetControl()
        {
            this.InitializeComponent();
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The directory must be known before InitCombobox, which hands it to the model to find
            // saved presets.
            this._directoryPath = GetDirectoryPath();
            this.InitCombobox();

            if (model != null)
            {
                model.PropertyChanged += OnEffectModelPropertyChanged;
                ObservableCollection<string> _presetNameList = new ObservableCollection<string>(_presetList.Select(preset => preset.PresetName));
                // Assigning through the property applies the matched preset and notifies bindings,
                // unless the match equals the current index.
                this.PresetIndex = model.GetMatchIndexInPresetAndOldIndex(_presetNameList, _directoryPath, false);
            }
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (model != null)
            {
                model.PropertyChanged -= OnEffectModelPropertyChanged;
            }
        }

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
        private void InitCombobox()
        {
            string noPresetName = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelinePropertyEditControl.NoPreset");
            // This check keeps a second load from adding the no-preset entry twice.
            if (!_presetList.Any(preset => preset.PresetName == noPresetName))
            {
                _presetList.Add(new ExtendedPresetListEntry(noPresetName, "", null));
            }

            if (model != null)
            {
                model.InitCombobox(_directoryPath, ref _presetList);
            }
        }

        private void OnEffectModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this notification resyncs the selection; the backing field is written directly,
            // so no preset is applied and only the index is updated.
            if (e.PropertyName == "UpdatePropertyPreset")
            {
                if (model != null)
                {
                    ObservableCollection<string> _presetNameList = new ObservableCollection<string>(_presetList.Select(preset => preset.PresetName));
                    _presetIndex = model.GetMatchIndexInPresetAndOldIndex(_presetNameList, _directoryPath, false);
                    model.PresetIndex = _presetIndex;
                    OnPropertyChanged("PresetIndex");
                }
            }
        }

        private void savePresetButton_Click(object sender, RoutedEventArgs e)
        {
            if (model == null)
            {
                return; 
            }

            string title = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelinePropertyEditControl.PropertiesPresetSaveTitle");
            // SavePreset may change both the list and the selected index through the ref
            // arguments; bindings are refreshed only when it reports success.
            bool result = model.SavePreset(_directoryPath, title, EffectName, this, ref _presetList, ref _presetIndex);

            if (result)
            {
                OnPropertyChanged("PresetIndex");
            }
        }
        private string GetDirectoryPath()
        {
            // Presets are kept in a per-effect subfolder under the user's Personal folder.
            string path = "Pinnacle\\My Property Preset\\" + EffectName;
            string directoryPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), path);
            
            return directoryPath;
        }

        private void LoadFileFailed()
        {
            string title = StringTranslator.GetString("PanoramaPresets.LoadFileFailedCaption");
            string message = StringTranslator.GetString("PanoramaPresets.FileDeleted");
            BraverenMessageBox.Show(Application.Current.MainWindow, message, title, MessageBoxButton.OK);
            // Removes the entry that failed to load, then falls back to the no-preset entry at 0.
            _presetList.RemoveAt(_presetIndex);
            _presetIndex = 0;
            if (model != null)
            {
                model.PresetIndex = _presetIndex;
                model.CurrentPreset = _presetList[_presetIndex];
            }
            OnPropertyChanged("PresetIndex");
        }
    }
}
