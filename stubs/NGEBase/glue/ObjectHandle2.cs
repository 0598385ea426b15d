// Stand-in for the native side of ObjectHandle2: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class ObjectHandle2
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ColorPair*)pObj;
	}
}
