namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Saved state of one library view tab.
    /// </summary>
    public interface IViewFilterPresetInfo
    {
        string Name { get; }

        IAssetFilter Filter { get; }

        string Label { get; }

        /// <summary>
        /// Identifier of the selected item, restored along with the scroll position.
        /// </summary>
        uint ActiveItem { get; }

        bool IsTabPinned { get; set; }

        /// <summary>
        /// Restored so a reopened tab shows the same part of the list.
        /// </summary>
        double ScrollPosition { get; }

        /// <summary>
        /// Gets the icon geometry resource key.
        /// </summary>
        /// <value> The icon geometry resource key. </value>
        string IconGeometryResourceKey { get; }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value> The category. </value>
        string Category { get; }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value> The name of the group. </value>
        string GroupName { get; }
    }
}
