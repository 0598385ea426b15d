namespace Braveren.RenroTia.Api.Import
{
    /// <summary>
    /// The import editor's model, as the desktop opens it for the import screen.
    /// </summary>
    public interface IImportEditorModel
    {
    };
}
