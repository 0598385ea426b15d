// Stand-in for the native rtiBase glue of GetDescriptionWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class GetDescriptionWrapper
{
	public GetDescriptionWrapper()
	{
		_pInterface = new GetDescriptionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public GetDescriptionWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object has no media description of any category.
	public string GetInfo(Braveren.TaltaNia.MediaMetaDataCategory category, uint displayInfoDetailLevel, Braveren.TaltaNia.SourceCategories sourceCategory, bool isOriginal)
	{
		return string.Empty;
	}
}
