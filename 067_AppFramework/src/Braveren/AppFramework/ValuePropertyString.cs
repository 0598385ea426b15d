/*
 * Holds a string setting plus editor hints: a read-only flag, a line count, a letter limit and a
 * length limit. The constructors store the hints in fields, and the two longer overloads set them
 * after the chained constructor has run Init. Only IsReadOnly can change later, and its setter
 * raises PropertyChanged without OnChange. The saved text is the string itself, with null written
 * as empty.
 */
using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A text; Lines and MaxNumOfLetters shape its editor.
    /// </summary>
    [Serializable]
    public class ValuePropertyString : ValueProperty<string>
    {
        private bool _isReadOnly;
        /// <summary>
        /// One line unless a constructor passes lines; both limits default to 0.
        /// </summary>
        private int _lines = 1;
        private int _maxNumOfLetters;
        private int _maxLength;

        /// <summary>
        /// Leaves every field at its default and does not call Init.
        /// </summary>
        public ValuePropertyString()
        {
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled)
            : this(id, name, hint, defaultValue, visible, enabled, false, false, null, null)
        {
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly)
            : this(id, name, hint, defaultValue, visible, enabled, selected, isReadOnly, null, null)
        {
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType)
            : this(id, name, hint, defaultValue, visible, enabled, selected, isReadOnly, customizedControlType, null)
        {
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType, ChangeEventHandler change)
        {
            ID = id;
            _isReadOnly = isReadOnly;
            Init(name, hint, defaultValue, visible, enabled, selected, customizedControlType, change);
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType,
            int lines, int maxNumOfLetters, ChangeEventHandler change)
            : this(id, name, hint, defaultValue, visible, enabled, selected, isReadOnly, customizedControlType, change)
        {
            // Assigned after Init has run in the chained constructor.
            _lines = lines;
            _maxNumOfLetters = maxNumOfLetters;
        }

        public ValuePropertyString(string id, string name, string hint, string defaultValue, bool visible, bool enabled, bool selected, bool isReadOnly, string customizedControlType,
            int lines, int maxNumOfLetters, int maxLength)
            : this(id, name, hint, defaultValue, visible, enabled, selected, isReadOnly, customizedControlType, lines, maxNumOfLetters, (ChangeEventHandler)null)
        {
            // No handler is passed, so properties built with a length limit get no change handler
            // from the constructor.
            _maxLength = maxLength;
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; OnPropertyChanged("IsReadOnly"); }
        }

        public int Lines
        {
            get { return _lines; }
        }

        public int MaxNumOfLetters
        {
            get { return _maxNumOfLetters; }
        }

        /// <summary>The longest text the editor takes; 0 for no limit.</summary>
        public int MaxLength
        {
            get { return _maxLength; }
        }

        public override string ValueToText()
        {
            // Null saves as an empty string, which loads back as "" rather than null, and Equal
            // then treats the two as different.
            return Value ?? string.Empty;
        }

        public override void TextToValue(string text)
        {
            // Stored as given, null included, with no trimming and no length check against
            // MaxLength.
            Value = text;
        }
    }
}
