/// <summary>
/// An open document of the DocumentManager: the handle of the engine document, the manager of its
/// change notices (which owns the handle) and the file it was opened from or last saved to (null
/// for none).
/// </summary>
internal class DocumentEntry
{
    public ObjectHandle _document;
    public NotificationManager _notifications;
    public string _filePath;
}
