// Stand-in for the native side of SoundstageVariationHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class SoundstageVariationHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (ImageRef*)pObj;
	}
}
