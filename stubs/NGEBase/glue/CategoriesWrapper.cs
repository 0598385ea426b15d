// Stand-in for the native rtiBase glue of CategoriesWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

unsafe partial class CategoriesWrapper
{
	public CategoriesWrapper()
	{
		_pInterface = new CategoriesHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public CategoriesWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// A sequence (the root of a document made as one, or of a document that shows one) has video and
	// audio; without the engine any other object reports no category.
	public SourceCategories GetCategories()
	{
		string documentClass = NativeDocuments.ClassOf(_pInterface.GetNative());
		return documentClass == "Sequence" || documentClass == "SourceSequence" ? SourceCategories.Video | SourceCategories.Audio : SourceCategories.None;
	}
}
