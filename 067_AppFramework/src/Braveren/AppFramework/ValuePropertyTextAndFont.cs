/*
 * Holds a text together with its font settings, where the text part is itself a value property
 * inside Value. Saving and loading touch only that inner Text: ValueToText and TextToValue forward
 * to it, so this property's own Value setter and its notifications are not involved. EditMask and
 * IsReadOnly are fixed at construction.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A text edited together with its font; EditMask tells which font attributes the editor
    /// offers.
    /// </summary>
    [Serializable]
    public class ValuePropertyTextAndFont : ValueProperty<ValuePropertyTextAndFontValue>
    {
        /// <summary>The EditMask flags under shorter names.</summary>
        public static class EditMaskType
        {
            /// <summary>
            /// Aliases of the BraverenFontAttributeEditMask members, usable wherever the full names
            /// are.
            /// </summary>
            public const BraverenFontAttributeEditMask Fontfamily = BraverenFontAttributeEditMask.BraverenFontAttributeFamilyName;
            public const BraverenFontAttributeEditMask Fontsize = BraverenFontAttributeEditMask.BraverenFontAttributeFontSize;
            public const BraverenFontAttributeEditMask Underline = BraverenFontAttributeEditMask.BraverenFontAttributeFlagsUnderline;
            public const BraverenFontAttributeEditMask Italic = BraverenFontAttributeEditMask.BraverenFontAttributeFlagsItalic;
            public const BraverenFontAttributeEditMask Alignment = BraverenFontAttributeEditMask.BraverenFontAttributeTextAlign;
            public const BraverenFontAttributeEditMask Bold = BraverenFontAttributeEditMask.BraverenFontAttributeFlagsBold;
            public const BraverenFontAttributeEditMask Color = BraverenFontAttributeEditMask.BraverenFontAttributeInkColor;
            public const BraverenFontAttributeEditMask ColorAlpha = BraverenFontAttributeEditMask.BraverenFontAttributeInkAlpha;
        }

        private readonly bool _isReadOnly;
        private readonly BraverenFontAttributeEditMask _editMask;

        public ValuePropertyTextAndFont(string id, string name, string hint, ValuePropertyTextAndFontValue value, bool visible, bool enabled, bool selected, bool isReadOnly,
            string customizedControlType, ChangeEventHandler change, BraverenFontAttributeEditMask editMask)
        {
            ID = id;
            _isReadOnly = isReadOnly;
            _editMask = editMask;
            // The value object passed in becomes both Value and Default, so edits to its inner
            // Text change both.
            Init(name, hint, value, visible, enabled, selected, customizedControlType, change);
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public BraverenFontAttributeEditMask EditMask
        {
            get { return _editMask; }
        }

        /// <summary>The text alone is saved; the font follows the engine's parameters.</summary>
        public override string ValueToText()
        {
            // Empty string when Value or its Text is missing.
            return Value != null && Value.Text != null ? Value.Text.ValueToText() : string.Empty;
        }

        public override void TextToValue(string text)
        {
            // When Value or Text is null, the text is dropped without error.
            if (Value != null && Value.Text != null)
            {
                Value.Text.TextToValue(text);
            }
        }
    }
}
