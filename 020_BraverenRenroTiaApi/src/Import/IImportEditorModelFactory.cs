namespace Braveren.RenroTia.Api.Import
{
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;

    /// <summary>
    /// Common interface for AnalogCapture and ImportDVHDVDevice Editor model factories
    /// </summary>
    public interface IImportEditorModelFactory : IPublicInterface, IAsycInitModel
    {
        /// <summary>
        /// Opens the import editor state.
        /// </summary>
        StateModelCommand OpenStateModelCommand { get; }
    };
}
