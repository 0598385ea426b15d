/*
 * Drives the export screen. The constructor nests all the sub-models, and Initialize starts the
 * state manager, watches the export task manager and then initializes every nested model. Setting
 * a source closes the previous export document, asks the document manager for a new export
 * collection built from the source, and points the transformer service at it before announcing the
 * change. Edit commands are bound to the export collection's root and run through one command
 * sequence created on first use; each successful run announces the document again. The remaining
 * members forward queue work to the task manager and open the exported result in outside programs.
 */
namespace Braveren.RenroTia.EditorComponents.Export
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.IO;
  using System.Windows.Threading;

  using Braveren.AppFramework;
  using Braveren.AppFramework.WPF;
  using Braveren.LocalizationTools;
  using Braveren.RenroTia.Api;
  using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
  using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
  using Braveren.RenroTia.EditorComponents.Export.ExportProgress;
  using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
  using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
  using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;
  using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
  using Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction;
  using Braveren.RenroTia.EditorComponents.Export.Tools;
  using Braveren.RenroTia.EditorComponents.Export.VideoPreview;
  using Braveren.TaltaNia;
  using Braveren.TaltaNia.Commands.Export;


  /// <summary>
  /// The export screen's model: holds the export document built from the source document, the
  /// sub-models of the screen, and runs the export edit commands on the export collection.
  /// </summary>
  public class ExportModel : Model, IExportModel, INotifyPropertyChanging
  {
    /// <summary>
    /// Last smart-render judgement of the format model.
    /// </summary>
    public static bool judgeSmartFlag;

    /// <summary>
    /// Raised after every export document change, together with ExportDocumentChanged.
    /// </summary>
    public event EventHandler UpdateSmartStateHandle;
    public event EventHandler SourceChanged;
    public event EventHandler ExportDocumentChanged;
    public event EventHandlerT<string> ShowMessage;
    public event EventHandler NoticeInitDocument;
    /// <summary>
    /// Only ExportTabSelectIndex raises this, before its value changes.
    /// </summary>
    public event PropertyChangingEventHandler PropertyChanging;

    public ExportModel()
    {
      // Captured so that RefreshDocument can post document changes to the thread that created the
      // model.
      _dispatcher = Dispatcher.CurrentDispatcher;
      _exportStateManager = new ExportStateManager();

      // The sub-models are nested before any of them is initialized, since each looks the others
      // up through this model in its Initialize.
      _controlPanelModel = AddModel<IExportControlPanelModel>();
      _exportTypeSelectorModel = AddModel<IExportTypeSelectorModel>();
      _exportFormatModel = AddModel<IExportFormatModel>();
      _targetDriveModel = AddModel<ITargetDriveModel>();
      _projectBinsTagModel = AddModel<IProjectBinsTagModel>();
      _projectBinsTagTreeModel = AddModel<IProjectBinsTagTreeModel>();
      _exportDVDModel = AddModel<IExportDVDModel>();
      AddModel<IPresetFormatModel>();
      _videoPreviewModel = AddModel<IVideoPreviewModel>();
      _progressModel = AddModel<IExportProgressModel>();
      _triggerActionModel = AddModel<ITriggerActionModel>();
    }

    /// <summary>
    /// Creates an instance for the interface type T through ClassTypeImplementingInterface and
    /// nests it. The preset format model is nested but not kept in a field; other code finds it
    /// again through FindModel.
    /// </summary>
    private T AddModel<T>() where T : class, IModel
    {
      T model = ClassTypeImplementingInterface.CreateInstance<T>();
      AddNestedModel(model);
      return model;
    }

    #region IModel
    public string Description
    {
      get { return "Export model"; }
    }

    public override void Initialize(MVCInfo info)
    {
      base.Initialize(info);
      _exportStateManager.Initialization();
      IExportTaskManager exportManager = ExportManager;
      if (exportManager != null)
        exportManager.PropertyChanged += OnExportManagerPropertyChanged;
      // Each nested model receives the same MVCInfo. ExportDVDModel's Initialize throws when it
      // cannot find this model as its parent.
      foreach (IModel model in NestedModels)
        model.Initialize(info);
    }

    public override bool Shutdown()
    {
      IExportTaskManager exportManager = ExportManager;
      if (exportManager != null)
        exportManager.PropertyChanged -= OnExportManagerPropertyChanged;
      // The base shutdown runs before the state manager stops and before the export document is
      // closed, and its result is returned unchanged.
      bool result = base.Shutdown();
      _exportStateManager.DeInitialization();
      CloseExportDocument();
      return result;
    }
    #endregion

    #region Document
    public void InitializeDocument(IDocument source, bool isTargetDocument, bool isSubProject = false, String subProjectName = null)
    {
      // Runs synchronously, unlike RefreshDocument, and raises NoticeInitDocument only after the
      // document is set.
      SetDocument(source, isTargetDocument, isSubProject, subProjectName);
      if (NoticeInitDocument != null)
        NoticeInitDocument(this, EventArgs.Empty);
    }

    /// <summary>
    /// The document is set on the dispatcher; DocumentUpdateOperation lets callers wait for it.
    /// </summary>
    public void RefreshDocument(IDocument source, bool isTargetDocument, bool isSubProject = false, String subProjectName = null)
    {
      // Only the latest operation is kept, so an earlier pending one can no longer be reached
      // through DocumentUpdateOperation.
      _documentUpdateOperation = _dispatcher.BeginInvoke(new Action(() => SetDocument(source, isTargetDocument, isSubProject, subProjectName)));
    }

    private void SetDocument(IDocument source, bool isTargetDocument, bool isSubProject, string subProjectName)
    {
      // The old export document is closed before the fields are reset. Both references are then
      // cleared, so a failed lookup leaves no document behind.
      CloseExportDocument();
      _isTargetDocument = isTargetDocument;
      _isSubProject = isSubProject;
      _subProjectName = subProjectName;
      _sourceDocument = null;
      _exportDocument = null;
      IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
      if (source != null && documentManager != null)
      {
        // The source is the movie or disc project (the export editor's target document) or a copy
        // of a queued task's source; the export is made from an export collection of it.
        _sourceDocument = source;
        _exportDocumentId = documentManager.NewExportCollectionDocument(source.DocumentId, source.Name);
        // A returned uint.MaxValue is treated as failure and leaves no export document. The id is
        // still stored, and CloseExportDocument skips that value.
        _exportDocument = _exportDocumentId == uint.MaxValue ? null : documentManager.GetDocument(_exportDocumentId);
      }
      // The transform service exports this document with the export modules' engine.
      ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
      if (_exportDocument != null && transformerService != null)
      {
        transformerService.TargetEngine = ExporterDefines.EngineGuid;
        transformerService.SetDocument(_exportDocument.DocumentId);
      }
      // Raises the source-derived names first, then SourceChanged, then the export document change
      // with its refresh.
      OnPropertyChanged("IsTargetDocument");
      OnPropertyChanged("IsDVDProject");
      OnPropertyChanged("SourceName");
      OnPropertyChanged("ProjectName");
      OnPropertyChanged("DocumentIdChanged");
      OnPropertyChanged("ExportVideoFormat");
      if (SourceChanged != null)
        SourceChanged(this, EventArgs.Empty);
      RaiseExportDocumentChanged();
    }

    private void CloseExportDocument()
    {
      // uint.MaxValue means no export document is open, so repeated calls never close the same
      // document twice.
      if (_exportDocumentId == uint.MaxValue)
        return;
      IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
      if (documentManager != null)
        documentManager.CloseDocument(_exportDocumentId);
      // The id is reset even without a document manager, so it is never closed later.
      _exportDocumentId = uint.MaxValue;
    }

    private static IExportCollection GetExportCollection(IDocument document)
    {
      // A null document or a missing root object gives null rather than throwing.
      IObjectSnapshot root = document == null ? null : document.GetObject(document.RootObjectId);
      return root == null ? null : root.As<IExportCollection>();
    }

    private ISequence GetSourceSequence()
    {
      IObjectSnapshot root = _sourceDocument == null ? null : _sourceDocument.GetObject(_sourceDocument.RootObjectId);
      // Returns null without a source or when the source root does not expose ISequence; the
      // chapter list and video format then fall back to empty values.
      return root == null ? null : root.As<ISequence>();
    }

    private void RaiseExportDocumentChanged()
    {
      // The document is refreshed before listeners run, so they read the current collection.
      if (_exportDocument != null)
        _exportDocument.Refresh();
      OnPropertyChanged("ExportCollection");
      if (ExportDocumentChanged != null)
        ExportDocumentChanged(this, EventArgs.Empty);
      if (UpdateSmartStateHandle != null)
        UpdateSmartStateHandle(this, EventArgs.Empty);
    }

    public DispatcherOperation DocumentUpdateOperation
    {
      get { return _documentUpdateOperation; }
    }

    public IExportCollection ExportCollection
    {
      get { return GetExportCollection(_exportDocument); }
    }
    #endregion

    #region Commands
    public void ExecuteApplyPresetCommand(IOperatorPreset preset)
    {
      IExportApplyPresetCommand command = CreateCommand<IExportApplyPresetCommand>();
      if (command == null)
        return;
      command.Preset = preset;
      // Preset and parameter set changes always commit.
      ExecuteCommand(command, true);
    }

    public void ExecuteApplyParameterSetCommand(String parameterSet)
    {
      IExportApplyParameterSetCommand command = CreateCommand<IExportApplyParameterSetCommand>();
      if (command == null)
        return;
      command.ParameterSet = parameterSet;
      ExecuteCommand(command, true);
    }

    public void ExecuteInterpolationCommand(OperatorInterpolationAction[] actions, bool commit, ref bool ModifiedByValidation)
    {
      IExportInterpolationCommand command = CreateCommand<IExportInterpolationCommand>();
      // A command that refuses the actions is dropped without running.
      if (command == null || !command.SetActions(actions))
        return;
      IExportCollection collection = ExportCollection;
      if (collection != null)
        command.EffectDuration = collection.MarkOut - collection.MarkIn;
      if (ExecuteCommand(command, commit))
        ModifiedByValidation = command.ModifiedByValidation;
    }

    public void ExecuteSelectTransformerCommand(OperatorId operatorId)
    {
      IExportSelectTransformerCommand command = CreateCommand<IExportSelectTransformerCommand>();
      if (command == null)
        return;
      command.Theme = operatorId;
      ExecuteCommand(command, true);
    }

    public void ExecuteSelectMarkInOutCommand(MTime markIn, MTime markOut)
    {
      IExportSelectMarkInOutCommand command = CreateCommand<IExportSelectMarkInOutCommand>();
      if (command == null)
        return;
      command.MarkIn = markIn;
      command.MarkOut = markOut;
      ExecuteCommand(command, true);
    }

    /// <summary>
    /// Null when there is no export document or no command registry.
    /// </summary>
    private T CreateCommand<T>() where T : class, IExportEditCommand
    {
      ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
      // Without a document there is no root id to bind to, so the command is refused before the
      // registry is used.
      if (registry == null || _exportDocument == null)
        return null;
      T command = registry.CreateCommand<T>();
      // A command that will not bind to the collection root is discarded.
      if (command == null || !command.SetExportCollection(_exportDocument.RootObjectId))
        return null;
      return command;
    }

    private bool ExecuteCommand(IExportEditCommand command, bool commit)
    {
      // One sequence serves every command of this model. Without a sequence manager the command
      // fails and no change is raised.
      if (_commandSequence == null)
      {
        ICommandSequenceManager manager = PublicInterface.Get<ICommandSequenceManager>();
        if (manager == null)
          return false;
        _commandSequence = manager.CreateCommandSequence("ExportModel Sequence");
      }
      // When commit is false the command runs as a simulation; a successful simulation still
      // raises the document change.
      command.Simulate = !commit;
      bool result = _commandSequence.Execute(command);
      if (result)
        RaiseExportDocumentChanged();
      return result;
    }
    #endregion

    #region Properties
    public int ExportTabSelectIndex
    {
      get { return _exportTabSelectIndex; }
      set
      {
        // Unlike the other setters, this one compares first and raises PropertyChanging before
        // storing the value.
        if (_exportTabSelectIndex == value)
          return;
        OnPropertyChanging("ExportTabSelectIndex");
        _exportTabSelectIndex = value;
        OnPropertyChanged("ExportTabSelectIndex");
      }
    }

    public int SelectQueueIndex
    {
      get { return _selectQueueIndex; }
      set
      {
        // The change is raised even when the index is unchanged.
        _selectQueueIndex = value;
        OnPropertyChanged("SelectQueueIndex");
      }
    }

    public bool IsDVDProject
    {
      get
      {
        IObjectSnapshot root = _sourceDocument == null ? null : _sourceDocument.GetObject(_sourceDocument.RootObjectId);
        // True only when the source root exposes IDVDProject; no source gives false.
        return root != null && root.As<IDVDProject>() != null;
      }
    }

    /// <summary>
    /// The sub-project's name, else the source file's name without extension, else the default.
    /// </summary>
    public string ProjectName
    {
      get
      {
        if (_isSubProject && !string.IsNullOrEmpty(_subProjectName))
          return _subProjectName;
        string sourceName = SourceName;
        // For example, a source named "Holiday.mp4" gives "Holiday".
        return string.IsNullOrEmpty(sourceName) ? DefaultProjectName : Path.GetFileNameWithoutExtension(sourceName);
      }
    }

    /// <summary>
    /// The folder a folder export writes into, named after the project.
    /// </summary>
    public string ExportDirectory
    {
      get { return ProjectName; }
    }

    public string DefaultProjectName
    {
      get { return LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/DefaultProjectName"); }
    }

    public string SourceName
    {
      get
      {
        if (_sourceDocument == null)
          return null;
        // Uses only the file name part of the full path, so "C:\Movies\Trip.wmv" gives "Trip.wmv".
        // A document without a file name uses its Name.
        return string.IsNullOrEmpty(_sourceDocument.FileName) ? _sourceDocument.Name : Path.GetFileName(_sourceDocument.FileName);
      }
    }

    public bool IsExportMyDVD
    {
      get { return _isExportMyDVD; }
      set
      {
        _isExportMyDVD = value;
        OnPropertyChanged("IsExportMyDVD");
        // ExportFileStream is derived from this flag, so both names are raised.
        OnPropertyChanged("ExportFileStream");
      }
    }

    public bool IsInitializeDocument
    {
      get { return _isInitializeDocument; }
      set
      {
        _isInitializeDocument = value;
        OnPropertyChanged("IsInitializeDocument");
      }
    }

    /// <summary>
    /// True while the export queue is being processed.
    /// </summary>
    public bool IsStartQueue
    {
      get
      {
        IExportTaskManager exportManager = ExportManager;
        // Reads the task manager on every call; OnExportManagerPropertyChanged raises the change
        // for bindings.
        return exportManager != null && exportManager.IsProccessing;
      }
    }

    public bool IsDeleteAllClickEnable
    {
      get { return _isDeleteAllClickEnable; }
      set
      {
        _isDeleteAllClickEnable = value;
        OnPropertyChanged("IsDeleteAllClickEnable");
      }
    }

    /// <summary>
    /// Whether the preview tab can be chosen; the view locks the tab that is not shown while an
    /// export runs.
    /// </summary>
    public bool IsPreviewTabEnabled
    {
      get { return _isPreviewTabEnabled; }
      set
      {
        _isPreviewTabEnabled = value;
        OnPropertyChanged("IsPreviewTabEnabled");
      }
    }

    public bool IsExportQueueTabEnabled
    {
      get { return _isExportQueueTabEnabled; }
      set
      {
        _isExportQueueTabEnabled = value;
        OnPropertyChanged("IsExportQueueTabEnabled");
      }
    }

    public bool IsTargetDocument
    {
      get { return _isTargetDocument; }
    }

    public VideoFormat ExportVideoFormat
    {
      get
      {
        // Returns a default VideoFormat when there is no sequence; otherwise GetVideoFormat
        // overwrites it.
        VideoFormat videoFormat = new VideoFormat();
        ISequence sequence = GetSourceSequence();
        if (sequence != null)
          sequence.GetVideoFormat(out videoFormat);
        return videoFormat;
      }
    }

    public ExportFileStreams ExportFileStream
    {
      get { return _isExportMyDVD ? ExportFileStreams.MyDVD : ExportFileStreams.VideoAndAudio; }
    }

    public IExportDVDModel ExportDVDModel { get { return _exportDVDModel; } }
    public ITargetDriveModel TargetDriveModel { get { return _targetDriveModel; } }
    public IProjectBinsTagTreeModel ProjectBinsTagTreeModel { get { return _projectBinsTagTreeModel; } }
    public IProjectBinsTagModel ProjectBinsTagModel { get { return _projectBinsTagModel; } }
    public IExportFormatModel ExportFormatModel { get { return _exportFormatModel; } }
    public ExportStateManager ExportStateManager { get { return _exportStateManager; } }
    public IExportControlPanelModel ControlPanelModel { get { return _controlPanelModel; } }
    public IExportTypeSelectorModel ExportTypeSelectorModel { get { return _exportTypeSelectorModel; } }
    public IExportProgressModel ProgressModel { get { return _progressModel; } }
    public IVideoPreviewModel VideoPreviewModel { get { return _videoPreviewModel; } }
    public ITriggerActionModel TriggerActionModel { get { return _triggerActionModel; } }

    /// <summary>
    /// The format view the export view shows; its selection names a queued task's format.
    /// </summary>
    public ExportFormatView ExportFormatView { get; set; }

    public IExportSettingsManager ExportSettingsManager
    {
      get { return PublicInterface.Get<IExportSettingsManager>(); }
    }

    public IExportTaskManager ExportManager
    {
      get { return PublicInterface.Get<IExportTaskManager>(); }
    }
    #endregion

    #region Queue
    /// <summary>
    /// Writes the current settings into the selected queue task.
    /// </summary>
    public void AsynCurTaskFromService()
    {
      IExportTaskManager exportManager = ExportManager;
      ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
      IExportTask task = exportManager == null ? null : exportManager.GetSelectedTask();
      // Nothing is written while the queue is processing or when no task is selected.
      if (task == null || transformerService == null || IsStartQueue)
        return;
      // The transformer service's settings, serialized, become the task data; empty data is
      // dropped.
      string data = transformerService.Save();
      if (string.IsNullOrEmpty(data))
        return;
      task.Data = data;
      task.FileName = _targetDriveModel.FileName;
      task.Destination = _targetDriveModel.CurrentDirectory;
      if (ExportFormatView != null)
      {
        // Format and preset are taken only when a format view is set, and missing selections
        // become empty strings.
        task.Format = ExportFormatView.SelectedTransformer != null ? ExportFormatView.SelectedTransformer.Name : string.Empty;
        task.Preset = ExportFormatView.SelectedPreset != null ? ExportFormatView.SelectedPreset.Name : string.Empty;
        task.Extension = ExportFormatView.GetExtension();
      }
      // The edited task replaces the task with the same ID.
      exportManager.ReplaceTask(task, task.ID);
    }

    /// <summary>
    /// Starts processing the export queue.
    /// </summary>
    public void StartQueue()
    {
      IExportTaskManager exportManager = ExportManager;
      // IsStartQueue is raised only when Start reports success. Later state changes arrive through
      // OnExportManagerPropertyChanged.
      if (exportManager != null && exportManager.Start())
        OnPropertyChanged("IsStartQueue");
    }

    /// <summary>
    /// Rebuilds the project bins tree when it does not hold the given bin yet.
    /// </summary>
    public void RefreshTagTree(string projectBin)
    {
      // Only the concrete tree type offers the containment check, so any other implementation is
      // left alone.
      ProjectBinsTagTreeModel tree = _projectBinsTagTreeModel as ProjectBinsTagTreeModel;
      if (tree != null && !tree.IsContainProjectBinsTag(projectBin))
        tree.RefreshTagTree();
    }

    private void OnExportManagerPropertyChanged(object sender, ExportTaskManagerPropertyChangedEventArgs e)
    {
      // Only the processing flag is mapped; other task manager changes are ignored.
      if (e.PropertyName == "IsProccessing")
        OnPropertyChanged("IsStartQueue");
    }
    #endregion

    #region Results
    /// <summary>
    /// The file the export wrote, as the target drive model noted it in the control panel (numbered when a file of the
    /// name was there and kept).
    /// </summary>
    private string ExportedFilePath
    {
      get { return _controlPanelModel.TargetFilePath; }
    }

    public void OpenExplorer()
    {
      string path = ExportedFilePath;
      // Falls back to the target directory when the exported file does not exist.
      ExportUtils.ShowInExplorer(File.Exists(path) ? path : _targetDriveModel.CurrentDirectory);
    }

    public void OpenMediaPlayer()
    {
      StartPlayer("wmplayer.exe");
    }

    public void OpenQuickTimePlayer()
    {
      StartPlayer("QuickTimePlayer.exe");
    }

    private void StartPlayer(string player)
    {
      string path = ExportedFilePath;
      if (!File.Exists(path))
        return;
      try
      {
        // The path is quoted so that spaces keep it as one argument. A player that cannot be
        // started throws Win32Exception, and its message goes to ShowMessage.
        Process.Start(player, "\"" + path + "\"");
      }
      catch (Win32Exception ex)
      {
        if (ShowMessage != null)
          ShowMessage(ex.Message);
      }
    }

    public void OpenWebBrowser()
    {
      string link = _progressModel.LinkToUploadedFile;
      // The link is handed to the shell, which opens it with the registered handler.
      if (!string.IsNullOrEmpty(link))
        Process.Start(link);
    }

    /// <summary>
    /// Opens the burn dialog on the exported file.
    /// </summary>
    public void BurnImage()
    {
      IExportTool exportTool = PublicInterface.Get<IExportTool>();
      if (exportTool != null)
        exportTool.BurnDVD(new List<string> { ExportedFilePath });
    }

    /// <summary>
    /// Opens the exported disc project in the program registered for its file type.
    /// </summary>
    public void ExportMyDVDFile()
    {
      string path = ExportedFilePath;
      if (!File.Exists(path))
        return;
      // Shell execution opens the file with the program registered for its type.
      Process.Start(path);
    }

    public List<IChapterInfo> GetChapterInfo()
    {
      List<IChapterInfo> chapters = null;
      ISequence sequence = GetSourceSequence();
      // A missing sequence, a false return or a null list all give a new empty list, so callers
      // never receive null.
      if (sequence == null || !sequence.GetChapterList(out chapters) || chapters == null)
        return new List<IChapterInfo>();
      return chapters;
    }

    /// <summary>
    /// The codec name of the source's video; the engine gives none, so it is empty and the format
    /// model falls back to AVC.
    /// </summary>
    public string GetVideoProjectCodec()
    {
      return string.Empty;
    }
    #endregion

    protected void OnPropertyChanging(string propertyName)
    {
      // Only ExportTabSelectIndex raises this.
      if (PropertyChanging != null)
        PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
    }

    #region Fields
    private readonly Dispatcher _dispatcher;
    private readonly ExportStateManager _exportStateManager;
    private readonly IExportControlPanelModel _controlPanelModel;
    private readonly IExportTypeSelectorModel _exportTypeSelectorModel;
    private readonly IExportFormatModel _exportFormatModel;
    private readonly ITargetDriveModel _targetDriveModel;
    private readonly IProjectBinsTagModel _projectBinsTagModel;
    private readonly IProjectBinsTagTreeModel _projectBinsTagTreeModel;
    private readonly IExportDVDModel _exportDVDModel;
    private readonly IVideoPreviewModel _videoPreviewModel;
    private readonly IExportProgressModel _progressModel;
    private readonly ITriggerActionModel _triggerActionModel;
    /// <summary>
    /// Created on the first ExecuteCommand and kept for the model's lifetime.
    /// </summary>
    private ICommandSequence _commandSequence;
    /// <summary>
    /// Holds the operation posted by the last RefreshDocument; it is null until the first refresh.
    /// </summary>
    private DispatcherOperation _documentUpdateOperation;
    private IDocument _sourceDocument;
    private IDocument _exportDocument;
    /// <summary>
    /// uint.MaxValue means no export document is open.
    /// </summary>
    private uint _exportDocumentId = uint.MaxValue;
    private bool _isTargetDocument;
    private bool _isSubProject;
    private string _subProjectName;
    private int _exportTabSelectIndex;
    /// <summary>
    /// -1 until a queue item is selected.
    /// </summary>
    private int _selectQueueIndex = -1;
    private bool _isExportMyDVD;
    private bool _isInitializeDocument;
    private bool _isDeleteAllClickEnable;
    /// <summary>
    /// Both tabs start enabled.
    /// </summary>
    private bool _isPreviewTabEnabled = true;
    private bool _isExportQueueTabEnabled = true;
    #endregion
  }
}
