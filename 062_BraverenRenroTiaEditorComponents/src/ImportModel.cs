using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's model. Initialize publishes it as the program's IImportModel, publishes
    /// the low-disk-space observer of the import settings' folders, and makes the import engine:
    /// the device manager (with the duplication manager over its devices), the import and capture
    /// managers and the task manager over all three. Start imports the chosen items of the current
    /// device, or captures from it; Shutdown stops and releases all of it.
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

        public ImportMode ActiveMode
        {
            get { return _activeMode; }
            set
            {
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
        /// What the current device offers to import: the files of the current folder (their paths)
        /// for a folder, drive or camera drive, the titles of a disc (their indexes), else the
        /// device's own items.
        /// </summary>
        public IList CurrentItems
        {
            get
            {
                List<object> items = new List<object>();
                MediaDevice device = CurrentDevice;
                DVDBDDevice disc = device as DVDBDDevice;
                if (disc != null)
                {
                    for (int title = 0; title < disc.GetTitlesCount(); title++)
                    {
                        items.Add(title);
                    }
                }
                else if (device is FileSystemDevice || device is HDDDevice || device is VolumeDevice)
                {
                    if (!String.IsNullOrEmpty(_currentFolder) && Directory.Exists(_currentFolder))
                    {
                        items.AddRange(Directory.GetFiles(_currentFolder));
                    }
                }
                else if (device != null)
                {
                    items.AddRange(device.Items);
                }
                return items;
            }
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
        /// Captures from a capture device; imports the given items of a device to import from
        /// (CurrentItems' entries). Other devices start nothing here.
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
            else if (_taskManager.Mode == TaskMode.Import)
            {
                ImportTask task = CreateImportTask(CurrentDevice, selectedItems);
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
        /// One import item a file path, or a title index of a disc, all reading the screen's
        /// settings. A disc title whose stream cannot be opened is left out, and so is an item of
        /// another kind (a portable device's), which this screen does not import.
        /// </summary>
        public ImportTask CreateImportTask(MediaDevice device, IEnumerable items)
        {
            ImportTask task = new ImportTask();
            DVDBDDevice disc = device as DVDBDDevice;
            foreach (object item in items)
            {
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
                else if (item is string)
                {
                    task.Enqueue(new FileItem((string)item, device, _settings));
                }
            }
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
            OnPropertyChanged("CurrentDevice");
            OnPropertyChanged("CurrentFolder");
            OnPropertyChanged("CurrentItems");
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
