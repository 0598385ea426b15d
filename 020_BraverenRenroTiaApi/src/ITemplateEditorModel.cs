namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Editor model of the template editor; the desktop opens template files with the model
    /// published under this interface.
    /// </summary>
    public interface ITemplateEditorModel
    {
    }
}
