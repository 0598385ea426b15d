using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Asks to trim the set trim points of a track by a time.
    /// </summary>
    public class DoTrimEventArgs : System.EventArgs
    {
        public EditActionType ActionType { get; set; }

        public MTime TrimmedTime { get; set; }

        public MTime FocusPosition { get; set; }

        public uint TrackIndex { get; set; }
    }
}
