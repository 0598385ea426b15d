// Stand-in for the native rtiBase glue of CorrectionsWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class CorrectionsWrapper
{
	public CorrectionsWrapper()
	{
		_pInterface = new CorrectionsHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public CorrectionsWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object has no correction or property override list.
	public NGID GetFilterListId(ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetPropertyOverrideListId(ID objectId)
	{
		return NGID.InvalidId;
	}

	public IClipboardObject CorrectionsClipboard()
	{
		return null;
	}

	public bool HasCorrection()
	{
		return false;
	}

	public bool HasPropertyOverride()
	{
		return false;
	}
}
