using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Preview view of a 360-degree preview model (IPanoramaPreviewModel), nested in an editor's viewer tabs.
    /// </summary>
    public interface IPanoramaPreviewView : IView
    {
    }
}
