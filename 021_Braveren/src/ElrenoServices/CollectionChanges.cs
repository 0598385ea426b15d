namespace Braveren.TaltaNia
{
    /// <summary>
    /// Describes changes to a track's element list and which element IDs should be substituted.
    /// </summary>
    public class TrackChangeInfo
    {
        /// <summary>
        /// Contains the changes related to the Track's element list.
        /// </summary>
        public ListElementChangeInfo[] Changes;

        /// <summary>
        /// Contains the Operator and effect IDs that should be substituted.
        /// </summary>
        public UInt32Vector[] ElementIdSubstitutions;
    }

    /// <summary>
    /// This has the same layout as TrackChangeInfo, but applies to a sequence.
    /// </summary>
    public class SequenceChangeInfo
    {
        /// <summary>
        /// Contains the changes related to the Sequence's element list.
        /// </summary>
        public ListElementChangeInfo[] Changes;

        /// <summary>
        /// Contains the Operator and effect IDs that should be substituted.
        /// </summary>
        public UInt32Vector[] ElementIdSubstitutions;
    }
}
