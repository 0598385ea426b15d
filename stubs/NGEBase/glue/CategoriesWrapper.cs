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

	// Without the engine an object reports no category.
	public SourceCategories GetCategories()
	{
		return (SourceCategories)0;
	}
}
