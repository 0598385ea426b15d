namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The view of the disc menu player.
    /// </summary>
    public interface IDVDPlayerView : IIMGPlayerView
    {
    }
}
