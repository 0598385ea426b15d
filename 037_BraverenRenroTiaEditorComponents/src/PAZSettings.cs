namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The pan-and-zoom player's settings; the player holds one and reads none of it yet.
    /// </summary>
    public class PAZSettings
    {
    }
}
