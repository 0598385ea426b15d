// Stand-in for the native side of SpeedHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class SpeedHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.PaletteRef*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
