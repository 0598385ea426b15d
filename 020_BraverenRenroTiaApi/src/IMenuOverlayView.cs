using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Menu overlay laid over the disc menu preview.
    /// </summary>
    public interface IMenuOverlayView : IView
    {
        string Description { get; }
    }
}
