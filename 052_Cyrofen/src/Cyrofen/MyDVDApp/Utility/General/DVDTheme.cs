using System.Xml.Serialization;

namespace Cyrofen.MyDVDApp.Utility.General
{
    /// <summary>
    /// HD is 0, so default(UEThemeStyle) is HDTheme.
    /// </summary>
    public enum UEThemeStyle
    {
        HDTheme = 0,
        SDTheme,
    }


    /// <summary>
    /// Unknown is 0, so an unset field reads as Unknown.
    /// </summary>
    public enum UEDVDThemeApplyThemeKind
    {
        // This kind is used to mark no kind for this case, this should only used as the default value.
        Unknown = 0,

        // Only apply the main menu's theme
        Theme = 1,

        // Apply all of the menu's theme, no matter the style of menu.
        All = 2,

        /// <summary>
        /// Value 3 is fixed and must stay distinct from the other kinds.
        /// </summary>
        NoMenu = 3,
    }

    /// <summary>
    /// Unknown is 3 rather than 0, so default(UEDVDThemeItemKind) is Theme, not Unknown.
    /// </summary>
    public enum UEDVDThemeItemKind
    {
        // A theme item of the main menu.
        Theme = 0
        , MainMenu = 1

        // A theme item of the chapter menu.
        , Chapter = 2

        // No applyable theme item
         ,Unknown = 3
    }
}
