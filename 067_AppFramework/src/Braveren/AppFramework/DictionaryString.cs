/*
 * Holds string values by key and turns them into one text and back. The typed Add methods store
 * invariant culture text. The Get methods give the caller's default when a key is missing or its
 * scalar text does not parse. ToString escapes keys and values and ends each entry with ';'. The
 * text constructor splits at unescaped ';', then at '=', and unescapes. List items are escaped
 * once when added and once more in ToString. Example: items "a,b" and "c" are stored as "a\,b,c"
 * and written as "a\\\,b\,c", and the two unescaping passes give back both items.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Named values kept in one text, for settings: "key=value;key=value;", with '\' escaping
    /// '\', '=', ';' and ','. A list is its items joined by ','; an empty list gives no entry, so
    /// reading it back gives the default.
    /// </summary>
    public class DictionaryString
    {
        /// <summary>
        /// List values are kept here with their item escapes, which GetStringList removes.
        /// </summary>
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public DictionaryString()
        {
        }

        public DictionaryString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            foreach (string entry in Split(text, ';'))
            {
                List<string> pair = Split(entry, '=');
                // An entry needs exactly two parts. A trailing empty part is dropped, so "k=;"
                // yields only "k" and is skipped, and an empty value does not survive a round
                // trip. Later duplicates overwrite earlier ones.
                if (pair.Count == 2)
                {
                    _values[Unescape(pair[0])] = Unescape(pair[1]);
                }
            }
        }

        /// <summary>
        /// An empty dictionary of the given format version.
        /// </summary>
        public DictionaryString(int version)
            : this(null, version)
        {
        }

        /// <summary>
        /// Reads text written in the given format version; this is version 1.
        /// </summary>
        public DictionaryString(string text, int version)
            : this(text)
        {
        }

        public void AddString(string key, string value)
        {
            // A null value is stored as empty text. After ToString and reading back, that key is
            // missing and its Get gives the default.
            _values[key] = value ?? string.Empty;
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            return _values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public void AddInt(string key, int value)
        {
            AddString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public int GetInt(string key, int defaultValue)
        {
            int value;
            // A missing key gives null here, which fails the parse and returns the default.
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void AddUInt(string key, uint value)
        {
            AddString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public uint GetUInt(string key, uint defaultValue)
        {
            uint value;
            return uint.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void AddInt64(string key, long value)
        {
            AddString(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public long GetInt64(string key, long defaultValue)
        {
            long value;
            return long.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void AddDouble(string key, double value)
        {
            // "R" writes enough digits that GetDouble reads back the same double.
            AddString(key, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public double GetDouble(string key, double defaultValue)
        {
            double value;
            return double.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public void AddBool(string key, bool value)
        {
            AddString(key, value ? "1" : "0");
        }

        public bool GetBool(string key, bool defaultValue)
        {
            string value = GetString(key, null);
            // Only "1" reads as true. Any other stored text, such as "true", reads as false.
            return value == null ? defaultValue : value == "1";
        }

        public void AddStringList(string key, IEnumerable<string> values)
        {
            AddList(key, values);
        }

        /// <summary>
        /// Adds the items as text, numbers in the invariant culture.
        /// </summary>
        public void AddList<T>(string key, IEnumerable<T> values)
        {
            List<string> items = new List<string>();
            foreach (T value in values)
            {
                items.Add(Escape(Convert.ToString(value, CultureInfo.InvariantCulture)));
            }
            // An empty list removes the key, so a later Get*List returns the caller's default.
            if (items.Count == 0)
            {
                _values.Remove(key);
                return;
            }
            _values[key] = string.Join(",", items);
        }

        public IList<string> GetStringList(string key, IList<string> defaultValue)
        {
            string value = GetString(key, null);
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return Split(value, ',').ConvertAll(Unescape);
        }

        public IList<int> GetIntList(string key, IList<int> defaultValue)
        {
            IList<string> items = GetStringList(key, null);
            // Unlike the scalar getters, an item that is not a number makes int.Parse throw
            // instead of giving the default.
            return items == null ? defaultValue : new List<string>(items).ConvertAll(item => int.Parse(item, CultureInfo.InvariantCulture));
        }

        public IList<uint> GetUIntList(string key, IList<uint> defaultValue)
        {
            IList<string> items = GetStringList(key, null);
            return items == null ? defaultValue : new List<string>(items).ConvertAll(item => uint.Parse(item, CultureInfo.InvariantCulture));
        }

        public IList<double> GetDoubleList(string key, IList<double> defaultValue)
        {
            IList<string> items = GetStringList(key, null);
            return items == null ? defaultValue : new List<string>(items).ConvertAll(item => double.Parse(item, CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> entry in _values)
            {
                text.Append(Escape(entry.Key)).Append('=').Append(Escape(entry.Value)).Append(';');
            }
            return text.ToString();
        }

        /// <summary>
        /// Puts '\' before every separator and before '\' itself, so Split and Unescape can tell
        /// literal characters from separators.
        /// </summary>
        private static string Escape(string text)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\\' || c == '=' || c == ';' || c == ',')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c);
            }
            return escaped.ToString();
        }

        private static string Unescape(string text)
        {
            StringBuilder plain = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // A backslash makes the next character literal. A lone trailing backslash is kept
                // as it is.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                }
                plain.Append(text[i]);
            }
            return plain.ToString();
        }

        /// <summary>
        /// Splits at the separators that are not escaped; the parts keep their escapes.
        /// </summary>
        private static List<string> Split(string text, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder part = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                // The escape pair is copied whole, so an escaped separator never splits, and a
                // later Unescape removes the backslash.
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    part.Append(text[i]).Append(text[i + 1]);
                    i++;
                }
                else if (text[i] == separator)
                {
                    parts.Add(part.ToString());
                    part.Length = 0;
                }
                else
                {
                    part.Append(text[i]);
                }
            }
            // Only a trailing empty part is dropped. "a;b;" gives two parts, ";;" gives two empty
            // parts, and empty text gives none.
            if (part.Length > 0)
            {
                parts.Add(part.ToString());
            }
            return parts;
        }
    }
}
