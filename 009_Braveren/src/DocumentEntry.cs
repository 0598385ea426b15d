/// <summary>
/// An open document of the DocumentManager: the handle of the engine document and the file it was
/// opened from or last saved to (null for none).
/// </summary>
internal class DocumentEntry
{
    public ObjectHandle _document;
    public string _filePath;
}
