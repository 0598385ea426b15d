// Stand-in for the native side of MotionTrackHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class MotionTrackHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.SpriteHandle*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
