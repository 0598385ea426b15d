// Stand-in for the cloud library's parameter set: named text values in the order they were set.
using System.Collections.Generic;

namespace UnifiedLibrary
{
    internal class ParameterSet : NativeObject
    {
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

        internal bool Mutable = true;

        internal int Count
        {
            get { lock (_values) { return _values.Count; } }
        }

        internal KeyValuePair<string, string> this[int index]
        {
            get { lock (_values) { return _values[index]; } }
        }

        internal string Get(string key)
        {
            lock (_values)
            {
                int index = _values.FindIndex(v => v.Key == key);
                return (index >= 0) ? _values[index].Value : null;
            }
        }

        /// <summary>
        /// Replaces the value of an existing key in place; a set that is no longer mutable keeps
        /// its values.
        /// </summary>
        internal void Set(string key, string value)
        {
            lock (_values)
            {
                if (!Mutable)
                {
                    return;
                }
                int index = _values.FindIndex(v => v.Key == key);
                if (index >= 0)
                {
                    _values[index] = new KeyValuePair<string, string>(key, value);
                }
                else
                {
                    _values.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        internal void ClearAll()
        {
            lock (_values)
            {
                if (Mutable)
                {
                    _values.Clear();
                }
            }
        }

        internal void CopyFrom(ParameterSet other)
        {
            for (int i = 0; i < other.Count; i++)
            {
                Set(other[i].Key, other[i].Value);
            }
        }
    }
}
