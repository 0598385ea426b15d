// Stand-in for the native side of DVDBucketHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class DVDBucketHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ScriptHandle*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
