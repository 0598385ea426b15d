// Stand-in for the native side of CorrectionsHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class CorrectionsHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (PointPair*)pObj;
	}

	private void nly()
	{
		_t = null;
	}
}
