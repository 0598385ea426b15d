using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.RenroTia.ElromexTools;
using UEIPCS;

namespace Braveren.RenroTia
{
    // This class is instantiated at start up, and provides a
    // transition point from the types of loading, dependency checking, etc,
    // supported by the Pinnacle launcher and plugin loading, to the newer
    // AppFramework, more dynamic/reflection-based kind of app structure.

    public class MediaImportRegistration : ExtenderRegistration
    {
        static string[] dependon = new string[] { "IAssetDb",
                                                  "IAssetDbImport",
                                                  "IMediaManager",
                                                  "IAssetWatcherService",
                                                  "IBackgroundJobDisplay" };
        static string[] publish = new string[] { "IMediaImportAccess", "IMediaImportTracker" };

        ImportProgressDisplay _importProgressDisplay;

        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        public override Error Init()
        {
            var resources = new ResourceDictionary();
            resources.Source = new Uri("pack://application:,,,/X_MediaImportAccess;Component/Resources.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(resources);

            MediaImportAccess theService = new MediaImportAccess();
            PublicInterface.Publish<IMediaImportAccess>(theService);
            PublicInterface.Publish<IMediaImportTracker>(theService);

            var bgDisplay = PublicInterface.Get<IBackgroundJobDisplay>();
            if (bgDisplay != null)
            {
                _importProgressDisplay = new ImportProgressDisplay(bgDisplay, theService);
            }

            return Error.NoError;
        }

        public override Error ShutDown()
        {
            if (_importProgressDisplay != null)
            {
                _importProgressDisplay.Shutdown();
            }
            return Error.NoError;
        }
    }

    public class ImportProgressDisplay
    {
        IBackgroundJobDisplay _bgDisplay;
        IMediaImportTracker _tracker;
        int _displayJobId;

        public ImportProgressDisplay(IBackgroundJobDisplay bgDisplay, IMediaImportTracker tracker)
        {
            _bgDisplay = bgDisplay;
            tracker.ImportJobStarted += OnImportJobStarted;
            tracker.ImportJobEnded += OnImportJobEnded;
            tracker.ImportProgressChanged += OnImportProgressChanged;
            _bgDisplay.JobCanceling += OnDisplayJobCanceling;
            _tracker = tracker;
        }

		public void Shutdown()
		{
            _bgDisplay.JobCanceling -= OnDisplayJobCanceling;
            if( _tracker != null)
			{
                _tracker.ImportJobStarted -= OnImportJobStarted;
                _tracker.ImportJobEnded -= OnImportJobEnded;
                _tracker.ImportProgressChanged -= OnImportProgressChanged;
            }
		}

		void OnImportJobStarted(object sender, ImportStatusEventArgs e)
        {
            string label = StringTranslator.GetString("ANG.Importing");

            var jobsum = e.JobSummary;
            _bgDisplay.BackGroundJobWindowPostion(jobsum.PositionSet);

            // The job tracker will be accessed only to cancel the import job
            _displayJobId = _bgDisplay.StartBackgroundJob(label,
                                                          "import",
                                                          BackgroundJobOptions.CanCancel |
                                                          BackgroundJobOptions.ProgressIndicator |
                                                          BackgroundJobOptions.ProgressText |
                                                          BackgroundJobOptions.ModalDialog |
                                                          BackgroundJobOptions.KeepAfterCompletion);
        }

        void OnImportJobEnded(object sender, ImportJobEndedEventArgs e)
        {
            _bgDisplay.EndBackgroundJob(_displayJobId);
        }

        void OnImportProgressChanged(object sender, ImportStatusEventArgs e)
        {
            _bgDisplay.SetProgress(_displayJobId, e.CurrentJobPercentageCompleted);
            string filename = Path.GetFileName(e.CurrentFile);
            _bgDisplay.SetProgressText(_displayJobId, e.JobItemNumber.ToString() + " / " + e.JobSummary.TotalFileCount.ToString() + " (" + filename + ")");
        }

        void OnDisplayJobCanceling(object sender, BackgroundJobCancelingEventArgs e)
        {
            if (e.JobId == _displayJobId)
            {
                _tracker.Cancel();
            }
        }
    }

    class MediaImportAccess : IMediaImportAccess, IPublicInterface, IMediaImportTracker
    {
        private IAssetDb _assetDb;
        private IAssetDbQuery _assetDbQuery;
        private IMediaManager _mediaManager;
        private IAssetDbImport _importer;
        private IAssetWatcherService _watcherService;


