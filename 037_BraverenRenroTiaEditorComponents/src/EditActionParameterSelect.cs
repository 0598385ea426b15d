/*
 * Describes a selection over a track range and a time range, with a selection type and whether the
 * left mouse button made it. These six values are fixed at construction; only UserData can be set
 * afterwards. The constructor stores start and end exactly as given and never reorders them, so a
 * range with its start after its end stays that way.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterSelect : EditActionParameterBase
    {
        uint _startTrack;
        uint _endTrack;
        double _startTime;
        double _endTime;
        SelectionType _selectionType;
        bool _isMouseLeft;

        public EditActionParameterSelect(uint startTrack, uint endTrack, double startTime, double endTime, SelectionType selectionType, bool isMouseLeft)
        {
            _endTime = endTime;
            _startTime = startTime;
            _endTrack = endTrack;
            _startTrack = startTrack;
            _selectionType = selectionType;
            _isMouseLeft = isMouseLeft;
        }

        public double StartTime { get { return _startTime; } }
        public double EndTime { get { return _endTime; } }
        public uint StartTrack { get { return _startTrack; } }
        public uint EndTrack { get { return _endTrack; } }
        public SelectionType SelectionType { get { return _selectionType; } }
        public bool IsMouseLeft { get { return _isMouseLeft; } }

        /// <summary>
        /// Handed on to the select command (a CommandNofifyParameter for a click on a clip).
        /// </summary>
        public object UserData { get; set; }
    }

}
