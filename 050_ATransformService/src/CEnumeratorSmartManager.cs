/*
 * Offers the smart transformers to a host and runs the selected one on a background thread, then
 * passes the job's progress and result back to the host. Init stores the host and creates the done
 * event in the signaled state. It then enumerates the transformers into three parallel lists
 * (types, editor descriptions, parameter sets), and _currentTransformerIndex addresses all three.
 * Do starts a transformation thread only while that event is signaled, and the thread or its error
 * path sets it again. Do relies on Init having created the event. Instance returns one shared
 * object built on first use, and disposal from a finalizer clears it.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Threading;
using Braveren.TaltaNia.AssetDb;
using System.Windows;
using SmartInterfaces.Job;
using SmartInterfaces;


public partial class CEnumeratorSmartManager : BaseTransformerEnumerator, IJobProgress
{
    #region Parameters and XML-tags

    /// <summary>
    /// GetPluginPath uses these: each leading "../" on a relative module path removes one directory
    /// from the base path, with "/" as the separator.
    /// </summary>
    static string _relativePrefix = "../";
    static string _dirPrefix = "/";

    #endregion

    #region Fields

    /// <summary>
    /// State for one background run: the thread, an event that is signaled while no run is in
    /// progress, and the success flag the thread sets.
    /// </summary>
    private Thread th_exporterThread = null;
    private ManualResetEvent th_exportDoneEvent = null;
    private bool th_exportSuccess = false;
    /// <summary>
    /// Output file name handed to a managed plugin before it runs.
    /// </summary>
    private String th_filename;

    /// <summary>
    /// Created by Instance and cleared by CloseModuleDestructor, both under a lock on the type.
    /// </summary>
    private static CEnumeratorSmartManager _instance = null;
    /// <summary>
    /// Do clears this before each run, and a Canceled completion clears it too. The unmanaged path
    /// checks it once after loading the plugin.
    /// </summary>
    private bool _isCanceled = false;
    private bool _isSourcesChanged = false;
    private ITransformerPlugin _currentManagedPlugin = null;
    private ManagedPluginsLoader _managedPluginsLoader = null;
    private readonly NativeHostHandle _smartHostHolder;

    /// <summary>
    /// Progress range from the last Started call or Started event, 0 to 1 until then.
    /// </summary>
    private uint _dwMin = 0;
    private uint _dwMax = 1;

    private Braveren.TaltaNia.IOperatorManager _operatorManager = null;
    #endregion

    #region Properties

    /// <summary>
    /// The lock covers only the read of the reference; callers get the internal list itself and can
    /// see later additions.
    /// </summary>
    override public System.Collections.Generic.IList<IOperatorEditorDescription> CompatibleEditorDescriptions
    {
        get
        {
            lock (this)
            {
                return _supportedTransformEditorDescriptions;
            }
        }
    }

    /// <summary>
    /// The transformers the smart host's plug-ins added, read under the same lock as the editor
    /// descriptions.
    /// </summary>
    override public System.Collections.Generic.IList<IOperatorTypeDescription> CompatibleTransformers
    {
        get
        {
            lock (this)
            {
                return _transformers;
            }
        }
    }

    /// <summary>
    /// Accepts every media item, as the module manager does; the smart plug-ins judge the media
    /// when they run.
    /// </summary>
    public override bool CanDo(ref PluginMediaInfo pluginInfo)
    {
        return true;
    }

    /// <summary>
    /// Matches on the Operator GUID alone and ignores the engine and UI parts. The search is
    /// skipped when the value equals the current ID. On a match it records the index into the
    /// parallel lists and notifies the host. An ID that matches nothing leaves the selection as it
    /// was. Empty clears the ID without notifying and keeps the old index.
    /// </summary>
    override public OperatorId CurrentTransformer
    {
        set
        {
            lock (this)
            {
                if (value == OperatorId.Empty)
                    _currentTransformerID = OperatorId.Empty;
                else
                {
                    for (uint i = 0; i < _transformers.Count; i++)
                        if ((value.Operator == _transformers[(int)i].ID.Operator) &&
                            value != _currentTransformerID)
                        {
                            _currentTransformerIndex = (int)i;
                            _currentTransformerID = _transformers[(int)i].ID;
                            _host.OnPropertyChanged("CurrentTransformer");
                            break;
                        }
                }
            }
        }

        get
        {
            lock (this)
            {
                return _currentTransformerID;
            }
        }
    }

    /// <summary>
    /// Reads the editor description at the current index without taking the lock. Returns null when
    /// no transformer is selected or the list is null.
    /// </summary>
    override public IOperatorEditorDescription CurrentTransformerEditorDescription
    {
        get
        {
            if ((_currentTransformerID != OperatorId.Empty) &&
                (_supportedTransformEditorDescriptions != null) &&
                (_supportedTransformEditorDescriptions.Count >= _currentTransformerIndex - 1))

                return _supportedTransformEditorDescriptions[_currentTransformerIndex];
            else
                return null;
        }
    }

    override public IOperatorTypeDescription CurrentTransformerTypeDescription
    {
        get
        {
            if ((_currentTransformerID != OperatorId.Empty) &&
                (_transformers != null) &&
                (_transformers.Count >= _currentTransformerIndex - 1))
            {
                return _transformers[_currentTransformerIndex];
            }

            return null;
        }
    }

    /// <summary>
    /// The setter discards the value; parameter sets come only from enumeration.
    /// </summary>
    override public IOperatorProperty CurrentTransformerParameterSet
    {
        get 
        {
            if ((_currentTransformerID != OperatorId.Empty) &&
                (_supportedTransformParameterSets != null) &&
                (_supportedTransformParameterSets.Count >= _currentTransformerIndex - 1))
                return _supportedTransformParameterSets[_currentTransformerIndex];
            return null;
        }
		set { }
    }
	#endregion

    #region Public methods
    /// <summary>
    /// The type lock makes concurrent first calls share one instance instead of each building one.
    /// </summary>
    public static CEnumeratorSmartManager Instance()
    {
        lock (typeof(CEnumeratorSmartManager))
        {
            if (_instance == null)
            {
                _instance = new CEnumeratorSmartManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// The done event is created signaled before enumeration, so the first Do finds no run in
    /// progress. Always returns true.
    /// </summary>
    public override bool Init(ITransformerEnumeratorHost host)
    {
        _currentTransformerIndex = 0;
        _host = host;
        host.TransformationType = SmartTransformationType.Normal;
        th_exportDoneEvent = new ManualResetEvent(true);
        th_exportSuccess = false;
        InvokeEnumeration();
        return true;
    }

    /// <summary>
    /// Returns false without starting anything while the done event is unsignaled, that is, while
    /// an earlier thread is still running. The event is reset before Start so that a thread that
    /// finishes quickly sets it afterwards. Resetting after Start could undo that Set and block
    /// every later Do. The thread is a background thread, so it does not keep the process alive.
    /// </summary>
    public override bool Do(bool isSourcesChanged)
    {
        lock (this)
        {
            _isSourcesChanged = isSourcesChanged;

            if (!th_exportDoneEvent.WaitOne(0))
            {
				 Braveren.AppFramework.DebugLog.Traceln(Users.TransformService, Levels.Error, "Do invoked while previous transformation thread is not finished!!!", new object[0]);
                return false;
            }
            _isCanceled = false;

            th_exporterThread = new Thread(TransformationThreadProcessing);
            th_exporterThread.Name = "MELRONO Notification Manager";
            th_exporterThread.IsBackground = true;
            th_exportDoneEvent.Reset();

            th_exporterThread.Start();
        }
        return true;
    }

	 /// <summary>
	 /// When disposing, the nested finally blocks still run base disposal and release the host
	 /// handle if closing the module throws. The finalizer path only clears the shared instance and
	 /// the loader, then calls the base.
	 /// </summary>
	 protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                CloseModuleManual();
            }
            finally
            {
                try
                {
                    base.Dispose(true);
                }
                finally
                {
                    _smartHostHolder.Dispose();
                }
            }
        }
        else
        {
            try
            {
                CloseModuleDestructor();
            }
            finally
            {
                base.Dispose(false);
            }
        }
    }
    #endregion


    #region Private methods

    /// <summary>
    /// Runs under the same type lock as Instance, so a concurrent Instance call sees either the old
    /// object or null.
    /// </summary>
    private void CloseModuleDestructor()
    {
        lock (typeof(CEnumeratorSmartManager))
        {
            _instance = null;
            _managedPluginsLoader = null;
        }
    }

    #endregion

    #region IJobProgress Members

    public virtual event TransformationChangedEventHandler ProgressChanged;

    /// <summary>
    /// Copying the delegate to a local first means a subscriber removed between the null check and
    /// the call cannot cause a null invocation.
    /// </summary>
    protected virtual void raise_ProgressChanged(
        ProgressChangedAction action,
        ITransformationChangedEventArgs args)
    {
        TransformationChangedEventHandler handler = ProgressChanged;
        if (handler != null)
            handler(action, args);
    }

    public virtual void RaiseChanged(
        ProgressChangedAction action,
        ITransformationChangedEventArgs args)
    {
        raise_ProgressChanged(action, args);
    }

    public void Started(uint dwMin, uint dwMax)
    {
        this._dwMin = dwMin;
        this._dwMax = dwMax;
    }

    /// <summary>
    /// Started stores the range carried by the args. Completed casts the status and passes it to
    /// Completed. Step forwards the current position with the stage. Other actions are ignored.
    /// </summary>
    public void OnProgressChanged(ProgressChangedAction action, ITransformationChangedEventArgs args)
    {
        if (action == ProgressChangedAction.Started)
        {
            _dwMin = args.MinPos;
            uint max = args.MaxPos;
            _dwMax = max;
        }
        else if (action == ProgressChangedAction.Completed)
        {
            Completed((SmartInterfaces.Job.Status)args.Status);
        }
        else if (action == ProgressChangedAction.Step)        
        {
            // Every stage code, 0, 100, 101 or another, is reported as Transforming.
            UpdateEventArgs.SMARTStage stage = UpdateEventArgs.SMARTStage.Transforming;
            if (args.Stage == 0)
            {
                stage = UpdateEventArgs.SMARTStage.Transforming;
            }
            else if (args.Stage == 100)
            {
                stage = UpdateEventArgs.SMARTStage.Transforming;
            }
            else if (args.Stage == 101)
            {
                stage = UpdateEventArgs.SMARTStage.Transforming;
            }
            Progress(stage, args.CurrentPos);
        }
    }

    /// <summary>
    /// Completed and Canceled map to their own stages, and any other status maps to Failure, so the
    /// Transforming default is always replaced. Sends one update with an empty message. Nothing is
    /// sent while no host is set.
    /// </summary>
    public void Completed(SmartInterfaces.Job.Status eStatus)
    {
        if (_host != null)
        {
            UpdateEventArgs.SMARTStage stage = UpdateEventArgs.SMARTStage.Transforming;
            if (eStatus == SmartInterfaces.Job.Status.Completed)
            {
                stage = UpdateEventArgs.SMARTStage.Completed;
            }
            else if (eStatus == SmartInterfaces.Job.Status.Canceled)
            {
                stage = UpdateEventArgs.SMARTStage.Canceled;
                _isCanceled = false;
            }
            else
            {
                stage = UpdateEventArgs.SMARTStage.Failure;
            }

            string msg = "";

            UpdateEventArgs upevt = new UpdateEventArgs(
                stage, msg, 1000, 1, 1, 0, msg);

            _host.OnUpdate(upevt);
        }
    }
    #endregion
}
