using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The title editor view LayerListView; a view factory hands it out by this type.
    /// </summary>
    public interface ILayerListView : IView
    {
    }
}
