// Stand-in for the native side of RawClipHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class RawClipHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (MeshHandle*)pObj;
	}
}
