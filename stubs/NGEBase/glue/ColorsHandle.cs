// Stand-in for the native side of ColorsHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class ColorsHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.MatrixCell*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
