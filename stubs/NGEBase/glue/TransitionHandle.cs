// Stand-in for the native side of TransitionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class TransitionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ShaderRef*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
