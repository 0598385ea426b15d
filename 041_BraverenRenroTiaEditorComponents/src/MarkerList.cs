using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The markers of a clip or a sequence as the marker track shows them. The list is filled
    /// from the object's snapshot (MarkersCommandsHandler.UpdateList); edits made on the track
    /// (move, resize, delete) are not done here but handed to the owning model through the
    /// ModifyMarker and DeleteMarker events, which run the commands; the snapshot then refills
    /// the list. Seeking to a marker sets SeekToTime and runs SeekCommand.
    /// </summary>
    public class MarkerList : ObservableCollection<MarkersListItem>, IMarkerList
    {
        public delegate void ModifyMarkerDelegate<T1, T2, T3, T4, T5, T6, T7>(T1 index, T2 title, T3 position, T4 duration, T5 comment, T6 color, T7 commit);

        /// <summary>
        /// A marker is to be changed: index, title, position, duration, comment, colour, and
        /// whether the change is committed (false while it is dragged).
        /// </summary>
        public event ModifyMarkerDelegate<int, string, MTime, MTime, string, int, bool> ModifyMarker;

        /// <summary>
        /// The marker of this index is to be deleted.
        /// </summary>
        public event Action<int> DeleteMarker;

        /// <summary>
        /// The list was refilled from the snapshot.
        /// </summary>
        public event Action MarkersUpdated;

        public new event PropertyChangedEventHandler PropertyChanged;

        private readonly MarkerListProperties _properties = new MarkerListProperties();
        private MTime _seekToTime = MTime.Zero;
        private MTime _playerPos = MTime.Zero;
        private int _modifiedIndex = -1;

        /// <summary>
        /// The panel the marker thumbs are laid out on (it turns mouse positions into times).
        /// </summary>
        public TimelinePanel parent_panel;

        public MarkerListProperties Properties
        {
            get { return _properties; }
        }

        public MarkerTypes MarkerType { get; set; }

        public double FrameRate { get; set; }

        public MTime MarkIn { get; set; }

        public MTime MarkOut { get; set; }

        /// <summary>
        /// The number the next marker made on the track gets in its default title.
        /// </summary>
        public int NextInsertMarkerIdx { get; set; }

        /// <summary>
        /// Set by a thumb before it selects its marker: true when the marker's place is final,
        /// false while it is dragged.
        /// </summary>
        public bool CommitPos { get; set; }

        /// <summary>
        /// Run with the time to seek to (seconds, as a string) when a marker is selected or the
        /// next or previous one is sought.
        /// </summary>
        public ICommand SeekCommand { get; set; }

        public MTime SeekToTime
        {
            get { return _seekToTime; }
            set
            {
                _seekToTime = value;
                RaisePropertyChanged("SeekToTime");
            }
        }

        /// <summary>
        /// The playhead's time, in the list's time; tells whether a marker lies under it.
        /// </summary>
        public MTime PlayerPos
        {
            get { return _playerPos; }
            set
            {
                _playerPos = value;
                _properties.IsMarkerUnderPlayhead = IndexUnderPlayhead() >= 0;
            }
        }

        /// <summary>
        /// Takes the markers read from the snapshot, in the snapshot's order.
        /// </summary>
        public void UpdateMarkers(List<MarkersListItem> markers)
        {
            Clear();
            foreach (MarkersListItem item in markers)
            {
                item.parent = this;
                item.ItemIndex = Count;
                Add(item);
            }
            _properties.IsMarkerUnderPlayhead = IndexUnderPlayhead() >= 0;
            if (MarkersUpdated != null)
                MarkersUpdated();
        }

        /// <summary>
        /// Whether the marker of this index may move to time: not before the start and not onto
        /// another marker's start.
        /// </summary>
        public bool CanModifyMarker(int index, MTime time, MTime duration)
        {
            if (index < 0 || index >= Count || time < MTime.Zero)
                return false;
            for (int i = 0; i < Count; i++)
            {
                if (i != index && this[i].StartTime == time)
                    return false;
            }
            return true;
        }

        public void SetModifyMarker(int index, string title, MTime position, MTime duration, string comment, int color, bool commit)
        {
            _modifiedIndex = commit ? -1 : index;
            if (ModifyMarker != null)
                ModifyMarker(index, title, position, duration, comment, color, commit);
        }

        /// <summary>
        /// Puts the marker that is being dragged back to startTime, uncommitted.
        /// </summary>
        public void CancelModifyMarker(MTime startTime)
        {
            int index = _modifiedIndex;
            _modifiedIndex = -1;
            if (index < 0 || index >= Count)
                return;
            MarkersListItem item = this[index];
            if (ModifyMarker != null)
                ModifyMarker(index, item.Title, startTime, item.Duration, item.Comment, item.MarkerColor, false);
        }

        public void DeleteMarkerUnderPlayhead()
        {
            int index = IndexUnderPlayhead();
            if (index >= 0 && DeleteMarker != null)
                DeleteMarker(index);
        }

        public void GoToNext()
        {
            MarkersListItem next = null;
            foreach (MarkersListItem item in this)
            {
                if (item.StartTime > _playerPos + HalfFrame && (next == null || item.StartTime < next.StartTime))
                    next = item;
            }
            if (next != null)
                Seek(next.StartTime);
        }

        public void GoToPrevious()
        {
            MarkersListItem previous = null;
            foreach (MarkersListItem item in this)
            {
                if (item.StartTime < _playerPos - HalfFrame && (previous == null || item.StartTime > previous.StartTime))
                    previous = item;
            }
            if (previous != null)
                Seek(previous.StartTime);
        }

        /// <summary>
        /// Makes item the one selected marker and seeks to its start.
        /// </summary>
        internal void Select(MarkersListItem item)
        {
            foreach (MarkersListItem other in this)
                other.IsSelected = other == item;
            Seek(item.StartTime);
        }

        private void Seek(MTime time)
        {
            SeekToTime = time;
            if (SeekCommand != null)
            {
                string parameter = time.Seconds.ToString(CultureInfo.CurrentCulture);
                if (SeekCommand.CanExecute(parameter))
                    SeekCommand.Execute(parameter);
            }
        }

        private MTime HalfFrame
        {
            get { return new MTime(FrameRate > 0 ? 0.5 / FrameRate : MTime.Resolution / 2.0); }
        }

        // The marker the playhead is on: at its start (within half a frame) or inside its length.
        private int IndexUnderPlayhead()
        {
            MTime half = HalfFrame;
            for (int i = 0; i < Count; i++)
            {
                MarkersListItem item = this[i];
                if ((_playerPos >= item.StartTime - half && _playerPos <= item.StartTime + half) ||
                    (item.Duration > MTime.Zero && _playerPos >= item.StartTime && _playerPos <= item.StartTime + item.Duration))
                    return i;
            }
            return -1;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
