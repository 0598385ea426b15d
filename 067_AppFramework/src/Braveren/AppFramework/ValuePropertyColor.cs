using System;
using System.Drawing;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A colour, saved as its ARGB number.
    /// </summary>
    [Serializable]
    public class ValuePropertyColor : ValueProperty<Color>
    {
        private bool _isReadOnly;

        public ValuePropertyColor(string id, string name, string hint, Color defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType)
            : this(id, name, hint, defaultValue, visible, enabled, selected, isReadOnly, customizedControlType, null)
        {
        }

        public ValuePropertyColor(string id, string name, string hint, Color defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            _isReadOnly = isReadOnly;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        /// <summary>The colour space the colour is edited in, e.g. "HSL".</summary>
        public string ColorSpaceHint { get; set; }

        /// <summary>Whether the editor hides its heading.</summary>
        public bool HideHead { get; set; }

        /// <summary>Whether the alpha of the colour may be changed.</summary>
        public bool ModifyAlpha { get; set; }

        public override string ValueToText()
        {
            return Value.ToArgb().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void TextToValue(string text)
        {
            Value = Color.FromArgb(int.Parse(text, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
