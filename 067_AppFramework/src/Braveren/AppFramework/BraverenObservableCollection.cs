using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Braveren.AppFramework
{
    /// <summary>
    /// An ObservableCollection that tells its changes to its owners as
    /// NotifyBraverenCollectionChangedEventArgs; views bound to it still get the WPF notification.
    /// AddRange takes many items at once and raises one Reset instead of one notification an item.
    /// </summary>
    public class BraverenObservableCollection<T> : ObservableCollection<T>
    {
        public BraverenObservableCollection()
        {
        }

        public BraverenObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        public new event NotifyBraverenCollectionChangedEventHandler CollectionChanged;

        public void AddRange(IEnumerable<T> items)
        {
            bool added = false;
            foreach (T item in items)
            {
                Items.Add(item);
                added = true;
            }
            if (added)
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            NotifyBraverenCollectionChangedEventHandler handler = CollectionChanged;
            if (handler != null)
            {
                // The actions match one to one by name and order.
                NotifyBraverenCollectionChangedAction action = (NotifyBraverenCollectionChangedAction)(int)e.Action;
                handler(this, new NotifyBraverenCollectionChangedEventArgs(action,
                    action == NotifyBraverenCollectionChangedAction.Remove ? e.OldItems : e.NewItems));
            }
        }
    }
}
