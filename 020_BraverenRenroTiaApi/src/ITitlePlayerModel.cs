namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The model of the titler's player.
    /// </summary>
    public interface ITitlePlayerModel : IIMGPlayerModel
    {
    }
}