        // Instance variables for tracking job progress
        private bool _importJobRunning = false;
        private MediaImportJobSummary _jobSummary;
        private string _currentImportFile;
        private long _currentJobBytesTransferred;
        private long _jobBytesTransferredBeforeFile;
        private long _fileBytesTransferred;
        private int _jobItemCount;
        private List<UInt32> _importedRecordIds;

        public string Description
        {
            get
            {
                return "MediaImportAccess";
            }
        }

        public void BeginJob(MediaImportJobSummary summary)
        {
            if (_importJobRunning)
            {
                throw new MediaImportException("Import job already running");
            }
            _importJobRunning = true;
            _jobSummary = summary;
            _jobSummary.IsCanceled = false;
            _importedRecordIds = new List<uint>();

            if (ImportJobStarted != null)
            {
                ImportJobStarted(this, new ImportStatusEventArgs(_jobSummary));
            }

            _currentJobBytesTransferred = 0;
            _jobItemCount = 0;

            if (summary.AddToLatestImportCollection && !summary.KeepLatestImportCollection)
            {
                _assetDb.DeleteSystemTag(summary.SystemTagsClassType, summary.LatestImportCollectionName);
            }
        }

        public void PrepareFileImport(string filePath, MediaImportFileMetaData metaData)
        {
            CheckImportJobRunning();
            _currentImportFile = NormalizedPath(filePath);
            _currentImportFileMetaData = metaData;
            _jobBytesTransferredBeforeFile = _currentJobBytesTransferred;
            _fileBytesTransferred = 0;
            _jobItemCount++;

            IFolderWatcher watcher = FolderWatcher;
            if (watcher != null)
            {
                watcher.AddToIgnoredFiles(_currentImportFile);
            }

            NotifyProgress(FileImportStatus.Started);
        }

        public void ReportProgress(long fileBytesTransferred)
        {
			CheckImportJobRunning();
			_currentJobBytesTransferred = _jobBytesTransferredBeforeFile + fileBytesTransferred;
			_fileBytesTransferred = fileBytesTransferred;
			NotifyProgress(FileImportStatus.Running);
		}

		MediaImportFileMetaData _currentImportFileMetaData;
        private MediaImportFilePostMetaData _currentImportFilePostMetaData;

		private void NotifyProgress(FileImportStatus status)
        {
			if (ImportProgressChanged != null)
			{
				ImportProgressChanged(this, new ImportStatusEventArgs(_jobSummary, _currentImportFile, _currentImportFileMetaData, _currentImportFilePostMetaData, _fileBytesTransferred, _currentJobBytesTransferred, status, _jobItemCount));
			}
		}

        // Returns a DbFileRecord for the import file
        //
        // Note the DbFileRecord will have a remote path set, and a file size equal to the size of the local file in
        // order to support upload (since the uploader gets the local file size from the DbFileRecord, not the
        // file system).
        public DbFileRecord ImportFile(MediaImportFilePostMetaData postMetaData)
        {
            CheckImportJobRunning();

            ImportInfo importInfo = new ImportInfo();

            _currentImportFilePostMetaData = postMetaData;

            IList<string> systemTags = importInfo.GetSystemTags(postMetaData != null ? postMetaData.SystemTagsClassType : SystemTagsClass.Collection);
            if (postMetaData != null)
            {
                importInfo.Tags = postMetaData.Tags;
                // Add path tags
                if (postMetaData.Collections != null && postMetaData.Collections.Count > 0)
                {
                    foreach (string path in postMetaData.Collections)
                    {
                        systemTags.Add(path);
                        //For LibraryModel
                        ICommandEnabledModel mainLibraryModel = PublicInterface.Get<IRichLibraryModel>() as ICommandEnabledModel;
                        if (mainLibraryModel != null)
                        {
                            IAssetDbAddTagPathCmd cmd = mainLibraryModel.CreateCommand<IAssetDbAddTagPathCmd>();
                            cmd.Tag = path;
                            cmd.SysTagClassId = postMetaData.SystemTagsClassType;
                            cmd.PathSeparator = '/';
                            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                                                                  new System.Action(delegate {
                                                                        ((ICommandSequenceHolder)mainLibraryModel).CommandSequence.Execute(cmd);
                                                                }
                                                        ));
                        }
					}
                }
            }

            //try to use the user selected SystemTagsClassType
            if (_jobSummary.AddToLatestImportCollection && ((postMetaData == null) || postMetaData.SystemTagsClassType == SystemTagsClass.Collection))
            {
                systemTags.Add(_jobSummary.LatestImportCollectionName);
            }
            else if (_jobSummary.AddToLatestImportCollection && (postMetaData != null) &&  postMetaData.SystemTagsClassType == SystemTagsClass.ProjectBin)
            {
                systemTags = importInfo.GetSystemTags(SystemTagsClass.Collection);
                systemTags.Add(_jobSummary.LatestImportCollectionName);
            }

