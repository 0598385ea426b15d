// Stand-in for the native side of PlaceHolderHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class PlaceHolderHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		nativePointer = (vfcore.VoiceHandle*)pObj;
	}

	private void ReleaseHandle()
	{
		nativePointer = null;
	}
}
