// Stand-in for the native side of PanelSourceHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class PanelSourceHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.TextureRef*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
