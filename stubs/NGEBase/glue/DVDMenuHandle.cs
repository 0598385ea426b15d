// Stand-in for the native side of DVDMenuHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class DVDMenuHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (EventBinding*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
