namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title player's mode for drawing a new shape.
    /// </summary>
    public interface IShapeMode : IMode
    {
    }
}
