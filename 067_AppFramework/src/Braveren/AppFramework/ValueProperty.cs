/*
 * Holds one typed setting with its default, raises notifications only when the value really
 * changes, and converts it to and from invariant-culture text. Subclasses choose the comparison by
 * overriding Equal and the text form by overriding ValueToText and TextToValue. Every write path
 * (Value, TextToValue, ResetValueToDefault) runs through the Value setter, so notifications follow
 * one rule.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A value property holding a value of type T, with its default.
    /// </summary>
    [Serializable]
    public class ValueProperty<T> : ValuePropertyBase
    {
        private T _value;
        private T _defaultValue;

        public ValueProperty()
        {
        }

        /// <summary>
        /// Setting a value that Equal finds the same as the current one raises nothing.
        /// </summary>
        public virtual T Value
        {
            get { return _value; }
            set
            {
                if (Equal(_value, value))
                {
                    return;
                }
                _value = value;
                // OnPropertyChanged is called first, then OnChange, both with "Value".
                OnPropertyChanged("Value");
                OnChange("Value");
            }
        }

        public T Default
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        protected void Init(string name, string hint, T defaultValue, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            Init(name, hint, visible, enabled, selected, customizedControlType);
            // The fields are set directly rather than through Value, so construction raises no
            // notifications. For reference types, Value and Default then share one instance, so
            // changing that object in place changes both.
            _defaultValue = defaultValue;
            _value = defaultValue;
        }

        protected void Init(string name, string hint, T defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType);
            if (change != null)
            {
                ChangeEvent += change;
            }
        }

        protected void Init(string name, string hint, T defaultValue, bool visible, bool enabled, bool selected, bool updateOnEveryKey, string customizedControlType, ChangeEventHandler change)
        {
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
            UpDateOnEveryKey = updateOnEveryKey;
        }

        public override bool IsDefault
        {
            get { return Equal(_value, _defaultValue); }
        }

        /// <summary>
        /// Whether two values count as the same; the kinds compare their own way.
        /// </summary>
        protected virtual bool Equal(T value1, T value2)
        {
            // Static object.Equals is true when both are null and false when only one is. Types
            // without their own Equals, such as arrays and lists, compare by reference.
            return Equals(value1, value2);
        }

        public override string ValueToText()
        {
            // Null gives an empty string without going to the converter.
            if (_value == null)
            {
                return string.Empty;
            }
            // Invariant culture keeps the saved text independent of the user's locale; for
            // example, a double 1.5 stays "1.5" rather than "1,5".
            return TypeDescriptor.GetConverter(typeof(T)).ConvertToString(null, CultureInfo.InvariantCulture, _value);
        }

        public override void TextToValue(string text)
        {
            // Text the converter cannot read throws and leaves Value unchanged; readable text goes
            // through the Value setter like any other write.
            Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, text);
        }

        public override void ResetValueToDefault()
        {
            // Goes through the setter, so a reset raises notifications only if the current value
            // differs from the default.
            Value = _defaultValue;
        }
    }
}
