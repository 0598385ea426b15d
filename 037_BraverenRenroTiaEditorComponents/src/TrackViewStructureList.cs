using System.Collections.ObjectModel;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Tracks added here get the track that owns this list as their parent (the list itself when
    /// it is a track, else its ParentTrack), so changes they raise reach the owning track.
    /// </summary>
    public class TrackViewStructureList : ObservableCollection<ITrackViewStructure>
    {
        public ITrackViewStructure ParentTrack { get; set; }

        protected override void InsertItem(int index, ITrackViewStructure item)
        {
            item.ParentTrack = this as ITrackViewStructure ?? this.ParentTrack;
            base.InsertItem(index, item);
        }
    }
}
