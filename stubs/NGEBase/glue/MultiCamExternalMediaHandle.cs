// Stand-in for the native side of MultiCamExternalMediaHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class MultiCamExternalMediaHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (PacketHeader*)pObj;
	}

	private void nmk()
	{
		_t = null;
	}
}