            DbFileRecord madb = null;
            bool success = _importer.ImportFile(_currentImportFile, true, importInfo, ref madb);
            if (success)
            {
                _importedRecordIds.Add(madb.Id);
                Caches.UpdateImportTimesCache(_currentImportFile, true);
            }

            IFolderWatcher watcher = FolderWatcher;
            if (watcher != null)
            {
                watcher.RemoveFromIgnoredFiles(_currentImportFile);
            }

            NotifyProgress(FileImportStatus.Finished);

            if ( ! success)
            {
                throw new MediaImportException("DB import failed for file " + _currentImportFile);
            }
            return madb;
        }

        // Called by the file import process to finalize the import job after processing all files.
        public void EndJob(bool SwitchToProjectBin = false, string tagName = null, bool switchToLatestCollection = true)
        {
            CheckImportJobRunning();
            _importJobRunning = false;
            if (ImportJobEnded != null)
            {
                ImportJobEnded(this, new ImportJobEndedEventArgs(_importedRecordIds, _jobSummary, _currentImportFilePostMetaData, SwitchToProjectBin, tagName, switchToLatestCollection));
            }
        }

        public void EndScreenCaptureJob()
        {
            CheckImportJobRunning();
            _importJobRunning = false;

            if (ImportJobEnded != null)
            {
                ImportJobEnded(this, new ImportJobEndedEventArgs(_importedRecordIds, _jobSummary, _currentImportFilePostMetaData, false, null, true));
            }
        }

        public bool IsMediaImportedQuickCrcCheck(IMediaObject fileMediaObject)
        {
            return _importer.IsFileImportedQuickCrcCheck(fileMediaObject.QuickCrc);
        }

        public bool IsMediaImportedFullCrcCheck(IMediaObject fileMediaObject)
        {
            return (_importer.IsFileImportedFullCrcCheck(fileMediaObject.Crc, false) & AssetDbImportCheckResult.DbEntryExists) != 0;
        }

        public FileImportCheckResult IsMediaImportedFullCrcAndFileCheck(IMediaObject fileMediaObject)
        {
            return ConvertCheckResult(_importer.IsFileImportedFullCrcCheck(fileMediaObject.Crc, true));
        }

        public bool IsMediaFileFeatureLocked(string fileName)
        {
            return _importer.IsMediaFileFeatureLocked(fileName);
        }

        public FileImportCheckResult IsFileAlreadyImported(string filePath, bool checkDuplicates)
        {
            FileImportCheckResult result = FileImportCheckResult.NONE;

            AssetDbImportCheckResult importResult;

            try
            {
                importResult = _importer.IsFileAlreadyImported(NormalizedPath(filePath), checkDuplicates);
            }
            catch
            {
                //fail silently if there is an error
                importResult = AssetDbImportCheckResult.NotImported;
            }

            if ((importResult & (AssetDbImportCheckResult.FileExists | AssetDbImportCheckResult.DbEntryExists)) == (AssetDbImportCheckResult.FileExists|AssetDbImportCheckResult.DbEntryExists))
            {
                result |= FileImportCheckResult.ALREADY_IMPORTED;
            }
            if ((importResult & AssetDbImportCheckResult.DuplicateDbEntryExists) != 0)
            {
                result |= FileImportCheckResult.POSSIBLE_DUPLICATE;
            }

            return result;
        }

        public event EventHandler<MediaImportCancelEventArgs> Cancel;

        public bool IsImportActive
        {
            get { return _importJobRunning; }
        }

        void IMediaImportTracker.Cancel()
        {
            if (Cancel != null)
            {
                _jobSummary.IsCanceled = true;
                Cancel(this, new MediaImportCancelEventArgs());
            }
        }

        public IMediaObject GetMediaObjectForFile(String filePath)
        {
            IMediaObject mo = _mediaManager.GetMediaObject(NormalizedPath(filePath), SourceCategories.Video);
            if (mo == null)
                mo = _mediaManager.GetMediaObject(NormalizedPath(filePath), SourceCategories.Audio);
            return mo;
        }

        public IImageSource GetImageSourceForFile(String filePath)
        {
            var mo = GetMediaObjectForFile(filePath);
            if (mo != null)
            {
                return mo.As<IImageSource>();
            }
            return null;
        }

