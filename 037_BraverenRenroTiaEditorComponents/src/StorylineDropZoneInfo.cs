/*
 * Describes a drop zone on a storyline by a clip index and two flags, and Equals compares all
 * three fields. Invalid builds a new instance on each read, with the index set to uint.MaxValue
 * and both flags false. Compare against it with Equals, not by reference.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  internal class StorylineDropZoneInfo : IEquatable<StorylineDropZoneInfo>
  {
    public uint StorylineClipIndex;
    public bool IsOverClip;
    public bool IsTryToReplace;

    public bool Equals(StorylineDropZoneInfo other)
    {
      return this.StorylineClipIndex == other.StorylineClipIndex &&
             this.IsOverClip == other.IsOverClip &&
             this.IsTryToReplace == other.IsTryToReplace;
    }

    public static StorylineDropZoneInfo Invalid
    {
      get
      {
        var dropZoneInfo = new StorylineDropZoneInfo();
        dropZoneInfo.StorylineClipIndex = uint.MaxValue;
        return dropZoneInfo;
      }
    }
  }
}
