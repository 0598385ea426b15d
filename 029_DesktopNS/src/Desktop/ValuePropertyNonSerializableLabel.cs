/*
 * A label property that is never persisted: ValueToText always returns an empty string and
 * TextToValue ignores its input, so the label keeps the value its constructor set.
 */
using System.Windows;
using Braveren.AppFramework;

namespace Desktop
{
    public class ValuePropertyNonSerializableLabel : ValuePropertyLabel
    {
        public ValuePropertyNonSerializableLabel(string id, string name, string hint, string value, bool visible, bool enabled, bool selected, string customizedControlType)
                                            :base()
        {
            ID = id;
            Init(name, hint, value, visible, enabled, selected, customizedControlType);
        }

        public override string ValueToText()
        {
            return string.Empty;
        }

        public override void TextToValue(string text)
        {
        }
    }
}
