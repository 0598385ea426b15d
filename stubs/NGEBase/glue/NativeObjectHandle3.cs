// Stand-in for the native side of NativeObjectHandle3: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class NativeObjectHandle3
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (MaterialRef*)pObj;
	}
}
