// Stand-in for the native side of ngObject: an engine object's id, name, metadata and markers, which without the engine are empty (but a song's name).
using Braveren.TaltaNia;
using vfcore;

unsafe partial class ngObject
{
	public ngObject(CPNGObject* pObj, NGID id) : base((ChannelHandle*)pObj)
	{
		_id = id;
	}

	// The engine object the wrapper stands for, where a native call takes it.
	public static implicit operator void*(ngObject obj)
	{
		return obj == null ? null : obj._pObj.GetRtObject();
	}

	// Reads the object's id and version from the engine object; without the engine they stay as they are.
	protected void ExtractValues(ChannelHandle* pObj)
	{
	}

	// A song keeps the name its commands give it; without the engine any other object has none.
	public string Name
	{
		get { return NativeSoundstageVariation.GetName(_pObj.GetRtObject()); }
	}

	public string UniqueName
	{
		get { return string.Empty; }
	}

	public ObjectType GetObjectType()
	{
		return default(ObjectType);
	}

	public string GetMetadata(string tagName)
	{
		return null;
	}

	public uint GetNumberOfMarkers()
	{
		return 0;
	}

	public MTime GetMarkerPosition(uint index)
	{
		return new MTime(0);
	}

	public MTime GetMarkerDuration(uint index)
	{
		return new MTime(0);
	}

	public string GetMarkerProperty(uint index, string tagName)
	{
		return null;
	}
}
