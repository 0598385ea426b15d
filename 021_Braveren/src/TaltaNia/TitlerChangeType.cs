namespace Braveren.TaltaNia
{
    public enum TitlerChangeType
    {
        /// <summary>
        /// The third member names the case where both sources of change apply together.
        /// </summary>
        Interactive,
        ObjectModel,
        InteractiveAndObjectModel,

        // The IMG titler's kinds of change (009 CIRTTitler): a change of timing, or of the picture only.
        TITLER_CHANGE_TYPE_TIMING,
        TITLER_CHANGE_TYPE_VISUAL
    }
}
