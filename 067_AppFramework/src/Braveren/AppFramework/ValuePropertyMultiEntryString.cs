using System;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A list of texts, such as tags, edited as separate entries.
    /// </summary>
    [Serializable]
    public class ValuePropertyMultiEntryString : ValueProperty<IList<string>>
    {
        private readonly int _lines;

        public ValuePropertyMultiEntryString(string id, string name, string hint, IList<string> defaultValue, bool visible, bool enabled, bool selected, string customizedControlType, int lines)
        {
            ID = id;
            _lines = lines;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType);
        }

        /// <summary>The text of the entry being typed.</summary>
        public string NewEntryText { get; set; }

        /// <summary>The entries offered for choosing.</summary>
        public List<string> PredefinedEntries { get; set; }

        public int Lines
        {
            get { return _lines; }
        }

        public override string ValueToText()
        {
            return Value == null ? string.Empty : string.Join(";", Value);
        }

        public override void TextToValue(string text)
        {
            Value = string.IsNullOrEmpty(text) ? new List<string>() : new List<string>(text.Split(';'));
        }
    }
}
