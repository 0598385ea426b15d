// Stand-in for the native rtiBase glue of RtiCollectionBase: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;

unsafe partial class RtiCollectionBase
{
	public RtiCollectionBase()
	{
		_pInterface = new CollectionHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RtiCollectionBase(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// The collection's theme and the parameters written into it, as its edits left them.
	public Braveren.TaltaNia.OperatorId GetTheme()
	{
		return Module1.GetCurrentTheme(_pInterface.GetNative());
	}

	public Braveren.TaltaNia.IOperatorProperty GetParameterSet()
	{
		return Module1.GetCollectionProperty(_pInterface.GetNative());
	}

	// Without the engine a collection holds no objects, records or settings of its own; an export
	// collection keeps its source document, range and preset, as it was made and its commands set them.
	public uint GetNItems()
	{
		return 0;
	}

	public NGID GetObjectID(Braveren.TaltaNia.ID collectionId, Braveren.TaltaNia.CollectionIDPath path)
	{
		return NGID.InvalidId;
	}

	public NGID GetObjectID(Braveren.TaltaNia.ID collectionId, uint index)
	{
		return NGID.InvalidId;
	}

	public uint GetObjectCollectionID(uint index)
	{
		return 0;
	}

	public uint GetPrimaryDbRecordId(uint index)
	{
		return 0;
	}

	public uint[] GetSubIdPath(uint index)
	{
		return new uint[0];
	}

	public Braveren.TaltaNia.VideoFormat GetVideoSettings()
	{
		return new Braveren.TaltaNia.VideoFormat();
	}

	public Braveren.TaltaNia.IOperatorPreset GetPreset()
	{
		return NativeExportCollection.GetPreset(_pInterface.GetNative());
	}

	public uint GetSourceDocumentId()
	{
		return NativeExportCollection.GetSourceDocumentId(_pInterface.GetNative());
	}

	public Braveren.TaltaNia.MTime GetMarkIn()
	{
		return NativeExportCollection.GetMarkIn(_pInterface.GetNative());
	}

	public Braveren.TaltaNia.MTime GetMarkOut()
	{
		return NativeExportCollection.GetMarkOut(_pInterface.GetNative());
	}
}
