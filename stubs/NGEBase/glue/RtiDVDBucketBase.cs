// Stand-in for the native rtiBase glue of RtiDVDBucketBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class RtiDVDBucketBase
{
	public RtiDVDBucketBase()
	{
		_pInterface = new DVDBucketHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiDVDBucketBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a bucket holds no sequence.
	public NGID GetSequenceId(ID bucketId)
	{
		return NGID.InvalidId;
	}
}
