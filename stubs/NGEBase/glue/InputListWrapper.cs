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

	// Without the engine an object has no inputs: none is found, and no range or clipboard is given.
	public uint GetNInputs()
	{
		return 0;
	}

	public NGID GetInputId(uint index, Braveren.TaltaNia.ID listId)
	{
		return NGID.InvalidId;
	}

	public NGID GetInputFilterListId(uint index, Braveren.TaltaNia.ID listId)
	{
		return NGID.InvalidId;
	}

	public bool GetInputRange(uint index, out Braveren.TaltaNia.MTime markIn, out Braveren.TaltaNia.MTime duration)
	{
		markIn = Braveren.TaltaNia.MTime.Unassigned;
		duration = Braveren.TaltaNia.MTime.Unassigned;
		return false;
	}

	public int GetIndexFromMainClip(Braveren.TaltaNia.ID clipId, Braveren.TaltaNia.ID listId)
	{
		return -1;
	}

	public int GetIndexFromFilterList(Braveren.TaltaNia.ID filterListId, Braveren.TaltaNia.ID listId)
	{
		return -1;
	}

	public Braveren.TaltaNia.IClipboardObject GetClipboard(uint index, bool bFilterListOnly)
	{
		return null;
	}

	public bool IsPlaceholderInput(uint index)
	{
		return false;
	}
}
