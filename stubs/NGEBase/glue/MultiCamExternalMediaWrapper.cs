// Stand-in for the native rtiBase glue of MultiCamExternalMediaWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class MultiCamExternalMediaWrapper
{
	public MultiCamExternalMediaWrapper()
	{
		_pInterface = new MultiCamExternalMediaHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public MultiCamExternalMediaWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a multi-camera media has no track.
	public int GetTrackIndex()
	{
		return -1;
	}

	public string GetTrackName()
	{
		return string.Empty;
	}
}
