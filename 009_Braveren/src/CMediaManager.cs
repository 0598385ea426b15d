/*
 * Turns native media callbacks into managed events and keeps native codec-feature state in step
 * with CPixie. One lazily created CMediaManager instance raises three events: FeatureActivation
 * when a codec feature is requested, LockedMediaUsage when locked media needs permission, and
 * MediaAuxInitUpdate for init progress, whose Cancel flag flows back as the return value.
 * UpdateFeatureCache reads each codec's state from a CPixie session and pushes it to Module1
 * through ActivateFeature. CMediaManagerFlushHandler registers with CPixie only when the manager
 * already exists, and on each flush it syncs just the features whose state changed.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.Pixie;
using Braveren.TaltaNia;

/// <summary>
/// Plain event data whose Permitted value handlers may overwrite; MediaLocked reads it back after
/// raising the event.
/// </summary>
class CLockedMediaUsageEventArgs : LockedMediaUsageEventArgs
{
	private Guid		_guid;
	private string		_name;
	private string		_usage;
	private bool		_permitted;

	public override Guid MediaGuid
	{
		get { return _guid; }
		set { _guid = value; }
	}

	public override string FeatureName
	{
		get { return _name; }
		set { _name = value; }
	}

	public override string FeatureUsage
	{
		get { return _usage; }
		set { _usage = value; }
	}

	public override bool Permitted
	{
		[return: MarshalAs (UnmanagedType.U1)]
		get { return _permitted; }
		[param: MarshalAs (UnmanagedType.U1)]
		set { _permitted = value; }
	}

	public CLockedMediaUsageEventArgs()
	{
	}
}

partial class CMediaManager :
		IMediaManager, IMediaLockedCallback, IDisposable
{
	#region Declarations

	/// <summary>
	/// Size of the codec id range: UpdateFeatureCache sets ids 0 to 8, and
	/// Feature_SetAuthorityCallback ignores any id at or above this value.
	/// </summary>
	private static uint iMaxCodecs = 9;

	/// <summary>
	/// Set only by Instance(true); Instance(false) returns it unchanged, which is null before the
	/// first creating call.
	/// </summary>
	static CMediaManager _instance;


	private uint _titleAssetType;

	private readonly WCPRTObject _mediaNotifyHandler;

	private EventHandler<MediaFeatureActivationEventArgs>	_featureActivation;
	private EventHandler<LockedMediaUsageEventArgs>			_lockedMediaUsage;
	private EventHandler<MediaAuxInitUpdateEventArgs>		_mediaAuxInitUpdate;

	#endregion

#region IMediaManager overrides

	#region QueryMediaObject functions

	/// <summary>
	/// The shorter overloads fill the omitted stream and last argument with 0 and forward to the
	/// full overloads; the GetMediaObject group below does the same.
	/// </summary>
	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool  QueryMediaObject(Guid mediaGuid, Braveren.TaltaNia.SourceCategories category, uint stream)
	{
		return QueryMediaObject(mediaGuid, category, stream, 0);
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool  QueryMediaObject(Guid mediaGuid, Braveren.TaltaNia.SourceCategories category)
	{
		return QueryMediaObject(mediaGuid, category, 0, 0);
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool  QueryMediaObject(string filename, Braveren.TaltaNia.SourceCategories category, uint stream)
	{
		return QueryMediaObject(filename, category, stream, 0);
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool  QueryMediaObject(string filename, Braveren.TaltaNia.SourceCategories category)
	{
		return QueryMediaObject(filename, category, 0, 0);
	}

	#endregion

	#region GetMediaObject functions

	public virtual IMediaObject  GetMediaObject(Guid mediaGuid, Braveren.TaltaNia.SourceCategories category, uint stream)
	{
		return GetMediaObject(mediaGuid, category, stream, 0);
	}

	public virtual IMediaObject  GetMediaObject(Guid mediaGuid, Braveren.TaltaNia.SourceCategories category)
	{
		return GetMediaObject(mediaGuid, category, 0, 0);
	}

	public virtual IMediaObject  GetMediaObject(string filename, Braveren.TaltaNia.SourceCategories category, uint stream)
	{
		return GetMediaObject(filename, category, stream, 0);
	}

	public virtual IMediaObject  GetMediaObject(string filename, Braveren.TaltaNia.SourceCategories category)
	{
		return GetMediaObject(filename, category, 0, 0);
	}

	#endregion

	public virtual void  ResetNextDisplayUIRequest()
	{
		// Arms a one-shot override: the next Feature_SetAuthorityCallback with an id below 9
		// raises FeatureActivation even when that codec's ask flag is off, and the override then
		// clears.
		bIgnoreAskForCodecForNextCall = true;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool  ActivateFeature(uint featureId, [MarshalAs (UnmanagedType.U1)] bool active)
	{
		bool		result;
		result = Module1.SetFeatureActive(featureId, active);
		// Keeps this instance reachable until the native Module1 call has returned.
		GC.KeepAlive(this);
		return result;
	}

	public virtual event EventHandler<MediaFeatureActivationEventArgs>  FeatureActivation
	{
		// Synchronized makes add and remove lock on this instance, so concurrent subscriptions to
		// any of the three events are combined one at a time.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			_featureActivation = (EventHandler<MediaFeatureActivationEventArgs>) System.Delegate.Combine(_featureActivation, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			_featureActivation = (EventHandler<MediaFeatureActivationEventArgs>) System.Delegate.Remove(_featureActivation, value);
		}
	}
	[SpecialName]
	protected virtual void raise_FeatureActivation(object value0, MediaFeatureActivationEventArgs value1)
	{
		EventHandler<MediaFeatureActivationEventArgs> eventDelegate;

		// Copying the field first means that a handler removed during the raise cannot make the
		// delegate null between the check and the call.
		eventDelegate = this._featureActivation;
		if (eventDelegate != null)
		{
			eventDelegate(value0, value1);
		}
	}

#endregion

#region IMediaLockedCallback's overrides
	[return: MarshalAs (UnmanagedType.U1)]
	public virtual bool MediaLocked(Guid guidMedia, string featureName, string featureUsage, ref bool permission)
	{
		// Handlers see the incoming permission in args.Permitted and may change it; the final
		// value is copied back to the ref parameter, and true is returned whether or not anyone
		// handled the event.
		CLockedMediaUsageEventArgs args = new CLockedMediaUsageEventArgs();
		args.MediaGuid = guidMedia;
		args.FeatureName = featureName;
		args.FeatureUsage = featureUsage;
		args.Permitted = permission;

		this.raise_LockedMediaUsage(this, args);
		permission = args.Permitted;
		return true;
	}

#endregion
	public virtual event EventHandler<LockedMediaUsageEventArgs> LockedMediaUsage
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			_lockedMediaUsage = (EventHandler<LockedMediaUsageEventArgs>) System.Delegate.Combine(_lockedMediaUsage, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			_lockedMediaUsage = (EventHandler<LockedMediaUsageEventArgs>) System.Delegate.Remove(_lockedMediaUsage, value);
		}
	}
	[SpecialName]
	protected virtual void raise_LockedMediaUsage(object value0, LockedMediaUsageEventArgs value1)
	{
		EventHandler<LockedMediaUsageEventArgs> eventDelegate;

		eventDelegate = this._lockedMediaUsage;
		if (eventDelegate != null)
		{
			eventDelegate(value0, value1);
		}
	}

	public virtual event EventHandler<MediaAuxInitUpdateEventArgs>  MediaAuxInitUpdate
	{
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			_mediaAuxInitUpdate = (EventHandler<MediaAuxInitUpdateEventArgs>) System.Delegate.Combine(_mediaAuxInitUpdate, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			_mediaAuxInitUpdate = (EventHandler<MediaAuxInitUpdateEventArgs>) System.Delegate.Remove(_mediaAuxInitUpdate, value);
		}
	}
	[SpecialName]
	protected virtual void raise_MediaAuxInitUpdate(object sender, MediaAuxInitUpdateEventArgs e)
	{
		EventHandler<MediaAuxInitUpdateEventArgs> eventDelegate;

		eventDelegate = this._mediaAuxInitUpdate;
		if (eventDelegate != null)
		{
			eventDelegate(sender, e);
		}
	}

	public virtual string  Description
	{
		get
		{
			return "Media Manager";
		}
	}

	public static CMediaManager Instance([MarshalAs (UnmanagedType.U1)] bool create)
	{
		// The outer null check skips the lock once the instance exists, and the inner check under
		// the lock stops two first callers from each creating one; with create false, nothing is
		// ever constructed.
		if (_instance == null)
		{
			lock (typeof(CMediaManager))
			{
				if ( (_instance == null) && (create) )
				{
					_instance = new CMediaManager();
				}
			}
		}
		return _instance;
	}

	public void Feature_SetAuthorityCallback(uint featureId)
	{
		// Example: after ResetNextDisplayUIRequest, with bAskForCodec[3] false, a call with 3
		// raises FeatureActivation and clears both flags, so a second call with 3 raises nothing;
		// a call with 9 or more changes nothing.
		if (featureId < iMaxCodecs && (this.bAskForCodec[(int) featureId] || bIgnoreAskForCodecForNextCall))
		{
			this.bAskForCodec[(int) featureId] = false;
			bIgnoreAskForCodecForNextCall = false;

			MediaFeatureActivationEventArgs	args;
			args = new MediaFeatureActivationEventArgs();
			args.FeatureId = featureId;

			this.raise_FeatureActivation(this, args);
		}
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public unsafe bool AuxInit_RegisterUpdateCallback(ushort* pszFilename, ushort* pszText, double dPercent)
	{
		// new string(char*) reads each pointer as UTF-16 text up to its terminating null
		// character, so both inputs must be null-terminated.
		MediaAuxInitUpdateEventArgs args = new MediaAuxInitUpdateEventArgs(new string((char*)pszFilename), new string((char*)pszText), dPercent);
		raise_MediaAuxInitUpdate(this, args);
		// Any handler that sets Cancel makes this return false to the native caller; otherwise it
		// returns true.
		return args.Cancel ? false : true;
	}

	//------------------------------------------------------------------------
	//	Update the software codec features
	//	только CMediaManagerFlushHandler::FlushCache() может вызвать UpdateFeatureCache(bSetAll == false)!
	//------------------------------------------------------------------------
	public void		UpdateFeatureCache([MarshalAs (UnmanagedType.U1)] bool bSetAll)
	{
		// A fresh CPixie session answers the nine feature queries, and PixieFree at the end closes
		// it.
		CPixie pixie = new CPixie();
		pixie.PixieInit();

		bool		flag;

		flag = pixie.IsFeatureMPEG2(false);
		// With bSetAll, every feature is pushed; otherwise ActivateFeature runs only when CPixie's
		// answer differs from Module1's current state, e.g. MPEG2 reported true while feature 0 is
		// inactive gives ActivateFeature(0, true), and matching states are left alone.
		if(bSetAll || Module1.IsFeatureActive(0, false) != flag)
		{
			ActivateFeature(0, flag);
		}

		flag = pixie.IsFeatureMPEG4(false);
		if(bSetAll || Module1.IsFeatureActive(1, false) != flag)
		{
			ActivateFeature(1, flag);
		}

		flag = pixie.IsFeatureH264(false);
		if(bSetAll || Module1.IsFeatureActive(2, false) != flag)
		{
			ActivateFeature(2, flag);
		}

		flag = pixie.IsFeatureMP3Dec(false);
		if(bSetAll || Module1.IsFeatureActive(3, false) != flag)
		{
			ActivateFeature(3, flag);
		}

		flag = pixie.IsFeatureAAC(false);
		if(bSetAll || Module1.IsFeatureActive(4, false) != flag)
		{
			ActivateFeature(4, flag);
		}

		flag = pixie.IsFeatureDolby2(false);
		if(bSetAll || Module1.IsFeatureActive(5, false) != flag)
		{
			ActivateFeature(5, flag);
		}

		flag = pixie.IsFeatureDolby51(false);
		if(bSetAll || Module1.IsFeatureActive(6, false) != flag)
		{
			ActivateFeature(6, flag);
		}

		flag = pixie.IsFeatureAMR(false);
		if(bSetAll || Module1.IsFeatureActive(7, false) != flag)
		{
			ActivateFeature(7, flag);
		}

		flag = pixie.IsFeatureH264MVC(false);
		if(bSetAll || Module1.IsFeatureActive(8, false) != flag)
		{
			ActivateFeature(8, flag);
		}

		pixie.PixieFree();

		GC.KeepAlive(this);
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs (UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// ReleaseManaged runs first, and the finally disposes the notify handler even if it
			// throws; the return keeps this path from also calling ReleaseUnmanaged, which runs
			// only when disposing is false.
			try
			{
				this.ReleaseManaged();
			}
			finally
			{
				this._mediaNotifyHandler.Dispose();
			}
			return;
		}
		this.ReleaseUnmanaged();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Per-codec ask flags indexed by feature id; Feature_SetAuthorityCallback clears an entry once
	/// it has raised for that id.
	/// </summary>
	private bool[]	bAskForCodec;
	/// <summary>
	/// Volatile, so a set made by ResetNextDisplayUIRequest is seen by the next
	/// Feature_SetAuthorityCallback on any thread.
	/// </summary>
	private volatile bool	bIgnoreAskForCodecForNextCall;
} //end CMediaManager

//------------------------------------------------------------------------------
class	CMediaManagerFlushHandler :
		IPixieFlushHandler, IDisposable
{
	/// <summary>
	/// Looks up the manager without creating it; if there is none, nothing is registered, and
	/// FlushCache and CleanUp do nothing for this handler.
	/// </summary>
	private CMediaManagerFlushHandler()
	{
		CMediaManager		medMng;

		medMng = CMediaManager.Instance(false);
		m_medMng = medMng;
		if(medMng != null)
		{
			CPixie.RegisterFlushHandler(this);
		}
	}//конструктор запрещен!

	private void ReleaseManaged()
	{
		this.CleanUp();
	}

	private void CleanUp()
	{
		// Nulling m_medMng after unregistering makes repeated calls from Dispose or Shutdown do
		// nothing.
		if(m_medMng != null)
		{
			CPixie.UnregisterFlushHandler(this);
			m_medMng = null;
		}
	}

	public static CMediaManagerFlushHandler		Instance()
	{
		if(m_instance == null)
		{
			// The constructor is private, so this first call is the only place a handler gets
			// built.
			m_instance = new CMediaManagerFlushHandler();//вызов закрытого ctor
		}
		return m_instance;//one & only
	}

	public static void		Shutdown()
	{
		if(m_instance != null)
		{
			// Unregisters and forgets the instance, so a later Instance() builds a new handler
			// that looks the manager up again.
			m_instance.CleanUp();
			m_instance = null;
		}
	}

	public virtual void		FlushCache()
	{
		if(m_medMng != null)
		{
			// Passing false re-activates only the features whose CPixie state has changed since
			// the last sync.
			m_medMng.UpdateFeatureCache(false);
		}
	}

	protected virtual void Dispose([MarshalAs (UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.ReleaseManaged();
		}
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}

	private static CMediaManagerFlushHandler		m_instance;

	private CMediaManager		m_medMng;
} //-------------------класс =синглтон
