// Stand-in for the native rtiBase glue of SequenceWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class SequenceWrapper
{
	public SequenceWrapper()
	{
		_pInterface = new NgSequenceHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SequenceWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}
}
