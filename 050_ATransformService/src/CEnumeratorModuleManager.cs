/*
 * Exposes the available export transformers, their editor descriptions and their parameter sets to
 * a host. It drives a native module-manager state that holds the chosen format, the parameter set,
 * the sequence info and the mark-in/out. The instance is a per-process singleton, and Init must
 * run before anything else, because Init creates the native state and the export-done event. When
 * the host's document changes, the export document, its source and its video format are cached.
 * Transformer filtering and preset filtering read those cached values. Parameter-set and mark
 * calls are serialized on _objSync, while transformer selection locks the instance itself.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using System.Threading;

public partial class CEnumeratorModuleManager : BaseTransformerEnumerator, IExportManagerState
{
	#region Fields
	/// <summary>
	/// Lazily created by Instance() under a lock on the type.
	/// </summary>
	static  CEnumeratorModuleManager _instance; // singleton impl.

	/// <summary>
	/// Native module definition, rebuilt by _update_module_definition and handed to the native
	/// state whenever the current transformer changes.
	/// </summary>
	unsafe exporter.IModuleDefinition* _pModuleDefinition;
	/// <summary>
	/// Native state created in Init; it is the target of every exporter.CModuleManagerState_* call
	/// in this class.
	/// </summary>
	unsafe CModuleManagerState* _pModuleManagerState;

	//--- notification support
	System.Windows.Threading.Dispatcher _dispatcher;

	/// <summary>
	/// Set by OnHostDocumentIdChanged; the export collection is read from its root object after
	/// each Refresh.
	/// </summary>
	IDocument			     _exportDocument  = null;
	/// <summary>
	/// Video format of the current source, or null when there is no source or its info can't be
	/// read; preset filtering uses it.
	/// </summary>
	ValueType                _videoFormat     = null;
	/// <summary>
	/// Cached source; IsTransformerAvailable reads it only for file targets.
	/// </summary>
	ISource                  _iSource         = null;

	//--- asynch support
	Thread                      th_exporterThread;
	/// <summary>
	/// Signaled means no export thread is running; Init creates it signaled so that the first Do
	/// can start one.
	/// </summary>
	ManualResetEvent            th_exportDoneEvent;
	bool                        th_exportSuccess;
	/// <summary>
	/// Serializes the native parameter-set and mark-in/out calls and ResetState.
	/// </summary>
	object                      _objSync         = new object();
	object						_exportingLock   = new object();
	[return: MarshalAs(UnmanagedType.U1)]
	public  delegate bool       ExportAction();
	public  delegate void       ExportSimpleAction(); // delegate for OnNotification
	#endregion
	#region Properties
	/// <summary>
	/// Returns a new filtered list on each read, so callers always see the filter applied to the
	/// current target type and source.
	/// </summary>
	public override IList<IOperatorTypeDescription> CompatibleTransformers
	{
		get
		{
			// lazy-initiated list of transformers
			if (_transformers == null || _transformers.Count == 0)
			{
				// Enumerates when the list is missing and also when it is empty, so an empty
				// result is retried on the next read.
				EnumerateTransformers();
			}

			if (_transformers.Count == 0)
			{
				// Null, not an empty list, when no transformer is known at all; a filter that
				// removes every transformer still returns an empty list.
				return null;
			}

			// At this point _transformers are all the transformers; filter the list before returning
			IList<IOperatorTypeDescription> result = new List<IOperatorTypeDescription>();
			foreach(IOperatorTypeDescription currentTransformer in _transformers)
			{
				if (IsTransformerAvailable(_host, currentTransformer))
				{
					result.Add(currentTransformer);
				}
			}

			return result;
		}
	}

	public override IList<IOperatorEditorDescription> CompatibleEditorDescriptions
	{
		get 
		{
			lock(this)
			{
				// Enumerated on first use, as the transformer list is.
				if (_supportedTransformEditorDescriptions == null)
					EnumerateTransformers();
				return _supportedTransformEditorDescriptions;
			}
		}
	}

	public override OperatorId CurrentTransformer
	{
		get
		{
			lock(this)
			{
				return _currentTransformerID;
			}
		}
		set
		{
			lock(this)
			{
				// The transformer list must already be enumerated, because this setter reads
				// _transformers directly.
				uint cTransformers = (uint)_transformers.Count;
				for (uint i = 0; i < cTransformers; ++i)
				{
					Guid operatorID = _transformers[(int)i].ID.Operator;
					// Matches on the operator GUID, but it acts only when the full ID differs from
					// the current one. Setting the current transformer again, or an unknown one,
					// leaves every value and the native state untouched. Example: with
					// transformers [A, B] and value = B's ID while A is current, the index becomes
					// 1.
					if (value.Operator == operatorID && value != _currentTransformerID)
					{
						_currentTransformerIndex = (int)i;
						_currentTransformerID    = _transformers[(int)i].ID;

						_host.OnPropertyChanged("CurrentTransformer");
						unsafe
						{
							// The order matters: the export format is updated first, then the
							// module definition is rebuilt and pushed, and finally the sequence
							// info is sent.
							exporter.CModuleManagerState_UpdateExportFormat(_pModuleManagerState);
							_update_module_definition();
							exporter.CModuleManagerState_SetModuleDefinition(_pModuleManagerState, _pModuleDefinition);
						}
						OnSetSequenceInfo();
						return;
					}
				}
			}
			// Keeps the instance reachable until the native calls above finish, so finalization
			// can't release the native state during them.
			GC.KeepAlive( this );
		}
	}

	public override IOperatorEditorDescription CurrentTransformerEditorDescription
	{
		get 
		{
			// The three lists from EnumerateTransformers share one index, so
			// _currentTransformerIndex must be in range for all of them.
			return _supportedTransformEditorDescriptions[_currentTransformerIndex];
		}
	}

	public override IOperatorTypeDescription CurrentTransformerTypeDescription
	{
		get
		{
			return _transformers[_currentTransformerIndex];
		}
	}

	public override IOperatorProperty CurrentTransformerParameterSet
	{
		get
		{
			return _supportedTransformParameterSets[_currentTransformerIndex];
		}
		set
		{
			// Parameter sets are applied through SetAsActiveParameterSet, not through this setter.
			throw new InvalidOperationException("Method is not implemented");
		}
	}

	public override IList<IOperatorPreset> CurrentTransformerPresets
	{
		get
		{
			OperatorId invalidID = OperatorId.Empty;
			// Null after ResetState or before any transformer has been chosen.
			if (this.CurrentTransformer == invalidID)
				return null;

			IOperatorEditorDescription editor = this.CurrentTransformerEditorDescription;
			if (editor == null)
				return null;

			IList<IOperatorPreset> availablePreset = new List<IOperatorPreset>();
			foreach (IOperatorPreset iter in editor.Presets)
			{
				// A preset is kept only if it suits the cached video format and its codec passes
				// IsPresetCodecAvailable.
				if (CExportModuleUtils.IsPresetAvailable(iter, _videoFormat) && IsPresetCodecAvailable(iter))
					availablePreset.Add(iter);
			}
			return availablePreset;
		}
	}
	#endregion // Properties

	public static CEnumeratorModuleManager Instance()
	{
		lock(typeof( CEnumeratorModuleManager ))
		{
			if (_instance == null)
			{
				_instance = new CEnumeratorModuleManager();
			}
			return _instance;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override unsafe bool Init( ITransformerEnumeratorHost host )
	{
		// Resets the index and creates a new native state on every call.
		lock(this)
		{
			_currentTransformerIndex = 0;

			_pModuleManagerState = exporter.CModuleManagerState_new();

			_host = host;

			// From here on, each document change refreshes the cached document, source and format.
			_host.DocumentIdChanged += new EventHandler<EventArgs>(OnHostDocumentIdChanged);
			th_exportDoneEvent  = new ManualResetEvent(true);
			th_exportSuccess = false;
			GC.KeepAlive( this );
		}
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool CanDo(ref PluginMediaInfo pluginInfo)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public override bool Do([MarshalAs(UnmanagedType.U1)] bool isSourcesChanged)
	{
		lock( this )
		{
			// WaitOne(0) tests the event without blocking. The event is reset before the thread
			// starts, so a second Do returns false until the running export sets the event again.
			if (th_exportDoneEvent.WaitOne(0))
			{
				Thread thread;						
				th_exporterThread = thread = new Thread(new ThreadStart(ExportThreadProc));
				thread.Name = "PCLS Notification Manager";
				th_exporterThread.IsBackground = true;
				th_exportDoneEvent.Reset();
				th_exporterThread.Start();
				return true;
			}
			return false;
		}
	}
	#region Private Method
	/// <summary>
	/// Queries the source at time zero; a null source or a failed query yields null.
	/// </summary>
	private ValueType GetDocumentVideoFormat(ISource iSource)
	{
		ValueType documentVideoFormat = null;
		if (iSource == null)
			return null;

		
		VideoSourceInfo videoSourceInfo = new VideoSourceInfo();
		MTime time = MTime.Zero;
		if (iSource.GetVideoSourceInfo(time, out videoSourceInfo))
		{
			documentVideoFormat = videoSourceInfo.VideoFormat;
		}
		return documentVideoFormat;			
	}
	/// <summary>
	/// Follows the chain from export document to root export collection to source document to
	/// source. A missing link returns null.
	/// </summary>
	private ISource GetSource()
	{
		lock (this)
		{
			_exportDocument.Refresh();
			IExportCollection exportObject = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
			if (exportObject != null)
			{
				IDocument sourceDocument = PublicInterface.Get<IDocumentManager>().GetDocument(exportObject.SourceDocumentId);
				if (sourceDocument != null)
				{
					ISource iSrc = CExportModuleUtils.GetSource(sourceDocument);
					if (iSrc != null)
					{
						return iSrc;
					}
				}
			}
			return null;
		}
	}

	private void OnHostDocumentIdChanged(object sender, EventArgs e)
	{
		// Ignores changes for an empty target engine or one not listed in _compatibleEngines,
		// which leaves the earlier cached values in place.
		if (_host.TargetEngine == Guid.Empty)
			return;

		System.Guid targetEngineID = _host.TargetEngine;
		if (!_compatibleEngines.Contains(targetEngineID))
			return;

		// ready for business
		IDocumentManager documentManager	= PublicInterface.Get<IDocumentManager>();
		_exportDocument						= documentManager.GetDocument(_host.DocumentId);
		ISource iSource						= this.GetSource();
		_iSource							= iSource;

		_videoFormat						= GetDocumentVideoFormat(iSource);
	}

	/// <summary>
	/// All three lists are copied from the shared CExportModuleManager after it re-enumerates, so
	/// they stay index-aligned.
	/// </summary>
	private void EnumerateTransformers()
	{
		lock(this)
		{
			CExportModuleManager.Instance().EnumerateTransformers();


			_transformers					= CExportModuleManager.Instance().GetTransformers();
			_supportedTransformParameterSets= CExportModuleManager.Instance().GetParameterSets();
			_supportedTransformEditorDescriptions = CExportModuleManager.Instance().GetEditorDescriptions();
		}
	}
	[return: MarshalAs(UnmanagedType.U1)]
	private unsafe bool OnSetSequenceInfo()
	{
		bool bReturn = false;
		// The native call reports success as a non-negative result.
		bReturn = exporter.CModuleManagerState_SetSequenceInfo(_pModuleManagerState, _host) >= 0;

		GC.KeepAlive( this );
		return bReturn;			
	}
	[return: MarshalAs(UnmanagedType.U1)]
	private bool OnSetAsActiveParameterSet()
	{
		// Returns false when the export document has no export collection at its root.
		bool rv = false;
		_exportDocument.Refresh();			
		IExportCollection exportObject = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
		if ( exportObject != null )
		{
			IOperatorProperty parameterSet = exportObject.ParameterSet;
			rv =SetAsActiveParameterSet(parameterSet);
		}
		return rv;
	}

	private void OnSetAsActiveParameterSetFailed()
	{
		// Notifications carry only a name and an empty payload.
		_host.OnNotification(new NotificationEventArgs("SetAsActiveParameterSetFailed", String.Empty));
	}
	private void OnActivationFeatureFailed()
	{
		_host.OnNotification(new NotificationEventArgs("ActivationFeatureFailed", String.Empty));
	}
	private void OnInvalidParameterSet()
	{
		_host.OnNotification(new NotificationEventArgs("InvalidParameterSet", String.Empty));
	}

	/// <summary>
	/// Maps each target type to the one category it accepts; the device target and the MyDvd target
	/// both accept Device transformers. Only file targets also check the source: the source's
	/// category flags and the transformer's supported categories must share a bit. Example: 0b0110
	/// &amp; 0b0100 = 0b0100 &gt; 0, which gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	private bool IsTransformerAvailable(ITransformerEnumeratorHost host, IOperatorTypeDescription transformer)
	{
		Guid targetGuid = ExporterDefines.FileTargetGuid;
		if (host.TargetType == targetGuid)
		{
			if (transformer.Category == OperatorCategory.File)
			{
				ISource iSource = _iSource;
				if (iSource != null && (iSource.Categories & transformer.SupportedSourceCategories) > 0)
					return true;
			}
		}
		targetGuid = ExporterDefines.DvdTargetGuid;
		if (host.TargetType == targetGuid)
		{
			if (transformer.Category == OperatorCategory.Disc)
				return true;
		}
		targetGuid = ExporterDefines.WebTargetGuid;
		if (host.TargetType == targetGuid)
		{
			if (transformer.Category == OperatorCategory.Web)
				return true;
		}
		targetGuid = ExporterDefines.DeviceTargetGuid;
		if (host.TargetType == targetGuid)
		{
			if (transformer.Category == OperatorCategory.Device)
				return true;
		}
		targetGuid = ExporterDefines.MyDvdTargetGuid;
		if (host.TargetType == targetGuid)
		{
			if (transformer.Category == OperatorCategory.Device)
				return true;
		}
		return false;
	}		
	[return: MarshalAs(UnmanagedType.U1)]
	private bool IsPresetCodecAvailable(IOperatorPreset preset)
	{
		_exportDocument.Refresh();
		IOperatorProperty opProperty;			
		IExportCollection exportObject = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
		if (exportObject != null)
		{
			opProperty = exportObject.ParameterSet;		
			RTFx2Wrapper wrapper = new RTFx2Wrapper();
			if ( wrapper.Properties_ApplyPreset(opProperty, preset) == true)
			{
				return CExportModuleUtils.IsPresetCodecAvailable(opProperty);
			}				
		}
		return true;
	}
	#endregion
	#region Public Method

	/// <summary>
	/// Both branches release the native state first; the finally block still runs the base Dispose
	/// with the same flag if that release throws.
	/// </summary>
	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			try
			{
				ReleaseNativeState();
			}
			finally
			{
				base .Dispose(true);
			}
		}
		else
		{
			try
			{
				ReleaseNativeState();
			}
			finally
			{
				base .Dispose(false);	
			}
		}
	}
	
	private void OnPropertyChanged(string propertyName)
	{
		_host.OnPropertyChanged(propertyName);
	}


	/// <summary>
	/// Get a IOperatorPropertyDescription that describes the parameter set of CurrentTransformer
	/// </summary>
	/// <returns>IOperatorPropertyDescription</returns>
	public override IOperatorPropertyDescription GetCurrentTransformerParameterSetDescription()
	{
		COperatorPropertyDescription result = null;

		_exportDocument.Refresh();

		IExportCollection exportObject = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
		if (exportObject != null)
		{
			// I have the Export's document
			IOperatorEditorDescription editorDescription	= CurrentTransformerEditorDescription;
			IOperatorProperty set							= exportObject.ParameterSet;
			if (set!=null)
			{
				List<string> propertyDescriptionValues			= new List<string>();
				string _do										= (CExportModuleUtils.GetParameterSetVideoDescription(editorDescription, set));
				propertyDescriptionValues.Add(_do); 
				propertyDescriptionValues.Add(CExportModuleUtils.GetParameterSetAudioDescription(editorDescription, set));
				string _presetDescription = string.Empty;
				if (exportObject.Preset != null)
					_presetDescription = exportObject.Preset.PresetDescription;
				result = new COperatorPropertyDescription(_presetDescription, propertyDescriptionValues);
				object[] args = new object[]{};
				DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::GetCurrentTransformerParameterSetDescription\n", args);
			}
		}
		return result;

	}


	/// <summary>
	/// Same lookup as the parameter-set description, but the values list holds media details 0 to
	/// 6, in that index order.
	/// </summary>
	public override IOperatorPropertyDescription GetCurrentTransformerParameterMediaDetails()
	{
		COperatorPropertyDescription result = null;

		_exportDocument.Refresh();

		IExportCollection exportObject = _exportDocument.GetObject(_exportDocument.RootObjectId).As<IExportCollection>();
		if (exportObject != null)
		{
			// I have the Export's document
			IOperatorEditorDescription editorDescription	= CurrentTransformerEditorDescription;
			IOperatorProperty set							= exportObject.ParameterSet;
			if (set!=null)
			{
				List<string> propertyDescriptionValues	= new List<string>();

				string _do;
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 0));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 1));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 2));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 3));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 4));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 5));
				propertyDescriptionValues.Add(_do);
				_do = (CExportModuleUtils.GetParameterMediaDetails(editorDescription, set, 6));
				propertyDescriptionValues.Add(_do);

				string _presetDescription = string.Empty;
				if (exportObject.Preset != null)
					_presetDescription = exportObject.Preset.PresetDescription;
				result = new COperatorPropertyDescription(_presetDescription, propertyDescriptionValues);
				object[] args = new object[]{};
				DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::GetCurrentTransformerParameterSetDescription\n", args);
			}
		}
		return result;

	}
	#region Public Method Non-threading
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public virtual bool SetAsActiveParameterSet(IOperatorProperty parameterSet)
	{
		int iErrerMessage;			
		bool rv = false;
		lock(_objSync)
		{
			if (parameterSet != null)
			{
				if ( exporter.CModuleManagerState_SetParameterSet( _pModuleManagerState, parameterSet ) >= 0 )
				{					
					iErrerMessage = exporter.CModuleManagerState_ActiveParameterSet(_pModuleManagerState);
					// Three specific activation codes each queue their own host notification
					// asynchronously through the dispatcher. Any other negative code returns false
					// without a notification.
					if (iErrerMessage == -2147467259)
					{
						object[] args = new object[]{};
						DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::SetAsActiveParameterSet - FAILD\n", args);
						
						object[] argsArray = new object[]{};
						_dispatcher.BeginInvoke(new ExportSimpleAction (OnSetAsActiveParameterSetFailed), argsArray);
					}
					else if (iErrerMessage == -2147467260)
					{
						object[] args = new object[]{};
						DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::ActivationFeatureFailed - FAILD\n", args);
						
						object[] argsArray = new object[]{};
						_dispatcher.BeginInvoke(new ExportSimpleAction (OnActivationFeatureFailed), argsArray);
					}
					else if (iErrerMessage == -2147024809)
					{
						object[] args = new object[]{};
						DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::SetAsActiveParameterSet - FAILD\n", args);
						
						object[] argsArray = new object[]{};
						_dispatcher.BeginInvoke(new ExportSimpleAction (OnInvalidParameterSet), argsArray);
					}
					else if (iErrerMessage >= 0)
					{
						object[] args = new object[]{};
						DebugLog.Traceln(458u, 0u, "EnumeratorModuleManager::SetAsActiveParameterSet - OK\n", args);
						rv = true;
					}
				}
			}
		}
		GC.KeepAlive( this );
		return rv ;
	}
	/// <summary>
	/// True when the native state accepts the range with a non-negative result.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	unsafe public virtual bool SetMarkInOut(MTime markIn, MTime markOut)
	{			
		bool rv = false;
		lock(_objSync)
		{				
			if (exporter.CModuleManagerState_SetMarkInOut(_pModuleManagerState, markIn, markOut) >= 0)
			{
				rv = true;
			}
		}
		GC.KeepAlive( this );
		return rv ;
	}		
	// The export commands and the service's Load reach this state through Get(typeof(IExportManagerState)).
	public override object Get(Type type)
	{
		return type == typeof(IExportManagerState) ? this : base.Get(type);
	}
	/// <summary>
	/// After a reset, CurrentTransformerPresets returns null, and setting any listed transformer
	/// counts as a change.
	/// </summary>
	public virtual void ResetState()
	{			
		lock (_objSync)
		{
			_currentTransformerIndex = 0;
			_currentTransformerID = OperatorId.Empty;
		}
	}
	#endregion
	#endregion
}
