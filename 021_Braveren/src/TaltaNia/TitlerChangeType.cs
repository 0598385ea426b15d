namespace Braveren.TaltaNia
{
    public enum TitlerChangeType
    {
        /// <summary>
        /// The third member names the case where both sources of change apply together.
        /// </summary>
        Interactive,
        ObjectModel,
        InteractiveAndObjectModel
    }
}
