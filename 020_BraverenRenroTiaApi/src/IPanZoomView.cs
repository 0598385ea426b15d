using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The view of an IPanZoomModel.
    /// </summary>
    public interface IPanZoomView : IView
    {
        string Description { get; }
    }
}
