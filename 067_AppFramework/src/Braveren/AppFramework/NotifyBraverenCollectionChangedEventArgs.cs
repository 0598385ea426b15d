using System;
using System.Collections;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Tells how a collection changed and which items came or went.
    /// </summary>
    public class NotifyBraverenCollectionChangedEventArgs : EventArgs
    {
        private readonly NotifyBraverenCollectionChangedAction _action;
        private readonly IList _newItems;
        private readonly IList _oldItems;

        /// <summary>
        /// A change of one item, or of several when changedItems is a list.
        /// </summary>
        public NotifyBraverenCollectionChangedEventArgs(NotifyBraverenCollectionChangedAction action, object changedItems)
        {
            _action = action;
            IList items = changedItems as IList ?? new object[] { changedItems };
            if (action == NotifyBraverenCollectionChangedAction.Remove)
            {
                _oldItems = items;
            }
            else
            {
                _newItems = items;
            }
        }

        public NotifyBraverenCollectionChangedAction Action
        {
            get { return _action; }
        }

        public IList NewItems
        {
            get { return _newItems; }
        }

        public IList OldItems
        {
            get { return _oldItems; }
        }
    }
}
