// Stand-in for the native rtiBase glue of RawClipWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class RawClipWrapper
{
	public RawClipWrapper()
	{
		_pInterface = new RawClipHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RawClipWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a clip has no in, out or duration.
	public MTime GetClipIn()
	{
		return new MTime(0);
	}

	public MTime GetClipOut()
	{
		return new MTime(0);
	}

	public MTime GetClipDuration()
	{
		return new MTime(0);
	}
}
