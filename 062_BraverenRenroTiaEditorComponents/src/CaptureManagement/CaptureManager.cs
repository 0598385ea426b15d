/*
 * Runs one video capture on a device and registers the recorded file with the media import
 * service. Start builds a file name and folder from the settings, configures the device, creates
 * the folder and opens an import job whose size is not yet known. It then suspends background
 * statistics work and either hands timing to a DurationCaptureManager or starts capture directly.
 * Stop, whether called by a client or by device and low-disk handlers, halts the device, closes
 * the import job with the file's size, resumes background work and queues a preview restart. The
 * _isRunning flag guards both methods against repeats, and StateChanged fires on each transition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.Api.Import.ImportManagement;
using CyriRel;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;
using System.Threading;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    /// <summary>
    /// Responsible for managing video capture.
    /// </summary>
    public class CaptureManager : ITaskManager
    {
        /// <summary>
        /// Raised only by the disconnect handler, after Stop has run, and only if a capture was
        /// under way.
        /// </summary>
        public event EventHandler CaptureFailed;
        #region Private fields

        /// <summary>
        /// Supplies the folder, subfolder rule, base file name and profile. It starts non-null and
        /// the setter refuses null, so it is never null.
        /// </summary>
        CaptureSettings _settings = new CaptureSettings();	// capture settings
        /// <summary>
        /// Backing field for Device. The property setter moves the stop handlers whenever this
        /// changes.
        /// </summary>
        PinnacleDevice _pinnacleDevice;                     // device we use for capturing

        /// <summary>
        /// True from a successful Start until Stop. Start and Stop both do nothing when it is
        /// already in the state they would set.
        /// </summary>
        bool _isRunning = false;
        /// <summary>
        /// Dispatcher.FromThread returns null when the constructing thread has no dispatcher, so
        /// this object should be created on a thread that has one. Stop posts the preview restart
        /// here.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <summary>
        /// Fetched and subscribed on the first Start, then reused by later calls.
        /// </summary>
        private ILowDiskSpaceObserver _lowDiskSpaceObserver;

        /// <summary>
        /// Set only while a timed capture runs, that is a controllable device whose duration type
        /// is neither Manual nor Unknown. Manual and direct captures leave it null.
        /// </summary>
        private DurationCaptureManager _durationCaptureManager;
        #endregion

        #region Constructor

        public CaptureManager()
            : base()
        {
            this._dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
        }
        #endregion

        #region ICaptureManager Members

        public string Description
        {
            get { return "Capture Task Manager"; }
        }

        public PinnacleDevice Device
        {
            get { return _pinnacleDevice; }
            // Unhooks the old device and hooks the new one. CapturingStopped is used for any
            // device, DeviceStopped only for a ControllableDevice. Assigning the same device does
            // nothing, so handlers are never attached twice.
            set
            {
                if(value != _pinnacleDevice)
                {
                    if(_pinnacleDevice != null)
                    {
                        _pinnacleDevice.CapturingStopped -= OnCapturingStopped;
                    }

                    ControllableDevice controllableDevice = _pinnacleDevice as ControllableDevice;

                    if(controllableDevice != null)
                    {
                        controllableDevice.DeviceStopped -= OnDeviceStopped;
                    }
                    
                    _pinnacleDevice = value;

                    if(_pinnacleDevice != null)
                    {
                        _pinnacleDevice.CapturingStopped += OnCapturingStopped;
                    }

                    controllableDevice = _pinnacleDevice as ControllableDevice;
                
                    if(controllableDevice != null)
                    {
                        controllableDevice.DeviceStopped += OnDeviceStopped;
                    }            
                }
            }
        }
        
        public CaptureSettings Settings
        {
            get
            {
                return _settings;
            }

            set 
            {
                // Null and the current instance are ignored.
                if (value != _settings && value != null)
                {
                    _settings = value;
                }
            }
        }

        public bool IsActivated
        {
            get
            {
                // Reads the device directly, so a Device must be assigned first.
                return this.Device.IsActivated;
            }
        }

        /// <summary>
        /// Set by Start and kept so the path can still be built when the capture ends and the
        /// device can no longer supply it.
        /// </summary>
        public string CaptureFileName { get; set; }

        /// <summary>
        /// The captured file's size in bytes, or -1 when the file does not exist. EndDBImportJob
        /// treats -1 as nothing to import.
        /// </summary>
        public long CaptureFileLength
        {
            get
            {
                string filePath = GetDestinationFilePath();

                if(!string.IsNullOrEmpty(filePath))
                {
                    FileInfo fInfo = new FileInfo(filePath);

                    if(fInfo.Exists)
                    {
                        return fInfo.Length;
                    }
                }

                return (long)(-1);
            }
        }


        /// <summary>
        /// Stops a running capture when video disk space becomes low; the change back to enough
        /// space is ignored.
        /// </summary>
        private void OnLowDiskSpaceObserverVideoLowDiskSpaceChanged(object sender, EventArgs e)
        {
            if (_lowDiskSpaceObserver.VideoLowDiskSpace && _isRunning)
            {
                this.Stop();
            }
        }

        /// <summary>
        /// Returns null when FolderPath is empty. Custom appends the subfolder only when one is
        /// given. Today and DailyHD append the date as four-digit year, two-digit month and
        /// two-digit day joined by hyphens. Any other type keeps the bare folder.
        /// </summary>
        string GetDestinationDirectory()
        {
            string destination = null;
            string path = this._settings.FolderPath;
            string subfolder = this._settings.Subfolder;
            SubfolderType type = this._settings.SubfolderType;

            if(!string.IsNullOrEmpty(path))
            {
                destination = path;

                switch(type)
                {
                    case SubfolderType.NoSubfolder:
                    {
                        destination = path;
                        break;
                    }    
                    case SubfolderType.Custom:
                    {
                        if(!string.IsNullOrEmpty(subfolder))
                        {
                            destination = Path.Combine(path, subfolder);
                        }

                        break;
                    }
                    case SubfolderType.Today:
                    case SubfolderType.DailyHD:
                    {
                        DateTime date = DateTime.Today;
                        string subpath = string.Format("{0:d4}-{1:d2}-{2:d2}", date.Year, date.Month, date.Day);
                        destination = Path.Combine(path, subpath);
                        break;
                    }
                    case SubfolderType.ThisMonth:
                    {
                        DateTime date = DateTime.Today;
                        // The format indexes are swapped against the argument order, so the year
                        // comes first, giving year-month.
                        string subpath = string.Format("{1:d4}-{0:d2}", date.Month, date.Year);
                        destination = Path.Combine(path, subpath);
                        break;
                    }
                }
            }

            return destination;
        }

        /// <summary>
        /// Joins with a literal backslash rather than Path.Combine. A null directory gives "\name"
        /// and a null name gives a trailing backslash, so the result is never empty.
        /// </summary>
        string GetDestinationFilePath()
        {
            string directory = GetDestinationDirectory();
            string fileName = this.CaptureFileName;

            return string.Format(@"{0}\{1}", directory, fileName);
        }

        /// <summary>
        /// Also wired to the DurationCaptureManager's StateChanged. During the MovingToStart stage
        /// a device stop is ignored so the timed capture can go on; in any other stage, or with no
        /// timed capture, it ends the capture.
        /// </summary>
        private void OnDeviceStopped(object sender, EventArgs e)
        {
            if(_durationCaptureManager != null)
            {
                if (_durationCaptureManager.Stage != DurationCaptureManager.CaptureStage.MovingToStart)
                {
                    this.Stop();
                }
            }
            else
            {
                this.Stop();
            }
        }

        private void OnCapturingStopped(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void OnDeviceDisconnecting(object sender, EventArgs e)
        {
            // Read before Stop clears the flag, so the failure event is limited to captures that
            // were actually running.
            bool wasCapturing = _isRunning;

            this.Stop();
                    
            if(wasCapturing && this.CaptureFailed != null)
            {
                this.CaptureFailed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Needs CaptureFileName to be set first, because the path it pushes to the device is built
        /// from it.
        /// </summary>
        void InitializeCaptureControl()
        {
            this.Device.UpdateSettings(_settings);

            //we set current filename for capture control 
            this.Device.CaptureFileName = GetDestinationFilePath();
        }

        /// <summary>
        /// The profile's capture format chooses the extension; with no profile, or a format not
        /// listed, it stays .avi. For example, MPEG2 gives .mpg and MPEG_TS gives .m2t.
        /// FileNameUtils then picks the next free name for the settings' base name in the
        /// destination folder.
        /// </summary>
        string GenerateCaptureFileName()
        {
            string captureFileExtension = AviFileExt;

            //if capture settings are restricted by some profiles, the capture format decides file type
            if(_settings.Profile != null)
            {
                if(_settings.Profile.CaptureFormat == CaptureFormat.DV   ||
                    _settings.Profile.CaptureFormat == CaptureFormat.MJPEG ||
                    _settings.Profile.CaptureFormat == CaptureFormat.DIVX)
                {
                    captureFileExtension = AviFileExt;
                }
                else if(_settings.Profile.CaptureFormat == CaptureFormat.MPEG4)
                {
                    captureFileExtension = Mp4FileExt;
                }
                else if((_settings.Profile.CaptureFormat == CaptureFormat.MPEG1) || (_settings.Profile.CaptureFormat == CaptureFormat.MPEG2))
                {
                    captureFileExtension = MpegFileExt;
                }
                else if(_settings.Profile.CaptureFormat == CaptureFormat.MPEG_TS)
                {
                    captureFileExtension = M2tFileExt;
                }
                else if(_settings.Profile.CaptureFormat == CaptureFormat.MPEG_ES)
                {
                    captureFileExtension = M2vFileExt;
                }
            }

            return FileNameUtils.GenerateNextFileName(GetDestinationDirectory(), _settings.CaptureFileName, captureFileExtension);
        }

        #endregion

        #region ITaskManager Members

        public event EventHandler StateChanged;


        /// <summary>
        /// The low-disk subscription is made once, before the running check, so it happens even if
        /// this call returns early.
        /// </summary>
        public void Start()
        {
            if(this._lowDiskSpaceObserver == null)
            {
                _lowDiskSpaceObserver = PublicInterface.Get<ILowDiskSpaceObserver>();
                _lowDiskSpaceObserver.VideoLowDiskSpaceChanged += new EventHandler(OnLowDiskSpaceObserverVideoLowDiskSpaceChanged);
            }

            if (this._isRunning == false)
            {
                // For a controllable device, Manual starts playback and captures directly, a known
                // duration type hands timing to a DurationCaptureManager, and Unknown abandons the
                // start.
                if(this.Device is ControllableDevice)
                {
                    ControllableDevice tmpDevice = this.Device as ControllableDevice;
                    DurationCaptureType durationType = tmpDevice.DurationType;

                    if(durationType == DurationCaptureType.Manual)
                    {
                        _durationCaptureManager = null;
                        tmpDevice.DevicePlay();
                    }
                    else if(durationType != DurationCaptureType.Unknown)
                    {
                        _durationCaptureManager = new DurationCaptureManager(_dispatcher, tmpDevice);
                        _durationCaptureManager.StateChanged += new EventHandler(OnDeviceStopped);
                    }
                    else
                    {
                        // Returns before anything is set up, leaving the manager not running and
                        // raising no event.
                        return;
                    }
                }
                
                CaptureFileName = GenerateCaptureFileName();    // We store it because we cannot read it at the end (device's info is not available then);
                                                            // we read it from here on every place where it's necessary;
                InitializeCaptureControl();                 // we set up capture file information etc.

                //we create destination folder if it doesn't exist
                string destinationPath = GetDestinationDirectory();

                // Skipped when the directory is null, which happens when no folder path is set.
                if (!string.IsNullOrEmpty(destinationPath) && !Directory.Exists(destinationPath))
                {
                    Directory.CreateDirectory(destinationPath);
                }

                string destinationFilePath = GetDestinationFilePath();
                MediaImportFileMetaData metaData = new MediaImportFileMetaData();
                metaData.FileSize = (long)(-1); //because of captures - we don't know the end size
                // Scene detection is requested only when the device supports it and its method
                // value is non-zero.
                metaData.DetectScenes = this.Device.CanDetectScenes ? this.Device.SceneDetectionSettings.Method != 0 : false;

                // Opened before capture begins; every path that sets the running flag later closes
                // it through EndDBImportJob.
                StartDBImportJob(destinationFilePath, metaData);

                // Stays suspended until Stop, or until the failure branch below resumes it.
                SuspendBackgroundActivity(true);

                if(_durationCaptureManager != null)
                {
                    _durationCaptureManager.Start();
                    _isRunning = true;

                    if(StateChanged != null)
                    {
                        this.StateChanged(this, EventArgs.Empty);
                    }
                }
                else
                {
                    // The flag is set and StateChanged raised before StartCapture, so listeners
                    // see the running state first. If the start fails, the branch below undoes
                    // each step and raises StateChanged a second time.
                    this._isRunning = true;

                    if(StateChanged != null)
                    {
                        this.StateChanged(this, EventArgs.Empty);
                    }

                    if(this.Device.StartCapture() == false)
                    {
                        this.Device.Stop();

                        MediaImportFilePostMetaData postMetaData = new MediaImportFilePostMetaData();
                        postMetaData.SystemTagsClassType = SystemTagsClass.ProjectBin;

                        if(!string.IsNullOrEmpty(JalreVia.ImportProjectBinsTag))
                        {
                            postMetaData.Collections = new List<string>(new string[] {JalreVia.ImportProjectBinsTag});
                        }
                        
                        // If no file was written, CaptureFileLength is -1 and only the job end
                        // runs.
                        EndDBImportJob(this.CaptureFileLength, postMetaData);

                        SuspendBackgroundActivity(false);

                        this._isRunning = false;

                        if(StateChanged != null)
                        {
                            this.StateChanged(this, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        // Subscribed only for a direct capture that started; Stop removes it.
                        this.Device.Disconnecting += new EventHandler(OnDeviceDisconnecting);
                    }
                }
            }
        }

        private delegate void EndDBImportDelegate(long fileLength, MediaImportFilePostMetaData postMetaData);


        public void Stop()
        {
            // Stops the timer, then the device and its transport, clears the flag, closes the
            // import job and resumes background work. Only then does it queue the preview.
            if (this._isRunning == true)
            {
                if(_durationCaptureManager != null)
                {
                    _durationCaptureManager.Stop();
                    // A new delegate for the same target and method compares equal, so this
                    // removes the earlier subscription.
                    _durationCaptureManager.StateChanged -= new EventHandler(OnDeviceStopped);
                    _durationCaptureManager = null;
                }
                
                if (this.Device != null)
                {
                    this.Device.Stop();

                    if(this.Device is ControllableDevice)
                    {
                        (this.Device as ControllableDevice).DeviceStop();
                    }

                    // Removing a handler that was never added, as in a timed capture, is a no-op.
                    this.Device.Disconnecting -= new EventHandler(OnDeviceDisconnecting);
                }

                this._isRunning = false;

                MediaImportFilePostMetaData postMetaData = new MediaImportFilePostMetaData();
                postMetaData.SystemTagsClassType = SystemTagsClass.ProjectBin;

                if(!string.IsNullOrEmpty(JalreVia.ImportProjectBinsTag))
                {
                    postMetaData.Collections = new List<string>(new string[] {JalreVia.ImportProjectBinsTag});
                }
                
                EndDBImportJob(this.CaptureFileLength, postMetaData);

                SuspendBackgroundActivity(false);

                if (this.Device != null)
                {
                    // Queued at Background priority on the constructing thread's dispatcher, so
                    // the preview restarts after pending work instead of inside this call.
                    this._dispatcher.BeginInvoke(new ThreadStart(Device.StartPreview), DispatcherPriority.Background);
                }

                if (StateChanged != null)
                {
                    this.StateChanged(this, EventArgs.Empty);
                }               
            }
        }

        public bool IsRunning
        {
            get { return this._isRunning; }
        }

        #endregion

        /// <summary>
        /// File extensions chosen by GenerateCaptureFileName.
        /// </summary>
        private static readonly string MpegFileExt = ".mpg";
        private static readonly string AviFileExt = ".avi";
        private static readonly string Mp4FileExt = ".mp4";
        private static readonly string M2tFileExt = ".m2t";
        private static readonly string M2vFileExt = ".m2v";

        /// <summary>
        /// Any result other than FileNotImported counts as already imported.
        /// </summary>
        public static bool IsFileAlreadyImported(string destinationFilePath)
        {
            IMediaImportAccess mediaImporter = PublicInterface.Get<IMediaImportAccess>();

            Trace(DebugLog.EventLevel, "Checking inport file...");

            FileImportCheckResult checkResult = mediaImporter.IsFileAlreadyImported(destinationFilePath, false);

            Trace(DebugLog.EventLevel, "Done.\n");

            return checkResult != FileImportCheckResult.FileNotImported;
        }

        /// <summary>
        /// Opens a capture job that adds the file to the latest-import collection, then prepares
        /// the file. A MediaImportException is only logged, so Start goes on as if the job had
        /// opened; other exceptions propagate.
        /// </summary>
        public static void StartDBImportJob(string filePath, MediaImportFileMetaData metaData)
        {
            IMediaImportAccess mediaImporter = PublicInterface.Get<IMediaImportAccess>();

            Trace(DebugLog.EventLevel, "Import preparing...");

            MediaImportJobSummary importSummary = new MediaImportJobSummary();
            importSummary.IsCapture = true;
            importSummary.AddToLatestImportCollection = true;

            importSummary.PositionSet = new WindowPositionSet(WindowPositionBase.Right, 0, 25);

            try
            {
                mediaImporter.BeginJob(importSummary);
                mediaImporter.PrepareFileImport(filePath, metaData);

                Trace(DebugLog.EventLevel, "Done.\n");
            }
            catch(MediaImportException e)
            {
                Trace(DebugLog.ErrorLevel, "Starting import failed.\n");
                Trace(DebugLog.ErrorLevel, e.Message);
            }
        }

        /// <summary>
        /// A negative size skips the import and progress report; EndJob runs in both cases. Every
        /// exception is logged and swallowed, so Stop always finishes.
        /// </summary>
        public static void EndDBImportJob(long fileSize, MediaImportFilePostMetaData postMetaData)
        {
            IMediaImportAccess mediaImporter = PublicInterface.Get<IMediaImportAccess>();

            Trace(DebugLog.EventLevel, "Import finishing...");

            try
            {
                if(fileSize >= 0)
                {
                    mediaImporter.ImportFile(postMetaData);
                    mediaImporter.ReportProgress(fileSize);
                }

                mediaImporter.EndJob(false, null, false);

                Trace(DebugLog.EventLevel, "Done.\n");
            }
            catch(MediaImportException e)
            {
                Trace(DebugLog.ErrorLevel, "Import failed.\n");
                Trace(DebugLog.ErrorLevel, e.Message);
            }
            catch(Exception e)
            {
                Trace(DebugLog.ErrorLevel, "Import failed.\n");
                Trace(DebugLog.ErrorLevel, e.Message + "\n");
                Trace(DebugLog.ErrorLevel, e.StackTrace);
            }
        }

        /// <summary>
        /// Passing true turns background activity off and false turns it back on. Nothing happens
        /// when the statistics service is not available.
        /// </summary>
        static void SuspendBackgroundActivity(bool suspend)
        {
            IStatistics statistics = PublicInterface.Get<IStatistics>();

            if (statistics != null)
            {
                statistics.ControlBackgroundActivity(suspend, null);

                Trace(DebugLog.EventLevel, "Background activity turned " + (suspend ? "off" : "on") + ".\n");
            }
        }

        /// <summary>
        /// Sends every message from this class under the capture-manager log user at the given
        /// level.
        /// </summary>
        static void Trace(uint level, string message)
        {
            DebugLog.Trace(DebugLog.CaptureManagerUser, level, message);
        }
    }
}
