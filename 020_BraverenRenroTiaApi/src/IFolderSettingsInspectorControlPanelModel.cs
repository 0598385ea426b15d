using System;
using Braveren.AppFramework;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Folder settings panel; folder changes take effect through SaveChanges.
    /// </summary>
    public interface IFolderSettingsInspectorControlPanelModel : IPublicInterface
    {
        /// <summary>
        /// Occurs when clicking RestoreDefaults button
        /// </summary>
        void DeleteRenderFiles();

        /// <summary>
        /// String property that represents the path to the Dataweave
        /// </summary>
        string TempDocumentsFolder { get; }

        /// <summary>
        /// String property that represents the default path of user audio project files
        /// </summary>
        string DefaultDocumentsFolder { get; }

        /// <summary>
        /// MCE Files location
        /// </summary>
        string MCEDocumentsFolder { get; set; }

        /// <summary>
        /// Project Files location
        /// </summary>
        string MovieDocumentsFolder { get; set; }

        /// <summary>
        /// Default name for new movie project files.
        /// </summary>
        string MovieDocumentDefaultName { get; }

        /// <summary>
        /// DVD/BD Files location
        /// </summary>
        string DvdDocumentsFolder { get; set; }

        /// <summary>
        /// Title files location
        /// </summary>
        string TitleFilesFolder { get; set; }
        /// <summary>
        /// Default name for new title files.
        /// </summary>
        string TitleFileDefaultName { get; }

        /// <summary>
        /// Render files location
        /// </summary>
        string RenderFilesFolder { get; set; }

        /// <summary>
        /// Menu Files location
        /// </summary>
        string MenuFilesFolder { get; set; }
        /// <summary>
        /// Default name for new menu files.
        /// </summary>
        string MenuFileDefaultName { get; }

        /// <summary>
        /// Template files location
        /// </summary>
        string TemplateFilesFolder { get; set; }
        /// <summary>
        /// Default name for new template files.
        /// </summary>
        string TemplateFileDefaultName { get; }

        /// <summary>
        /// Restore Files location
        /// </summary>
        string RestoreProjectFolder { get; set; }

        /// <summary>
        /// Mask Files location
        /// </summary>
        string MaskFilesFolder { get; set; }
        /// <summary>
        /// Default name for new mask files.
        /// </summary>
        string MaskFileDefaultName { get; }

        /// <summary>
        /// Save changes to ui settings 
        /// </summary>
        void SaveChanges();
    }
}
