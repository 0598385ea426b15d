/*
 * Routes the import panel's single start/stop action to whichever manager fits the current device:
 * a device-change handler sets the task mode from the device's runtime type, and GetManager maps
 * that mode to the import manager or the capture manager. Start, Stop, IsRunning and the action
 * texts all go through GetManager, so in mode None they do nothing, report not running or show the
 * no-task text. Mode changes and state changes from either manager are re-raised as StateChanged,
 * and capture failures as CaptureFailed, with this manager as sender.
 */
using System;
using Braveren.LocalizationTools;

using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;

namespace Braveren.RenroTia.EditorComponents.Import.TaskManagement
{
    /// <summary>
    /// Manager of action that can be executed in current device.
    /// </summary>
    public class TaskManager : ITaskManager, AppFramework.IPublicInterface
    {
        public TaskManager(DeviceManagement.DeviceManager deviceManager,
            Braveren.RenroTia.EditorComponents.Import.CaptureManagement.CaptureManager captureManager,
            ImportManagement.ImportManager importManager)
        {
            // Publication happens before the managers are stored and the handlers attached.
            AppFramework.PublicInterface.Publish<ITaskManager>(this);

            _deviceManager = deviceManager;
            _importManager = importManager;
            _captureManager = captureManager;
            // Stays None until the first device change, so ActionText starts as the no-task text.
            _mode = TaskMode.None;

            _deviceManager.CurrentDeviceEndChange += new EventHandler(OnDeviceManagerCurrentDeviceEndChange);
            // Both managers are forwarded whatever the mode, so a StateChanged may come from a
            // manager that is not the current one.
            _captureManager.StateChanged += new EventHandler(OnTaskManagerStateChanged);
            _importManager.StateChanged += new EventHandler(OnTaskManagerStateChanged);
            _captureManager.CaptureFailed += new EventHandler(OnCaptureFailed);
        }


        #region ITaskManager Members
        /// <summary>
        /// Description of class
        /// </summary>
        public string Description
        {
            get { return "Task Manager"; }
        }

        /// <summary>
        /// Current action text.
        /// </summary>
        public string ActionText
        {
            get
            {
                string result = NoTask;
                ITaskManager manager = GetManager();
                if (manager != null)
                {
                    switch (_mode)
                    {
                        case TaskMode.Import:
                        case TaskMode.StopMotion:
                        case TaskMode.DownloadAndImport:
                            // A running manager shows the stop text, otherwise the start text;
                            // Snapshot and ScanAndImoprt share the stop-import text but have their
                            // own start texts.
                            result = manager.IsRunning ? StopImport : StartImport;
                            break;
                        case TaskMode.Snapshot:
                            result = manager.IsRunning ? StopImport : ImportFrame;
                            break;
                        case TaskMode.Capture:
                            result = manager.IsRunning ? StopCapture : StartCapture;
                            break;
                        case TaskMode.ScanAndImoprt:
                            result = manager.IsRunning ? StopImport : ScanAndImport;
                            break;
                        default:
                            break;
                    }
                }
                return result;
            }
        }

        public string GetActionTooltipText()
        {
            if (GetManager() != null)
            {
                // ScanAndImoprt has a fixed tooltip; other modes put ActionText into a localized
                // format after removing any "{}" sequence from it, and with no manager the result
                // is null.
                if (_mode == TaskMode.ScanAndImoprt)
                {
                    return LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.ScanImport.CustomToolTip.Content");
                }
                return String.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.ImportControl.Button.TaskButton.ToolTipFormat").Replace("{}", String.Empty), ActionText);
            }

            return null;
        }


        /// <summary>
        /// Task executing.
        /// </summary>
        public TaskMode Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Occurs when state of manager changes.
        /// </summary>

        public event EventHandler StateChanged;

        /// <summary>
        /// Start work of task manager.
        /// </summary>
        public void Start()
        {
            // A no-op in mode None; Stop behaves the same way.
            ITaskManager manager = GetManager();
            if (manager != null)
                manager.Start();
        }

        /// <summary>
        /// Stop work of task manager.
        /// </summary>
        public void Stop()
        {
            ITaskManager manager = GetManager();
            if (manager != null)
                manager.Stop();
        }

        /// <summary>
        /// Check the work of a task manager.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                ITaskManager manager = GetManager();
                // False in mode None.
                return manager == null ? false : manager.IsRunning;
            }
        }

        public event EventHandler CaptureFailed;

        private void OnTaskManagerStateChanged(object sender, EventArgs e)
        {
            Update();
        }

        private ITaskManager GetManager()
        {
            ITaskManager result = null;
            // Five modes share the import manager; only Capture uses the capture manager.
            switch (_mode)
            {
                case TaskMode.Import:
                case TaskMode.StopMotion:
                case TaskMode.Snapshot:
                case TaskMode.ScanAndImoprt:
                case TaskMode.DownloadAndImport:
                    result = _importManager;
                    break;
                case TaskMode.Capture:
                    result = _captureManager;
                    break;
                case TaskMode.None:
                    break;
            }
            return result;
        }

        private void Update()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        private void OnDeviceManagerCurrentDeviceEndChange(object sender, EventArgs e)
        {
            MediaDevice device = _deviceManager.CurrentDevice;
            TaskMode mode = TaskMode.None;
            if (device != null)
            {
                // Checks run in this order and the first match wins, so a device type deriving
                // from several of these gets the earliest mode; a null or unmatched device gives
                // None.
                if (device is ImportDevice)
                {
                    mode = TaskMode.Import;
                }
                else if (device is CloudDevice)
                {
                    mode = TaskMode.DownloadAndImport;
                }
                else if (device is CaptureDevice)
                {
                    mode = TaskMode.Capture;
                }
                else if (device is StopMotionDevice)
                {
                    mode = TaskMode.StopMotion;
                }
                else if (device is GrabFrameDevice)
                {
                    mode = TaskMode.Snapshot;
                }
                else if (device is ScanForMediaDevice)
                {
                    mode = TaskMode.ScanAndImoprt;
                }
            }
            // The mode is stored before StateChanged fires, so handlers already see the new Mode
            // and ActionText.
            _mode = mode;
            Update();
        }

        private void OnCaptureFailed(object sender, EventArgs ea)
        {
            if (CaptureFailed != null)
            {
                // Re-raised with this manager as sender and empty args.
                CaptureFailed(this, EventArgs.Empty);
            }
        }

        private TaskMode _mode;
        private Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceManager _deviceManager;
        private Braveren.RenroTia.EditorComponents.Import.CaptureManagement.CaptureManager _captureManager;
        private Braveren.RenroTia.EditorComponents.Import.ImportManagement.ImportManager _importManager;

        #endregion

        /// <summary>
        /// Field initializers run before the constructor body, so each text is looked up once per
        /// instance at construction and a later language change is not reflected.
        /// </summary>
        private readonly string NoTask = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.NoTask");
        private readonly string StartImport = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.StartImport");
        private readonly string StopImport = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.StopImport");
        private readonly string StartCapture = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.StartCapture");
        private readonly string StopCapture = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.StopCapture");
        private readonly string ScanAndImport = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.ScanImport");
        private readonly string ImportFrame = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.TaskManagement.ImportFrame"); 
    }
}
