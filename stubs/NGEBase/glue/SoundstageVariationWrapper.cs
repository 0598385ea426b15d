// Stand-in for the native rtiBase glue of SoundstageVariationWrapper: binding the wrapper to an engine object's interface.
using System.Threading;
using vfcore;
using Braveren.TaltaNia;

unsafe partial class SoundstageVariationWrapper
{
	public SoundstageVariationWrapper()
	{
		_pInterface = new SoundstageVariationHandle();
		_threadId = Thread.CurrentThread.ManagedThreadId;
	}

	public SoundstageVariationWrapper(ChannelHandle* pObj) : this()
	{
		_SetObject(pObj);
	}

	// Without the engine every object offers the interface: the handle keeps the object's pointer.
	protected void _SetObject(ChannelHandle* pObj)
	{
		_pInterface.Bind(pObj);
	}

	// Without the engine a variation has no provider, organization or selection and no duration.
	public System.Guid GetProviderID()
	{
		return System.Guid.Empty;
	}

	public string GetOrganization()
	{
		return string.Empty;
	}

	public string GetCookie()
	{
		return string.Empty;
	}

	public MTime GetDefaultDuration()
	{
		return new MTime(0);
	}

	public bool IsNewVariation()
	{
		return false;
	}
}
