using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Asks to set a trim point at a position of a track.
    /// </summary>
    public class SetTrimPointEventArgs : System.EventArgs
    {
        public MTime Position { get; set; }

        public uint TrackIndex { get; set; }

        /// <summary>
        /// When true the trim points already set are kept.
        /// </summary>
        public bool KeepExistingTrimPoints { get; set; }
    }
}
