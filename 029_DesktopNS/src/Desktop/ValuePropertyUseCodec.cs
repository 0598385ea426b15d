/*
 * Wraps a UseCodecValue as a ValueProperty. Its text form is the value's XML from ToString and
 * FromString. Empty text loads DefaultValue, and a reset sets the value to null. Any
 * PropertyChanged on the current inner value is reported as a change of Value, so edits inside the
 * object reach listeners of the property.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Desktop
{
    public class ValuePropertyUseCodec : ValueProperty<UseCodecValue>
    {
        private UseCodecValue _currentValue;

        public ValuePropertyUseCodec(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
        {
            // Subscribing before Init means every later replacement of Value is seen, and its
            // PropertyChanged is hooked.
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyUseCodec(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change) 
            : base()
        {
            ID = id;
            ChangeEvent += ValuePropertyUseCodec_ChangeEvent;
            Init(name, hint, visible, enabled, selected, customizedControlType, change);
        }

	    private void ValuePropertyUseCodec_ChangeEvent(ValuePropertyBase sender, string propertyName)
	    {
		    if (propertyName == "Value")
		    {
			    // Unhooks the old value, so edits to a replaced object no longer report changes
			    // for this property.
			    if (_currentValue != null)
				    _currentValue.PropertyChanged -= Value_PropertyChanged;

			    _currentValue = Value;

			    if (_currentValue != null)
				    _currentValue.PropertyChanged += Value_PropertyChanged;
			}
		}

		private void Value_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnChange(@"Value");
		}

		protected override bool Equal(UseCodecValue value1, UseCodecValue value2)
		{
		    // Two nulls count as equal, and a null never equals a non-null value.
		    if (value1 != null && value1.Equals(value2))
                return true;

		    if (value1 == null && value2 == null)
                return true;

            return false;
		}

	    public override string ValueToText()
	    {
		    if (Value != null)
			    return Value.ToString();

		    return string.Empty;
	    }

	    public override void TextToValue(string text)
	    {
		    if (string.IsNullOrEmpty(text))
		    {
			    Value = UseCodecValue.DefaultValue();
			    return;
		    }

		    Value = UseCodecValue.FromString(text);
	    }

	    public override void ResetValueToDefault()
	    {
		    // A null value becomes empty text in ValueToText, and TextToValue turns empty text
		    // back into DefaultValue.
		    Value = null;
	    }
    }

}
