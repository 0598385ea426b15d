namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// This enum overlap with PanZoomStates, used for M_IsPanZoomMenuVisible
    /// to control TopControl`s visibility.
    /// </summary>
    public enum MediaEditor_TopControlType
    {
        /// <summary>
        /// None of the TopControl will show.
        /// </summary>
        None = 0,

        /// <summary>
        /// Show the TopControl at group 1: Search, file type, filter and add master filter.
        /// </summary>
        Group1 = 1,

        /// <summary>
        /// Show the TopControl at group 2: Display option and thumbnail size.
        /// </summary>
        Group2 = 2,

        /// <summary>
        /// Show the TopControl at group 3: Import/export, start and stop loading.
        /// </summary>
        Group3 = 4,

        /// <summary>
        /// Show the TopControl at group 4: Edit selected and input file type.
        /// </summary>
        Group4 = 8,

        /// <summary>
        /// Show the TopControl at group 5: Share.
        /// </summary>
        Group5 = 16,

        /// <summary> All of the TopControls will show.</summary>
        All = 1+2+4+8+16,

        /// <summary> Only show the searchbox of the TopControl. It is for fit the pan zoom mode.</summary>
        OnlySearchBox = 16,
        /// <summary>
        /// The locator and direction controls.
        /// </summary>
        IsLocatorAndDirection = 32,
    };
}
