// Stand-in for the native side of CorrectionsUIHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class CorrectionsUIHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (RectPair*)pObj;
	}

	private void nmb()
	{
		_t = null;
	}
}
