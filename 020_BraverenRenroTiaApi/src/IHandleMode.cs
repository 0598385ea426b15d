namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title player's mode for dragging an object's handles.
    /// </summary>
    public interface IHandleMode : IMode
    {
    }
}
