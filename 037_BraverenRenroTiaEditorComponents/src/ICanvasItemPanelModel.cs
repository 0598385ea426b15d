namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A panel model shown beside the timeline canvas (such as the surround panner), told apart
    /// from the other nested models by this type.
    /// </summary>
    public interface ICanvasItemPanelModel
    {
    }
}
