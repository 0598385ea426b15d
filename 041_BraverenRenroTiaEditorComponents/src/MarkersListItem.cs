using System.Collections.Generic;
using System.ComponentModel;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// One marker of a MarkerList: title, start, duration, comment and colour index as the
    /// object's snapshot holds them, and its place in the list (ItemIndex, the snapshot's marker
    /// index). A copy made with a null parent holds the values only.
    /// </summary>
    public class MarkersListItem : IMarkersListItem
    {
        public MarkerList parent;

        private string _title;
        private MTime _startTime;
        private MTime _duration;
        private string _comment;
        private int _markerColor;
        private int _itemIndex;
        private bool _isSelected;
        private bool _isEditing;

        public MarkersListItem(MarkerList parent, string title, MTime startTime, MTime duration, string comment, int markerColor, int numberEndLinks, int numberBeginLinks, IList<MarkersListItem> associatedMarkers)
        {
            this.parent = parent;
            _title = title;
            _startTime = startTime;
            _duration = duration;
            _comment = comment;
            _markerColor = markerColor;
            NumberEndLinks = numberEndLinks;
            NumberBeginLinks = numberBeginLinks;
            AssociatedMarkers = associatedMarkers;
        }

        public int ItemIndex
        {
            get { return _itemIndex; }
            internal set { _itemIndex = value; OnPropertyChanged("ItemIndex"); }
        }

        public string Title { get { return _title; } }

        public MTime StartTime { get { return _startTime; } }

        public MTime Duration { get { return _duration; } }

        public string Comment { get { return _comment; } }

        public int MarkerColor { get { return _markerColor; } }

        public int NumberEndLinks { get; private set; }

        public int NumberBeginLinks { get; private set; }

        /// <summary>
        /// The markers linked to this one (the anchors of a chapter marker); may be null.
        /// </summary>
        public IList<MarkersListItem> AssociatedMarkers { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { if (_isSelected != value) { _isSelected = value; OnPropertyChanged("IsSelected"); } }
        }

        /// <summary>
        /// Set while the marker's title and comment are edited in place.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set { if (_isEditing != value) { _isEditing = value; OnPropertyChanged("IsEditing"); } }
        }

        /// <summary>
        /// Makes this the selected marker of its list, which seeks the player to its start.
        /// </summary>
        public void Select()
        {
            if (parent != null)
                parent.Select(this);
        }

        public void DoEdit()
        {
            Select();
            IsEditing = true;
        }

        /// <summary>
        /// Selects this marker together with the markers linked to it.
        /// </summary>
        public void SelectAssociatedAnchors()
        {
            Select();
            if (AssociatedMarkers != null)
            {
                foreach (MarkersListItem item in AssociatedMarkers)
                    item.IsSelected = true;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
