// Stand-in for the native rtiBase glue of PlaceHolderWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class PlaceHolderWrapper
{
	public PlaceHolderWrapper()
	{
		_pInterface = new PlaceHolderHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public PlaceHolderWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a placeholder has no name and no split-screen area.
	public string GetPlaceHolderName()
	{
		return string.Empty;
	}

	public int GetSplitScreenAreaNumber()
	{
		return -1;
	}
}
