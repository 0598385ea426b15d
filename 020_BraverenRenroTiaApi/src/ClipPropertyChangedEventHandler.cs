namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Raised when parameters of a clip change; commit is false while the change is still being dragged.
    /// </summary>
    public delegate void ClipPropertyChangedEventHandler(uint uTrackIndex, uint uClipIndex, Braveren.TaltaNia.OperatorInterpolationAction[] actions, bool commit);
}
