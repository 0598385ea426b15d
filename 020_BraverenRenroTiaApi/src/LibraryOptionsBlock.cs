namespace Braveren.RenroTia.Api
{
    using System;



    /// <summary>
    /// Defines the blocks of options that can be saved to a library metadata file.
    /// </summary>
    [Flags]
    public enum LibraryOptionsBlock
    {
        /// <summary>
        /// None of the library options will be saved.
        /// </summary>
        None = 0x0,

        /// <summary>
        /// The current view state.
        /// </summary>
        CurrentPreset = 0x1,

        /// <summary>
        /// Saves only the preset labels.
        /// </summary>
        PresetLabels = 0x2,

        /// <summary>
        /// The complete view states.
        /// </summary>
        AllPresets = 0x4,

        /// <summary>
        /// Saves the item tool states.
        /// </summary>
        ItemToolStates = 0x8,
        /// <summary>
        /// The columns widths states.
        /// </summary>
        Columns = 0x10,

        /// <summary>
        /// The thumbnails view states. 
        /// </summary>
        ThumbnailsView = 0x20,

        /// <summary>
        /// All the blocks
        /// </summary>
        All = 0xFF,

        // Spellings the library's callers use.
        Display = CurrentPreset,
        Filter = CurrentPreset,
        ViewFilter = CurrentPreset,
        View = CurrentPreset,
        Filters = PresetLabels,
        Presets = AllPresets,
        ViewPresets = AllPresets,
        ItemTools = ItemToolStates,
        ThumbnailView = ThumbnailsView,
        ColumnHeaders = Columns,
    }
}
