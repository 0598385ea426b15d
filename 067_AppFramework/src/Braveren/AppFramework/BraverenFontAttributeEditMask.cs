using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Which attributes of a text's font an editor changes; the engine parameters of a text
    /// follow in this order after the text itself.
    /// </summary>
    [Flags]
    public enum BraverenFontAttributeEditMask
    {
        BraverenFontAttributeEditInvalid = 0,
        BraverenFontAttributeFamilyName = 1,
        BraverenFontAttributeFontSize = 2,
        BraverenFontAttributeFlagsUnderline = 4,
        BraverenFontAttributeFlagsItalic = 8,
        BraverenFontAttributeTextAlign = 16,
        BraverenFontAttributeFlagsBold = 32,
        BraverenFontAttributeInkColor = 64,
        BraverenFontAttributeInkAlpha = 128
    }
}
