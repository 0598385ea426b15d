namespace Braveren.TaltaNia
{
    /// <summary>
    /// Export setting for preprocessing.
    /// </summary>
    public enum PreProcessingType
    {
        /// <summary>
        /// Zero is Automatic, so a default value leaves the choice to the engine.
        /// </summary>
        Automatic = 0,
        RenderBeforeExport = 1,
        Off = 2
    }
}
