/*
 * Holds a selection as an observable collection plus a current item and an active item, and turns
 * each notification of the collection into PropertyChanged and SelectionChanged. Batch operations
 * open a change scope by raising _changeDepth. Inside a scope, SelectionChangeEnded is deferred
 * and raised once when the outermost scope closes, if something changed; outside any scope, every
 * notification raises it at once. ClearSelectedItems can mute the notifications entirely through
 * _silent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The selected items of a list and its current item. Every change of the selection raises
    /// SelectionChanged; SelectionChangeEnded follows once a whole change is done, so a change of
    /// many items raises it once.
    /// </summary>
    public class SelectionModel<T> : Model
    {
        /// <summary>
        /// Exposed as SelectedItems, so edits made straight to it raise the same events, and each
        /// such edit ends a change on its own.
        /// </summary>
        private readonly BraverenObservableCollection<T> _selectedItems = new BraverenObservableCollection<T>();
        private T _currentItem;
        /// <summary>
        /// Tells a current item of default(T), such as null, apart from having no current item.
        /// </summary>
        private bool _hasCurrentItem;
        private T _activeItem;
        private int _changeDepth;
        /// <summary>
        /// Set by a notification inside a scope, and cleared before the deferred event is raised.
        /// </summary>
        private bool _changed;
        /// <summary>
        /// While set, notifications are ignored entirely: no PropertyChanged, no SelectionChanged,
        /// and _changed stays as it was.
        /// </summary>
        private bool _silent;

        public SelectionModel()
        {
            ((INotifyCollectionChanged)_selectedItems).CollectionChanged += OnSelectedItemsChanged;
        }

        public event EventHandler SelectionChanged;

        public event EventHandler SelectionChangeEnded;

        /// <summary>
        /// Raised when the only selected item is selected again.
        /// </summary>
        public event EventHandler SingleItemReselected;

        public BraverenObservableCollection<T> SelectedItems
        {
            get { return _selectedItems; }
        }

        public T CurrentItem
        {
            get { return _currentItem; }
            set
            {
                // Any assignment, even of default(T), marks a current item as present.
                _currentItem = value;
                _hasCurrentItem = true;
                OnPropertyChanged("CurrentItem");
                OnPropertyChanged("HasCurrentItem");
            }
        }

        /// <summary>
        /// Setting false forgets the current item.
        /// </summary>
        public bool HasCurrentItem
        {
            get { return _hasCurrentItem; }
            set
            {
                // Setting true keeps whatever item is stored, which is default(T) if none was.
                if (!value)
                {
                    _currentItem = default(T);
                }
                _hasCurrentItem = value;
                OnPropertyChanged("CurrentItem");
                OnPropertyChanged("HasCurrentItem");
            }
        }

        /// <summary>
        /// The item last made current by an activation.
        /// </summary>
        public T ActiveItem
        {
            get { return _activeItem; }
        }

        /// <summary>
        /// Whether the current item is the activated one.
        /// </summary>
        public bool IsCurrentItemActive
        {
            get { return _hasCurrentItem && EqualityComparer<T>.Default.Equals(_currentItem, _activeItem); }
        }

        public void SetCurrentItemActivate(T item)
        {
            // Stored before CurrentItem is set, so handlers of that change already see the new
            // ActiveItem.
            _activeItem = item;
            CurrentItem = item;
            OnPropertyChanged("ActiveItem");
            OnPropertyChanged("IsCurrentItemActive");
        }

        public bool IsSelected(T item)
        {
            return _selectedItems.Contains(item);
        }

        public void AddItem(T item)
        {
            // Duplicates are skipped, so the add methods never put an item into the collection
            // twice.
            if (!_selectedItems.Contains(item))
            {
                _selectedItems.Add(item);
            }
        }

        public void AddItems(IEnumerable<T> items)
        {
            BeginChange();
            try
            {
                foreach (T item in items)
                {
                    AddItem(item);
                }
            }
            finally
            {
                EndChange();
            }
        }

        public void RemoveItem(T item)
        {
            _selectedItems.Remove(item);
        }

        /// <summary>
        /// Removes the items at the given positions of SelectedItems.
        /// </summary>
        public void RemoveItemsAt(IEnumerable<int> indices)
        {
            // Removing from the highest index down keeps the positions still to be removed valid;
            // for {3,1}, index 3 goes first, so index 1 still names the same item as before.
            List<int> sorted = new List<int>(indices);
            sorted.Sort();
            BeginChange();
            try
            {
                for (int i = sorted.Count - 1; i >= 0; i--)
                {
                    _selectedItems.RemoveAt(sorted[i]);
                }
            }
            finally
            {
                EndChange();
            }
        }

        /// <summary>
        /// Empties the selection; without notify, no selection event is raised.
        /// </summary>
        public void ClearSelectedItems(bool notify = true)
        {
            // An empty selection returns at once and raises nothing.
            if (_selectedItems.Count == 0)
            {
                return;
            }
            // The old flag is restored afterwards, so a mute set by an outer call survives.
            bool silent = _silent;
            _silent = !notify;
            try
            {
                _selectedItems.Clear();
            }
            finally
            {
                _silent = silent;
            }
        }

        /// <summary>
        /// Makes the item the only selected one.
        /// </summary>
        public void SetSelectedItem(T item)
        {
            // Selecting the sole selected item again raises only SingleItemReselected and none of
            // the change events.
            if (_selectedItems.Count == 1 && EqualityComparer<T>.Default.Equals(_selectedItems[0], item))
            {
                EventHandler handler = SingleItemReselected;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
                return;
            }
            SetSelectedItems(new T[] { item });
        }

        /// <summary>
        /// Raises SelectionChangeEnded although the selection did not change.
        /// </summary>
        public void TriggerSelectionChangeEnded()
        {
            RaiseChangeEnded();
        }

        public void SetSelectedItems(IEnumerable<T> items)
        {
            BeginChange();
            try
            {
                // The clear and the adds share one scope: going from {A, B} to {B, C} raises
                // SelectionChanged for each notification but SelectionChangeEnded once; duplicates
                // in the input are dropped by AddItem.
                _selectedItems.Clear();
                foreach (T item in items)
                {
                    AddItem(item);
                }
            }
            finally
            {
                EndChange();
            }
        }

        private void BeginChange()
        {
            _changeDepth++;
        }

        private void EndChange()
        {
            _changeDepth--;
            // Only the outermost scope raises the event, and only when a notification came in.
            if (_changeDepth == 0 && _changed)
            {
                // Cleared first, so changes a handler makes are not counted into this change.
                _changed = false;
                RaiseChangeEnded();
            }
        }

        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_silent)
            {
                return;
            }
            OnPropertyChanged("SelectedItems");
            EventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
            if (_changeDepth > 0)
            {
                _changed = true;
            }
            else
            {
                RaiseChangeEnded();
            }
        }

        private void RaiseChangeEnded()
        {
            EventHandler handler = SelectionChangeEnded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
