// Stand-in for the native side of CategoriesHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class CategoriesHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (BrushHandle*)pObj;
	}

	private void nmn()
	{
		_t = null;
	}
}
