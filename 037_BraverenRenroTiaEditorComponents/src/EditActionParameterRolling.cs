/*
 * Carries a track index, a clip index, an integer rolling type and a time shift. All four are
 * auto-properties that the constructor sets and that stay writable afterwards.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterRolling : EditActionParameterBase
    {
        public EditActionParameterRolling(uint trackIndex, uint clipIndex, int rollingType, double tShift)
        {
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;

            RollingType = rollingType;
            Shift = tShift;
        }

        public uint TrackIndex { get; set; }

        public uint ClipIndex { get; set; }

        public int RollingType { get; set; }

        public double Shift { get; set; }
    }
}
