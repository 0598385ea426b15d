// Stand-in for the native side of TrackListHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class TrackListHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (NativeTrackList*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
