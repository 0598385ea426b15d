namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The debug levels (ResDebug) of the inlay's users (wPrintfModule).
    /// </summary>
    public enum UserLevel : uint
    {
        INLAY_LOG = 1,
        INLAY_ERR = 2,
        INLAY_BREAK = 3,
        INLAY_SKIP = 4,
        INLAY_SAVE = 5
    }
}
