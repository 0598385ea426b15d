/*
 * Describes moving a track from one index to another, with a copy flag. Unlike the uint track
 * indices in the other parameter types, these indices are signed ints, and all three values are
 * fixed at construction.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterTrackMove : EditActionParameterBase
    {
        int _fromTrackIndex;
        int _toTrackIndex;
        bool _copy;

        public EditActionParameterTrackMove(int fromTrackIndex, int toTrackIndex, bool copy)
        {
            _fromTrackIndex = fromTrackIndex;
            _toTrackIndex = toTrackIndex;
            _copy = copy;
        }

        public int FromTrackIndex { get { return _fromTrackIndex; } }
        public int ToTrackIndex { get { return _toTrackIndex; } }
        public bool Copy { get { return _copy; } }


    }

}
