/*
 * Wraps an EditingStyleValue as a value property stored as XML text, with a change handler passed
 * through to Init. Replacing Value moves the PropertyChanged subscription to the new object, so
 * toggling smart editing or changing the style number inside the value is reported as a change of
 * Value.
 */
using System.ComponentModel;
using Braveren.AppFramework;

namespace Desktop
{
    public class ValuePropertyEditingStyle : ValueProperty<EditingStyleValue>
    {
        EditingStyleValue _currentValue;

        /// <summary>
        /// Subscribes before Init so the handler can hook any value that Init sets.
        /// </summary>
        public ValuePropertyEditingStyle(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyEditingStyle(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType, change);
        }

        private void ValuePropertyUseCodec_ChangeEvent(ValuePropertyBase sender, string propertyName)
        {
            // Unhooks the previous value before hooking the new one, so only the current value
            // object forwards its changes.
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

        /// <summary>
        /// Any property change inside the value, whatever its name, is reported as a change of
        /// Value.
        /// </summary>
        private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChange("Value");
        }

        /// <summary>
        /// Two nulls are equal; otherwise EditingStyleValue.Equals decides by comparing all three
        /// fields.
        /// </summary>
        protected override bool Equal(EditingStyleValue value1, EditingStyleValue value2)
        {
            return ((value1 != null && value1.Equals(value2)) ||
                    (value1 == null && value2 == null));
        }

        public override string ValueToText()
        {
            return (Value != null) ? Value.ToString() : string.Empty;
        }

        public override void TextToValue(string text)
        {
            // Empty text yields a new value with smart editing on, manual style off and style
            // number 0, whereas ResetValueToDefault leaves null.
            if (string.IsNullOrEmpty(text))
            {
                Value = new EditingStyleValue();
            }
            else
            {
                Value = EditingStyleValue.FromString(text);
            }
        }

        public override void ResetValueToDefault()
        {
            Value = null;
        }

    }
}
