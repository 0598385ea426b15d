using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's model. Initialize publishes it as the program's IImportModel and starts
    /// watching the import devices; Shutdown stops that.
    /// </summary>
    public class ImportModel : EditorModel, IImportModel
    {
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

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            if (_deviceManager == null)
            {
                _deviceManager = new DeviceManager(new Win32Hook());
            }
            PublicInterface.Publish<IImportModel>(this);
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
                _deviceManager.Dispose();
                _deviceManager = null;
            }
            return base.Shutdown();
        }

        private ImportMode _activeMode = ImportMode.Import;
        private DeviceManager _deviceManager;
    }
}
