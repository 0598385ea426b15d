/*
 * A keyframe list entry for data binding, built either from a keyframe or from a keyframe plus a
 * parameter anchor point. Time reads from whichever source the entry was built from, and selection
 * is reported to the owning list's properties. The delete and copy commands and delete visibility
 * come from the owning list.
 */
using Braveren.RenroTia.Api;
using System;
using System.ComponentModel;
using System.Windows.Input;
using PinnacleServices = Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents.Util;

#pragma warning disable 0067,0108,0109,0219,0168,0414

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Model-Klasse für einen Keyframe
    /// </summary>
    public class KeyframeListItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Owning list, set when the item is inserted into a KeyframeList.
        /// </summary>
        public KeyframeList Parent;
        #region Members
        private Braveren.TaltaNia.Keyframe _Keyframe;
        private Braveren.TaltaNia.Keyframe _AnchorKeyframe;
        private Braveren.TaltaNia.ParameterPoint _Anchor;
        private Boolean _IsSelected;
        private string _ToolTip;
        /// <summary>
        /// True for items built from a keyframe; it decides the source of Time and is exposed as
        /// IsKey.
        /// </summary>
        private bool _CreatedFromKey;

        public bool IsDragging;
        #endregion

        
        #region ctor
        public KeyframeListItem(Braveren.TaltaNia.Keyframe keyframe)
        {
            this._Keyframe = keyframe;
            this._CreatedFromKey = true;

        }

        public KeyframeListItem(Braveren.TaltaNia.Keyframe keyframe, string tooltip) 
            : this(keyframe)
        {
            this._ToolTip = tooltip;
        }

        /// <summary>
        /// Null for items built with an anchor, since that constructor stores the keyframe in a
        /// different field.
        /// </summary>
        public Braveren.TaltaNia.Keyframe Key
        {
            get { return _Keyframe; }
        }

        /// <summary>
        /// This constructor leaves Key null, so such items cannot go through
        /// KeyframeList.InsertAtPos or its time matching, which read Key.
        /// </summary>
        public KeyframeListItem(Braveren.TaltaNia.Keyframe keyframe, Braveren.TaltaNia.ParameterPoint Anchor)
        {
            this._AnchorKeyframe = keyframe;
            this._Anchor = Anchor;
            this._CreatedFromKey = false;
        }
        #endregion

        #region Properties
        public Braveren.TaltaNia.MTime Time
        {
            get
            {
                if (_CreatedFromKey)
                    return _Keyframe.key.Time;
                else
                    return _Anchor.Time;
            }
        }

        public Boolean IsSelected
        {
            get { return _IsSelected; }
            set
            {
                // The change is raised on every assignment, even with an unchanged value, before
                // the owning list is updated.
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
                if (Parent != null)
                {
                    if (IsSelected)
                    {
                        Parent.Properties.SelectedKeyframe = this;
                    }
                    else
                    {
                        // Deselecting clears the list's selection only when this item is the one
                        // recorded, so deselecting an older item does not wipe a newer selection.
                        if (Parent.Properties.SelectedKeyframe == this)
                        {
                            Parent.Properties.SelectedKeyframe = null;
                        }
                    }
                }
            }
        }

        public string ToolTip
        {
            get { return _ToolTip; }
            set
            {
                _ToolTip = value;
                OnPropertyChanged("ToolTip");
            }
        }
        public bool IsKey
        {
            get { return _CreatedFromKey; }
        }

        #endregion

        #region Interface INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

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

        public Visibility IsDeleteVisible
        {
            get
            {
                if (Parent != null) return Parent.IsDeleteVisible;
                return Visibility.Visible;
            }
        }

    }

}
