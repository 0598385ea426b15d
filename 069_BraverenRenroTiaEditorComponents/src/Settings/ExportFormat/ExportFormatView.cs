/*
 * Shows the export's transformers, their presets and the file types those presets write in combo
 * boxes bound to this view, and passes the user's picks to the attached IExportFormatModel. Data
 * flows both ways: the model's change notifications rebuild the observable lists and selections,
 * and the selection setters call back into the model. The _updating flag keeps the two apart, so a
 * rebuild never sends its own selections back as new user choices. Initialize binds the control
 * and subscribes to the model, and Shutdown removes that subscription. The advanced settings
 * command opens a dialog whose combos share these same lists and selections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Export.Controls;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat
{
    /// <summary>
    /// View for choosing the transformer, its preset and the file extension of the export. It
    /// lists what the ExportFormatModel offers and hands the user's choice back to it.
    /// </summary>
    public class ExportFormatView : View, IViewEnableState
    {
        #region Const
        /// <summary>
        /// Operator ids of the transformers the format model treats apart (same-as-timeline sizes,
        /// wide screen, smart encoding), and of the disc transformers the disc view checks.
        /// </summary>
        public static string MPEG4GUID = "5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d01";
        public static string HEVCGUID = "5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d02";
        public static string MTSGUID = "5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d03";
        public static string AVCGUID = "5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d04";
        public static Guid DVDBDUIGuid = new Guid("5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d05");
        public static Guid MyDVDBDOperatorGuid = new Guid("5c1f3c2e-7a45-4f0b-9d4e-2a6f1b8c0d06");
        #endregion

        /// <summary>
        /// Whether smart encoding (no re-encode of unchanged parts) is on; the format model sets it.
        /// </summary>
        public static bool isSmartFlag;

        string _viewId;
        ExportFormatControl _userControl;
        bool _isViewEnabled = true;
        /// <summary>
        /// True while UpdateTransformers or UpdatePresets rebuilds the lists. During that time the
        /// selection setters only store the value and raise change notifications, without writing
        /// to the model.
        /// </summary>
        bool _updating;
        TransformerUIEntity _selectedTransformer;
        PresetUIEntity _selectedPreset;
        string _selectedExtension;
        ObservableCollection<TransformerUIEntity> _transformers = new ObservableCollection<TransformerUIEntity>();
        ObservableCollection<PresetUIEntity> _presets = new ObservableCollection<PresetUIEntity>();
        /// <summary>
        /// Holds the distinct output types of the current presets, in the order they were first
        /// met.
        /// </summary>
        ObservableCollection<string> _extensions = new ObservableCollection<string>();
        ICommand _advancedSettingsCommand;

        public ExportFormatView(string viewId)
        {
            // Null and empty ids are both refused; ViewName returns this id unchanged.
            if (string.IsNullOrEmpty(viewId))
            {
                throw new InvalidOperationException("View id is null");
            }
            _viewId = viewId;
            _userControl = new ExportFormatControl();
            _advancedSettingsCommand = new ModelCommand(ExecuteAdvancedSettingsCommand);
        }

        #region Properties

        public ObservableCollection<TransformerUIEntity> Transformers
        {
            get { return _transformers; }
        }

        public ObservableCollection<PresetUIEntity> Presets
        {
            get { return _presets; }
        }

        /// <summary>
        /// The file types the selected transformer's presets write.
        /// </summary>
        public IList<string> Extensions
        {
            get { return _extensions; }
        }

        public TransformerUIEntity SelectedTransformer
        {
            get { return _selectedTransformer; }
            set
            {
                if (_selectedTransformer == value)
                    return;
                _selectedTransformer = value;
                OnPropertyChanged("SelectedTransformer");
                // User picks reach the model; selections set during a rebuild, or cleared to null,
                // do not.
                if (!_updating && value != null)
                    ExportFormatModel.SetTransformer(value.OperatorId);
            }
        }

        public PresetUIEntity SelectedPreset
        {
            get { return _selectedPreset; }
            set
            {
                if (_selectedPreset == value)
                    return;
                _selectedPreset = value;
                OnPropertyChanged("SelectedPreset");
                if (!_updating && value != null)
                    ExportFormatModel.SetPreset(value.OperatorPreset);
            }
        }

        /// <summary>
        /// In extension mode the chosen type filters the presets.
        /// </summary>
        public string SelectedExtension
        {
            get { return _selectedExtension; }
            set
            {
                if (_selectedExtension == value)
                    return;
                _selectedExtension = value;
                OnPropertyChanged("SelectedExtension");
                // Outside extension mode the chosen type is only stored. In extension mode the
                // model's extension type is changed and the presets are read again from the model.
                // The rebuild sets the same extension again, which returns early.
                if (!_updating && ExportFormatModel.IsExtensionMode)
                {
                    ExportFormatModel.ExtensionType = value;
                    UpdatePresets();
                }
            }
        }

        /// <summary>
        /// Opens the advanced settings of the format in a dialog; Cancel takes back the preset
        /// chosen in it.
        /// </summary>
        public ICommand AdvancedSettingsCommand
        {
            get { return _advancedSettingsCommand; }
        }

        public bool IsViewEnabled
        {
            get { return _isViewEnabled; }
            set
            {
                if (_isViewEnabled != value)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        private IExportFormatModel ExportFormatModel
        {
            // Null until a model of this type is attached; most methods below return early when it
            // is null.
            get { return Model as IExportFormatModel; }
        }

        #endregion

        #region View Members

        public override string ViewName
        {
            get { return _viewId; }
        }

        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        public override void Initialize(MVCInfo info)
        {
            // Every binding below uses a path on this view, which the bindings reach through this
            // DataContext.
            _userControl.DataContext = this;
            _userControl.SetBinding(System.Windows.UIElement.IsEnabledProperty, "IsViewEnabled");
            BindFormatCombos(_userControl);
            _userControl.extentionCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, "SelectedExtension");
            // Subscribing before the first refresh means later model changes rebuild the lists,
            // while the refresh fills them from the model's current state.
            ExportFormatModel.PropertyChanged += new PropertyChangedEventHandler(OnModelPropertyChanged);
            RefreshExportFormatView();
            base.Initialize(info);
        }

        public override void Shutdown()
        {
            // A new delegate to the same method and target equals the subscribed one, so this
            // removes the subscription.
            ExportFormatModel.PropertyChanged -= new PropertyChangedEventHandler(OnModelPropertyChanged);
            base.Shutdown();
        }

        #endregion

        /// <summary>
        /// Reads the transformers, presets and extensions from the model again.
        /// </summary>
        public void RefreshExportFormatView()
        {
            UpdateTransformers();
            UpdatePresets();
        }

        /// <summary>
        /// The extension of the file the export writes, with its dot: the type chosen in extension
        /// mode, else the selected preset's output type; empty when there is none.
        /// </summary>
        public string GetExtension()
        {
            // Example: in extension mode with ExtensionType "mp4" the result is ".mp4". Outside
            // it, a preset whose OutType is ".m2ts" gives ".m2ts" unchanged. An empty
            // ExtensionType in extension mode falls through to the preset.
            string extension = null;
            IExportFormatModel model = ExportFormatModel;
            if (model != null && model.IsExtensionMode)
                extension = model.ExtensionType;
            if (string.IsNullOrEmpty(extension) && _selectedPreset != null)
                extension = _selectedPreset.OperatorPreset.OutType;
            if (string.IsNullOrEmpty(extension))
                return string.Empty;
            return extension.StartsWith(".") ? extension : "." + extension;
        }

        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications are matched by property name only; any other name is ignored.
            switch (e.PropertyName)
            {
                case "UpdateTransformers":
                case "SelectedTransformer":
                    UpdateTransformers();
                    break;
                case "UpdatePresets":
                case "SelectedPreset":
                    UpdatePresets();
                    break;
            }
        }

        void UpdateTransformers()
        {
            IExportFormatModel model = ExportFormatModel;
            if (model == null)
                return;
            // Set before anything changes, so every setter call during the rebuild skips the
            // model, including one from a combo reacting to its cleared list. The finally block
            // resets the flag even if the model throws.
            _updating = true;
            try
            {
                _transformers.Clear();
                TransformerUIEntity selected = null;
                OperatorId current = model.GetTransformer();
                IList<IOperatorTypeDescription> transformers = model.GetTransformers();
                if (transformers != null)
                {
                    for (int i = 0; i < transformers.Count; i++)
                    {
                        // Each entry keeps its index in the model's list.
                        TransformerUIEntity entity = new TransformerUIEntity(i, transformers[i].name, transformers[i].ID, null);
                        _transformers.Add(entity);
                        // Only the Operator part of the ids is compared; when no transformer
                        // matches, the selection ends up null.
                        if (transformers[i].ID.Operator == current.Operator)
                            selected = entity;
                    }
                }
                SelectedTransformer = selected;
            }
            finally
            {
                _updating = false;
            }
        }

        void UpdatePresets()
        {
            IExportFormatModel model = ExportFormatModel;
            if (model == null)
                return;
            _updating = true;
            try
            {
                _presets.Clear();
                _extensions.Clear();
                PresetUIEntity selected = null;
                IOperatorPreset current = model.GetPreset();
                IEnumerable<IOperatorPreset> presets = model.GetPresets();
                if (presets != null)
                {
                    foreach (IOperatorPreset preset in presets)
                    {
                        // Null presets are skipped and appear in neither list.
                        if (preset == null)
                            continue;
                        PresetUIEntity entity = new PresetUIEntity(preset);
                        _presets.Add(entity);
                        // Presets are matched by PresetID, so an equal preset from a different
                        // read still selects its entry.
                        if (current != null && preset.PresetID == current.PresetID)
                            selected = entity;
                        // Example: OutTypes mp4, mp4, mkv and an empty one yield the extensions
                        // mp4 and mkv.
                        if (!string.IsNullOrEmpty(preset.OutType) && !_extensions.Contains(preset.OutType))
                            _extensions.Add(preset.OutType);
                    }
                }
                SelectedPreset = selected;
                // In extension mode the combo keeps the model's chosen type; otherwise it follows
                // the selected preset's type, or is cleared when nothing is selected.
                SelectedExtension = model.IsExtensionMode ? model.ExtensionType : (selected != null ? selected.OperatorPreset.OutType : null);
            }
            finally
            {
                _updating = false;
            }
        }

        // The transformer and preset combos of a format control, bound to this view.
        static void BindFormatCombos(ExportFormatControl control)
        {
            // The main control and the advanced settings dialog are both bound here, so picks made
            // in either reach the same properties and so the same model.
            control.transformerCombobox.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, "Transformers");
            control.transformerCombobox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedTransformer");
            control.presetCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, "Presets");
            control.presetCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, "SelectedPreset");
        }

        void ExecuteAdvancedSettingsCommand(object parameter)
        {
            IExportFormatModel model = ExportFormatModel;
            if (model == null)
                return;
            // Records the preset in use before the dialog opens. The dialog's combos write to the
            // model straight away, so this is what a cancel restores.
            IOperatorPreset before = model.GetPreset();
            ExportFormatControl formatControl = new ExportFormatControl();
            formatControl.DataContext = this;
            BindFormatCombos(formatControl);
            AdvancedSettingsControl settings = new AdvancedSettingsControl();
            settings.ExportFormatPresenter.Content = formatControl;
            ExportWindow window = new ExportWindow();
            window.MainPresenter.Content = settings;
            // The dialog is owned by the window holding the main control and is centred on it.
            window.Owner = Window.GetWindow(_userControl);
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Any result other than OK, such as Cancel or closing the window, puts the old preset
            // back. If there was no old preset, the dialog's choice stays.
            if (window.ShowDialog() != true && before != null)
                model.SetPreset(before);
        }
    }
}
