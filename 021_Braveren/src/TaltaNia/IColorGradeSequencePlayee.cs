namespace Braveren.TaltaNia
{
    /// <summary>
    /// Implemented by players that can refresh per-sequence colour corrections from a clip list.
    /// </summary>
    public interface IColorGradeSequencePlayee
    {
        /// <summary>
        /// Designate the sequence object on the supplied player whose color corrections should updated based on the supplied list of clip objects.
        /// </summary>
        /// <param name="trackID">The ID of an OperatorProperty containing the sequence which to update</param>
        /// <param name="clipID">The ID of an OperatorPropertyCollection containing the list of clips on the timeline by which to update the sequence corrections.</param>
        void SyncCorrections(ID trackID, ID clipID);
    }
}
