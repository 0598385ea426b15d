namespace Braveren.RenroTia.Api
{
    using Braveren.TaltaNia;




    /// <summary>
    /// Property Changed notification.
    /// </summary>
    public delegate void VirtualPropertyChangedEvent(string presetName, OperatorInterpolationAction[] actions, bool commit);
}
