/*
 * Event arguments for a change request on a keyframed parameters list, plus the observable state
 * of that list. The arguments bundle the request type, the affected items, a time offset for moves
 * and a commit flag, all read-only, with a Handled flag that receivers can set. The properties
 * class tracks which keyframe list is selected and raises a change only when the selection
 * differs.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using PinnacleServices = Braveren.TaltaNia;
using CollectionChangedHandler = System.Collections.Specialized.NotifyCollectionChangedEventHandler;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Argument-class for extended Control EnhanceEditorView_Keyframe.
    /// Values for some functions are assigned and passed on. Needed for MoveKeyframe.
    /// </summary>
    public class KeyframedParametersListChangeRequestArgs : EventArgs
    {
        KeyframedParametersListChangeRequestType _type;
        Collection<KeyframeListItem> _items;
        Braveren.TaltaNia.MTime _moveOfs;
        bool _commit;

        /// <summary>
        /// Extended Constructor for extended Control EnhanceEditorView_Keyframe.
        /// Values for ChangeType, changed KeyFrames an offset value and commit flag are assigned and passed on. 
        /// Needed for MoveKeyframe.
        /// </summary>
        public KeyframedParametersListChangeRequestArgs(KeyframedParametersListChangeRequestType type, Collection<KeyframeListItem> items, Braveren.TaltaNia.MTime moveOfs, bool commit)
        {
            this._type = type;
            this._items = items;
            this._moveOfs = moveOfs;
            this._commit = commit;
            // Starts false for each request; a receiver may set it after acting on the request.
            this.Handled = false;
        }
        public KeyframedParametersListChangeRequestType Type
        {
            get
            {
                return _type;
            }
        }
        public Collection<KeyframeListItem> Items
        {
            get
            {
                return _items;
            }
        }
        public Braveren.TaltaNia.MTime MoveOffset
        {
            get
            { return _moveOfs; }
        }
        public bool Commit
        {
            get
            { return _commit; }
        }

        public bool Handled { get; set; }
    }

    public class KeyframedParametersListProperties : INotifyPropertyChanged
    {
        private KeyframeList _SelectedKeyframeList;


        public KeyframeList SelectedKeyframeList
        {
            get { return _SelectedKeyframeList; }
            set
            {
                // Reference comparison; assigning the same list raises nothing, so reselecting an
                // already selected list stays quiet.
                if (_SelectedKeyframeList != value)
                {
                    _SelectedKeyframeList = value;
                    OnPropertyChanged("SelectedKeyframeList");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {

            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
