/*
 * Keeps the startup page choice for the control panel, read from settings as an integer, cast to
 * StartUpPageType and defaulting to 0. Changing it raises HasPanelUnsavedChanges; ApplyChanges
 * writes the value back and CancelChanges rereads the stored one.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Desktop.Control_Panel
{
    class StartupPageSettingModel : Model, IStartupPageSettingModel, IApplyCancel
    {
        private ISettings _settings;        
        private StartUpPageType _startUpPageType;

        public StartupPageSettingModel()
        {
            _settings = PublicInterface.Get<ISettings>();            
            // The cast is unchecked, so any stored integer becomes an enum value even if no named
            // member matches it.
            _startUpPageType = (StartUpPageType)_settings.ReadSettingInt("StartUpPage", "StartUpPage", 0);
        }        

        public StartUpPageType StartUpPageType
        {
            get { return _startUpPageType; }
            set
            {
                //If we have a new uncommitted change
                if (_startUpPageType != value)
                {
                    OnPropertyChanged("HasPanelUnsavedChanges"); //Raise this property change so a save/don't save dialog appears on close IF we are in the home editor.
                }

                _startUpPageType = value;
                OnPropertyChanged("StartUpPageType");
            }
        }       

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        public bool ApplyChanges()
        {
            // Convert.ToInt32 yields the enum's underlying integer, the same form the constructor
            // reads back.
            _settings.WriteSettingInt("StartUpPage", "StartUpPage", Convert.ToInt32(_startUpPageType));
            return true;
        }

        public bool CancelChanges()
        {
            // This assigns the field directly, so unlike the property setter it raises no change
            // notifications.
            _startUpPageType = (StartUpPageType)_settings.ReadSettingInt("StartUpPage", "StartUpPage", 0);
            return true;
        }
    }
}
