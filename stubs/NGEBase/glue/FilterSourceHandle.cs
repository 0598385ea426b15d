// Stand-in for the native side of FilterSourceHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class FilterSourceHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.PenHandle*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
