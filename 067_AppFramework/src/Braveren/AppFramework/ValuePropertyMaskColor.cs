/*
 * Holds a MaskColorStruct with Min, Max and Invert, saved as three ';'-separated fields in the
 * invariant culture, with a read-only flag fixed at construction.
 */
using System;
using System.Globalization;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The colour range of a mask, saved as "min;max;invert".
    /// </summary>
    [Serializable]
    public class ValuePropertyMaskColor : ValueProperty<MaskColorStruct>
    {
        private bool _isReadOnly;

        public ValuePropertyMaskColor(string id, string name, string hint, MaskColorStruct defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly,
            string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            _isReadOnly = isReadOnly;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public override string ValueToText()
        {
            // Example: Min 0.2, Max 0.8, Invert false gives "0.2;0.8;False".
            return string.Format(CultureInfo.InvariantCulture, "{0};{1};{2}", Value.Min, Value.Max, Value.Invert);
        }

        public override void TextToValue(string text)
        {
            // Fewer than three parts throws IndexOutOfRangeException, and extra parts are ignored;
            // bool.Parse accepts "True" and "false" alike.
            string[] parts = text.Split(';');
            MaskColorStruct value = new MaskColorStruct();
            value.Min = double.Parse(parts[0], CultureInfo.InvariantCulture);
            value.Max = double.Parse(parts[1], CultureInfo.InvariantCulture);
            value.Invert = bool.Parse(parts[2]);
            Value = value;
        }
    }
}
