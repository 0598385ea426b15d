// Stand-in for the native rtiBase glue of GetRoutingWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class GetRoutingWrapper
{
	public GetRoutingWrapper()
	{
		_pInterface = new GetResolutionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public GetRoutingWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object offers no routing.
	public Routings GetAllowedRouting(eSourceCategory categories)
	{
		return Routings.None;
	}

	public Routings GetRouting(eSourceCategory categories)
	{
		return Routings.None;
	}
}
