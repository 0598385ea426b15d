// Stand-in for the native side of NgSequenceHandle: the engine sequence pointer it holds and lets go.
using vfcore;

unsafe partial class NgSequenceHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (SequenceHandle*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
