// Stand-in for the native rtiBase glue of ResolutionWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class ResolutionWrapper
{
	public ResolutionWrapper()
	{
		_pInterface = new ResolutionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public ResolutionWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object has no video or audio to describe and no range of its own.
	public bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info)
	{
		info = new VideoSourceInfo();
		return false;
	}

	public bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info)
	{
		info = new AudioSourceInfo();
		return false;
	}

	public bool GetNonDefaultRange(ref MTime start, ref MTime end)
	{
		return false;
	}
}
