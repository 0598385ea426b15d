namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The media editor's model, published under this interface by the media editor part.
    /// </summary>
    public interface IMediaEditorModel : IEditorModel
    {
    }
}
