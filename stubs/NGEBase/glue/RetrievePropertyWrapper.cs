// Stand-in for the native rtiBase glue of RetrievePropertyWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using System.Xml;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

unsafe partial class RetrievePropertyWrapper
{
	public RetrievePropertyWrapper()
	{
		_pInterface = new RetrievePropertyHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public RetrievePropertyWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine an object holds no effect property, inputs or descriptions.
	public IOperatorProperty GetProperty(SourceCategories type)
	{
		return null;
	}

	public IOperatorInputs GetInputs(SourceCategories type)
	{
		return null;
	}

	public IOperatorInitializationData GetInitializationData(SourceCategories type)
	{
		return null;
	}

	public IOperatorEditorDescription GetEditorDescription(SourceCategories type)
	{
		return null;
	}

	public XmlDocument GetFullPropertyXML(SourceCategories type)
	{
		return null;
	}
}
