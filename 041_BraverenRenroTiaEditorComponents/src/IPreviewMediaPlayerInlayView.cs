using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The view of a preview media player that holds the base player's inlay
    /// (view name "PreviewMediaPlayerInlay").
    /// </summary>
    public interface IPreviewMediaPlayerInlayView : IView
    {
    }
}
