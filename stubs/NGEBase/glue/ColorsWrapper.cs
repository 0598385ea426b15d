// Stand-in for the native rtiBase glue of ColorsWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class ColorsWrapper
{
	public ColorsWrapper()
	{
		_pInterface = new ColorsHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public ColorsWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object has no color list.
	public NGID GetFilterListId(ID objectId)
	{
		return NGID.InvalidId;
	}

	public bool HasColor()
	{
		return false;
	}

	public IClipboardObject GetColorsClipboard(double duration)
	{
		return null;
	}
}
