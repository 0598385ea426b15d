using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The inlay editor's view; a view factory hands it out by this type.
    /// </summary>
    public interface IInlayEditorView : IView
    {
    }
}
