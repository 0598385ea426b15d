using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;
using Braveren.RenroTia.ElromexTools;
using Braveren.ULServices;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's model. Initialize publishes it as the program's IImportModel, publishes
    /// the low-disk-space observer of the import settings' folders, and makes the import engine:
    /// the device manager (with the duplication manager over its devices), the import and capture
    /// managers and the task manager over all three. Start imports the chosen items of the current
    /// device, or captures from it, or imports a frame grabbed from it, or makes the video of the
    /// stop-motion project it was opened on; Shutdown stops and releases all of it.
    /// </summary>
    public class ImportModel : EditorModel, IImportModel
    {
        public ImportModel()
        {
            // A plain import: copied into the library folders, the originals kept.
            _settings.ItemAction = ItemActions.COPY;
            _settings.DeleteOriginal = DeleteOriginalType.NO;
        }

        public override string Describe => "ImportModel";

        public string Description => "Import model";

        /// <summary>
        /// In the stop-motion mode (set after StopMotionProjectFilePath) the screen imports into
        /// folders named after that project.
        /// </summary>
        public ImportMode ActiveMode
        {
            get { return _activeMode; }
            set
            {
                _settings.AddProjectName = value == ImportMode.StopMotion && !String.IsNullOrEmpty(StopMotionProjectFilePath);
                _settings.StopMotionProjectName = _settings.AddProjectName ? ProjectFileTypes.GetFileNameWithoutProjectExtension(StopMotionProjectFilePath) : null;
                if (_activeMode != value)
                {
                    _activeMode = value;
                    OnPropertyChanged("ActiveMode");
                }
            }
        }

        public string StopMotionProjectFilePath { get; set; }

        /// <summary>
        /// Set when the screen is shown inside the program's editor frame.
        /// </summary>
        public bool ElromexUIMode { get; set; }

        public DeviceManager DeviceManager
        {
            get { return _deviceManager; }
        }

        /// <summary>
        /// The window-message hook of the device detectors; the view hands it its window.
        /// </summary>
        public Win32Hook Hook
        {
            get { return _hook; }
        }

        public ImportManager ImportManager
        {
            get { return _importManager; }
        }

        public CaptureManager CaptureManager
        {
            get { return _captureManager; }
        }

        public TaskManager TaskManager
        {
            get { return _taskManager; }
        }

        /// <summary>
        /// The settings every import item of this screen reads: the target folders per media kind,
        /// the action and the file naming.
        /// </summary>
        public ImportSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// The name captured files start with, numbered on when taken.
        /// </summary>
        public string CaptureFileName
        {
            get { return _captureFileName; }
            set { _captureFileName = value; }
        }

        public IEnumerable<MediaDevice> Devices
        {
            get { return _deviceManager != null ? _deviceManager.Devices : new MediaDevice[0]; }
        }

        public MediaDevice CurrentDevice
        {
            get { return _deviceManager != null ? _deviceManager.CurrentDevice : null; }
            set
            {
                if (_deviceManager != null)
                {
                    _deviceManager.CurrentDevice = value;
                }
            }
        }

        /// <summary>
        /// The folder whose files a folder device offers; for the disc device, the folder of a
        /// disc's layout (a VIDEO_TS or BDMV folder's parent), which it then reads.
        /// </summary>
        public string CurrentFolder
        {
            get { return _currentFolder; }
            set
            {
                if (_currentFolder != value)
                {
                    _currentFolder = value;
                    DVDBDDevice disc = CurrentDevice as DVDBDDevice;
                    if (disc != null && !String.IsNullOrEmpty(value))
                    {
                        disc.CheckForValidDevice(value);
                    }
                    OnPropertyChanged("CurrentFolder");
                    OnPropertyChanged("CurrentItems");
                }
            }
        }

        /// <summary>
        /// What the current device offers to import from the current folder.
        /// </summary>
        public IList CurrentItems
        {
            get { return GetItems(CurrentDevice, _currentFolder); }
        }

        /// <summary>
        /// The files the last import could not bring into the library.
        /// </summary>
        public List<string> UnimportedFiles
        {
            get { return _unimportedFiles; }
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            if (_deviceManager == null)
            {
                ReadTargetSettings();
                // Published first: the import items and the capture manager ask for it.
                _lowDiskSpaceObserver = new LowDiskSpaceObserver(_settings);
                PublicInterface.Publish<ILowDiskSpaceObserver>(_lowDiskSpaceObserver);

                _hook = new Win32Hook();
                _deviceManager = new DeviceManager(_hook);
                _deviceManager.CurrentDeviceBeginChange += OnCurrentDeviceBeginChange;
                _deviceManager.CurrentDeviceEndChange += OnCurrentDeviceEndChange;
                _deviceManager.DeviceChanged += OnDeviceChanged;
                _itemDuplicationManager = new ItemDuplicationManager();

                _importManager = new ImportManager();
                _importManager.GotUnimportedFiles += OnGotUnimportedFiles;
                _captureManager = new CaptureManager();
                _taskManager = new TaskManager(_deviceManager, _captureManager, _importManager);
            }
            PublicInterface.Publish<IImportModel>(this);
        }

        /// <summary>
        /// What a device offers to import from a folder: the files of the folder (their paths) for
        /// a folder, drive or camera drive; the titles of a disc (their indexes); the files of a
        /// portable device's folder (an object of the device, its root when none is given); the
        /// media files found in the folder and the folders below it for the scan for media; the
        /// download jobs of the cloud library's queue for the cloud; else the device's own items.
        /// </summary>
        public IList GetItems(MediaDevice device, string folder)
        {
            List<object> items = new List<object>();
            DVDBDDevice disc = device as DVDBDDevice;
            WpdDevice wpd = device as WpdDevice;
            ScanForMediaDevice scan = device as ScanForMediaDevice;
            if (disc != null)
            {
                for (int title = 0; title < disc.GetTitlesCount(); title++)
                {
                    items.Add(title);
                }
            }
            else if (device is FileSystemDevice || device is HDDDevice || device is VolumeDevice)
            {
                if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
                {
                    items.AddRange(Directory.GetFiles(folder));
                }
            }
            else if (wpd != null)
            {
                items.AddRange(wpd.GetFileDeviceItems(String.IsNullOrEmpty(folder) ? WpdFolderDeviceItem.RootIdentifier : folder));
            }
            else if (scan != null)
            {
                if (scan.ValidExtensions.Count == 0)
                {
                    // The media the program imports: video, audio and pictures.
                    IMediaImportAccess access = PublicInterface.Get<IMediaImportAccess>();
                    foreach (string extension in access.GetSupportedFileExtensions(AssetImportFileType.Video | AssetImportFileType.Audio | AssetImportFileType.Photo))
                    {
                        scan.ValidExtensions.Add(extension.ToLower());
                    }
                }
                if (!String.IsNullOrEmpty(folder))
                {
                    ScanFolder(scan, folder, items);
                }
            }
            else if (device is CloudDevice)
            {
                IULSCloudConnector connector = PublicInterface.Get<IULSCloudConnector>();
                foreach (IULSFileTransferJob job in connector.FileTransferJobQueue)
                {
                    if (job.TransferDirection == FileTransferDirection.download)
                    {
                        items.Add(job);
                    }
                }
            }
            else if (device != null)
            {
                items.AddRange(device.Items);
            }
            return items;
        }

        /// <summary>
        /// Captures from a capture device; imports the given items of a device to import from, to
        /// scan or to download from (CurrentItems' entries); imports a frame of the capture device
        /// chosen in the snapshot device; makes the stop-motion project's video from the
        /// stop-motion device. Other devices start nothing here.
        /// </summary>
        public void Start(IEnumerable selectedItems)
        {
            if (_taskManager.IsRunning)
            {
                return;
            }
            if (_taskManager.Mode == TaskMode.Capture)
            {
                _captureManager.Settings = CreateCaptureSettings();
            }
            else if (_taskManager.Mode == TaskMode.Import || _taskManager.Mode == TaskMode.ScanAndImoprt
                || _taskManager.Mode == TaskMode.DownloadAndImport || _taskManager.Mode == TaskMode.StopMotion
                || _taskManager.Mode == TaskMode.Snapshot)
            {
                ImportTask task = _taskManager.Mode == TaskMode.StopMotion ? CreateStopMotionTask(CurrentDevice)
                    : _taskManager.Mode == TaskMode.Snapshot ? CreateSnapshotTask(ChooseCaptureDevice(selectedItems))
                    : CreateImportTask(CurrentDevice, selectedItems);
                if (task.IsEmpty)
                {
                    return;
                }
                _importManager.EnqueueTask(task);
            }
            else
            {
                return;
            }
            _taskManager.Start();
        }

        public void Stop()
        {
            _taskManager.Stop();
        }

        /// <summary>
        /// The import items of GetItems' entries, all reading the screen's settings: a title of a
        /// disc (one whose stream cannot be opened is left out), a file of a portable device, a
        /// file the scan for media found, a download job's files (each waited for, then moved into
        /// its media's folder and imported), else a file path. The scan's items are given settings
        /// of their own, since a scan item sets its settings' action to ignore duplicates.
        /// </summary>
        public ImportTask CreateImportTask(MediaDevice device, IEnumerable items)
        {
            ImportTask task = new ImportTask();
            DVDBDDevice disc = device as DVDBDDevice;
            ScanForMediaDevice scan = device as ScanForMediaDevice;
            ImportSettings scanSettings = new ImportSettings();
            foreach (object item in items)
            {
                IULSFileTransferJob job = item as IULSFileTransferJob;
                if (disc != null)
                {
                    int title = (int)item;
                    DVDItem discItem = new DVDItem(disc, Path.GetFileName(disc.GetTitleVirtualFilename(title)), title, _settings);
                    discItem.SetFileNameExtension(disc.GetTitleExtension(title));
                    if (discItem.PrepareForImport())
                    {
                        task.Enqueue(discItem);
                    }
                }
                else if (item is WpdFileDeviceItem)
                {
                    task.Enqueue(new WpdItem((WpdDevice)device, (WpdFileDeviceItem)item, _settings));
                }
                else if (job != null)
                {
                    IULSFileTransferJobQueue queue = PublicInterface.Get<IULSCloudConnector>().FileTransferJobQueue;
                    foreach (IULSFileTransferItem file in job.FileTransferItemList)
                    {
                        task.Enqueue(new CloudDownloadItem((CloudDevice)device, _settings, queue, job, file));
                        task.Enqueue(new CloudImportItem((CloudDevice)device, _settings, file.LocalFilePath, file.FileType));
                    }
                }
                else if (item is string && scan != null)
                {
                    task.Enqueue(new ScanForMediaItem(scan, (string)item, scanSettings));
                }
                else if (item is string)
                {
                    task.Enqueue(new FileItem((string)item, device, _settings));
                }
            }
            return task;
        }

        /// <summary>
        /// The video of the stop-motion project the screen was opened on (ActiveMode StopMotion):
        /// its frames are the pictures in the folder named after the project beside the project
        /// file, numbered from 0 ("Clay/Clay(0).jpg", "Clay/Clay(1).jpg", ... for
        /// "Clay.StopMotion.axp"), shot at 12 a second and written at 25 video frames a second
        /// into "Clay.avi". Empty in another mode or without frames.
        /// </summary>
        public ImportTask CreateStopMotionTask(MediaDevice device)
        {
            ImportTask task = new ImportTask();
            if (ActiveMode != ImportMode.StopMotion || String.IsNullOrEmpty(StopMotionProjectFilePath))
            {
                return task;
            }
            string project = ProjectFileTypes.GetFileNameWithoutProjectExtension(StopMotionProjectFilePath);
            string folder = Path.Combine(Path.GetDirectoryName(StopMotionProjectFilePath), project);
            string[] firstFrame = Directory.Exists(folder) ? Directory.GetFiles(folder, project + "(0).*") : new string[0];
            if (firstFrame.Length == 0)
            {
                return task;
            }
            string extension = Path.GetExtension(firstFrame[0]);
            long size = 0;
            foreach (string frame in Directory.GetFiles(folder, project + "(*)" + extension))
            {
                size += new FileInfo(frame).Length;
            }
            task.Enqueue(new StopMotionVideoItem(project + ".avi", folder, project, extension,
                StopMotionVideoFramerate, StopMotionPlaybackFramerate, size * StopMotionVideoFramerate / StopMotionPlaybackFramerate, device, _settings));
            return task;
        }

        /// <summary>
        /// One frame of a capture device, its frame grabber switched on: written as a JPEG into
        /// the settings' picture folder under the next snapshot name ("Snapshot.jpg", then
        /// "Snapshot_001.jpg", ...) and imported where it lies. Empty without a device, a picture
        /// folder or a frame. The frame is new, so there is no duplicate to record.
        /// </summary>
        public ImportTask CreateSnapshotTask(PinnacleDevice device)
        {
            ImportTask task = new ImportTask();
            if (device == null || String.IsNullOrEmpty(_settings.PictureFolder))
            {
                return task;
            }
            device.IsGrabFrameEnabled = true;
            Bitmap frame = device.GrabFrame();
            if (frame == null)
            {
                return task;
            }
            Directory.CreateDirectory(_settings.PictureFolder);
            string file = Path.Combine(_settings.PictureFolder, FileNameUtils.GenerateNextFileName(_settings.PictureFolder, SnapshotFileName, ".jpg"));
            using (frame)
            {
                frame.Save(file, ImageFormat.Jpeg);
            }
            ImportSettings inPlace = new ImportSettings();
            inPlace.PictureFolder = _settings.PictureFolder;
            inPlace.ItemAction = ItemActions.Import;
            inPlace.IgnoreDuplication = IgnoreDuplicationMode.NO;
            task.Enqueue(new FileItem(file, device, inPlace));
            return task;
        }

        /// <summary>
        /// A capture goes where imported video goes.
        /// </summary>
        public CaptureSettings CreateCaptureSettings()
        {
            CaptureSettings settings = new CaptureSettings();
            settings.FolderPath = _settings.VideoFolder;
            settings.Subfolder = _settings.VideoSubfolder;
            settings.SubfolderType = _settings.VideoSubfolderType;
            settings.CaptureFileName = _captureFileName;
            return settings;
        }

        public void Close()
        {
            if (_deviceManager != null)
            {
                _deviceManager.RaiseCloseImportWindowEvent();
            }
        }

        public override bool Shutdown()
        {
            if (_deviceManager != null)
            {
                _taskManager.Stop();
                PublicInterface.Revoke<ITaskManager>(_taskManager);
                if (_deviceManager.CurrentDevice != null)
                {
                    _deviceManager.CurrentDevice.Deactivate();
                }
                _itemDuplicationManager.Dispose();
                _deviceManager.Dispose();
                _deviceManager = null;
                PublicInterface.Revoke<ILowDiskSpaceObserver>(_lowDiskSpaceObserver);
                _lowDiskSpaceObserver.Dispose();
            }
            return base.Shutdown();
        }

        /// <summary>
        /// The target folders of the program's import settings, where they are published.
        /// </summary>
        private void ReadTargetSettings()
        {
            IImporterControlPanelModel targets = PublicInterface.Get<IImporterControlPanelModel>();
            if (targets != null)
            {
                _settings.VideoFolder = targets.TargetVideoPath;
                _settings.VideoSubfolder = targets.TargetVideoSubfolderPath;
                _settings.VideoSubfolderType = targets.TargetVideoSubfolderType;
                _settings.AudioFolder = targets.TargetAudioPath;
                _settings.AudioSubfolder = targets.TargetAudioSubfolderPath;
                _settings.AudioSubfolderType = targets.TargetAudioSubfolderType;
                _settings.PictureFolder = targets.TargetImagePath;
                _settings.PictureSubfolder = targets.TargetImageSubfolderPath;
                _settings.PictureSubfolderType = targets.TargetImageSubfolderType;
                _settings.ProjectFolder = targets.TargetProjectPath;
                _settings.ProjectSubfolder = targets.TargetProjectSubfolderPath;
                _settings.ProjectSubfolderType = targets.TargetProjectSubfolderType;
            }
        }

        /// <summary>
        /// The snapshot device's chosen capture device: one chosen among its items on the screen
        /// becomes its selected item; without one, the one selected before stays.
        /// </summary>
        private PinnacleDevice ChooseCaptureDevice(IEnumerable selectedItems)
        {
            foreach (object item in selectedItems)
            {
                if (item is PinnacleDevice)
                {
                    CurrentDevice.SelectedItem = item;
                    break;
                }
            }
            return CurrentDevice.SelectedItem as PinnacleDevice;
        }

        /// <summary>
        /// Only the device shown is active: the one left is released first.
        /// </summary>
        private void OnCurrentDeviceBeginChange(object sender, EventArgs e)
        {
            MediaDevice device = _deviceManager.CurrentDevice;
            if (device != null)
            {
                device.Deactivate();
            }
        }

        /// <summary>
        /// The new device is activated (a disc is read, a capture device shows its picture), the
        /// capture manager is pointed at it, and a drive offers its camera folder or its root.
        /// </summary>
        private void OnCurrentDeviceEndChange(object sender, EventArgs e)
        {
            MediaDevice device = _deviceManager.CurrentDevice;
            if (device != null)
            {
                device.Activate();
            }
            PinnacleDevice captureDevice = device as PinnacleDevice;
            if (captureDevice != null)
            {
                captureDevice.StartPreview();
            }
            if (!_captureManager.IsRunning)
            {
                _captureManager.Device = captureDevice;
            }
            if (device is HDDDevice)
            {
                _currentFolder = ((HDDDevice)device).GetDefaultSelectedFolder();
            }
            else if (device is VolumeDevice)
            {
                _currentFolder = ((VolumeDevice)device).DriveLetter;
            }
            else if (device is WpdDevice)
            {
                // A portable device is opened when shown; it offers the files of its root.
                ((WpdDevice)device).Connect();
                _currentFolder = WpdFolderDeviceItem.RootIdentifier;
            }
            OnPropertyChanged("CurrentDevice");
            OnPropertyChanged("CurrentFolder");
            OnPropertyChanged("CurrentItems");
        }

        /// <summary>
        /// The files of a folder that the scan takes for media, then those of its folders, as far
        /// as the scan may enter them; a folder that cannot be read is passed over.
        /// </summary>
        private static void ScanFolder(ScanForMediaDevice scan, string folder, List<object> items)
        {
            if (!Directory.Exists(folder) || !scan.IsDirectoryAccessAllowed(folder))
            {
                return;
            }
            try
            {
                foreach (string file in Directory.GetFiles(folder))
                {
                    if (scan.IsValidImportFile(file))
                    {
                        items.Add(file);
                    }
                }
                foreach (string subfolder in Directory.GetDirectories(folder))
                {
                    ScanFolder(scan, subfolder, items);
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        private void OnDeviceChanged(object sender, DeviceChangeEventArgs e)
        {
            OnPropertyChanged("Devices");
        }

        /// <summary>
        /// The list is copied: the import manager clears its own after the call.
        /// </summary>
        private void OnGotUnimportedFiles(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            _unimportedFiles = new List<string>();
            foreach (object file in e.NewItems)
            {
                _unimportedFiles.Add((string)file);
            }
            OnPropertyChanged("UnimportedFiles");
        }

        private const int StopMotionVideoFramerate = 25;
        private const int StopMotionPlaybackFramerate = 12;
        private const string SnapshotFileName = "Snapshot";

        private ImportMode _activeMode = ImportMode.Import;
        private ImportSettings _settings = new ImportSettings();
        private string _captureFileName = "Capture";
        private string _currentFolder;
        private List<string> _unimportedFiles = new List<string>();
        private Win32Hook _hook;
        private DeviceManager _deviceManager;
        private ItemDuplicationManager _itemDuplicationManager;
        private ImportManager _importManager;
        private CaptureManager _captureManager;
        private TaskManager _taskManager;
        private LowDiskSpaceObserver _lowDiskSpaceObserver;
    }
}
