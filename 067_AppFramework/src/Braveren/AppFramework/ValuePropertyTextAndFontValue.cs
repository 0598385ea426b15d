using System;
using System.Drawing;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A text with its font: the text's own property and the attributes its editor may change.
    /// </summary>
    [Serializable]
    public class ValuePropertyTextAndFontValue
    {
        public ValuePropertyString Text { get; set; }

        public string FamilyName { get; set; }

        public uint Size { get; set; }

        public bool Bold { get; set; }

        public bool Italic { get; set; }

        public bool Underline { get; set; }

        public BraverenFontAttributeTextAlignment Alignment { get; set; }

        public Color Color { get; set; }

        /// <summary>The colour space the colour is edited in, as ValuePropertyColor.ColorSpaceHint.</summary>
        public string ColorSpaceHint { get; set; }
    }
}
