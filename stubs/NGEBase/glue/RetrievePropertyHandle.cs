// Stand-in for the native side of RetrievePropertyHandle: the engine interface pointer it holds and lets go.
using vfcore;

unsafe partial class RetrievePropertyHandle
{
	internal void Bind(ChannelHandle* pObj)
	{
		_t = (CameraHandle*)pObj;
	}
}
