/*
 * A node in a tree of tracks that is itself an observable list of child tracks. Setters for
 * IsActive, PropertyBag and the two mask times call OnChange only when the value actually changes.
 * OnChange does nothing while the track is inactive. Otherwise it notifies ChangeEvent
 * subscribers, forwards the change with the original sender to the parent track, then raises
 * PropertyChanged. Property bag edits raise only PropertyChanged and do not reach ChangeEvent or
 * the parents.
 */
using System;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TrackViewStructure : TrackViewStructureList, global::Braveren.RenroTia.Api.ITrackViewStructure
    {
        public TrackViewStructure(bool isNode)
        {
            this._isNode = isNode;
            // A root track is its own parent; OnChange checks for it to avoid forwarding to
            // itself.
            this.ParentTrack = this;
        }
        #region event

        public event Braveren.RenroTia.Api.TrackViewStructureChangeEventHandler ChangeEvent;

        /// <summary>
        /// Shortcut that raises a change with this track as the sender.
        /// </summary>
        protected void OnChange(string propertyName)
        {
            OnChange(this, propertyName);
        }
        /// <summary>
        /// The sender stays the originating track all the way up, so an ancestor's subscribers see
        /// which descendant changed. An inactive track also stops notifications coming up from its
        /// children.
        /// </summary>
        public virtual void OnChange(global::Braveren.RenroTia.Api.ITrackViewStructure sender, string propertyName)
        {
            if (!this.IsActive)
                return;

            if (ChangeEvent != null)
            {
                this.ChangeEvent(sender, propertyName);
            }

            if ((this.ParentTrack != null) && (this.ParentTrack != this))
            {
                this.ParentTrack.OnChange(sender, propertyName);
            }
            OnPropertyChanged(propertyName);
        }
        #endregion

        #region ITrackViewStructure 成员

        /// <summary>
        /// The track's position in its parent's list.
        /// </summary>
        public virtual uint TrackIndex
        {
            get { return (uint)this.ParentTrack.IndexOf(this); }
        }
        private bool _isActive;
        public bool IsActive
        {
            get
            {
                return this._isActive;
            }
            set
            {
                if (value != this._isActive)
                {
                    this._isActive = value;
                    OnChange("IsActive");
                }
            }
        }

        private bool _isNode;

        public bool IsNode
        {
            get { return this._isNode; }
        }

        /// <summary>
        /// Created on first access with the name "MetaData"; its change callback only raises
        /// PropertyChanged.
        /// </summary>
        private Braveren.AppFramework.ValuePropertyBag _propertyBag;

        public Braveren.AppFramework.ValuePropertyBag PropertyBag
        {
            get
            {
                if (_propertyBag == null)
                {
                    _propertyBag = new global::Braveren.AppFramework.ValuePropertyBag("MetaData", this.OnBagChanged);
                }
                return _propertyBag;
            }
            // An equal bag is ignored; otherwise the incoming values are merged into the existing
            // bag, which is created first if needed, rather than replacing it.
            set
            {
                if ((_propertyBag != null) && (_propertyBag.Equals(value)))
                    return;

                this.PropertyBag.Merge(value, true);
                OnChange("PropertyBag");
            }
        }
        protected void OnPropertyChanged(string name)
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(name));
        }
        private void OnBagChanged(Braveren.AppFramework.ValuePropertyBase sender, string propertyName)
        {
            this.OnPropertyChanged("PropertyBag");
        }
        #endregion

        /// <summary>
        /// Starts at -1.0; the setter notifies only on an actual change, as does MaskCreateEndTime.
        /// </summary>
        MTime m_MaskCreateStartTime = (MTime)(-1.0);
        public MTime MaskCreateStartTime
        {
            get
            {
                return m_MaskCreateStartTime;
            }
            set
            {
                if (m_MaskCreateStartTime != value)
                {
                    m_MaskCreateStartTime = value;
                    OnChange("MaskCreateStartTime");
                }
            }
        }
        MTime m_MaskCreateEndTime = (MTime)(-1.0);
        public MTime MaskCreateEndTime
        {
            get
            {
                return m_MaskCreateEndTime;
            }
            set
            {
                if (m_MaskCreateEndTime != value)
                {
                    m_MaskCreateEndTime = value;
                    OnChange("MaskCreateEndTime");
                }
            }

        }
    }
}
