/*
 * Names one track and a start and end time, fixed at construction and read-only. The constructor
 * does not compare startTime with endTime.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterMaskClipInsert : EditActionParameterBase
    {
        uint _trackIndex;
        double _startTime;
        double _endTime;

        public EditActionParameterMaskClipInsert(uint trackIndex, double startTime, double endTime)
        {
            _trackIndex = trackIndex;
            _startTime = startTime;
            _endTime = endTime;

        }

        public uint TrackIndex { get { return _trackIndex; } }
        public double StartTime { get { return _startTime; } }
        public double EndTime { get { return _endTime; } }
    }
}
