// Stand-in for the native side of GetResolutionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class GetResolutionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (MenuHandle*)pObj;
	}
}
