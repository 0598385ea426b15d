// Stand-in for the native side of FilterHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class FilterHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (BoundsPair*)pObj;
	}

	private void nme()
	{
		_t = null;
	}
}
