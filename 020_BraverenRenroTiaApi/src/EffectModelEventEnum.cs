namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The kind of event that an effect editor model raises for its view.
    /// </summary>
    public enum EffectModelEventEnum
    {
        EditPath,
        EnablePath,
        EditEase,
        /// <summary>
        /// The view reloads its keyframe graph.
        /// </summary>
        ReloadGraphView,
    }
}
