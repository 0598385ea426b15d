namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A scrolling timeline control in which the user selects clips and ranges (tracks, the
    /// navigator, the whole timeline).
    /// </summary>
    public class BasicSelectionControl : BasicScrollControl
    {
    }
}
