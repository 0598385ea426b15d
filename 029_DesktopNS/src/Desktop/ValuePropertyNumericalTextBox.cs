/*
 * Wraps a NumericalTextBoxValue as a value property stored as XML text. Unlike the combo box and
 * editing style properties, it does not subscribe to the value's PropertyChanged itself.
 */
using System.Windows;
using Braveren.AppFramework;

namespace Desktop
{
    public class ValuePropertyNumericalTextBox : ValueProperty<NumericalTextBoxValue>
    {
        public ValuePropertyNumericalTextBox(string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            Init(name, hint, visible, enabled, selected, customizedControlType);
        }

        public ValuePropertyNumericalTextBox(string id, string name, string hint, bool visible, bool enabled, bool selected, string customizedControlType)
        {
            ID = id;
            Init(name, hint, visible, enabled, selected, customizedControlType);
        }

        /// <summary>
        /// Two nulls are equal; otherwise duration and frame rate decide.
        /// </summary>
        protected override bool Equal(NumericalTextBoxValue value1, NumericalTextBoxValue value2)
        {
            return ((value1 != null && value1.Equals(value2)) ||
                    (value1 == null && value2 == null));
        }

        public override string ValueToText()
        {
            return (Value != null) ? Value.ToString() : string.Empty;
        }

        /// <summary>
        /// Empty text gives a default value; other text goes through FromString, which returns a
        /// default value instead of throwing when the text cannot be read.
        /// </summary>
        public override void TextToValue(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Value = new NumericalTextBoxValue();
            }
            else
            {
                Value = NumericalTextBoxValue.FromString(text);
            }
        }

        /// <summary>
        /// Resets to null, which ValueToText writes as an empty string.
        /// </summary>
        public override void ResetValueToDefault()
        {
            Value = null;
        }

    }
}
