// Stand-in for the native side of ResolutionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class ResolutionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (CursorHandle*)pObj;
	}

	private void nmq()
	{
		_t = null;
	}
}
