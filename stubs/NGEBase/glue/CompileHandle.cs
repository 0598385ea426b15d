// Stand-in for the native side of CompileHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class CompileHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (VectorPair*)pObj;
	}

	private void nlv()
	{
		_t = null;
	}
}
