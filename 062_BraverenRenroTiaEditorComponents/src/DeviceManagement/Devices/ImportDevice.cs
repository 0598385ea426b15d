using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    /// <summary>
    /// Base class for device types that are importable
    /// </summary>
    public abstract class ImportDevice : MediaDevice
    {
        public ImportDevice(string name, string identifier)
            : base(name, identifier)
        {
        }

        /// <summary>
        /// Each concrete device lists the actions it offers on its items; an empty array means
        /// none.
        /// </summary>
        public abstract ItemActions[] ItemActions
        {
            get;
        }

    }

}
