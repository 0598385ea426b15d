// Stand-in for the native side of ObjectHandle: the engine document it is made for.
unsafe partial class ObjectHandle
{
	public ObjectHandle(vfcore.SessionHandle* document)
	{
		_t = document;
	}
}
