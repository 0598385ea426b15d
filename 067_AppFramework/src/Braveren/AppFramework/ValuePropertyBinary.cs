/*
 * Stores a byte array setting whose text form is base64, with a read-only flag fixed at
 * construction.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A block of bytes, saved as base64 text.
    /// </summary>
    [Serializable]
    public class ValuePropertyBinary : ValueProperty<byte[]>
    {
        private bool _isReadOnly;

        public ValuePropertyBinary(string id, string name, string hint, byte[] defaultValue, bool visible, bool enabled, bool selected, bool readOnly, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            _isReadOnly = readOnly;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public override string ValueToText()
        {
            // Null saves as an empty string, and empty text loads back as an empty array, not
            // null.
            return Value == null ? string.Empty : Convert.ToBase64String(Value);
        }

        public override void TextToValue(string text)
        {
            // Each call assigns a new array, and Equal compares arrays by reference, so loading
            // always raises notifications, even for identical bytes. Malformed base64 throws
            // FormatException.
            Value = Convert.FromBase64String(text ?? string.Empty);
        }
    }
}
