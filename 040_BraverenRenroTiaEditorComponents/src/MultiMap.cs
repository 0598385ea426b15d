using System.Collections.Generic;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// A map from one key to a list of values, such as a value property ID to the effect
    /// parameter IDs behind it.
    /// </summary>
    public class MultiMap<TKey, TValue>
    {
        private readonly Dictionary<TKey, IList<TValue>> _map = new Dictionary<TKey, IList<TValue>>();

        /// <summary>
        /// Adds one value to the key's list, creating the list on first use.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            GetOrCreate(key).Add(value);
        }

        /// <summary>
        /// Adds the values to the key's list, creating the list on first use.
        /// </summary>
        public void Add(TKey key, IEnumerable<TValue> values)
        {
            IList<TValue> list = GetOrCreate(key);
            foreach (TValue value in values)
            {
                list.Add(value);
            }
        }

        /// <summary>
        /// The key's list; setting it replaces the whole list.
        /// </summary>
        public IList<TValue> this[TKey key]
        {
            get { return _map[key]; }
            set { _map[key] = value; }
        }

        public bool ContainsKey(TKey key)
        {
            return _map.ContainsKey(key);
        }

        public bool Contains(TKey key)
        {
            return _map.ContainsKey(key);
        }

        /// <summary>
        /// True when any key's list holds the value.
        /// </summary>
        public bool ContainsValue(TValue value)
        {
            return _map.Values.Any(list => list.Contains(value));
        }

        public ICollection<TKey> Keys
        {
            get { return _map.Keys; }
        }

        public ICollection<IList<TValue>> Values
        {
            get { return _map.Values; }
        }

        private IList<TValue> GetOrCreate(TKey key)
        {
            IList<TValue> list;
            if (!_map.TryGetValue(key, out list))
            {
                list = new List<TValue>();
                _map.Add(key, list);
            }
            return list;
        }
    }
}
