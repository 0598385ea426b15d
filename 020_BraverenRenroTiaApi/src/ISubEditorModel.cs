namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Marks an editor model that works inside another editor and gets no editor tab of its own.
    /// </summary>
    public interface ISubEditorModel
    {
    }
}
