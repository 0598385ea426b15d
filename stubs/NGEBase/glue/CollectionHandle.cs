// Stand-in for the native side of CollectionHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class CollectionHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (MetricPair*)pObj;
	}

	private void ReleaseNative()
	{
		_t = null;
	}
}
