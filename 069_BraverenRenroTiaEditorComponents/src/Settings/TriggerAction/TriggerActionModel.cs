/*
 * Runs the actions chosen for the end of an export: a sound, opening the result folder, a shutdown
 * prompt and importing the output into the media library. The flags are stored in the control
 * panel model and exposed here, with their change events relayed under this model's names.
 * Initialize must run after construction, because it finds the parent export model, the control
 * panel and the type selector and hooks their events. A single export is handled in the
 * transformation-finished handler. A queue run counts the checked Ready tasks when processing
 * starts, counts them down as each reaches Exported, and fires the actions once processing stops
 * at zero.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
using System.ComponentModel;
using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
using System.IO;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api;
using System.Media;
using System.Windows;
using System.Windows.Resources;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using System.Windows.Threading;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
using System.Diagnostics;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    /// <summary>
    /// Carries the answer to the shutdown prompt back to the raiser; handlers set NeedShutDown, and
    /// it stays false if none does.
    /// </summary>
    public class ShutDownEventArgs : EventArgs
    {
        public bool NeedShutDown { get { return _needShutDown; } set { _needShutDown = value; } }

        private bool _needShutDown = false;

        public ShutDownEventArgs()
        { 
        }
    }

    public class TriggerActionModel : Model, ITriggerActionModel
    {
        public TriggerActionModel()
        {
            // The transformer service is required, and construction fails without it.
            ITransformerService transformService = PublicInterface.Get<ITransformerService>();
            if (transformService == null)
            {
                throw new InvalidOperationException("Can not find transformer service");
            }

            this._transformerService = transformService;

            _soundPlayerAsync = new SoundPlayerAsync();
            // Captures the dispatcher of the constructing thread; ShutdownPC later runs the prompt
            // on it synchronously.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _exportManager = PublicInterface.Get<IExportTaskManager>();
            // Hooked in the constructor rather than in Initialize, so task changes are heard as
            // soon as the model exists; Shutdown removes it.
            _exportManager.TaskChanged += OnTaskChanged;
        }

        #region ITriggerActionModel Members

        public event EventHandler<ShutDownEventArgs> ShowShutDownDialog;

        public bool IsExportMyDVDFile
        {
            get
            {
                // Reads the type selector found in Initialize, so this getter needs Initialize to
                // have run.
                return _exportTypeSelectorModel.TargetType == ExporterDefines.MyDvdTargetGuid;
            }
        }

        public bool EnableAcousticNotification
        {
            get
            {
                // The four flags have no storage here; they read and write the control panel,
                // whose change events OnControlPanelPropertyChanged re-raises under these property
                // names.
                return _controlPanel.TriggerAcousticNotification;
            }
            set
            {
                _controlPanel.TriggerAcousticNotification = value;
            }
        }

        public bool EnableOpenFolder
        {
            get
            {
                return _controlPanel.TriggerOpenResultFolder;
            }
            set
            {
                _controlPanel.TriggerOpenResultFolder = value;
            }
        }

        public bool EnableShutdownPC
        {
            get
            {
                return _controlPanel.TriggerPCShutdown;
            }
            set
            {
                _controlPanel.TriggerPCShutdown = value;
            }
        }

        public bool EnableAddObjectIntoDatabase
        {
            get
            {
                return _controlPanel.TriggerAddToDatabase;
            }
            set
            {
                _controlPanel.TriggerAddToDatabase = value;
            }
        }

        /// <summary>
        /// Second gate for the single-export database import: both this and
        /// EnableAddObjectIntoDatabase must be true.
        /// </summary>
        private bool _enabledStateAddObjectIntoDatabase = true;
        /// <summary>
        /// 设置“入库”具有的是否可勾选的状态
        /// </summary>
        public bool EnabledStateAddObjectIntoDatabase
        {
            get { return _enabledStateAddObjectIntoDatabase; }
            set
            {
                if (_enabledStateAddObjectIntoDatabase != value)
                {
                    _enabledStateAddObjectIntoDatabase = value;
                    OnPropertyChanged(nameof(EnabledStateAddObjectIntoDatabase));
                }
            }
        }

        public void OnTaskChanged(object sender, ExportTaskChangedEventArgs e)
        {
            // Raised on every task change, because IsUpdateEnabled depends on which task is
            // selected.
            OnPropertyChanged("IsUpdateEnabled");

            if (e.ChangedProperty == "Selected")
            {
                // Selecting a task sets the database flag to whether that task has a project bin;
                // a task with an empty bin turns the flag off.
                EnableAddObjectIntoDatabase = !string.IsNullOrEmpty(e.ChangedTask.ExportProjectBin);
                OnPropertyChanged("EnableAddObjectIntoDatabase");
            }

            // 当任务完成后，对需要入库的任务进行入库处理.
            else if (e.ChangedProperty == "State")
            {
                // Each task that reaches Exported is imported if it has a bin, and it decrements
                // the queue counter that OnExportManagerPropertyChangedUI checks when processing
                // stops.
                if (e.ChangedTask.State == TaskState.Exported)
                {
                    if (!string.IsNullOrEmpty(e.ChangedTask.ExportProjectBin))
                        AddObjectIntoDatabase(e.ChangedTask.ExportFileFullName, e.ChangedTask.ExportProjectBin);
                    queueExportNumber--;
                }
            }
        }

        public void OnExportManagerPropertyChanged(object sender, ExportTaskManagerPropertyChangedEventArgs e)
        {
            // Without a running application there is no UI dispatcher, so the notification is
            // dropped.
            if (Application.Current == null) return;

            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                OnExportManagerPropertyChangedUI(e);
            }
            else
            {
                // Queued at Send, the highest dispatcher priority, so the UI handler runs ahead of
                // other pending work.
                dispatcher.BeginInvoke(DispatcherPriority.Send, new Action<ExportTaskManagerPropertyChangedEventArgs>(OnExportManagerPropertyChangedUI), e);
            }
        }

        public void OnExportManagerPropertyChangedUI(ExportTaskManagerPropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsProccessing")
            {
                // Processing started: mark a queue run and count the tasks that are both checked
                // and Ready; for example, three such tasks set the counter to 3.
                if (_exportManager.IsProccessing)
                {
                    startQueueExport = true;
                    queueExportNumber = 0;

                    foreach (IExportTask task in _exportManager.TaskList)
                    {
                        if (task.IsChecked && task.State == TaskState.Ready)
                        {
                            queueExportNumber++;
                        }            
                    }
                }
                else
                {
                    // Processing stopped: the actions fire only if this run was marked and every
                    // counted task reached Exported. With 3 counted and one failing, the counter
                    // stays at 1 and nothing fires. There is no database step here, since each
                    // task was imported in OnTaskChanged.
                    if (queueExportNumber == 0 && startQueueExport)
                    {
                        if(EnableAcousticNotification)
                            AcousticNotification();
                        if (EnableOpenFolder)
                            OpenResultFolder();
                        if(EnableShutdownPC)
                            ShutdownPC();
                    }
                }
            }
        }

        private void ExportStarted(object sender, EventArgs e)
        {
            // A non-queue export clears the queue marker, so
            // OnTransformerServiceTransformationFinished handles its completion.
            startQueueExport = false;
            queueExportNumber = 0;
        }
        #endregion

        #region private function
        private void AcousticNotification()
        {
            Uri uri = new Uri(@"pack://application:,,,/X_ExportComponents;component/Controls/completed.wav");
            StreamResourceInfo resourceInfo = Application.GetResourceStream(uri);
            // Loads the sound from the application's packed resources and hands the stream to the
            // player created in the constructor.
            _soundPlayerAsync.PlaySound(resourceInfo.Stream);
        }

        private void OpenResultFolder()
        {
            // Opens the path that the control panel holds as the export target.
            ExportUtils.ShowInExplorer(_controlPanel.TargetFilePath);
        }

        private void ShutdownPC()
        {
            // Invoke blocks until the prompt closes, so NeedShutDown is final when it is read;
            // with no subscriber, no prompt appears and nothing happens.
            _dispatcher.Invoke(new Action(() =>
            {
                ShutDownEventArgs args = new ShutDownEventArgs();
                if (ShowShutDownDialog != null)
                {
                    ShowShutDownDialog(this, args);
                    // Only a confirmed prompt runs the shutdown command, with -s and a zero delay.
                    if (args.NeedShutDown)
                        Process.Start("shutdown", "-s -t 0");
                }
            }));
        }


        private void AddObjectIntoDatabase(string filepath, string exportProjectBinsTag)
        {
            IMediaImportAccess mediaImportAccess = PublicInterface.Get<IMediaImportAccess>();
            // 只有媒体库已启动、需要输出到“仅文件”、“输出文件存在”才可以入库
            if (!string.IsNullOrEmpty(filepath)
                && mediaImportAccess != null
                && _exportModel.ExportTypeSelectorModel.GetExportType() ==ExporterDefines.FileTargetGuid
                && File.Exists(filepath))
            {
                // The file size feeds the job summary, the file metadata and the progress report,
                // all for a single file.
                FileInfo fileInfo = new FileInfo(filepath);
                long fileSize = fileInfo.Length;

                MediaImportJobSummary summary = new MediaImportJobSummary();
                summary.TotalFileCount = 1;
                summary.TotalByteCount = fileSize;

                // The import calls follow a fixed order: begin the job, prepare the file, report
                // progress, import, end the job. Progress is reported as the full size at once.
                mediaImportAccess.BeginJob(summary);

                MediaImportFileMetaData fileMetadata = new MediaImportFileMetaData
                {
                    FileSize = fileSize,
                };
                mediaImportAccess.PrepareFileImport(filepath, fileMetadata);

                mediaImportAccess.ReportProgress(fileSize);

                MediaImportFilePostMetaData postMetadata = new MediaImportFilePostMetaData();
                postMetadata.SystemTagsClassType = SystemTagsClass.ProjectBin;
                // Collections is set only for a non-empty tag; otherwise it keeps its default.
                if (!string.IsNullOrEmpty(exportProjectBinsTag))
                    postMetadata.Collections = new List<string>() { exportProjectBinsTag };

                try
                {
                    // A MediaImportException is swallowed, so EndJob still runs after it.
                    mediaImportAccess.ImportFile(postMetadata);
                }
                catch(MediaImportException)
                {
                }

                mediaImportAccess.EndJob(false, null, false);
            }
        }

        /// <summary>
        /// 检查是否选择了“入库项目素材夹目标”。若没有选择，则自动新建一个素材夹，并选中
        /// </summary>
        public void CheckSelectedProjectBins()
        {
            // Searches from the root model down for the tag tree; if none is found, nothing is
            // created.
            ProjectBinsTagTreeModel tagTreeModel = FindRootModel().FindModel(typeof(ProjectBinsTagTreeModel), true) as ProjectBinsTagTreeModel;

            if (tagTreeModel != null)
            {
                // “入库项目素材夹目标”中没有任何项目被选中，则自动新建“yyyy-mm-dd”的目标
                if (string.IsNullOrEmpty(JalreVia.ExportProjectBinsTag))
                {
                    string tag = DateTime.Now.ToString("yyyy-MM-dd");
                    string newTag = tag;
                    int index = 1;
                    // Appends a counter when the date tag already exists, with suffixes starting
                    // at (2). If both tag and tag(2) exist, the loop ends with tag(3).
                    while (tagTreeModel.IsContainProjectBinsTag(newTag))
                    {
                        index++;
                        newTag = string.Format("{0}({1})", tag, index.ToString());
                    }
                    
                    // The new tag is stored as the export bin tag, added to the tree and selected,
                    // so the import that follows uses it.
                    JalreVia.ExportProjectBinsTag = newTag;
                    tagTreeModel.AddNewTag(newTag);

                    JalreVia.ProjectBinSelectTag = newTag;
                }
            }
        }

        private void OnTransformerServiceTransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            // 如果正在执行队列导出任务，则不响应外部导出导出完毕后的动作
            if (startQueueExport)
                return;

            // Actions run only on success, in this order: sound, folder, shutdown prompt, database
            // import. ShutdownPC blocks until the prompt closes, so the import comes after it.
            if (e.IsSucceed)
            {
                if (EnableAcousticNotification)
                {
                    AcousticNotification();
                }

                if (EnableOpenFolder)
                {
                    OpenResultFolder();
                }

                if (EnableShutdownPC)
                {
                    ShutdownPC();
                }

                if (EnableAddObjectIntoDatabase && EnabledStateAddObjectIntoDatabase)
                {
                    // When the tag tree exists, CheckSelectedProjectBins fills an empty bin tag
                    // first, so the import receives a non-empty tag.
                    CheckSelectedProjectBins();
                    AddObjectIntoDatabase(_controlPanel.TargetFilePath, JalreVia.ExportProjectBinsTag);
                }
            }
        }

        private void OnControlPanelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Translates the control panel's property names to this model's names, so the view
            // relay refreshes the matching flags; other names are ignored.
            switch (e.PropertyName)
            {
                case "TriggerAcousticNotification":
                    {
                        OnPropertyChanged("EnableAcousticNotification");
                        break;
                    }
                case "TriggerAddToDatabase":
                    {
                        OnPropertyChanged("EnableAddObjectIntoDatabase");
                        break;
                    }
                case "TriggerPCShutdown":
                    {
                        OnPropertyChanged("EnableShutdownPC");
                        break;
                    }
                case "TriggerOpenResultFolder":
                    {
                        OnPropertyChanged("EnableOpenFolder");
                        break;
                    }
                default:
                    break;
            }
        }

        private void OnExportTypeSelectorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The target type affects the DVD flag and both queue-button visibilities, so all
            // three are raised again.
            if (e.PropertyName == "TargetType")
            {
                OnPropertyChanged("IsExportMyDVDFile");

                OnPropertyChanged(nameof(IsPreviewQueueButtonVis));
                OnPropertyChanged(nameof(IsExportQueueButtonVis));
            }
        }

        #endregion

        #region Model Members
        public string Description
        {
            get { return "Trigger action model"; }
        }

        public override void Initialize(MVCInfo info)
        {
            // The parent export model is required; Initialize throws before hooking anything if it
            // is missing.
            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
                throw new InvalidOperationException("Can't get ExportModel");

            _exportModel.ProgressModel.TransformationFinished += OnTransformerServiceTransformationFinished;
            _exportModel.PropertyChanged += OnExportModelPropertyChanged;
            (_exportModel as ExportModel).PropertyChanging += OnExportModelPropertyChanging; 

            // find control panel model
            _controlPanel = ((IModel)_exportModel).FindModel(typeof(ExportControlPanelModel), false) as IExportControlPanelModel;
            if (_controlPanel == null)
            {
                throw new InvalidOperationException("Can not get Control Panel");
            }
            _controlPanel.PropertyChanged += OnControlPanelPropertyChanged;

            // find export type selector model
            _exportTypeSelectorModel = ((IModel)_exportModel).FindModel(typeof(ExportTypeSelectorModel), false) as IExportTypeSelectorModel;
            _exportTypeSelectorModel.PropertyChanged += OnExportTypeSelectorModelPropertyChanged;

            _exportModel.ExportStateManager.ExportStarted += ExportStarted;

            _exportManager.PropertyChanged += OnExportManagerPropertyChanged;

            // base.Initialize runs last, after all references and hooks are in place.
            base.Initialize(info);
        }

        /// <summary>
        /// Unhooks everything hooked in Initialize, and TaskChanged, hooked in the constructor.
        /// </summary>
        public override bool Shutdown()
        {
            _exportManager.TaskChanged -= OnTaskChanged;
            _controlPanel.PropertyChanged -= OnControlPanelPropertyChanged;
            _exportModel.ProgressModel.TransformationFinished -= OnTransformerServiceTransformationFinished;
            _exportTypeSelectorModel.PropertyChanged -= OnExportTypeSelectorModelPropertyChanged;
            (_exportModel as ExportModel).PropertyChanging -= OnExportModelPropertyChanging;
            _exportModel.ExportStateManager.ExportStarted -= ExportStarted;
            _exportManager.PropertyChanged -= OnExportManagerPropertyChanged;
            // Releases the sound player's handle before the base shutdown.
            _soundPlayerAsync.FreeHandle();
            return base.Shutdown();
        }

        #endregion

        #region private field
        IExportModel _exportModel;
        IExportControlPanelModel _controlPanel;
        private ITransformerService _transformerService;
        private SoundPlayerAsync _soundPlayerAsync;
        private Dispatcher _dispatcher;
        private IExportTypeSelectorModel _exportTypeSelectorModel;
        private IExportTaskManager _exportManager;
        private bool startQueueExport = false;
        private int queueExportNumber = 0;
        #endregion
        #region ITriggerActionModel 成员
        public IExportModel ExportModel
        {
            get { return _exportModel; }
        }
        #endregion

        /// <summary>
        /// Update is possible only when a task is selected and no queue run has started. It is
        /// raised again on task changes and on IsStartQueue changes.
        /// </summary>
        public bool IsUpdateEnabled { get { return _exportManager.GetSelectedTask() != null && !_exportModel.IsStartQueue; } }

        /// <summary>
        /// Tab index 1 is what this property and IsExportQueueButtonVis test; index 0 is what
        /// IsPreviewQueueButtonVis tests.
        /// </summary>
        public bool IsSelectQueue{ get { return _exportModel.ExportTabSelectIndex == 1; } }


        private bool _isQueueEnabled = true;

        public bool IsQueueEnabled
        {
            get { return _isQueueEnabled; }
            set
            {
                if (_isQueueEnabled != value)
                {
                    _isQueueEnabled = value;
                    OnPropertyChanged(nameof(IsQueueEnabled));
                }
            }
        }

        public bool IsPreviewQueueButtonVis
        {
            get
            {
                var pixie = PublicInterface.Get<IPixieHandler>();

                // With the feature off, both queue buttons are hidden whatever the tab or target.
                if (!pixie.IsFeatureEnabled(PixieFeatureenum.pixie_Adaptive_UI))
                    return false;

                // Shown on tab 0 for any target except the two DVD targets; IsExportQueueButtonVis
                // makes the same test on tab 1.
                return _exportModel.ExportTabSelectIndex == 0 
                    && _exportTypeSelectorModel.TargetType != ExporterDefines.DvdTargetGuid
                    && _exportTypeSelectorModel.TargetType != ExporterDefines.MyDvdTargetGuid;
            }
        }
        public bool IsExportQueueButtonVis
        {
            get
            {
                var pixie = PublicInterface.Get<IPixieHandler>();

                if (!pixie.IsFeatureEnabled(PixieFeatureenum.pixie_Adaptive_UI))
                    return false;

                return _exportModel.ExportTabSelectIndex == 1
                    && _exportTypeSelectorModel.TargetType != ExporterDefines.DvdTargetGuid 
                    && _exportTypeSelectorModel.TargetType != ExporterDefines.MyDvdTargetGuid;
            }
        }
        public void OnExportModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A tab switch changes both button visibilities and IsSelectQueue; IsStartQueue
            // affects only IsUpdateEnabled.
            if (e.PropertyName == "ExportTabSelectIndex")
            {
                OnPropertyChanged(nameof(IsPreviewQueueButtonVis));
                OnPropertyChanged(nameof(IsExportQueueButtonVis));
                OnPropertyChanged(nameof(IsSelectQueue));
            }
            else if (e.PropertyName == "IsStartQueue")
            {
                OnPropertyChanged(nameof(IsUpdateEnabled));
            }
        }

        private bool lastEnableAddObjectIntoDatabase;  // 切换选项卡时，记录上次上传队列的是否入库的状态
        /// <summary>
        /// Runs before ExportTabSelectIndex changes, so the index read here is the tab being left.
        /// Leaving tab 0 saves the database flag, and leaving tab 1 writes the saved value back.
        /// For example, a flag that is on when leaving tab 0 and is cleared by selecting a bin-less
        /// task on tab 1 is on again after returning.
        /// </summary>
        public void OnExportModelPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "ExportTabSelectIndex")
            {

                if(_exportModel is ExportModel exportModel)
                {
                    if (exportModel.ExportTabSelectIndex == 0)
                    {
                        lastEnableAddObjectIntoDatabase = EnableAddObjectIntoDatabase;
                    }
                    else if (exportModel.ExportTabSelectIndex == 1)
                    {
                        EnableAddObjectIntoDatabase = lastEnableAddObjectIntoDatabase;
                        OnPropertyChanged(nameof(EnableAddObjectIntoDatabase));
                    }
                }
            }
        }
    }
}
