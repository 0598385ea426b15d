using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.Import;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import
{
    /// <summary>
    /// The import screen's model: which import it shows and the devices it imports from.
    /// </summary>
    public interface IImportModel : IModel, IPublicInterface
    {
        ImportMode ActiveMode { get; set; }

        /// <summary>
        /// The stop-motion project the stop-motion import adds its frames to.
        /// </summary>
        string StopMotionProjectFilePath { get; set; }

        DeviceManager DeviceManager { get; }

        /// <summary>
        /// Closes the import screen.
        /// </summary>
        void Close();
    }
}
