using System.Windows.Media;

namespace Braveren.AppFramework.WPF.Skins
{
    /// <summary>
    /// The colours of the skin's theme, published by the part that loads the skin.
    /// </summary>
    public interface IColorThemeManager
    {
        Color Skin_BackgroundColor_Base1 { get; set; }

        Color Skin_BackgroundColor_Base2 { get; set; }

        Color Skin_BackgroundColor_Base3 { get; set; }

        Color Skin_BackgroundColor_Base4 { get; set; }

        Color Skin_BackgroundColor_Base5 { get; set; }

        Color Skin_TextColor_Active { get; set; }

        Color Skin_TextColor_Disable { get; set; }

        Color Skin_TextColor_Hover { get; set; }

        Color Skin_TextColor_Information { get; set; }

        Color Skin_TextColor_Normal { get; set; }
    }
}
