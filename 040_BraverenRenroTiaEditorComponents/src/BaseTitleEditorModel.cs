/*
 * Base model for title editors that links a document and an adapter whose Titler raises change
 * events. It forwards each event to the UI thread through the application dispatcher at Send
 * priority, for derived classes to handle in virtual methods. Setting the adapter or the document
 * moves the event handlers to the new object. InitializeModel runs once both are present, and
 * ResetModel runs when the adapter is cleared. The model also builds title commands stamped with
 * the adapter's ids, lets a simulation be cancelled only while a flag is set, and reads drag
 * ranges from a KeyframeMunipulatorBase.
 */
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.Windows.Threading;
using System.Windows;
using System.Collections.Concurrent;

namespace Braveren.RenroTia.EditorComponents.Util
{
  public abstract class BaseTitleEditorModel : CommandEnabledModel, IPublicInterface, IBaseTitleEditorModel
  {
    #region Protected Members

    /// <summary>
    /// Signatures matching OnDocumentChangedUIThread and OnTitleChangedUIThread, so those methods
    /// can be queued through Dispatcher.BeginInvoke together with their arguments.
    /// </summary>
    protected delegate void OnDocumentChangedDelegate(IDocument Document, DocumentChangedEventArgs changedArgs);
    protected delegate void OnTitleChangedDelegate(TitleChangedEventArgs changedArgs);

    private Dispatcher _appDispatcher = null;
    private IDocument _document = null;
    private bool _isMenuMode = false;
    protected Braveren.AppFramework.ICommandRegistry _cmdReg;
    private Braveren.RenroTia.Api.IIMGAdapterModel _adapter = null;
    private bool _canCancel = false;
    private IPixieHelper _isFeatureEnabled;

    #region Helper Properties
    protected Dispatcher AppDispatcher
    {
      get
      {
        // Fetched from Application.Current on first read and reused afterwards.
        if (_appDispatcher == null) {
          _appDispatcher = Application.Current.Dispatcher;
        }
        return _appDispatcher;
      }
    }
    #endregion

    #endregion

    #region Public Interface
    public abstract string Description
    { get; }


    #region Document Changed Notification

    public void UnHookDocumentChanges()
    {
      if (_document != null) {
        _document.Changed -= OnDocumentChanged;
      }
    }

    public void HookDocumentChanges()
    {
      // Detaching first means a repeated call leaves the handler attached once rather than twice.
      UnHookDocumentChanges();

      if (_document != null) {
        _document.Changed += OnDocumentChanged;
        // Lets the derived model catch up with the document's current state, since changes made
        // while unhooked were never seen.
        ForceDocumentUpdate();
      }
    }

    protected abstract void ForceDocumentUpdate();

    public IDocument Document
    {
      get { return _document; }
      // Assigning the same document again returns at once, so neither OnDocumentSet nor
      // TryInitializeModel runs a second time.
      set {
        //only set document when changed
        if (_document == value) {
          return;
        }

        //unregister from old one
        if (_document != null) {
          _document.Changed -= OnDocumentChanged;
        }

        _document = value;
        // Runs after the field is updated but before the new document is subscribed, and also runs
        // when the new value is null.
        OnDocumentSet();

        //register on new one
        if (_document != null) {
          _document.Changed += OnDocumentChanged;
          // Only a non-null document triggers initialization; clearing the document does not reset
          // the model.
          TryInitializeModel();
        }
      }
    }

    private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
    {
      if ((AppDispatcher != null) && (sender is IDocument)) {
        // BeginInvoke queues the call and returns at once, so OnDocumentChangedUIThread runs later
        // on the dispatcher thread, ahead of lower-priority work; events whose sender is not an
        // IDocument are dropped.
        AppDispatcher.BeginInvoke(DispatcherPriority.Send, new OnDocumentChangedDelegate(OnDocumentChangedUIThread), sender as IDocument, e);
      }
    }

    public abstract void OnDocumentSet();

    public virtual void OnDocumentChangedUIThread(IDocument SenderDocument, DocumentChangedEventArgs changedArgs)
    { }
    #endregion

    #region IIMGAdapterModel Changed Notification


    public Braveren.RenroTia.Api.IIMGAdapterModel Adapter
    {
      get { return _adapter; }
      // There is no equality check, so reassigning the same adapter detaches and reattaches the
      // handler and repeats OnAdapterSet and TryInitializeModel.
      set {

        if (_adapter != null) {
          _adapter.Titler.Changed -= OnTitlerChanged;
        }

        _adapter = value;

        if (_adapter != null) {
          _adapter.Titler.Changed += OnTitlerChanged;
        }

        OnAdapterSet();
        TryInitializeModel();
      }
    }

    private void TryInitializeModel()
    {
      // Three outcomes: both present initializes, a missing adapter resets, and an adapter without
      // a document does nothing until a document arrives.
      if ((Adapter != null) && (Document != null)) {
        InitializeModel();
        return;
      }
      if (Adapter == null) {
        ResetModel();
      }
    }

    public virtual void OnAdapterSet()
    { }

