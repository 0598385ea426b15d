// Stand-in for the native rtiBase glue of CorrectionsUIWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using System.Xml;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class CorrectionsUIWrapper
{
	public CorrectionsUIWrapper()
	{
		_pInterface = new CorrectionsUIHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public CorrectionsUIWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine there are no correction values to write into the description: it stays as given.
	public bool UpdateCorrectionDescription(ref XmlDocument doc, Braveren.TaltaNia.SourceCategories eCat)
	{
		return false;
	}
}
