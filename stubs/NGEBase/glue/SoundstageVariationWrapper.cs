// Stand-in for the native rtiBase glue of SoundstageVariationWrapper: binding the wrapper to an engine object's interface and reading its song.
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

	// The song the engine keeps on the object (NativeSoundstageVariation).
	public System.Guid GetProviderID()
	{
		return NativeSoundstageVariation.GetProviderId(_pInterface.GetNativePointer());
	}

	public string GetOrganization()
	{
		return NativeSoundstageVariation.GetOrganization(_pInterface.GetNativePointer());
	}

	public string GetCookie()
	{
		return NativeSoundstageVariation.GetCookie(_pInterface.GetNativePointer());
	}

	public MTime GetDefaultDuration()
	{
		return NativeSoundstageVariation.GetDuration(_pInterface.GetNativePointer());
	}

	public bool IsNewVariation()
	{
		return NativeSoundstageVariation.IsNew(_pInterface.GetNativePointer());
	}
}
