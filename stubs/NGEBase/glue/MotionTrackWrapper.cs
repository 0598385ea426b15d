// Stand-in for the native rtiBase glue of MotionTrackWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class MotionTrackWrapper
{
	public MotionTrackWrapper()
	{
		_pInterface = new MotionTrackHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public MotionTrackWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a motion track has no tracker of its own.
	public System.Guid GetGUID()
	{
		return System.Guid.Empty;
	}
}
