/*
 * Carries a level value with a target track index, passing the index to
 * EditActionParameterTrackIndex and exposing the level unchanged.
 */
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents {
    public class  EditActionParameterTrackLevel : EditActionParameterTrackIndex
    {
        private double _level;

        public EditActionParameterTrackLevel(uint toTrackIndex, double level) : base(toTrackIndex)
        {
            _level = level;
        }

        public double Level {
            get { return _level; }
        }
    }
}
