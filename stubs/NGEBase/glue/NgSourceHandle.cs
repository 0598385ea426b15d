// Stand-in for the native side of NgSourceHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class NgSourceHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (TileRef*)pObj;
	}
}
