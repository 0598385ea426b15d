// Stand-in for the native side of SuggestDurationHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class SuggestDurationHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ModelHandle*)pObj;
	}
}
