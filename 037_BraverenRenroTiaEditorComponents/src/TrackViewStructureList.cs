using System.Collections.ObjectModel;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Tracks added here get this list's ParentTrack as their parent, so changes they raise reach
    /// the owning track.
    /// </summary>
    public class TrackViewStructureList : ObservableCollection<ITrackViewStructure>
    {
        public ITrackViewStructure ParentTrack { get; set; }

        protected override void InsertItem(int index, ITrackViewStructure item)
        {
            item.ParentTrack = this.ParentTrack;
            base.InsertItem(index, item);
        }
    }
}
