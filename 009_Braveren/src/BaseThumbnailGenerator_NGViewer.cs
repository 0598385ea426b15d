/*
 * Serves cached thumbnails through ICacheDataGenerator. The cache gets a key from the subclass,
 * asks NeedUpdate whether a stored item is usable, calls UpdateCacheData to build one, and uses
 * Deliver to hand a stored item's unmanaged pixels and a buffer description to the target.
 * UpdateCacheData starts the position and both marks as NaN, lets the subclass replace each one
 * from its source info, then has the subclass compile a clip. Construction looks up the system and
 * effect manager services and hooks events that signal two wait handles.
 */
using System;
using System.IO;
using System.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;
internal abstract class BaseThumbnailGenerator_NGViewer : ICacheDataGenerator
{
	protected ICompileClipCreator _compileClipCreator;

	private ISystem _system;

	/// <summary>
	/// Created unsignaled in Initialize and set by OnSystemStarted; it stays unset when no ISystem
	/// service was found.
	/// </summary>
	private ManualResetEvent _systemStartedEvent;

	private IEffectManager _effMan;

	/// <summary>
	/// Created only when an effect manager exists and its System group is not yet initialized;
	/// otherwise it stays null.
	/// </summary>
	private ManualResetEvent _systemEffectLoadedEvent;

	protected unsafe abstract CacheKey OnCreateCacheKey(object srcObject, object requestProps);

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	protected unsafe abstract bool OnCreateICompile(object srcObject, ViewHandle* cpClip, mtime* tPosition, mtime* tMI, mtime* tMO);

	protected unsafe abstract mtime* OnGetPosition(mtime* tPositionOrAuto, object srcObject);

	protected unsafe abstract mtime* OnGetMarkIn(mtime* tMIOrAuto, object srcObject);

	protected unsafe abstract mtime* OnGetMarkOut(mtime* tMOOrAuto, object srcObject);

	protected abstract string OnGetDebugName(object srcObject);

	/// <summary>
	/// The info's time where it gives one; else the given (automatic) time stays.
	/// </summary>
	protected static unsafe mtime* GetInfoTime(mtime* tOrAuto, MTime? infoTime)
	{
		// A null info and an unassigned time both leave *tOrAuto as it was; the pointer returned
		// is always the one passed in.
		if (infoTime.HasValue && infoTime.Value.IsAssigned)
		{
			*tOrAuto = new mtime(infoTime.Value.Seconds);
		}
		return tOrAuto;
	}

	public virtual CacheKey CreateCacheKey(object srcObject, object requestProps)
	{
		return OnCreateCacheKey(srcObject, requestProps);
	}

