namespace Cyrofen.MyDVDApp.Utility.General
{
    /// <summary>
    /// Style commands of a menu text shape: the low bits turn bold, italic or underline on, the
    /// same bits shifted by 8 turn them off.
    /// </summary>
    public enum TEXT_STYLE : uint
    {
        TXT_SHP_STYLE_BOLD = 0x0001,
        TXT_SHP_STYLE_ITALIC = 0x0002,
        TXT_SHP_STYLE_UNDERLINE = 0x0004,
        TXT_SHP_STYLE_REGULAR = 0x0100,
        TXT_SHP_STYLE_NO_ITALIC = 0x0200,
        TXT_SHP_STYLE_NO_UNDERLINE = 0x0400,
    }
}
