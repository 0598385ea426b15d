namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Interface defining what can be done to shrink an pop it up a VisualItemsPanel in Library
    /// </summary>
    public interface ILowerLibraryView
    {
        /// <summary>
        /// Number of visible rows in the lower library panel.
        /// </summary>
        int VisibleRows { get; set; }
    }
}
