namespace Braveren.TaltaNia
{
    /// <summary>
    /// Provides access to Description. Pass detail level of description info , source categaries, and a flag indicating whether or not the description is for original or the latest version of the item.
    /// </summary>
    public interface IDescription : IObjectSnapshot
    {
        /// <summary>
        /// isOriginal selects the original rather than the latest version of the item.
        /// </summary>
        string GetInfo(uint displayInfoDetailLevel, SourceCategories category, bool isOriginal);
    }
}
