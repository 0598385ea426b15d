/*
 * Records how a storyline changed: a track-changed flag, plus lists of added indexes, removed
 * indexes and index pairs. All lists start empty and the flag starts false.
 */
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  internal class StorylineChangeInfo
  {
    public bool IsTrackChanged { get; set; }
    public IList<uint> AddedIndexes { get; private set; }
    public IList<uint> RemovedIndexes { get; private set; }
    public IList<KeyValuePair<uint, uint>> IndexChanges { get; private set; }

    public StorylineChangeInfo()
    {
      this.IsTrackChanged = false;
      this.AddedIndexes = new List<uint>();
      this.RemovedIndexes = new List<uint>();
      this.IndexChanges = new List<KeyValuePair<uint, uint>>();
    }
  }
}
