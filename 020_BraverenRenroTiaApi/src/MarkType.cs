namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the type of a mark to highlight library filter results.
    /// </summary>
    public enum MarkType
    {
        /// <summary>
        /// Hard mark, one per media item.
        /// </summary>
        Hard,

        /// <summary>
        /// Soft mark, multiple per media item.
        /// </summary>
        Soft,

        /// <summary>
        /// Very soft mark, multiple, also for partly visible elements.
        /// </summary>
        VerySoft
    }
}
