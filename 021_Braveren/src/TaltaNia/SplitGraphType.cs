namespace Braveren.TaltaNia
{
    public enum SplitGraphType
    {
        /// <summary>
        /// Shapes used for split screens; the values are fixed explicitly.
        /// </summary>
        SPLIT_LINE = 0,
        SPLIT_OVAL = 1,
        SPLIT_GENERAL_POLYGON = 2,
        SPLIT_CURVE = 3,
        SPLIT_HEART = 4,
        SPLIT_MOON = 5,
        /// <summary>
        /// The graph behind the split shapes, which is never selected.
        /// </summary>
        Background = 6
    }
}
