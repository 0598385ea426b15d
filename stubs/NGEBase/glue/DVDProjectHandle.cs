// Stand-in for the native side of DVDProjectHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class DVDProjectHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (CommandHandle*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
