/*
 * Describes the export destination: the current directory and file name, used, exported and total
 * sizes with a low-space flag, and visibility switches for buttons. It also carries MyDVD project
 * settings made of a type, a preset and a target mode, and can load a MyDVD project from a path.
 */
using System.ComponentModel;

using Braveren.AppFramework.WPF;


namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public interface ITargetDriveModel :
        IModel,
        INotifyPropertyChanged
    {
        /// <summary>
        /// The delegate types of these folder, save-dialog and file-exists events are nested in the
        /// TargetDriveModel class, so this interface depends on that class.
        /// </summary>
        event TargetDriveModel.FolderRequestEventHandler QuaryFolder;
        event TargetDriveModel.SaveDialogEventHandler QuarySaveDialog;
        event TargetDriveModel.FileAlreadyExistEventHandler FileAlreadyExist;
        
        bool LowDiscSpace { get; }
        bool ShowEstimatedSize { get; set; }
        string CurrentDirectory { get; set; }

        long UsedSize { get; }
        long ExportedSize { get; }
        long TotalSize { get; }

        string DestinationCaption { get; set; }
        bool IsCloudExport { get; set; }
        MyDVDExportType MyDVDType { get; set; }
        MyDVDExportPreset MyDVDPreset { get; set; }
        MyDVDExportMode MyDVDExportTo { get; set; }
        bool InitMyDVDExport { get; set; }

        string FileName { get; set; }
        string MyDVDProjectName { get; set; }
        
        bool FolderBtnVisibility { get; set; }
        bool OpenProjectVisibility { get; set; }
        bool IsLastEditedProjectButtonEnabled { get; set; }
        bool TypeSettingVisibility { get; set; }


        void UpdateMyDVDPreset();

        string GetDefaultMyDVDFolder();

        bool LoadMyDVDProject(string path);
    }


    /// <summary>
    /// Each of these three enums starts with None, which has value zero and so is the default for
    /// any field that is never set.
    /// </summary>
    public enum MyDVDExportType
    {
        None,
        DVD_Video,
        AVCHD_Video,
        BluRay_Video
    }


    public enum MyDVDExportPreset
    {
        None,
        NTSC,
        PAL
    }

    public enum MyDVDExportMode
    {
        None,
        NewProject,
        LastEditedProject,
        ExistingProject
    }
}
