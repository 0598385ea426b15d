// Stand-in for the native engine's CObjID, the unique id of an object inside its parent collection.
public struct CObjID
{
	public uint Value;
}
