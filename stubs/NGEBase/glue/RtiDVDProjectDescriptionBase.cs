// Stand-in for the native rtiBase glue of RtiDVDProjectDescriptionBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class RtiDVDProjectDescriptionBase
{
	public RtiDVDProjectDescriptionBase()
	{
		_pInterface = new DVDProjectDescriptionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiDVDProjectDescriptionBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a disc project has no description and nothing to validate.
	public string GetDVDProjectDescription(bool bExcludeUnlinkedButtons)
	{
		return string.Empty;
	}

	public string GetDVDProjectValidation()
	{
		return string.Empty;
	}
}
