// Stand-in for the native rtiBase glue of InputListWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class InputListWrapper
{
	public InputListWrapper()
	{
		_pInterface = new ObjectHandle2();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public InputListWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}
}
