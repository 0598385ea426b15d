/*
 * Wraps a ComboBoxValue as a framework value property, stored as XML text, and reports changes
 * made inside the current value object as changes of Value. Whenever Value is replaced, the
 * handler moves from the old object to the new one, so edits to SelectedIndex or Text reach the
 * property's listeners through OnChange.
 */
using System.ComponentModel;
using Braveren.AppFramework;

namespace Desktop
{
    public class ValuePropertyComboBox : ValueProperty<ComboBoxValue>
    {
        ComboBoxValue _currentValue;

        /// <summary>
        /// The change handler is attached before Init, so any Value change that Init raises already
        /// hooks the initial value.
        /// </summary>
        public ValuePropertyComboBox(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType);
        }

        public ValuePropertyComboBox(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            ID = id;
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType);
        }

        private void ValuePropertyUseCodec_ChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            // Only a change of Value itself matters; the old object is unhooked before the new one
            // is hooked, so a replaced value stops forwarding changes, and removing through a new
            // delegate works because delegates over the same method and target compare equal.
            if (propertyName == "Value")
            {
                // Remove handler from current value
                if (_currentValue != null)
                    _currentValue.PropertyChanged -= new PropertyChangedEventHandler(Value_PropertyChanged);

                _currentValue = Value;

                // Add handler to new value
                if (_currentValue != null)
                    _currentValue.PropertyChanged += new PropertyChangedEventHandler(Value_PropertyChanged);
            }
        }

        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChange("Value");
        }

        /// <summary>
        /// Null-safe equality: two nulls are equal, a null and a non-null value are not.
        /// </summary>
        protected override bool Equal(ComboBoxValue value1, ComboBoxValue value2)
        {
            return ((value1 != null && value1.Equals(value2)) ||
                    (value1 == null && value2 == null));
        }

        public override string ValueToText()
        {
            return (Value != null) ? Value.ToString() : string.Empty;
        }

        /// <summary>
        /// Null or empty text gives a fresh value with index 0 and no text rather than null, so a
        /// value reset to null, written out as an empty string, comes back as a new object.
        /// </summary>
        public override void TextToValue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Value = new ComboBoxValue();
            }
            else
            {
                Value = ComboBoxValue.FromString(text);
            }
        }

        public override void ResetValueToDefault()
        {
            Value = null;
        }

    }
}
