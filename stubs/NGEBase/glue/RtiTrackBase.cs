// Stand-in for the native rtiBase glue of RtiTrackBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class RtiTrackBase
{
	public RtiTrackBase()
	{
		_pInterface = new TrackListHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiTrackBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine there is no track state to check.
	protected bool CheckState()
	{
		return true;
	}
}
