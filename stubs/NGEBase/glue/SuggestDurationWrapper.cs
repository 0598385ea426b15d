// Stand-in for the native rtiBase glue of SuggestDurationWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class SuggestDurationWrapper
{
	public SuggestDurationWrapper()
	{
		_pInterface = new SuggestDurationHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SuggestDurationWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object suggests no duration of its own.
	public MTime GetSuggestedDuration()
	{
		return new MTime(0);
	}

	// Without the engine an object suggests no thumbnail position.
	public MTime GetThumbnailPosition()
	{
		return new MTime(0);
	}

	public MTime GetThumbnailInPosition()
	{
		return new MTime(0);
	}

	public MTime GetThumbnailOutPosition()
	{
		return new MTime(0);
	}
}
