namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The factory of the media editor (the clip editor for video, audio and pictures). The
    /// timeline tells it apart from the other editors' factories: a clip whose first matching
    /// editor is the media editor opens in place instead of as a nested editor.
    /// </summary>
    public interface IMediaEditorModelFactory : IEditorModelFactory
    {
    }
}
