using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The view of an IEditorBottomBarModel.
    /// </summary>
    public interface IEditorBottomBarView : IView
    {
        string Description { get; }
    }
}
