namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The export editor's view; it adds no members of its own.
    /// </summary>
    public interface IExportEditorView
    {
    }
}
