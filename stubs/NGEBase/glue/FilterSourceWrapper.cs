// Stand-in for the native rtiBase glue of FilterSourceWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class FilterSourceWrapper
{
	public FilterSourceWrapper()
	{
		_pInterface = new FilterSourceHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public FilterSourceWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a mask has no panel.
	public NGID GetMaskPanelId(Braveren.TaltaNia.ID objectId, uint index)
	{
		return NGID.InvalidId;
	}

	// Nor a source effect, masks, panel filter or mask functions.
	public NGID GetSourceEffectId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetMaskFilterId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetBgMaskFilterId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetPanelFilterId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetMaskFunctionId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetMaskMatFunctionId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public Braveren.TaltaNia.MaskType GetMaskType()
	{
		return Braveren.TaltaNia.MaskType.None;
	}

	public Braveren.TaltaNia.FunctionType GetFunctionType()
	{
		return Braveren.TaltaNia.FunctionType.None;
	}

	public Braveren.TaltaNia.FunctionType GetMatFunctionType()
	{
		return Braveren.TaltaNia.FunctionType.None;
	}
}