        public IPreviewMediaPlayerModel GetPreviewPlayerForFile(string filePath)
        {
            var player = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            player.SetFile(filePath);
            player.Initialize(default(MVCInfo));
            return player;
        }

        public event EventHandler<ImportStatusEventArgs> ImportJobStarted;
        public event EventHandler<ImportJobEndedEventArgs> ImportJobEnded;
        public event EventHandler<ImportStatusEventArgs> ImportProgressChanged;

        public void StartBackgroundScan(string folder)
        {
            throw new NotSupportedException();
        }

        public string CurrentImportFile
        {
            get
            { return _currentImportFile; }
        }

        public IEnumerable<string> AvailableTags
        {
            get { return _assetDbQuery.Tags; }
        }

        public IEnumerable<string> AvailableCollections
        {
            get
            {
                return _assetDbQuery.GetSystemTags(SystemTagsClass.Collection);
            }
        }

        public string LatestImportCollectionName
        {
            get
            {
                return StringTranslator.GetString("ANG.LatestImportCollectionName");
            }
        }

        public IEnumerable<string> GetSupportedFileExtensions(AssetImportFileType fileType)
        {
            // Note MediaManager returns extensions without the '.', which we'll need here
            HashSet<string> exts = new HashSet<string>();

            if ((fileType & AssetImportFileType.AudioMixdown) != 0)
            {
                exts.UnionWith(_mediaManager.GetExtensions(SourceCategories.Audio, FileSupportTypes.Both));
            }
            if ((fileType & AssetImportFileType.Video) != 0)
            {
                exts.UnionWith(_mediaManager.GetExtensions(SourceCategories.Video, FileSupportTypes.Both));
            }
            else
            {
                // Filter out video formats if video isn't requested
                var videoFormats = _mediaManager.GetExtensions(SourceCategories.Video, FileSupportTypes.Both);
                exts.RemoveWhere(s => videoFormats.Contains(s));
            }
            // Photo has no branch of its own above; its stills come after the video filter, which
            // could count them as video (a still's category shares Video's bit).
            if ((fileType & AssetImportFileType.Photo) != 0)
            {
                exts.UnionWith(_mediaManager.GetExtensions(SourceCategories.Still, FileSupportTypes.Still));
            }
            if ((fileType & AssetImportFileType.AudioObject) != 0)
            {
                exts.UnionWith(_mediaManager.GetExtensions(SourceCategories.Video, FileSupportTypes.AudioOnly));
            }

            if ((fileType & AssetImportFileType.Project) != 0)
            {
                exts.Add(ProjectFileTypes.ProjectExt);
                exts.Add(ProjectFileTypes.ProjectBundleExt);
                exts.Add(ProjectFileTypes.MobileAppProjectExt);
                exts.Add(ProjectFileTypes.ProjectMulticamExt);
            }

            return exts;
        }

        public void AddWatchFolder(string folder)
        {
            IFolderWatcher watcher = FolderWatcher;
            if (watcher == null)
            {
                throw new MediaImportException("Can't add watch folder - no active folder watcher");
            }
            watcher.AddFolder(NormalizedPath(folder), FolderWatcherOptions.Monitor);
        }

        public bool IsWatchFolder(string folder)
        {
            string normalized = NormalizedPath(folder);
            IFolderWatcher watcher = FolderWatcher;
            if (watcher == null)
            {
                throw new MediaImportException("No active folder watcher");
            }
            foreach (WatchFolder wf in watcher.Folders)
            {
                string wfPath = NormalizedPath(wf.Path);
                if (wfPath == normalized)
                {
                    return true;
                }
                if (normalized.StartsWith(wfPath + "\\"))
                {
                    return true;
                }
            }
            return false;
        }

        Dictionary<string, string> _friendlyExtensionNames = new Dictionary<string, string>();
        public string GetFriendlyNameForFileExtension( string extension)
        {
            string friendly;
            _friendlyExtensionNames.TryGetValue(extension, out friendly);
            return friendly;
        }

        public MediaImportAccess()
        {
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _assetDb = PublicInterface.Get<IAssetDb>();
            _importer = PublicInterface.Get<IAssetDbImport>();
            _mediaManager = PublicInterface.Get<IMediaManager>();
            _watcherService = PublicInterface.Get<IAssetWatcherService>();

            if (_importer != null)
            {
                _importer.ImportStatusChanged += OnImportStatusChanged;
            }

            _friendlyExtensionNames["jpg"] = "JPEG image files";

            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _audioAssetType = AssetDbHelper.GetTypeId("Audio");
        }

