// Stand-in for the native rtiBase glue of NgSourceWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class NgSourceWrapper
{
	public NgSourceWrapper()
	{
		_pInterface = new NgSourceHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public NgSourceWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// The volume the source object holds, as the volume command set it.
	public double GetVolume()
	{
		TileRef* source = _pInterface.GetNativePointer();
		return source == null ? 0.0 : source->Volume;
	}

	// Without the engine a source has no effect list and no effects to copy.
	public NGID GetFilterListId(Braveren.TaltaNia.ID objectId)
	{
		return NGID.InvalidId;
	}

	public Braveren.TaltaNia.IClipboardObject EffectsClipboard()
	{
		return null;
	}
}
