using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The view of an image player.
    /// </summary>
    public interface IIMGPlayerView : IView
    {
    }
}
