/*
 * Extends the time parameter with a duration and optional track and clip indices, while Time
 * itself lives in the base class. When the caller omits the indices, both are uint.MaxValue, so an
 * omitted index differs from an explicit index 0.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterTimeFreezeTime : EditActionParameterTime
    {
        double _duration;
        uint _trackIndex;
        uint _clipIndex;

        public EditActionParameterTimeFreezeTime(double time, double duration, uint uTrackIndex = uint.MaxValue, uint uClipIndex = uint.MaxValue)
            : base(time)
        {
            _duration = duration;
            _trackIndex = uTrackIndex;
            _clipIndex = uClipIndex;
        }

        public double Duration
        {
            get
            {
                return _duration;
            }
        }

        public uint TrackIndex
        {
            get
            {
                return _trackIndex;
            }
        }

        public uint ClipIndex
        {
            get
            {
                return _clipIndex;
            }
        }
    }
}
