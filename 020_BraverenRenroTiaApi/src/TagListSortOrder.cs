namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the order of listed tags.
    /// </summary>
    public enum TagListSortOrder
    {
        /// <summary>
        /// Sorts tags alphabetical.
        /// </summary>
        Abc,

        /// <summary>
        /// Sorts tags according to the last time they were applied.
        /// </summary>
        Elastic
    }
}
