// Stand-in for the native rtiBase glue of ExternalMediaWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class ExternalMediaWrapper
{
	public ExternalMediaWrapper()
	{
		_pInterface = new ExternalMediaHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public ExternalMediaWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// The asset database record of the object's media; without the engine an object refers to none.
	public System.Guid GetMediaRef()
	{
		return System.Guid.Empty;
	}
}
