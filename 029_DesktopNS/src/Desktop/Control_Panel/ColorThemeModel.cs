/*
 * Holds editable copies of ten skin colours (five background bases and five text states) for a
 * control panel and keeps them in step with a colour theme manager and a settings store. On
 * construction it records the manager's current colours as defaults, then loads the working
 * colours from one settings section, using those defaults as fallbacks. Each property setter
 * raises a notification for itself and for HasPanelUnsavedChanges. ApplyChanges pushes the working
 * colours to the manager and then persists them. CancelChanges reloads them from settings, and
 * Reset restores the recorded defaults.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.AppFramework.WPF.Skins;
using Braveren.RenroTia.ElromexTools;


namespace Desktop.Control_Panel
{
    class ColorThemeModel : Model, IApplyCancel
    {
        /// <summary>
        /// Every colour is stored under this one section, each under its own key. InitColors and
        /// ApplyColorsToSettings use the same section and key pairs, so values written by one are
        /// read back by the other.
        /// </summary>
        const string        ColorTheme_SectionID                    = "ElrenoColorTheme";
        const string        ColorTheme_Base1Color_ID                = "Base1Color";
        const string        ColorTheme_Base2Color_ID                = "Base2Color";
        const string        ColorTheme_Base3Color_ID                = "Base3Color";
        const string        ColorTheme_Base4Color_ID                = "Base4Color";
        const string        ColorTheme_Base5Color_ID                = "Base5Color";
        const string        ColorTheme_TextColor_Hover_ID           = "TextColor_Hover";
        const string        ColorTheme_TextColor_Normal_ID          = "TextColor_Normal";
        const string        ColorTheme_TextColor_Information_ID     = "TextColor_Information";
        const string        ColorTheme_TextColor_Disable_ID         = "TextColor_Disable";
        const string        ColorTheme_TextColor_Active_ID          = "TextColor_Active";

        /// <summary>
        /// Both services are looked up once in the constructor. The manager may be null and is
        /// checked before use. Settings are used without a check.
        /// </summary>
        IColorThemeManager  _manager;
        ISettings           _settings;

        /// <summary>
        /// These working values are what the bound UI reads and edits. Only ApplyChanges sends them
        /// to the manager and to settings.
        /// </summary>
        Color               _textColor_Hover;
        Color               _textColor_Normal;
        Color               _textColor_Information;
        Color               _textColor_Disable;
        Color               _textColor_Active;

        /// <summary>
        /// These are captured from the manager at construction. They serve both as fallbacks when
        /// reading settings and as the targets of Reset.
        /// </summary>
        Color               _textColor_Hover_Default;
        Color               _textColor_Normal_Default;
        Color               _textColor_Information_Default;
        Color               _textColor_Disable_Default;
        Color               _textColor_Active_Default;

        Color               _base1Color;
        Color               _base2Color;
        Color               _base3Color;
        Color               _base4Color;
        Color               _base5Color;

        Color               _base1DefaultColor;
        Color               _base2DefaultColor;
        Color               _base3DefaultColor;
        Color               _base4DefaultColor;
        Color               _base5DefaultColor;


        readonly string     _base1Color_ResourceKey     = "Skin05_BackgroundColor_Base1";
        readonly string     _base2Color_ResourceKey     = "Skin05_BackgroundColor_Base2";
        readonly string     _base3Color_ResourceKey     = "Skin05_BackgroundColor_Base3";
        readonly string     _base4Color_ResourceKey     = "Skin05_BackgroundColor_Base4";
        readonly string     _base5Color_ResourceKey     = "Skin05_BackgroundColor_Base5";

        readonly string     _textColor_Hover_ResourceKey        = "Skin05_TextColor_Hover";
        readonly string     _textColor_Normal_ResourceKey       = "Skin05_TextColor_Normal";
        readonly string     _textColor_Information_ResourceKey  = "Skin05_TextColor_Information";
        readonly string     _textColor_Disable_ResourceKey      = "Skin05_TextColor_Disable";
        readonly string     _textColor_Active_ResourceKey       = "Skin05_TextColor_Active";


        /// <summary>
        /// The services must be fetched before Init, because Init reads from both of them.
        /// </summary>
        public ColorThemeModel ( )
        {
            _settings   = PublicInterface.Get<ISettings> ( );
            _manager    = PublicInterface.Get<IColorThemeManager> ( );

            Init ( );
        }

        public override bool Shutdown()
        {
            return base.Shutdown ( );
        }


        /// <summary>
        /// The manager is updated first and then settings. Both steps always run, and true is
        /// always returned. When there is no manager, only settings are written.
        /// </summary>
        public bool ApplyChanges ( )
        {
            ApplyColorToResource ( );
            ApplyColorsToSettings ( );

            return true;
        }

        /// <summary>
        /// Defaults are not re-read here, so a cancelled colour returns to its stored setting, or
        /// to the default captured at construction if none is stored. CancelChanges does not call
        /// ApplyColorToResource, so colours already pushed to the manager stay in place.
        /// </summary>
        public bool CancelChanges ( )
        {
            // Reloading from settings drops every unapplied edit, because only ApplyChanges writes
            // settings. The fields are set directly, so PropertyChanged is raised afterwards for
            // every colour so bound controls show the reloaded values.
            InitColors ( );

            OnPropertyChanged ( "Base1Color" );
            OnPropertyChanged ( "Base2Color" );
            OnPropertyChanged ( "Base3Color" );
            OnPropertyChanged ( "Base4Color" );
            OnPropertyChanged ( "Base5Color" );
            OnPropertyChanged ( "TextColor_Hover" );
            OnPropertyChanged ( "TextColor_Normal" );
            OnPropertyChanged ( "TextColor_Information" );
            OnPropertyChanged ( "TextColor_Disable" );
            OnPropertyChanged ( "TextColor_Active" );
            // This notification lets anything bound to the unsaved-changes flag re-evaluate after
            // the reload.
            OnPropertyChanged ( "HasPanelUnsavedChanges" );

            return true;
        }


        /// <summary>
        /// This copies all ten working colours onto the manager's skin properties and does nothing
        /// when there is no manager. Called on its own, it changes the live skin without writing
        /// settings. A later CancelChanges restores the model's fields but leaves the manager
        /// holding the pushed colours.
        /// </summary>
        public void ApplyColorToResource ( )
        {
            if ( _manager == null )
            {
                return;
            }

            _manager.Skin_BackgroundColor_Base1             = _base1Color;
            _manager.Skin_BackgroundColor_Base2             = _base2Color;
            _manager.Skin_BackgroundColor_Base3             = _base3Color;
            _manager.Skin_BackgroundColor_Base4             = _base4Color;
            _manager.Skin_BackgroundColor_Base5             = _base5Color;

            _manager.Skin_TextColor_Hover                   = _textColor_Hover;
            _manager.Skin_TextColor_Normal                  = _textColor_Normal;
            _manager.Skin_TextColor_Information             = _textColor_Information;
            _manager.Skin_TextColor_Disable                 = _textColor_Disable;
            _manager.Skin_TextColor_Active                  = _textColor_Active;
        }


        /// <summary>
        /// The equality check means assigning the same colour raises no notifications. Otherwise
        /// both the property's own name and HasPanelUnsavedChanges are raised. The notified string
        /// must match the property name exactly, or bindings will not refresh. The other nine
        /// colour properties follow this same pattern.
        /// </summary>
        public Color Base1Color
        {
            get { return _base1Color; }
            set
            {
                if ( _base1Color != value )
                {
                    _base1Color = value;
                    OnPropertyChanged ( "Base1Color" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color Base2Color
        {
            get { return _base2Color; }
            set
            {
                if ( _base2Color != value )
                {
                    _base2Color = value;
                    OnPropertyChanged ( "Base2Color" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color Base3Color
        {
            get { return _base3Color; }
            set
            {
                if ( _base3Color != value )
                {
                    _base3Color = value;
                    OnPropertyChanged ( "Base3Color" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color Base4Color
        {
            get { return _base4Color; }
            set
            {
                if ( _base4Color != value )
                {
                    _base4Color = value;
                    OnPropertyChanged ( "Base4Color" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color Base5Color
        {
            get { return _base5Color; }
            set
            {
                if ( _base5Color != value )
                {
                    _base5Color = value;
                    OnPropertyChanged ( "Base5Color" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }


        /// <summary>
        /// The five text colours work like the base colours, with each setter also flagging
        /// HasPanelUnsavedChanges.
        /// </summary>
        public Color TextColor_Hover
        {
            get { return _textColor_Hover; }
            set
            {
                if ( _textColor_Hover != value )
                {
                    _textColor_Hover = value;
                    OnPropertyChanged ( "TextColor_Hover" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color TextColor_Normal
        {
            get { return _textColor_Normal; }
            set
            {
                if ( _textColor_Normal != value )
                {
                    _textColor_Normal = value;
                    OnPropertyChanged ( "TextColor_Normal" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color TextColor_Information
        {
            get { return _textColor_Information; }
            set
            {
                if ( _textColor_Information != value )
                {
                    _textColor_Information = value;
                    OnPropertyChanged ( "TextColor_Information" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color TextColor_Disable
        {
            get { return _textColor_Disable; }
            set
            {
                if ( _textColor_Disable != value )
                {
                    _textColor_Disable = value;
                    OnPropertyChanged ( "TextColor_Disable" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }

        public Color TextColor_Active
        {
            get { return _textColor_Active; }
            set
            {
                if ( _textColor_Active != value )
                {
                    _textColor_Active = value;
                    OnPropertyChanged ( "TextColor_Active" );
                    OnPropertyChanged ( "HasPanelUnsavedChanges" );
                }
            }
        }


        /// <summary>
        /// Reset goes through the setters, so only colours that actually differ from their defaults
        /// raise notifications. It writes neither to the manager nor to settings; the restored
        /// defaults only take effect after ApplyChanges, and CancelChanges would undo them.
        /// </summary>
        public void Reset ( )
        {
            Base1Color              = _base1DefaultColor;
            Base2Color              = _base2DefaultColor;
            Base3Color              = _base3DefaultColor;
            Base4Color              = _base4DefaultColor;
            Base5Color              = _base5DefaultColor;

            TextColor_Hover         = _textColor_Hover_Default;
            TextColor_Normal        = _textColor_Normal_Default;
            TextColor_Information   = _textColor_Information_Default;
            TextColor_Disable       = _textColor_Disable_Default;
            TextColor_Active        = _textColor_Active_Default;

        }


        /// <summary>
        /// The defaults must be loaded first, because InitColors uses them as its fallback values.
        /// Reversing the order would make the fallbacks the zero-initialised Color values.
        /// </summary>
        private void Init ( )
        {
            InitDefaultColors ( );
            InitColors ( );
        }

        /// <summary>
        /// The defaults are whatever the manager reports when this model is constructed. With a
        /// null manager, every default field keeps its zero-initialised Color value, and InitColors
        /// falls back to that.
        /// </summary>
        private void InitDefaultColors ( )
        {
            if ( _manager == null )
            {
                return;
            }

            //Set default branding colors
            _base1DefaultColor       = _manager.Skin_BackgroundColor_Base1;
            _base2DefaultColor       = _manager.Skin_BackgroundColor_Base2;
            _base3DefaultColor       = _manager.Skin_BackgroundColor_Base3;
            _base4DefaultColor       = _manager.Skin_BackgroundColor_Base4;
            _base5DefaultColor       = _manager.Skin_BackgroundColor_Base5;

            _textColor_Hover_Default        = _manager.Skin_TextColor_Hover;
            _textColor_Normal_Default       = _manager.Skin_TextColor_Normal;
            _textColor_Information_Default  = _manager.Skin_TextColor_Information;
            _textColor_Disable_Default      = _manager.Skin_TextColor_Disable;
            _textColor_Active_Default       = _manager.Skin_TextColor_Active;
        }

        /// <summary>
        /// Each colour is read as a uint under its key, with its captured default converted by
        /// ColorHelper.ColorToUint as the third argument, and then turned back into a Color. The
        /// fields are assigned directly, so no notifications are raised. The constructor path needs
        /// none, and CancelChanges raises them itself.
        /// </summary>
        private void InitColors ( )
        {
           //Read colors from settings or set default branding colors
            _base1Color                    = ColorHelper.UintToColor ( _settings.ReadSettingUInt ( ColorTheme_SectionID, ColorTheme_Base1Color_ID,      ColorHelper.ColorToUint ( _base1DefaultColor ) ) );
            _base2Color                    = ColorHelper.UintToColor ( _settings.ReadSettingUInt ( ColorTheme_SectionID, ColorTheme_Base2Color_ID,      ColorHelper.ColorToUint ( _base2DefaultColor ) ) );
            _base3Color                    = ColorHelper.UintToColor ( _settings.ReadSettingUInt ( ColorTheme_SectionID, ColorTheme_Base3Color_ID,      ColorHelper.ColorToUint ( _base3DefaultColor ) ) );
            _base4Color                    = ColorHelper.UintToColor ( _settings.ReadSettingUInt ( ColorTheme_SectionID, ColorTheme_Base4Color_ID,      ColorHelper.ColorToUint ( _base4DefaultColor ) ) );
            _base5Color                    = ColorHelper.UintToColor ( _settings.ReadSettingUInt ( ColorTheme_SectionID, ColorTheme_Base5Color_ID,      ColorHelper.ColorToUint ( _base5DefaultColor ) ) );

            _textColor_Hover        = ColorHelper.UintToColor(_settings.ReadSettingUInt(ColorTheme_SectionID, ColorTheme_TextColor_Hover_ID,       ColorHelper.ColorToUint(_textColor_Hover_Default)));
            _textColor_Normal       = ColorHelper.UintToColor(_settings.ReadSettingUInt(ColorTheme_SectionID, ColorTheme_TextColor_Normal_ID,      ColorHelper.ColorToUint(_textColor_Normal_Default)));
            _textColor_Information  = ColorHelper.UintToColor(_settings.ReadSettingUInt(ColorTheme_SectionID, ColorTheme_TextColor_Information_ID, ColorHelper.ColorToUint(_textColor_Information_Default)));
            _textColor_Disable      = ColorHelper.UintToColor(_settings.ReadSettingUInt(ColorTheme_SectionID, ColorTheme_TextColor_Disable_ID,     ColorHelper.ColorToUint(_textColor_Disable_Default)));
            _textColor_Active       = ColorHelper.UintToColor(_settings.ReadSettingUInt(ColorTheme_SectionID, ColorTheme_TextColor_Active_ID,      ColorHelper.ColorToUint(_textColor_Active_Default)));
        }


        /// <summary>
        /// All ten colours are written every time, whether or not they changed, each converted with
        /// ColorHelper.ColorToUint to match the uint form that InitColors reads back.
        /// </summary>
        private void ApplyColorsToSettings ( )
        {
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_Base1Color_ID,                    ColorHelper.ColorToUint ( _base1Color ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_Base2Color_ID,                    ColorHelper.ColorToUint ( _base2Color ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_Base3Color_ID,                    ColorHelper.ColorToUint ( _base3Color ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_Base4Color_ID,                    ColorHelper.ColorToUint ( _base4Color ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_Base5Color_ID,                    ColorHelper.ColorToUint ( _base5Color ) );

            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_TextColor_Hover_ID,               ColorHelper.ColorToUint ( _textColor_Hover ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_TextColor_Normal_ID,              ColorHelper.ColorToUint ( _textColor_Normal ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_TextColor_Information_ID,         ColorHelper.ColorToUint ( _textColor_Information ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_TextColor_Disable_ID,             ColorHelper.ColorToUint ( _textColor_Disable ) );
            _settings.WriteSettingUInt ( ColorTheme_SectionID, ColorTheme_TextColor_Active_ID,              ColorHelper.ColorToUint ( _textColor_Active ) );
        }
    }
}