	public virtual ICacheItem CreateCacheItem()
	{
		return new MyThumbnailCacheItem();
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool NeedUpdate(object srcObject, object requestProps, ICacheItem cacheItem)
	{
		// Only a MyThumbnailCacheItem counts as current; null or any other item type asks for an
		// update, and source and props are not compared.
		return cacheItem as MyThumbnailCacheItem == null;
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	public virtual bool Deliver(ICacheRequest request, object srcObject, object requestProps, ICacheItem cacheItem, ICacheDataTarget targetThumbnail)
	{
		DebugLog.Traceln(340u, 6u, "BaseThumbnailGenerator_NGViewer::CreateThumbnail - From Cache");
		// This is a direct cast, so an item of another type throws InvalidCastException and only a
		// null item reaches the false return.
		MyThumbnailCacheItem myThumbnailCacheItem = (MyThumbnailCacheItem)(object)cacheItem;
		if (myThumbnailCacheItem == null)
		{
			return false;
		}
		ThumbnailBufferDescription buffer_description = new ThumbnailBufferDescription();
		buffer_description.OriginalWidth = myThumbnailCacheItem.OriginalWidth;
		buffer_description.OriginalHeight = myThumbnailCacheItem.OriginalHeight;
		buffer_description.OriginalAspect = myThumbnailCacheItem.OriginalAspect;
		buffer_description.PixelWidth = myThumbnailCacheItem.Width;
		buffer_description.PixelHeight = myThumbnailCacheItem.Height;
		buffer_description.BitsPerPixel = myThumbnailCacheItem.BPP;
		buffer_description.BufferSize = myThumbnailCacheItem.UnmanagedByteCount;
		buffer_description.Stride = myThumbnailCacheItem.Stride;
		IntPtr unmanagedPixels = myThumbnailCacheItem.UnmanagedPixels;
		// The result is whatever the target's Create reports; BufferSize comes from the item's
		// unmanaged byte count.
		return targetThumbnail.Create(request, unmanagedPixels, buffer_description);
	}

	/// <summary>
	/// The subclass gives the source's position and marks and compiles its clip; rendering that
	/// clip into a picture is the viewer's work, which the stand-in engine does not do. So no
	/// picture is made, no item is kept, and Deliver reports no thumbnail.
	/// </summary>
	public virtual unsafe void UpdateCacheData(object srcObject, object requestProps, ref ICacheItem cacheItem)
	{
		// NaN is the automatic value; GetInfoTime overwrites it only where the source info has an
		// assigned time.
		mtime position = new mtime(double.NaN);
		mtime markIn = new mtime(double.NaN);
		mtime markOut = new mtime(double.NaN);
		ViewHandle clip = new ViewHandle();
		// These pointers refer to locals of this call and are valid only until it returns.
		mtime* tPosition = OnGetPosition(&position, srcObject);
		mtime* tMI = OnGetMarkIn(&markIn, srcObject);
		mtime* tMO = OnGetMarkOut(&markOut, srcObject);
		DebugLog.Traceln(340u, 6u, "BaseThumbnailGenerator_NGViewer::UpdateCacheData - " + OnGetDebugName(srcObject));
		// Neither the compile result nor the clip handle is used afterwards.
		OnCreateICompile(srcObject, &clip, tPosition, tMI, tMO);
		cacheItem = null;
	}

	public virtual void Shutdown()
	{
	}

	private void OnSystemStarted(object sender, EventArgs e)
	{
		_systemStartedEvent.Set();
	}

	private void OnOperatorManagerPrioGroupInitialized(object sender, OperatorLoadingPriority prio, System.Collections.Generic.List<string> directories, ref bool bContinue)
	{
		// Sets the handle on the first group initialized at any priority, because prio is not
		// checked; bContinue is left as it came.
		_systemEffectLoadedEvent.Set();
	}

	private void Initialize()
	{
		ISystem iSystem = PublicInterface.Get<ISystem>();
		_system = iSystem;
		_systemStartedEvent = new ManualResetEvent(initialState: false);
		if (_system != null)
		{
			_system.SystemStarted += OnSystemStarted;
		}
		IEffectManager iEffectManager = PublicInterface.Get<IEffectManager>();
		_effMan = iEffectManager;
		// If the System group is already initialized, no handle is made and no handler is
		// attached.
		if (_effMan != null && !_effMan.IsPrioGroupInitialized(OperatorLoadingPriority.System))
		{
			_systemEffectLoadedEvent = new ManualResetEvent(initialState: false);
			_effMan.PrioGroupInitialized += OnOperatorManagerPrioGroupInitialized;
		}
	}

	/// <summary>
	/// ThumbnailGenerator_ICompile and ThumbnailGenerator_URI come through here and store the clip
	/// creator themselves after Initialize.
	/// </summary>
	protected BaseThumbnailGenerator_NGViewer()
	{
		Initialize();
	}

	/// <summary>
	/// Initialize runs before the creator is stored.
	/// </summary>
	public BaseThumbnailGenerator_NGViewer(ICompileClipCreator compileClipCreator)
	{
		Initialize();
		_compileClipCreator = compileClipCreator;
	}
}
