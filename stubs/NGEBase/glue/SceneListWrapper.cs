// Stand-in for the native rtiBase glue of SceneListWrapper: binding the wrapper to an engine object's interface.
using System.Collections.Generic;
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class SceneListWrapper
{
	public SceneListWrapper()
	{
		_pInterface = new SceneHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SceneListWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object has no scene detection: no linear range and no scenes.
	public bool GetLinearRange(out MTime inTime, out MTime outTime)
	{
		inTime = MTime.MInfinity;
		outTime = MTime.PInfinity;
		return false;
	}

	public IList<SceneBoundary> GetSceneList()
	{
		return new List<SceneBoundary>();
	}

	public bool IsHideTrash()
	{
		return false;
	}
}
