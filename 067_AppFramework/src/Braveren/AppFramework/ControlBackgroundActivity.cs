namespace Braveren.AppFramework
{
    /// <summary>
    /// The event that the background work is to be suspended or resumed while the user is busy.
    /// </summary>
    public delegate void ControlBackgroundActivity(bool suspend, object hint);
}
