/// <summary>
/// One document change waiting in the NotificationManager's buffer: the document's root at the new
/// version, the version and the reason the engine gave.
/// </summary>
public class DocumentChangeEntry
{
	public NativeRootObject RootObject;
	public uint Version;
	public uint Reason;
}
