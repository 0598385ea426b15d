// Stand-in for the native side of GetDescriptionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class GetDescriptionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.IconHandle*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
