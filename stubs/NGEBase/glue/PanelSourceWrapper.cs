// Stand-in for the native rtiBase glue of PanelSourceWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class PanelSourceWrapper
{
	public PanelSourceWrapper()
	{
		_pInterface = new PanelSourceHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public PanelSourceWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a panel shows no effect property and is taken from no clip.
	public NGID GetPropertyId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public NGID GetClipId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	// Nor a portion of a clip to project: its marks are unassigned.
	public Braveren.TaltaNia.MTime GetMarkIn()
	{
		return Braveren.TaltaNia.MTime.Unassigned;
	}

	public Braveren.TaltaNia.MTime GetMarkOut()
	{
		return Braveren.TaltaNia.MTime.Unassigned;
	}
}
