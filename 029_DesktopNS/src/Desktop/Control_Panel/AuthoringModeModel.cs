using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Desktop.Control_Panel
{
    /// <summary>
    /// Holds the authoring-mode flag in memory until ApplyChanges writes it to settings or
    /// CancelChanges reloads it.
    /// </summary>
    class AuthoringModeModel : Model, IAuthoringModeModel, IApplyCancel
    {
        private ISettings _settings;
        private bool _enabledAuthoringMode;

        public AuthoringModeModel()
        {
            _settings = PublicInterface.Get<ISettings>();
            // A missing setting reads as false, so authoring mode starts off.
            _enabledAuthoringMode = _settings.ReadSettingBool("EnabledAuthoringMode", "EnabledAuthoringMode", false);
        }

        public bool EnabledAuthoringMode
        {
            get { return _enabledAuthoringMode; }
            set
            {
                //If we have a new uncommitted change
                if (_enabledAuthoringMode != value)
                {
                    // Raised before the field changes, and only when the value really differs, so
                    // setting the same value never marks the panel as unsaved.
                    OnPropertyChanged("HasPanelUnsavedChanges"); //Raise this property change so a save/don't save dialog appears on close IF we are in the home editor.
                }

                _enabledAuthoringMode = value;
                OnPropertyChanged("EnabledAuthoringMode");
            }
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        public bool ApplyChanges()
        {
            // The setting is written before the filter manager is notified, so the filters see the
            // new value when they recheck their status.
            _settings.WriteSettingBool("EnabledAuthoringMode", "EnabledAuthoringMode", _enabledAuthoringMode);
            // N.B. Filters might be loaded in a disabled state if created during an edit session when the authoring mode was disabled.
            // We need to let the filter manager know that the authoring state just changed.
            IDVDFilterManager filterManager = PublicInterface.Get<IDVDFilterManager>();
            // The filter manager may not be registered, and then only the setting is written.
            if( filterManager != null )
                filterManager.NotifyFilterStatusChanged();
            return true;
        }

        public bool CancelChanges()
        {
            // Goes through the property rather than the field so the view is told of the reverted
            // value.
            EnabledAuthoringMode = _settings.ReadSettingBool("EnabledAuthoringMode", "EnabledAuthoringMode", false);
            return true;
        }
    }
}
