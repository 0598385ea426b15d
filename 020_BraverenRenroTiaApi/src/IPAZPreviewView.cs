using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Preview view of a pan-and-zoom preview model (IPAZPreviewModel), nested in an editor's viewer tabs.
    /// </summary>
    public interface IPAZPreviewView : IView
    {
    }
}
