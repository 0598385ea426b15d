/*
 * A string property kept out of saved text: it writes an empty string and ignores any text handed
 * back, so its value lives only in memory from the default given at construction onward.
 */
using System.Windows; 
using System.Windows.Controls; 

using Braveren.RenroTia.ElromexTools; 
using Braveren.AppFramework.WPF;
using Braveren.AppFramework;


namespace Desktop
{
    public class ValuePropertyNonSerializableString : ValuePropertyString
    {
        /// <summary>
        /// change defaults to null, so callers may leave out a handler.
        /// </summary>
        public ValuePropertyNonSerializableString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool updateOnEveryKey, string customizedControlType, ChangeEventHandler change = null)
        {
            ID = id;
            Init(name, hint, defaultValue, visible, enabled, selected, updateOnEveryKey, customizedControlType, change);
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
