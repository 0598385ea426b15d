using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Archives and restores projects, raising ProgressStart, ProgressInfo and ProgressEnd events
    /// around each action.
    /// </summary>
    public interface IArchiverService : IPublicInterface
    {
        /// <summary>
        /// Check whether Project has missing media.
        /// This method also works for Tilte/BlockSubtitle project.
        /// </summary>
        bool HasMissingMedia(uint docID);

        /// <summary>
        /// Archive a project
        /// </summary>
        /// <param name="docId"> ID of the opened project.</param>
        /// <returns>bool. True if successful; false if unsuccessful.</returns>
        bool ArchiveProject(uint docId, string archivePath);

        /// <summary>
        /// Overloaded method to archive a project
        /// </summary>
        bool ArchiveProject(string projectPath, string archivePath);

        /// <summary>
        /// Archive a opened TitleProject that is in TitlerKeyframe mode
        /// Project only
        /// </summary>
        bool ArchiveTitleProject(uint docId, ID titleId, MTime targetTitleDuration, string targetPath, bool isPackTitleBundle);

        /// <summary>
        /// Restore archived project
        /// </summary>
        /// <param name="archivePath">The path of archived file</param>
        /// <param name="projectPath">The path for restored project, not include the project file name</param>
        /// <param name="mediaPath">The path for restored media, not include the media file name, if not specified(null), use the the path stored in archive as media location</param>
        /// <returns>bool. True if successful; false if unsuccessful.</returns>
        bool RestoreProject(string archivePath, string projectPath, string mediaPath);

        /// <summary>
        /// Restore archived title project as opened project.
        /// For restoring a Title project, after restore successfully, a path of the restored title projecet file is retured throw parameter projectFile.
        /// </summary>
        /// <param name="archivePath">The path of archived file</param>
        /// <param name="projectPath">The path for restored project, not include the project file name</param>
        /// <param name="mediaPath">The path for restored media, not include the media file name, if not specified(null), use the the path stored in archive as media location</param>
        /// <param name="projectFile">The path and file name of restored title project, return to caller for opening th project</param>
        /// <returns>bool. True if successful; false if unsuccessful.</returns>
        bool RestoreTitleProject(string archivePath, string projectPath, string mediaPath, ref string projectFile);

        /// <summary>
        /// Get ErrorDescription
        /// </summary>
        string ErrorDescription { get; }

        /// <summary>
        /// Delagate to detect the start of Progress for an archive or restore action.
        /// </summary>
        event EventHandler ProgressStart;

        /// <summary>
        /// Delagate to detect the Progress information for an archive or restore action.
        /// Progress description and percentage value are transfered to the sink through the event.
        /// </summary>
        event EventHandler<ArchiverProgressEventArgs> ProgressInfo;

        /// <summary>
        /// Delagate to detect the end of Progress for an archive or restore action.
        /// </summary>
        event EventHandler ProgressEnd;

        /// <summary>
        /// Delagate to detect over write event of the archieve service. if the overwrite event is not catched by the client, archieve settings of ForceOverwrite is used instead.
        /// </summary>
        event EventHandler<FileOverwriteEventArgs> Overwrite;
    }
}
