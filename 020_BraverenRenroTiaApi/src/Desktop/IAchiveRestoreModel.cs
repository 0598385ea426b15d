using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api.Desktop
{
    /// <summary>
    /// The model of archive and restore.
    /// </summary>
    public interface IAchiveRestoreModel : IPublicInterface
    {
        /// <summary>
        /// Create the project bundle.
        /// </summary>
        /// <param name="documentId">Which project to be archived.</param>
        /// <param name="outProjectBundleFileName">The file name of the project bundle.</param>
        /// <returns>True if operation operate success.</returns>
        bool CreateBundle(uint documentId, string outProjectBundleFileName);

        /// <summary>
        /// Packs one title; titleDur gives its length, and isPopUpDialog controls whether a dialog
        /// is shown.
        /// </summary>
        bool CreateTitleBundle(uint documentId, ID titleID, MTime titleDur, string outProjectBundleFileName, bool isPackTitleBundle, bool isPopUpDialog);

        /// <summary>
        /// Unpack the project bundle.
        /// </summary>
        /// <param name="inProjectBundleFileName">Which project bundle to unpack.</param>
        /// <returns>True if operation operate success.</returns>
        bool UnPackBundle(string inProjectBundleFileName, IRichLibraryModel model, bool isUnPackTitle = false);

        /// <summary>
        /// Also returns the path of the unpacked project file.
        /// </summary>
        bool UnPackBundle(string inProjectBundleFileName, IRichLibraryModel model, out string projectFile, bool isUnPackTitle = false);

        /// <summary>
        /// Unpacks a title bundle and returns the project path; the first parameter holds the
        /// bundle being read.
        /// </summary>
        bool UnpackTitleBundle(string outProjectBundleFileName, out string projectFile);

        /// <summary>
        /// Entry point used when a bundle file is double-clicked.
        /// </summary>
        bool OnDoubleClickAxxFileUnPackBundle(string inProjectBundleFileName, bool isProcessTitleBundle);
    }
}
