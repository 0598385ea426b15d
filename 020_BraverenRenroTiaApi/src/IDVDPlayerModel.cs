namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The model of the disc menu player.
    /// </summary>
    public interface IDVDPlayerModel : IIMGPlayerModel
    {
    }
}
