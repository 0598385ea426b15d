// Stand-in for the native side of SceneHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class SceneHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (LightHandle*)pObj;
	}
}
