// Stand-in for the native side of DVDProjectDescriptionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class DVDProjectDescriptionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ActionHandle*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
