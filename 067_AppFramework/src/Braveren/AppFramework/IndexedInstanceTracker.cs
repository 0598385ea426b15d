using System.Collections;
using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Keeps instances under an index that Add hands out; indexes of removed instances are given
    /// again. Not thread safe: callers lock it.
    /// </summary>
    public class IndexedInstanceTracker<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _instances = new List<T>();
        private readonly Stack<int> _free = new Stack<int>();

        public int Add(T instance)
        {
            if (_free.Count > 0)
            {
                int index = _free.Pop();
                _instances[index] = instance;
                return index;
            }
            _instances.Add(instance);
            return _instances.Count - 1;
        }

        public void Remove(int index)
        {
            if (index >= 0 && index < _instances.Count && _instances[index] != null)
            {
                _instances[index] = null;
                _free.Push(index);
            }
        }

        public void Clear()
        {
            _instances.Clear();
            _free.Clear();
        }

        /// <summary>
        /// The instances held, in index order.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (T instance in _instances.ToArray())
            {
                if (instance != null)
                {
                    yield return instance;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
