using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A read-only view of a BraverenObservableCollection for the views that bind to it; only its
    /// owner fills it, through Clear and AddRange.
    /// </summary>
    public class WrappedBraverenObservableCollection<T> : ReadOnlyObservableCollection<T>
    {
        private readonly BraverenObservableCollection<T> _collection;

        public WrappedBraverenObservableCollection(BraverenObservableCollection<T> collection)
            : base(collection)
        {
            _collection = collection;
        }

        public void Clear()
        {
            _collection.Clear();
        }

        public void AddRange(IEnumerable<T> items)
        {
            _collection.AddRange(items);
        }
    }
}
