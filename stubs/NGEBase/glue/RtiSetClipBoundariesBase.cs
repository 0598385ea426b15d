// Stand-in for the native rtiBase glue of RtiSetClipBoundariesBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class RtiSetClipBoundariesBase
{
	public RtiSetClipBoundariesBase()
	{
		_pInterface = new NativeObjectHandle3();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiSetClipBoundariesBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a clip defines no boundaries.
	public MTime GetsetClipIn()
	{
		return MTime.Unassigned;
	}

	public MTime GetsetClipOut()
	{
		return MTime.Unassigned;
	}
}