    #region ITitler2.Changed
    private void OnTitlerChanged(object sender, TitleChangedEventArgs e)
    {
      // Queues only the event args, for OnTitleChangedUIThread on the dispatcher thread.
      AppDispatcher.BeginInvoke(DispatcherPriority.Send, new OnTitleChangedDelegate(OnTitleChangedUIThread), e);
    }
    public virtual void OnTitleChangedUIThread(TitleChangedEventArgs changedArgs)
    { }
    #endregion

    #endregion

    #region Title Command

    /// <summary>
    /// Returns null when no adapter is set; otherwise returns a registry command carrying the
    /// adapter's source and instance ids.
    /// </summary>
    public T CreateTitleCommand<T>() where T : class, ITitleCommand
    {
      if (Adapter == null) {
        return null;
      }

      T cmd = _cmdReg.CreateCommand<T>();
      cmd.SourceId = this.Adapter.SourceID;
      cmd.InstanceId = this.Adapter.IMGInstanceID;
      // Each new command clears the cancel flag, so AllowCancel must be called after creating a
      // command for CancelLastSimulationCommand to act.
      _canCancel = false;
      return cmd;
    }

    public void AllowCancel()
    {
      _canCancel = true;
    }

    /// <summary>
    /// Cancels last simulation command if there are any simulation commands in the command processor
    /// </summary>
    public void CancelLastSimulationCommand()
    {
      // Does nothing unless AllowCancel has been called since the last CreateTitleCommand.
      if (_canCancel) {
        CommandSequence.CancelSimulation();
      }
    }
    #endregion

    #region IsMenuMode
    public bool IsMenuMode
    {
      get { return _isMenuMode; }
      // Always runs the hook and raises PropertyChanged, even when the value is unchanged; the
      // hook sees the new value before listeners are notified.
      set {
        _isMenuMode = value;
        OnMenuModeChanged(_isMenuMode);
        OnPropertyChanged("IsMenuMode");
      }
    }

    protected virtual void OnMenuModeChanged(bool isMenuMode)
    {
      //to be overrided in derived Model classes
    }
    #endregion
    #endregion

    #region Constructor
    /// <summary>
    /// The registry is fetched once here, and CreateTitleCommand uses it.
    /// </summary>
    public BaseTitleEditorModel()
    {
      //Get command registry
      _cmdReg = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
    }
    #endregion


    #region Shut down & Initial state
    public abstract void InitializeModel();
    public abstract void ResetModel();

    public override bool Shutdown()
    {
      // If the base refuses to shut down, nothing is detached and false is returned.
      if (!base.Shutdown()) {
        return false;
      }

      // The field is cleared directly rather than through Adapter, so OnAdapterSet and ResetModel
      // are not called during shutdown.
      if (_adapter != null) {
        _adapter.Titler.Changed -= OnTitlerChanged;
        _adapter = null;
      }

      if (_document != null) {
        _document.Changed -= OnDocumentChanged;
      }

      // Going through the setter calls OnDocumentSet with null; TryInitializeModel is skipped
      // because the new value is null.
      this.Document = null;
      return true;
    }
    #endregion

    #region IsObjectlayer
    public bool IsObjectLayerType(int ID)
    {
      if (Adapter == null) {
        return false;
      }

      return this.Adapter.Titler.IsObjectLayerType(ID);
    }
    #endregion

    public IPixieHelper IsFeatureEnabled
    {
      get
      {
        if (_isFeatureEnabled == null)
          _isFeatureEnabled = Braveren.AppFramework.PublicInterface.Get<IPixieHelper>();
        return _isFeatureEnabled;
      }
    }

    /// <summary>
    /// Checks the min  / max drag values for a given property value and modifies the specified drag range.
    /// </summary>
    /// <param name="item">property value</param>
    /// <param name="frameLength">Frame length</param>
    /// <param name="duration">Length of the effect</param>
    /// <param name="munipulator">keyframe munipulator used</param>
    /// <param name="min">return the min</param>
    /// <param name="max">return the max</param>
    public void GetDragRange(object item, double frameLength, double duration, KeyframeMunipulatorBase munipulator, out double min, out double max)
    {
      // NaN outputs mean there is no range. They stay NaN when the manipulator is null, when item
      // is not an ExtendedParameterValueProperty, or when either bound comes back NaN. For
      // example, MinShiftTime 0.5 with MaxShiftTime NaN leaves both outputs NaN.
      min = double.NaN;
      max = double.NaN;
      if (munipulator == null)
        return;

      ExtendedParameterValueProperty tppItem = item as ExtendedParameterValueProperty;
      if (tppItem != null) {
        // The item's Duration is overwritten before the range is requested, so this call changes
        // the item as a side effect.
        tppItem.Duration = duration;

        DragRange ranges = munipulator.GetDragRange(tppItem, frameLength);
        if (double.IsNaN(ranges.MaxShiftTime) || double.IsNaN(ranges.MinShiftTime))
          return;

        min = ranges.MinShiftTime;
        max = ranges.MaxShiftTime;
      }
    }
  }
}
