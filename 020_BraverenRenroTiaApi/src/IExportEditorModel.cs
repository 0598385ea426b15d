namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The export editor's model; the desktop tells it apart from the other editors by this type.
    /// </summary>
    public interface IExportEditorModel : IEditorModel
    {
    }
}
