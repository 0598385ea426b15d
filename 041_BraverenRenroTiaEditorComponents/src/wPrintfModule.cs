namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The debug users (ResDebug) of the inlay: UserModule0 logs its sample updates,
    /// UserModule1 its snapshots.
    /// </summary>
    public enum wPrintfModule : uint
    {
        UserModule0 = 210,
        UserModule1 = 211
    }
}
