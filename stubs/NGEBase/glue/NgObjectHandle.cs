// Stand-in for the native side of NgObjectHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class NgObjectHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (GlyphRef*)pObj;
	}
}
