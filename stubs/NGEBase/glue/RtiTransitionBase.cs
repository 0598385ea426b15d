// Stand-in for the native rtiBase glue of RtiTransitionBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class RtiTransitionBase
{
	public RtiTransitionBase()
	{
		_pInterface = new TransitionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiTransitionBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Whether the transition is selected in its sequence; without the engine none is.
	public bool IsSelect()
	{
		return false;
	}
}