        ~MediaImportAccess()
        {
            if (_importer != null)
            {
                _importer.ImportStatusChanged -= OnImportStatusChanged;
            }
        }

        //Gets video file info into the database
        private void GetVideoInfo(DbFileRecord recode)
        {
            if (recode == null)
            {
#if DEBUG
                Debug.Assert(recode != null);
#endif
                return;
            }

            //get video info
            if (_mediaManager.GetMediaObject(NormalizedPath(recode.FullPath), SourceCategories.Video) == null )
            {
                UEIPVideo[] vedioinfo = new UEIPVideo[1];
                vedioinfo[0] = new UEIPVideo();
                vedioinfo[0].extension = recode.FileExtension;
                UEIPAdapter.ReportVideoImportFailure(ref vedioinfo);
                return;
            }

            if (_mediaManager.GetMediaObject(NormalizedPath(recode.FullPath), SourceCategories.Audio) == null)
            {
                UEIPVideo[] vedioinfo = new UEIPVideo[1];
                vedioinfo[0] = new UEIPVideo();
                vedioinfo[0].extension = recode.FileExtension;
                UEIPAdapter.ReportVideoImportFailure(ref vedioinfo);
                return;
            }
        }

        //Gets audio file info into the database
        private void GetAudioInfo(DbFileRecord recode)
        {
            if (recode == null)
            {
#if DEBUG
                Debug.Assert(recode != null);
#endif
                return;
            }

            //get audio info
            if (_mediaManager.GetMediaObject(NormalizedPath(recode.FullPath), SourceCategories.Audio) == null)
            {
                UEIPAudio[] audioinfo = new UEIPAudio[1];
                audioinfo[0] = new UEIPAudio();
                audioinfo[0].extension = recode.FileExtension;
                UEIPAdapter.ReportAudioImportFailure(ref audioinfo);
                return;
            }
        }

        private void OnImportStatusChanged(object sender, ImportFileStatusEventArgs e)
        {
            // Only handle files whose import is complete, whether successful or not
            if (e.Stage != ImportFileStage.ImportComplete)
            {
                return;
            }

            //get file info
            DbFileRecord recode = e.Record;
            if (recode != null)
            {
                if (recode.AssetType == _videoAssetType)
                {
                    GetVideoInfo(recode);
                }
                else if (recode.AssetType == _audioAssetType)
                {
                    GetAudioInfo(recode);
                }

                IDesktop desktopModel = PublicInterface.Get<IDesktop>();
                if (recode.DisplayName == JalreVia.SampleProjectName && desktopModel != null && desktopModel.IsNeedToAddProjectBinSample)
                {
                    // Add sample media to Project bin
                    IAssetMessageTransceiver messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
                    if (messageTransceiver != null)
                    {
                        messageTransceiver.SendMessage(AssetMessageType.AssetDbMsg, "AddMedia");
                    }
                }
            }
        }

        // Some parts of the system are inconsistent about using '/' or '\' to separate folder paths. To eliminate problems
        // that can happen with using the wrong one, we'll require, normalize, and fail if there are or could be any inconsistencies.
        private string NormalizedPath(string path)
        {
            // Normalize to Windows-style path separators
            string normalized = path.Replace('/', '\\').TrimEnd(new char[] { '\\' });
            bool isUnc = normalized.StartsWith("\\\\");

            string collapsed = null;
            // Convert double backslashes to single backslashes
            do
            {
                if (collapsed != null)
                {
                    normalized = collapsed;
                }
                collapsed = normalized.Replace("\\\\", "\\");
            } while (collapsed.Length < normalized.Length);

            // A leading "\\" of a network path is collapsed too, so it is put back.
            return isUnc ? "\\" + collapsed : collapsed;
        }

        private IFolderWatcher FolderWatcher
        {
            get { return _watcherService.GetWatcherByName("watchfolders") as IFolderWatcher; }
        }

        private void CheckImportJobRunning()
        {
            if (!_importJobRunning)
            {
                throw new MediaImportException("No import job started");
            }
        }

        private FileImportCheckResult ConvertCheckResult(AssetDbImportCheckResult result)
        {
            FileImportCheckResult converted = FileImportCheckResult.NONE;
            if ((result & AssetDbImportCheckResult.DbEntryExists) != 0)
            {
                converted |= FileImportCheckResult.POSSIBLE_DUPLICATE;
            }
            if ((result & AssetDbImportCheckResult.FileExists) != 0)
            {
                converted |= FileImportCheckResult.ALREADY_IMPORTED;
            }
            return converted;
        }

		private UInt32 _videoAssetType;
        private UInt32 _audioAssetType;
    }
}
