// Stand-in for the native side of ExternalMediaHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class ExternalMediaHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (SizePair*)pObj;
	}

	private void nmh()
	{
		_t = null;
	}
}
