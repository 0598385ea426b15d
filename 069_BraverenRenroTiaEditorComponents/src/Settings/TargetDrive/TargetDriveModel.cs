/*
 * Tracks where an export will be written and whether the target drive can hold it, and answers the
 * transformer service when it asks for an output file path or folder. Initialize resolves the
 * parent export model, control panel and export state manager, subscribes to their events, then
 * starts a two-second timer and a background polling thread; Shutdown removes all of these. The
 * timer and the polling thread both reach CalculateProgress, which is serialized by a lock, while
 * the thread's updates are marshalled onto the dispatcher captured at construction. Path and
 * folder queries either build names automatically or raise QuarySaveDialog, FileAlreadyExist and
 * QuaryFolder for the view to ask the user, and stop the export through the state manager when the
 * user cancels or the file is locked. The same model holds the MyDVD target settings,
 * TargetDriveView relays the model's change notifications to its bound control, and
 * TargetDriveViewFactory chooses which view to build.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Export.Tools;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;

using TimerClass = System.Timers.Timer;
using TimerEvent = System.Timers.ElapsedEventArgs;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// Holds the destination directory, drive space figures and MyDVD options for one export
    /// session; most setters raise PropertyChanged only when the value actually changes.
    /// </summary>
    public class TargetDriveModel : Model, ITargetDriveModel
    {
        /// <summary>
        /// 200 * 1024 * 1024 = 209,715,200 bytes. NoSpace compares the smaller of ExportedSize and
        /// this cap with free space, so a 1 GB estimate sets NoSpace only when under 200 MB is
        /// free, while LowDiscSpace is already set once free space drops below 1 GB.
        /// </summary>
        public const long NoSpaceLimit = 200 * 1024 * 1024;

        public delegate void SaveDialogEventHandler(object sender, SaveDialogEventArgs args);
        /// <summary>
        /// Raised by QueryFilePath when neither autonaming nor cloud export applies; the handler
        /// must set Success and FileName. Without a handler Success stays false and the export is
        /// stopped.
        /// </summary>
        public event SaveDialogEventHandler QuarySaveDialog;

        public delegate void FileAlreadyExistEventHandler(object sender, FileAlreadyExistEventArgs args);
        /// <summary>
        /// Raised when an autonamed, non-cloud target file already exists; the handler sets
        /// IsClosed to cancel or Overwrite to keep the name, otherwise the name is autonumbered.
        /// </summary>
        public event FileAlreadyExistEventHandler FileAlreadyExist;

        public delegate void FolderRequestEventHandler(object sender, QueryFolderEventArgs args);
        /// <summary>
        /// Raised from the folder query when autonaming is off; the handler may replace Folder, and
        /// a null Folder stops the export.
        /// </summary>
        public event FolderRequestEventHandler QuaryFolder;

        /// <summary>
        /// Lock for CalculateProgress, which runs from Initialize, from timer threads and from the
        /// dispatcher via the refresh thread.
        /// </summary>
        private object _syncObj = new object();
        /// <summary>
        /// Compared with the selected transformer's Operator in QueryFilePath; a match makes the
        /// dialog branch return the target path instead of the temporary path.
        /// </summary>
        private Guid ImageListGuid = new Guid("403076939660440c8aa17bb0633a0296");

        private IErrorHandler _errorHandler;
        private IExportControlPanelModel _controlPanel;
        private ITransformerService _transformerService;
        private IExportModel _exportModel;
        private IExportStateManager _exportStateManager;

        /// <summary>
        /// Set when the export document changes and cleared on the dispatcher once the new size
        /// estimate has been applied.
        /// </summary>
        private bool _needRefreshSpace = false;
        /// <summary>
        /// Set by Shutdown to end the loop in RefreshSpaceThread.
        /// </summary>
        private bool _stopRefreshSpaceThread = false;
        private Thread _refreshSpaceThread = null;

        private string _destinationCaption = null;
        private bool _lowDiscSpace = false;
        private bool _noSpace = false;
        private bool _showEstimatedSize = false;
        private long _usedSize = 0;
        private long _exportedSize = 0;
        private long _totalSize = 0;
        /// <summary>
        /// A System.Timers timer, so Elapsed runs on a thread-pool thread rather than the UI
        /// thread.
        /// </summary>
        private TimerClass _timer = new TimerClass();

        /// <summary>
        /// Captured on the thread that constructs the model; every Invoke below runs work on that
        /// thread and blocks the caller until it finishes.
        /// </summary>
        private Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// The transformer service is resolved here, not in Initialize, so a model can't exist
        /// without it and CurrentDirectory can read TargetType from the start.
        /// </summary>
        public TargetDriveModel()
        {
            ITransformerService transformerService = PublicInterface.Get<ITransformerService>();
            if (transformerService == null)
                throw new InvalidOperationException("Can not find transformer service");
            _transformerService = transformerService;
         }

        /// <summary>
        /// Only CalculateProgress writes this, through the private setter.
        /// </summary>
        public bool NoSpace
        {
            get
            {
                return _noSpace;
            }

            private set
            {
                if (value != NoSpace)
                {
                    _noSpace = value;
                    OnPropertyChanged("NoSpace");
                }
            }
        }

        public bool LowDiscSpace
        {
            get
            {
                return _lowDiscSpace;
            }

            private set
            {
                if (value != LowDiscSpace)
                {
                    _lowDiscSpace = value;
                    OnPropertyChanged("LowDiscSpace");
                }
            }
        }

        public bool ShowEstimatedSize
        {
            get
            {
                return _showEstimatedSize;
            }

            set
            {
                if (_showEstimatedSize != value)
                {
                    _showEstimatedSize = value;
                    OnPropertyChanged("ShowEstimatedSize");
                }
            }
        }

        private bool _isCloudExport = false;

        /// <summary>
        /// Not backed by a field: the directory is kept in the control panel per export stream. A
        /// MyDVD target always uses the MyDVD stream, whatever stream the export model currently
        /// has.
        /// </summary>
        public string CurrentDirectory
        {
            get
            {
                if (_transformerService.TargetType == ExporterDefines.MyDvdTargetGuid)
                {
                    return ExportUtils.GetTargetDirectory(ExportFileStreams.MyDVD, _controlPanel);
                }
                else
                return ExportUtils.GetTargetDirectory( _exportModel.ExportFileStream, _controlPanel);
            }

            set
            {
                // Comparing with the getter keeps a repeated assignment from raising
                // CurrentDirectory again.
                if (CurrentDirectory != value)
                {
                    if (_transformerService.TargetType == ExporterDefines.MyDvdTargetGuid)
                    {
                        ExportUtils.SetTargetDirectory(ExportFileStreams.MyDVD, _controlPanel, value);
                    }
                    else
                    {
                        ExportUtils.SetTargetDirectory(_exportModel.ExportFileStream, _controlPanel, value);
                    }
                    OnPropertyChanged("CurrentDirectory");
                }
            }
        }

        public long UsedSize
        {
            get
            {
                return _usedSize;
            }

            set
            {
                if (_usedSize != value)
                {
                    _usedSize = value;
                    OnPropertyChanged("UsedSize");
                }
            }
        }

        public long ExportedSize
        {
            get
            {
                return _exportedSize;
            }

            set
            {
                if (_exportedSize != value)
                {
                    _exportedSize = value;
                    OnPropertyChanged("ExportedSize");
                }
            }
        }

        public long TotalSize
        {
            get
            {
                return _totalSize;
            }

            set
            {
                if (_totalSize != value)
                {
                    _totalSize = value;
                    OnPropertyChanged("TotalSize");
                }
            }
        }

        public string DestinationCaption
        {
            get
            {
                return _destinationCaption;
            }

            set
            {
                if (_destinationCaption != value)
                {
                    _destinationCaption = value;
                    OnPropertyChanged("DestinationCaption");
                }
            }
        }

        public bool IsCloudExport
        {
            get { return _isCloudExport; }
            set
            {
                if (_isCloudExport != value)
                {
                    _isCloudExport = value;
                    OnPropertyChanged("IsCloudExport");
                }
            }
        }

        private MyDVDExportType _myDVDType;

        /// <summary>
        /// Re-derives the PAL or NTSC preset from the frame rate only while exporting to a new
        /// project; other modes take the preset from the project file.
        /// </summary>
        public MyDVDExportType MyDVDType
        {
            get { return _myDVDType; }
            set
            {
                if (_myDVDType != value)
                {
                    _myDVDType = value;
                    OnPropertyChanged("MyDVDType");
                    if (MyDVDExportTo == MyDVDExportMode.NewProject)
                    {
                        UpdateMyDVDPreset();
                    }
                }
            }
        }

        private MyDVDExportPreset _myDVDPreset;

        /// <summary>
        /// Raises PropertyChanged even when the same value is assigned again.
        /// </summary>
        public MyDVDExportPreset MyDVDPreset
        {
            set
            {
                _myDVDPreset = value;
                OnPropertyChanged("MyDVDPreset");
            }
            get
            {
                return _myDVDPreset;
            }
        }

        private bool _initMyDVDExport = false;

        /// <summary>
        /// Turning this on runs StartInitMyDVDExport before the change is raised, so listeners
        /// already see the chosen export mode; turning it off does nothing else.
        /// </summary>
        public bool InitMyDVDExport
        {
            get
            {
                return _initMyDVDExport;
            }
            set
            {
                if (value != _initMyDVDExport)
                {
                    _initMyDVDExport = value;
                    if (_initMyDVDExport)
                    {
                         StartInitMyDVDExport();
                    }
                    OnPropertyChanged("InitMyDVDExport");
                }
            }
        }

        private string _fileName;

        /// <summary>
        /// Base name for autonamed folders and files; it raises no change notification.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set 
            {
                _fileName = value; 
            }
        }

        private MyDVDExportMode _myDVDExportTo;

        /// <summary>
        /// UpdateTypeSetting runs before the change is raised, so directory, project name and
        /// button visibilities are already updated when listeners react.
        /// </summary>
        public MyDVDExportMode MyDVDExportTo
        {
            get { return _myDVDExportTo; }
            set
            {
                if (_myDVDExportTo != value)
                {
                    _myDVDExportTo = value;
                    UpdateTypeSetting();
                    OnPropertyChanged("MyDVDExportTo");
                }
            }
        }

        private string _myDVDProjectName = string.Empty;

        public string MyDVDProjectName
        {
           get { return _myDVDProjectName; }
           set 
           {
               if (_myDVDProjectName != value)
               {
                   _myDVDProjectName = value;
                   OnPropertyChanged("MyDVDProjectName");
               }
           }
        }

        bool _folderBtnVisibility = true;

        public bool FolderBtnVisibility
        {
            get
            {
                return _folderBtnVisibility;
            }
            set
            {
                if (value != _folderBtnVisibility)
                {
                    _folderBtnVisibility = value;
                    OnPropertyChanged("FolderBtnVisibility");
                }
            }
        }

        bool _openProjectVisibility = false;

        public bool OpenProjectVisibility
        {
            get
            {
                return _openProjectVisibility;
            }
            set
            {
                if (value != _openProjectVisibility)
                {
                    _openProjectVisibility = value;
                    OnPropertyChanged("OpenProjectVisibility");
                }
            }
        }


        bool _isLastEditedProjectButtonEnabled = true;

        public bool IsLastEditedProjectButtonEnabled
        {
            get
            {
                return _isLastEditedProjectButtonEnabled;
            }
            set
            {
                if (_isLastEditedProjectButtonEnabled != value)
                {
                    _isLastEditedProjectButtonEnabled = value;
                    OnPropertyChanged("IsLastEditedProjectButtonEnabled");
                }
            }
        }

        bool _typeSettingVisibility = false;

        public bool TypeSettingVisibility
        {
            get
            {
                return _typeSettingVisibility;
            }
            set
            {
                if (_typeSettingVisibility != value)
                {
                    _typeSettingVisibility = value;
                    OnPropertyChanged("TypeSettingVisibility");
                }
            }
        }

        #region IModel Members
        public string Description
        {
            get
            {
                return "Target drive model";
            }
        }
        #endregion

        #region MVC Methods
        /// <summary>
        /// Order matters: CalculateProgress reads CurrentDirectory, which needs _exportModel and
        /// _controlPanel, and the handlers added here use the state manager, so every lookup must
        /// succeed first. Any missing service throws before any thread or timer starts.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            if (_errorHandler == null)
                throw new InvalidOperationException("IErrorHandler implementation is not found");

            _exportModel = FindParentModel(typeof(IExportModel)) as IExportModel;
            if (_exportModel == null)
            {
                throw new InvalidOperationException("Can not get Export  model");
            }
            _exportModel.ExportDocumentChanged += new EventHandler(OnExportModelExportDocumentChanged);

            _controlPanel = _exportModel.FindModel(typeof(ExportControlPanelModel), false) as IExportControlPanelModel;
            if (_controlPanel == null)
                throw new InvalidOperationException("Can not get Control Panel");

            _exportStateManager = _exportModel.ExportStateManager;

            if (_exportStateManager == null)
                throw new InvalidOperationException("Can not get export state manager");

            _transformerService.QueryFilename += new EventHandler<QueryFilenameEventArgs>(OnTransformerServiceQueryFilename);
            _transformerService.QueryFolder += new EventHandler<QueryFolderEventArgs>(OnTransformerServiceQueryFolder);
            _transformerService.QueryPathname += new EventHandler<QueryPathnameEventArgs>(OntransformerServiceQueryPathname);

            // ExportedSize is still 0 here, so LowDiscSpace and NoSpace stay false until the first
            // size estimate; only UsedSize and TotalSize get real values.
            CalculateProgress();

            // Drive figures are refreshed every 2000 ms even when the document doesn't change,
            // which catches space used by other programs.
            _timer.Interval = 2000;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            _timer.Start();

            _exportModel.ProgressModel.TransformationFinished += new EventHandler<TransformationFinishedEventArgs>(OnTransformerServiceTransformationFinished);


            _stopRefreshSpaceThread = false;
            _refreshSpaceThread = new Thread(new ThreadStart(RefreshSpaceThread));
            _refreshSpaceThread.Start();

            base.Initialize(info);
        }

        /// <summary>
        /// C# delegate removal matches by target and method, so the new delegate instances remove
        /// the handlers added in Initialize.
        /// </summary>
        public override bool Shutdown()
        {
            _exportModel.ExportDocumentChanged -= new EventHandler(OnExportModelExportDocumentChanged);
            _transformerService.QueryFilename -= new EventHandler<QueryFilenameEventArgs>(OnTransformerServiceQueryFilename);
            _transformerService.QueryFolder -= new EventHandler<QueryFolderEventArgs>(OnTransformerServiceQueryFolder);
            _transformerService.QueryPathname -= new EventHandler<QueryPathnameEventArgs>(OntransformerServiceQueryPathname);
            _exportModel.ProgressModel.TransformationFinished -= new EventHandler<TransformationFinishedEventArgs>(OnTransformerServiceTransformationFinished);
            

            _timer.Elapsed -= new System.Timers.ElapsedEventHandler(OnTimerElapsed);
            _timer.Stop();

            // The thread checks this flag at most every 100 ms, and the loop below waits while it
            // still reports Running.
            _stopRefreshSpaceThread = true;
            while (_refreshSpaceThread.ThreadState == System.Threading.ThreadState.Running)
                Thread.Sleep(100);

            return base.Shutdown();
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// Only notifies; the button's value is unchanged, so bindings re-read it after a
        /// successful export.
        /// </summary>
        private void OnTransformerServiceTransformationFinished(object sender, TransformationFinishedEventArgs e)
        {
            if (e.IsSucceed)
            {
                OnPropertyChanged("IsLastEditedProjectButtonEnabled");
            }
        }

		/// <summary>
		/// Polls the flag every 100 ms. Disk space estimation runs on this background thread, and
		/// only the property updates are sent to the dispatcher.
		/// </summary>
		private void RefreshSpaceThread()
		{
			while(!_stopRefreshSpaceThread)
			{
				if(_needRefreshSpace)
				{
					var spaceMainVideo = _transformerService.EstimateDiskSpace(DiscSpaceEstimationType.ExportFiles);
					var spaceRenderVideo = _transformerService.EstimateDiskSpace(DiscSpaceEstimationType.RenderFiles);
					_dispatcher.Invoke(new Action(() => 
						{
							OnPropertyChanged("CurrentDirectory");

                            // A null estimate counts as 0. For example, 700 MB of export files and
                            // 300 MB of render files give ExportedSize 1000 MB.
                            long mainVideoSize = spaceMainVideo != null ? (long)spaceMainVideo.SpaceNeeded : 0;
                            long renderVideoSize = spaceRenderVideo != null ? (long)spaceRenderVideo.SpaceNeeded : 0;
                            ExportedSize = mainVideoSize + renderVideoSize;

                            CalculateProgress();
                            // Cleared only after the UI has been updated, because Invoke blocks
                            // this thread until the delegate has run.
                            _needRefreshSpace = false;
                        }
                        ));
				}
				else
				{
					Thread.Sleep(100);
				}
			}
		}

        /// <summary>
        /// Only flags the change, so a burst of document edits leads to as few estimations as the
        /// polling thread can keep up with.
        /// </summary>
        private void OnExportModelExportDocumentChanged(object sender, System.EventArgs e)
        {
            _needRefreshSpace = true;
        }

        /// <summary>
        /// With a 500 GB drive and 20 GB free, UsedSize becomes 480 GB and TotalSize 500 GB. An
        /// empty directory or a drive that isn't ready leaves all four values as they were.
        /// </summary>
        private void CalculateProgress()
        {
            lock (_syncObj)
            {
                if (!string.IsNullOrEmpty(CurrentDirectory))
                {
                    System.IO.DriveInfo driveInfo = new System.IO.DriveInfo(CurrentDirectory);
                    if (driveInfo != null && driveInfo.IsReady)
                    {
                        UsedSize = driveInfo.TotalSize - driveInfo.TotalFreeSpace;
                        TotalSize = driveInfo.TotalSize;
                        LowDiscSpace = ExportedSize > driveInfo.TotalFreeSpace;
                        NoSpace = (ExportedSize < NoSpaceLimit? ExportedSize: NoSpaceLimit) > driveInfo.TotalFreeSpace;
                    }
                }
            }
        }

        /// <summary>
        /// The timer is disabled while this runs, so a slow drive query can't overlap the next
        /// tick, and the finally block turns it back on even after an error.
        /// </summary>
        private void OnTimerElapsed(object sender, TimerEvent e)
        {
            _timer.Enabled = false;

            try
            {
                try
                {
                    CalculateProgress();
                }
                catch { /* We don't want to kill app. Nothing can be done in other case */ }
            }
            finally
            {
                _timer.Enabled = true;
            }
        }

        /// <summary>
        /// During a queued export the task manager supplies the path, and it is also stored as the
        /// control panel's target. Otherwise QueryFilePath may return null, which means cancelled
        /// or locked.
        /// </summary>
        private void OntransformerServiceQueryPathname(object sender, QueryPathnameEventArgs e)
        {
            IExportModel exportModel = ParentModel as IExportModel;
            bool isExportInQueue = exportModel != null && exportModel.IsStartQueue;

            if (isExportInQueue)
            {
                IExportTaskManager taskManager = PublicInterface.Get<IExportTaskManager>();
                e.PathName = taskManager.QueryCurTaskFilePath(e.DefaultName, e.DefaultExtension);
                _controlPanel.TargetFilePath = e.PathName;
            }
            else
            e.PathName = QueryFilePath(e.DefaultName, e.DefaultExtension);
        }

        /// <summary>
        /// Queued exports take the folder from the task manager. Otherwise the folder is autonamed
        /// or left to the QuaryFolder handler, and LastExportResult is set to Folder unless the
        /// handler cancels.
        /// </summary>
        private void OnTransformerServiceQueryFolder(object sender, QueryFolderEventArgs e)
        {
            IExportModel exportModel = ParentModel as IExportModel;
            bool isExportInQueue = exportModel != null && exportModel.IsStartQueue;

            if (isExportInQueue)
            {
                IExportTaskManager taskManager = PublicInterface.Get<IExportTaskManager>();
                e.Folder = taskManager.QueryCurTaskFolder();
            }
            else
            {
                if (_controlPanel.EnableAutonaming)
                {
                    string folderPath = string.Empty;
                    // With CurrentDirectory "D:\Out\" and FileName "Trip", the tries are
                    // "D:\Out\Trip", then "D:\Out\Trip (2)", then "D:\Out\Trip (3)"; no " (1)"
                    // form is produced. TrimEnd prevents a doubled backslash.
                    int i = 0;
                    do
                    {
                        folderPath = CurrentDirectory.TrimEnd(new char[] { '\\' }) + @"\" +
                                     FileName +
                                     (i == 0 ? string.Empty : string.Format(" ({0})", i + 1));
                        ++i;
                    }
                    while (System.IO.Directory.Exists(folderPath));

                    System.IO.Directory.CreateDirectory(folderPath);
                    // e.Folder is set only if the directory now exists; otherwise it keeps
                    // whatever value it arrived with.
                    if (System.IO.Directory.Exists(folderPath))
                        e.Folder = folderPath;
                }
                else
                {
                    // Preset so the handler starts from the current directory and can keep it by
                    // leaving Folder alone.
                    e.Folder = CurrentDirectory;

                    if (QuaryFolder != null)
                        QuaryFolder(this, e);

                    // A null folder cancels the export; LastExportResult is left untouched.
                    if (e.Folder == null)
                    {
                        _exportStateManager.Stop();
                        return ;
                    }

                    // Only an export folder named after the project, whose overwrite the
                    // destination view confirmed, is removed; a folder chosen as it is stays.
                    try
                    {
                        // For example, with ExportDirectory "Trip", "D:\Out\Trip" is deleted with
                        // its contents. Errors while deleting are ignored, so the export goes on
                        // into the existing folder.
                        if (exportModel != null && System.IO.Path.GetFileName(e.Folder) == exportModel.ExportDirectory && System.IO.Directory.Exists(e.Folder))
                            System.IO.Directory.Delete(e.Folder, true);
                    }
                    catch (Exception)
                    {
                    }
                    WriteXMLForExportInfo();

                    // When the folder is the project-named export folder, its parent is remembered
                    // instead, so "D:\Out\Trip" stores "D:\Out" as the next default directory.
                    IExportModel _exportmodel = ParentModel as IExportModel;
                    if (_exportmodel != null && System.IO.Path.GetFileName(e.Folder) == _exportmodel.ExportDirectory)
                        CurrentDirectory = System.IO.Path.GetDirectoryName(e.Folder);
                    else
                        CurrentDirectory = e.Folder;
                }
                _controlPanel.LastExportResult = ExportResult.Folder;
            }
        }

        private void OnTransformerServiceQueryFilename(object sender, QueryFilenameEventArgs e)
        {
            throw new System.InvalidOperationException("This method is not implemented");
        }

        #endregion

        /// <summary>
        /// Calls ReportEffect, fills exportAccess with the current transformer name, type name and
        /// preset name, then calls ReportExportPreset. Format falls back to an empty string, while
        /// type and preset keep their earlier values when their source is null.
        /// </summary>
        void WriteXMLForExportInfo()
        {
            ElromexTools.JalreVia.exportAccess.ReportEffect();

            string expFormat = string.Empty;
            if (_transformerService.CurrentTransformerEditorDescription != null)
            {
                expFormat = _transformerService.CurrentTransformerEditorDescription.name;
            }
            ElromexTools.JalreVia.exportAccess.Format = expFormat;

            IOperatorTypeDescription expType = _transformerService.CurrentTransformerTypeDescription;
            if (expType != null && expType.name != null)
            {
                ElromexTools.JalreVia.exportAccess.ExportType = _transformerService.CurrentTransformerTypeDescription.name;
            }

            IExportCollection ec = _exportModel.ExportCollection;
            if (ec != null)
            {
                IOperatorPreset expPre = ec.Preset;
                if ((expPre != null) && (null != expPre.PresetName))
                {
                    ElromexTools.JalreVia.exportAccess.ExportPreset = expPre.PresetName;
                }
            }

            ElromexTools.JalreVia.exportAccess.ReportExportPreset();
        }

        /// <summary>
        /// Returns the path the transformer should write to, or null when the user cancels or the
        /// file is locked. The autonaming branch returns the target path itself, while the dialog
        /// branch usually returns a random temporary path in the same directory.
        /// </summary>
        private string QueryFilePath( string defaultName, string defaultExtention)
        {
            string expandedPath = null;

            // Read before branching but used only by the dialog branch.
            Guid sGuid = _exportModel.ExportFormatModel.GetTransformer().Operator;

            if (_controlPanel.EnableAutonaming || IsCloudExport)
            {
                // With CurrentDirectory "D:\Out\", FileName "Trip" and extension ".mp4" this
                // builds "D:\Out\Trip.mp4"; cloud exports use the name supplied by the transformer
                // instead of FileName.
                string defaultFilePath = string.Format(@"{0}\{1}{2}", CurrentDirectory.TrimEnd(new char[] { '\\' }), IsCloudExport ? defaultName : FileName, defaultExtention);
                if (System.IO.File.Exists(defaultFilePath))
                {
                    // Cloud exports never ask; an existing file is always autonumbered with the
                    // "({0})" pattern.
                    if (IsCloudExport)
                    defaultFilePath = FileUtil.AutonameFile(defaultFilePath, "({0})");
                    else
                    {
                        FileAlreadyExistEventArgs args = new FileAlreadyExistEventArgs(System.IO.Path.GetFileName(defaultFilePath));
                        if (FileAlreadyExist != null)
                            FileAlreadyExist(this, args);

                        // Returning null here does not call Stop, unlike the locked and
                        // dialog-cancel paths.
                        if (args.IsClosed)
                            return null; // return if exporting is cancelled

                        if (!args.Overwrite)
                            defaultFilePath = FileUtil.AutonameFile(defaultFilePath, "({0})");
                    }
                }

                // A locked file shows a modal error on the UI thread and stops the export, leaving
                // the result null; the export info is still reported afterwards.
                if (!ExportUtils.IsFileLocked(defaultFilePath))
                {
                    _controlPanel.LastExportResult = ExportResult.File;
                    string extention = System.IO.Path.GetExtension(defaultFilePath);
                    // A temporary name is set even though this branch returns the target path.
                    _controlPanel.TempFilePath = FileUtil.GetRandomName(CurrentDirectory, extention);
                    _controlPanel.TargetFilePath = defaultFilePath;
                    expandedPath = _controlPanel.TargetFilePath;
                }
                else
                {
                    _dispatcher.Invoke( new Action(() =>
                        {
                            string fileName = System.IO.Path.GetFileName(defaultFilePath);
                            _errorHandler.ReportModalError(null, "Export", string.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/FileLockedMessage"), fileName), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"));
                            _exportStateManager.Stop();
                        }));
                }

                WriteXMLForExportInfo();
            }
            else
            {
                // The filter uses the bare extension for both label and pattern, so ".mp4" gives
                // ".mp4|*.mp4".
                SaveDialogEventArgs args = new SaveDialogEventArgs();
                args.Filter = string.Format("{0}|*{0}", defaultExtention);
                args.DefaultFolder = CurrentDirectory;

                bool repeateDialog = false;
                do
                {
                    repeateDialog = false;
                    // Reset on every pass so a success from an earlier dialog can't carry over
                    // into a repeat.
                    args.Success = false;
                    if (QuarySaveDialog != null)
                        QuarySaveDialog(this, args);

                    if (args.Success)
                    {
                        string extension = System.IO.Path.GetExtension(args.FileName);

                        // The comparison is exact: "clip.avi" becomes "clip.avi.mp4", and
                        // "clip.MP4" becomes "clip.MP4.mp4" when the expected extension is ".mp4".
                        if (extension != defaultExtention)
                        {
                            extension = defaultExtention;
                            args.FileName += defaultExtention;
                        }

                        WriteXMLForExportInfo();

                        if (!ExportUtils.IsFileLocked(args.FileName))
                        {
                            _controlPanel.LastExportResult = ExportResult.File;
                            _controlPanel.TargetFilePath = args.FileName;
                            // The chosen folder becomes the default for the next export, and the
                            // temporary file is created beside the target.
                            CurrentDirectory = System.IO.Path.GetDirectoryName(args.FileName);
                            _controlPanel.TempFilePath = FileUtil.GetRandomName(CurrentDirectory, extension);

                            // The ImageListGuid transformer and .iso output are given the final
                            // target path; every other format writes to the temporary path.
                            if (sGuid == ImageListGuid || extension.Equals(".iso", StringComparison.OrdinalIgnoreCase))
                                expandedPath = _controlPanel.TargetFilePath;
                            else
                                expandedPath = _controlPanel.TempFilePath;
                        }
                        else
                        {
                            // Invoke blocks until the user answers, so repeateDialog is set before
                            // the loop condition is tested. Continue reopens the save dialog, and
                            // Stop ends the export with a null result.
                            _dispatcher.Invoke(new Action(() =>
                                {
                                    string fileName = System.IO.Path.GetFileName(args.FileName);
                                    ErrorModalResponse resp = _errorHandler.ReportModalError(null, "Export", string.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/ChangeFilename"), fileName), LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Information"), ErrorModalOptions.StopContinue, ErrorModalResponse.Continue);
                                    if (resp == ErrorModalResponse.Continue)
                                        repeateDialog = true;
                                    else
                                        _exportStateManager.Stop();
                                }));
                        }
                    }
                    else
                    {
                        // A cancelled or unhandled dialog stops the export and returns null.
                        _exportStateManager.Stop();
                    }
                }
                while (repeateDialog);
            }
            return expandedPath;
        }

        /// <summary>
        /// Chooses the last edited project when one is recorded and still on disk, and otherwise a
        /// new project. The MyDVDExportTo setter runs UpdateTypeSetting only if the mode actually
        /// changes.
        /// </summary>
        private void StartInitMyDVDExport()
        {
            string MyDVDProjectPath = string.Empty;
            if (GetLastMyDVDProjectPath(out MyDVDProjectPath))
            {
                MyDVDExportTo = MyDVDExportMode.LastEditedProject;
                IsLastEditedProjectButtonEnabled = true;
            }
            else
            {
                MyDVDExportTo = MyDVDExportMode.NewProject;
                IsLastEditedProjectButtonEnabled = false;
            }

        }

        /// <summary>
        /// Applies the chosen export mode to the type selector, directory, project name and the
        /// folder and open-project buttons.
        /// </summary>
        private void UpdateTypeSetting()
        {
            TypeSettingVisibility = MyDVDExportTo == MyDVDExportMode.NewProject;

            if (MyDVDExportTo == MyDVDExportMode.NewProject)
            {
                // The MyDVDType setter below does nothing when the type is already DVD_Video, so
                // the preset is refreshed here for that case; for any other type the setter
                // refreshes it, since the mode is already NewProject.
                if (MyDVDType == MyDVDExportType.DVD_Video)
                {
                    UpdateMyDVDPreset();
                }
                MyDVDType = MyDVDExportType.DVD_Video;

                CurrentDirectory = GetDefaultMyDVDFolder();
               
                MyDVDProjectName = "MyDVD Disc Project";
                OpenProjectVisibility = false;
                FolderBtnVisibility = true;
            }
            else if (MyDVDExportTo == MyDVDExportMode.LastEditedProject)
            {
                // The result is ignored, so this branch relies on a valid last project having been
                // found before this mode was chosen.
                string MyDVDProjectPath = string.Empty;
                GetLastMyDVDProjectPath(out MyDVDProjectPath);

                CurrentDirectory = System.IO.Path.GetDirectoryName(MyDVDProjectPath);
                MyDVDProjectName = System.IO.Path.GetFileName(MyDVDProjectPath);
                // Loading sets MyDVDType and MyDVDPreset from the file. The type setter does not
                // recompute the preset in this mode, so the preset is not overwritten by the frame
                // rate.
                LoadMyDVDProject(MyDVDProjectPath);
                OpenProjectVisibility = false;
                FolderBtnVisibility = false;
            }
            else if (MyDVDExportTo == MyDVDExportMode.ExistingProject)
            {
                OpenProjectVisibility = true;
                FolderBtnVisibility = false;
            }
        }

        /// <summary>
        /// Reads the last opened project path from a per-user registry value and reports false if
        /// it is missing, empty or not an existing file. The out value still holds what was read,
        /// or null if it wasn't a string.
        /// </summary>
        private bool GetLastMyDVDProjectPath(out string path)
        {
            path = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Roxio\\MYDVD\\MyDVD\\Paths", "LastOpenProject", string.Empty) as string;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses a fixed subfolder of the user's Videos folder, created if missing, or the root of
        /// the system drive, such as "C:\", when FileUtil rejects the Videos path.
        /// </summary>
        public string GetDefaultMyDVDFolder()
        {
            string VideoPath = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            if (!FileUtil.IsDrivePathValid(VideoPath))
            {
                VideoPath = System.IO.Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            }
            else
            {
                string tempVideoPath = VideoPath + "\\Pinnacle MyDVD";
                if (!System.IO.Directory.Exists(tempVideoPath))
                {
                    System.IO.Directory.CreateDirectory(tempVideoPath);
                }
                VideoPath = tempVideoPath;
            }
            return VideoPath;
        }

        /// <summary>
        /// Reads discFormat and TVStandard from the file's single Project element; unknown values
        /// fall back to DVD_Video and NTSC. A missing attribute or unreadable XML is caught and
        /// returns false.
        /// </summary>
        public bool LoadMyDVDProject(string path)
        {
            if (System.IO.File.Exists(path))
            {
                try
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    // With no resolver, no external DTDs or entities are fetched while loading.
                    xDoc.XmlResolver = null;
                    xDoc.Load(path);
                    System.Xml.XmlNodeList nodeList = xDoc.GetElementsByTagName("Project");
                    // Zero or several Project elements leave the type and preset as they were.
                    if (nodeList.Count == 1)
                    {
                        string type = nodeList[0].Attributes["discFormat"].Value;
                        switch (type)
                        {
                            case "1 (DVD_Video)":
                                MyDVDType = MyDVDExportType.DVD_Video;
                                break;
                            case "11 (AVCHD)":
                                MyDVDType = MyDVDExportType.AVCHD_Video;
                                break;
                            case "7 (BluRay_BDMV)":
                                MyDVDType = MyDVDExportType.BluRay_Video;
                                break;
							default:
								MyDVDType = MyDVDExportType.DVD_Video;
								break;
						}

                        string format = nodeList[0].Attributes["TVStandard"].Value;
                        switch (format)
                        {
                            case "1 (NTSC)":
                                MyDVDPreset = MyDVDExportPreset.NTSC;
                                break;
                            case "2 (PAL)":
                                MyDVDPreset = MyDVDExportPreset.PAL;
                                break;
							default:
								MyDVDPreset = MyDVDExportPreset.NTSC;
								break;
						}
					}

				}
                catch (Exception)
                {
                   
                    return false;
                }
                
            }
            return false;
            
        }

        /// <summary>
        /// Derives the frame rate as the inverse of the export format's frame length and picks PAL
        /// for about 25 or 50 fps (within 0.1). A frame length of 0.04 s gives 25 fps and PAL,
        /// while 1/29.97 s gives 29.97 fps and NTSC.
        /// </summary>
        public void UpdateMyDVDPreset()
        {
            VideoFormat vf = _exportModel.ExportVideoFormat;
            double fps = 1.0 / vf.FrameLength.Seconds;

            if (Math.Abs(fps - 25.0) < 0.1 || Math.Abs(fps - 50.0) < 0.1)
            {
                MyDVDPreset = MyDVDExportPreset.PAL;
            }
            else
            {
                MyDVDPreset = MyDVDExportPreset.NTSC;
            }
        }
    }

    /// <summary>
    /// Binds TargetDriveControl to itself and exposes the model's values as pass-through
    /// properties. Every model PropertyChanged is re-raised under the same name, so bindings to
    /// these properties refresh.
    /// </summary>
    public class TargetDriveView : View, IViewEnableState
    {
        public const string ViewId = "TargetDriveView";

        private TargetDriveControl _userControl;
        private IExportStateManager _exportStateManager;
        private IErrorHandler _errorHandler;

        public TargetDriveView()
        {
            _userControl = new TargetDriveControl();
        }

        public override string ViewName
        {
            get { return ViewId; }
        }

        /// <summary>
        /// These properties read and write the model directly; the view keeps no copies.
        /// </summary>
        public bool ShowEstimatedSize
        {
            get
            {
                return TargetDriveModel.ShowEstimatedSize;
            }

            set
            {
                TargetDriveModel.ShowEstimatedSize = value;
            }
        }

        public string CurrentDirectory
        {
            get
            {
                return TargetDriveModel.CurrentDirectory;
            }

            set
            {
                TargetDriveModel.CurrentDirectory = value;
            }
        }

        public long TotalSize
        {
            get
            {
                return TargetDriveModel.TotalSize;
            }
        }

        public long UsedSize
        {
            get
            {
                return TargetDriveModel.UsedSize;
            }
        }

        public long ExportedSize
        {
            get
            {
                return TargetDriveModel.ExportedSize;
            }
        }

        /// <summary>
        /// Null when the bound model does not implement ITargetDriveModel; every pass-through
        /// property depends on this cast.
        /// </summary>
        public ITargetDriveModel TargetDriveModel
        {
            get
            {
                return Model as ITargetDriveModel;
            }
        }

        public string DestinationCaption
        {
            get
            {
                return this.TargetDriveModel.DestinationCaption;
            }
        }

        public bool IsCloudExport
        {
            get
            {
                return this.TargetDriveModel.IsCloudExport;
            }
        }

        public override System.Windows.FrameworkElement UIElement
        {
            get
            {
                return _userControl;
            }
        }

        /// <summary>
        /// The state manager is found through the model's parent export model, so the model must
        /// already sit in its hierarchy; base.Initialize runs after the bindings are wired.
        /// </summary>
        public override void Initialize(MVCInfo info)
        {           
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            if (_errorHandler == null)
                throw new InvalidOperationException("IErrorHandler implementation is not found");

            _exportStateManager = (TargetDriveModel.FindParentModel(typeof(IExportModel)) as IExportModel).ExportStateManager;
            if (_exportStateManager == null)
                throw new InvalidOperationException("Can not get export state manager");

            TargetDriveModel.PropertyChanged += new PropertyChangedEventHandler(OnTargetDriveModelPropertyChanged);

            // The control binds to the view, not the model, which is why change notifications are
            // forwarded below.
            _userControl.DataContext = this;
            base.Initialize(info);
            
        }

        public override void Shutdown()
        {
            TargetDriveModel.PropertyChanged -= new PropertyChangedEventHandler(OnTargetDriveModelPropertyChanged);

            base.Shutdown();
        }

        /// <summary>
        /// Relays the name unchanged, so a model property and its view pass-through share one
        /// notification.
        /// </summary>
        private void OnTargetDriveModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Sets the local MyDVD enabled state and passes the same flag to the parent ExportView, if
        /// there is one, for its MyDVD buttons.
        /// </summary>
        public void RefreshMyDVDUI(bool isState)
        {
            IsMyDVDViewEnabled = isState;

            IView exportView = FindParentView(typeof(ExportView));
            if (exportView != null && exportView is ExportView)
            {
                (exportView as ExportView).UpdateMyDVDButtonsState(isState);
            }

        }

        public override void CreateChildViews()
        {
            base.CreateChildViews();
        }

        private bool _isViewEnabled = true;

        public bool IsViewEnabled
        {
            set
            {
                if (_isViewEnabled != value)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }

            get
            {
                return _isViewEnabled;
            }
        }

        private bool _isMyDVDViewEnabled = true;

        /// <summary>
        /// Only enabled for targeting to mydvd.
        /// </summary>
        public bool IsMyDVDViewEnabled
        {
            set
            {
                if (_isMyDVDViewEnabled != value)
                {
                    _isMyDVDViewEnabled = value;
                    OnPropertyChanged("IsMyDVDViewEnabled");
                }
            }

            get
            {
                return _isMyDVDViewEnabled;
            }
        }
    }

    /// <summary>
    /// Builds DestinationView when the hint's config is "DestinationView" and TargetDriveView for
    /// anything else.
    /// </summary>
    public class TargetDriveViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Convert.ToString turns a null config into an empty string, so a missing config
            // selects TargetDriveView.
            if (Convert.ToString(hint.config) == "DestinationView")
            {
                return new DestinationView();
            }
            else
                return new TargetDriveView();
        }

        /// <summary>
        /// Any TargetDriveModel, including subclasses, ranks Better; every other model is Invalid
        /// for this factory.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(TargetDriveModel).IsAssignableFrom(model.GetType()))
                return MvRanking.Invalid;

            return MvRanking.Better;
        }
    }
}
