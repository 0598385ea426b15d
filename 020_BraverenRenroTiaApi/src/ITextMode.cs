namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title player's text editing mode; the player checks for it to find the layer being typed into.
    /// </summary>
    public interface ITextMode : IMode
    {
    }
}
