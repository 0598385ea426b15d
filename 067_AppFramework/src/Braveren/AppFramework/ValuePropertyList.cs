/*
 * Holds a list of T and saves it as one invariant-culture text with the items joined by ';',
 * converting each item with T's TypeConverter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A list of values, saved as one text with the items separated by ';'.
    /// </summary>
    [Serializable]
    public class ValuePropertyList<T> : ValueProperty<List<T>>
    {
        public ValuePropertyList(string id, string name, string hint, List<T> defaultValue, bool visible, bool enabled)
        {
            ID = id;
            Init(name, hint, defaultValue, visible, enabled, false, null);
        }

        public override string ValueToText()
        {
            if (Value == null)
            {
                return string.Empty;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            // Example: a List<int> of 1, 2, 3 saves as "1;2;3".
            return string.Join(";", Value.ConvertAll(item => converter.ConvertToString(null, CultureInfo.InvariantCulture, item)));
        }

        public override void TextToValue(string text)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
            List<T> list = new List<T>();
            // Null or empty text yields an empty list, not null, so a null Value comes back as an
            // empty list.
            if (!string.IsNullOrEmpty(text))
            {
                foreach (string item in text.Split(';'))
                {
                    list.Add((T)converter.ConvertFromString(null, CultureInfo.InvariantCulture, item));
                }
            }
            // A new list always differs by reference from the old one, so loading always raises
            // notifications.
            Value = list;
        }
    }
}
