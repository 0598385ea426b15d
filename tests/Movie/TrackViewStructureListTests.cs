using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Xunit;

namespace Tests.Movie
{
    // A track view structure is the list of its child tracks: each track added to it gets the
    // track that holds it as its parent, so the child's index and changes go to that track.
    public class TrackViewStructureListTests
    {
        [Fact]
        public void TrackAddedToANestedTrackHasThatTrackAsParent()
        {
            TrackViewStructure root = new TrackViewStructure(true);
            TrackViewStructure track = new TrackViewStructure(false);
            TrackViewStructure child = new TrackViewStructure(false);
            root.Add(track);
            track.Add(new TrackViewStructure(false));
            track.Add(child);
            root.IsActive = true;
            track.IsActive = true;
            child.IsActive = true;
            List<string> changes = new List<string>();
            track.ChangeEvent += (sender, name) => changes.Add(name);

            child.MaskCreateStartTime = 1.0;

            Assert.Same(track, child.ParentTrack);
            Assert.Equal(1u, child.TrackIndex);
            Assert.Equal(new[] { "MaskCreateStartTime" }, changes);
        }
    }
}
