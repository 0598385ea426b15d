using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// A factory for creating library bar tools.
    /// </summary>
    public interface ILibraryBarToolCreator : IPublicInterface
    {
        /// <summary>
        /// This method is called when a new BarTool is created
        /// </summary>
        ILibraryBarTool NewBarTool(IRichLibraryModel lib);
    }
}
