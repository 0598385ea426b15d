namespace Braveren.TaltaNia
{
    public enum RTDisplayQuality : int
    {
        /// <summary>
        /// Quarter is 0 and Full is 1, so the default value means quarter quality.
        /// </summary>
        DQ_Full = 1,
        DQ_Quarter = 0,
        DQ_Auto = 2,
        // A player's display forced off.
        Off = 3
    }
}
