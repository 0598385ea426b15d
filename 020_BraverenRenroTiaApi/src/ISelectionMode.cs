namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title player's selection mode; the player falls back to it when another mode ends.
    /// </summary>
    public interface ISelectionMode : IMode
    {
    }
}
