/*
 * An observable, time-ordered list of keyframe items for one parameter, owned by a parent
 * parameters list. Items added through InsertAtPos keep ascending time order and skip times
 * already taken within a small tolerance, and every insertion sets the item's back-reference.
 * Selecting a list deselects its siblings in the parent and records itself as the parent's
 * selected list. The key commands and delete visibility are forwarded from the parent.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using PinnacleServices = Braveren.TaltaNia;

#pragma warning disable 0067,0108,0109,0219,0168,0414

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Keyframe List
    /// </summary>
    public class KeyframeList : ObservableCollection<KeyframeListItem>
    {
         #region Members
        public int ParameterID;
        public KeyframedParametersList Parent;

        private KeyframeListProperties _Properties = new KeyframeListProperties();
        /// <summary>
        /// Width of the time window in which an existing key counts as already present; see
        /// IsKeyAtPos.
        /// </summary>
        private double _keytolerance = 0.001;
         #endregion
  
        #region Ctor
        public KeyframeList()
        {
            this.Properties.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Properties_PropertyChanged);
        }
        #endregion 


        #region Events
        private void Properties_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change to selected reacts. The setter raises IsSelected only on real changes,
            // and clearing the siblings raises their own events, which stop here because those
            // lists are no longer selected.
            if (e.PropertyName == "IsSelected" && Properties.IsSelected && Parent != null)
            {
                foreach (KeyframeList kfl in Parent)
                {
                    if (kfl != this && kfl.Properties.IsSelected)
                        kfl.Properties.IsSelected = false;
                }
                Parent.Properties.SelectedKeyframeList = this;
            }
            
        }
        #endregion

        /// <summary>
        /// Walks forward until it meets a key at the new time, in which case nothing is inserted,
        /// or the first later key, before which the item goes; with no later key the item is
        /// appended. The item must have been built from a keyframe, since its Key is read.
        /// </summary>
        public void InsertAtPos(KeyframeListItem item)
        {
            int idx = 0;
            for(idx =0;idx<Count;++idx )
            {
                if(IsKeyAtPos(this[idx], item.Key.key.Time))
                    return;
                else
                    if (this[idx].Key.key.Time > item.Key.key.Time)
                        break;
            }
            InsertItem(idx, item);

        }

        public bool IsKeyAtPos(KeyframeListItem kfli, Braveren.TaltaNia.MTime pos)
        {
            // The window is one-sided: an existing key counts when it lies at pos or less than
            // 0.001 after it. Example: an existing 2.0005 against a new 2.0 matches, but an
            // existing 1.9995 does not.
            Braveren.TaltaNia.MTime diff = kfli.Key.key.Time - pos;
            return (diff >= (Braveren.TaltaNia.MTime)0.0  &&  diff < (Braveren.TaltaNia.MTime)_keytolerance);

        }
        /// <summary>
        /// Returns the first item whose time matches pos within the same one-sided tolerance, or
        /// null.
        /// </summary>
        public KeyframeListItem KeyAtPos(Braveren.TaltaNia.MTime pos)
            {
            for (int idx = 0; idx < Count; ++idx)
            {
                if (IsKeyAtPos(this[idx], pos))
                    return this[idx];
            }
            return null;
        }
        protected override void InsertItem(int index, KeyframeListItem item)
        {
            base.InsertItem(index, item);
            // Runs for Add, Insert and InsertAtPos alike, so each inserted item gets this list as
            // Parent. It is set after the base call, so collection-changed handlers see the item
            // before its back-reference exists.
            item.Parent = this;
        }


        #region Properties

        public KeyframeListProperties Properties
        {
            get { return _Properties; }
        } 
        /// <summary>
        /// Command getters forward to the parent list and return null when the list has no parent.
        /// </summary>
        public ICommand CreateKeyCommand
        {
            get
            {
                if (Parent != null) return Parent.CreateKeyCommand;
                return null; ;
            }
        }

        /// <summary>
        /// Definition Keyframe Löschen
        /// </summary>
        public ICommand DeleteKeyCommand
        {
            get
            {
                if (Parent != null) return Parent.DeleteKeyCommand;
                return null;
            }
        }

        public ICommand CopyKeyCommand
        {
            get
            {
                if (Parent != null) return Parent.CopyKeyCommand;
                return null;
            }
        }

        public ICommand PasteKeyCommand
        {
            get
            {
                if (Parent != null) return Parent.PasteKeyCommand;
                return null;
            }
        }
        public Visibility IsDeleteVisible
        {
            get
            {
                if (Parent != null) return Parent.IsDeleteVisible;
                // Without a parent the delete control defaults to visible.
                return Visibility.Visible;
            }
        }

        #endregion


    }
}
