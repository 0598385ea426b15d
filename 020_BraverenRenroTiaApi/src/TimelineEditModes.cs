namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Current timeline interaction; none means idle.
    /// </summary>
    public enum TimelineEditModes
    {
        none,

        clipAdjusting,

        clipMoving,

        fadeAdjusting,

        clipTrimming,

        clipSelecting,

        trimPointSelecting
    };
}
