/*
 * Drives an ArchiveRestoreModel through a test archiver that is published as IArchiverService and
 * raises ProgressInfo itself. This shows how the model splits a reported file into folder and
 * name, takes the percent, and passes the result of the Cancel button back through the Cancel flag
 * on the event. A folder-settings object supplies the restore and title folders. Both services are
 * published before the model is built and revoked at the end, and a fresh temp folder holds the
 * empty bundle and media files.
 */
using System;
using System.IO;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools.ArchiveRestore;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Api
{
    // The bundle work itself is the engine's native archiver behind IArchiverService, and the runs
    // (CreateBundle, UnPackBundle) open their dialog through WPF. What runs here is the model's side
    // of a run: the archiver's reports of the files it writes, and the cancel handed back to it.
    public class ArchiveRestoreTests
    {
        /// <summary>
        /// Only ProgressInfo keeps its handlers; the other events have empty accessors, so
        /// subscriptions to them are accepted and dropped, and every archive or restore call
        /// returns false.
        /// </summary>
        private class Archiver : IArchiverService
        {
            public string Description { get { return "archiver"; } }
            public bool HasMissingMedia(uint docID) { return false; }
            public bool ArchiveProject(uint docId, string archivePath) { return false; }
            public bool ArchiveProject(string projectPath, string archivePath) { return false; }
            public bool ArchiveTitleProject(uint docId, ID titleId, MTime duration, string targetPath, bool isPackTitleBundle) { return false; }
            public bool RestoreProject(string archivePath, string projectPath, string mediaPath) { return false; }
            public bool RestoreTitleProject(string archivePath, string projectPath, string mediaPath, ref string projectFile) { return false; }
            public string ErrorDescription { get { return "UnknownError"; } }
            public event EventHandler ProgressStart { add { } remove { } }
            public event EventHandler ProgressEnd { add { } remove { } }
            public event EventHandler<FileOverwriteEventArgs> Overwrite { add { } remove { } }
            public event EventHandler<ArchiverProgressEventArgs> ProgressInfo;

            /// <summary>
            /// Raises ProgressInfo for one file the way the archiver would, then returns the Cancel
            /// flag the handler left on the arguments; the event is invoked directly, so it is
            /// called only after the model has subscribed.
            /// </summary>
            public bool Report(string file, double percent)
            {
                ArchiverProgressEventArgs e = new ArchiverProgressEventArgs(file, percent);
                ProgressInfo(this, e);
                return e.Cancel;
            }
        }

        /// <summary>
        /// Only RestoreProjectFolder and TitleFilesFolder are set; every other folder and default
        /// name is null.
        /// </summary>
        private class Folders : IFolderSettingsInspectorControlPanelModel
        {
            public string Description { get { return "folders"; } }
            public void DeleteRenderFiles() { }
            public void SaveChanges() { }
            public string TempDocumentsFolder { get { return null; } }
            public string DefaultDocumentsFolder { get { return null; } }
            public string MCEDocumentsFolder { get; set; }
            public string MovieDocumentsFolder { get; set; }
            public string MovieDocumentDefaultName { get { return null; } }
            public string DvdDocumentsFolder { get; set; }
            public string TitleFilesFolder { get; set; }
            public string TitleFileDefaultName { get { return null; } }
            public string RenderFilesFolder { get; set; }
            public string MenuFilesFolder { get; set; }
            public string MenuFileDefaultName { get { return null; } }
            public string TemplateFilesFolder { get; set; }
            public string TemplateFileDefaultName { get { return null; } }
            public string RestoreProjectFolder { get; set; }
            public string MaskFilesFolder { get; set; }
            public string MaskFileDefaultName { get { return null; } }
        }

        [Fact]
        public void TheArchiversReportsShowEachFileAndACancelStopsItAtTheNext()
        {
            // A unique folder name keeps separate runs apart, and the finally block deletes the
            // whole folder with its files.
            string folder = Path.Combine(Path.GetTempPath(), "restore" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string bundle = Path.Combine(folder, "Trip.axx");
            string media = Path.Combine(folder, "clip.mp4");
            // The files only need to exist, so their content is empty.
            File.WriteAllText(bundle, "");
            File.WriteAllText(media, "");
            Archiver archiver = new Archiver();
            Folders folders = new Folders { RestoreProjectFolder = folder, TitleFilesFolder = folder };
            // Both services are published before the model is constructed, so they are in place
            // whenever the model looks them up.
            PublicInterface.Publish<IFolderSettingsInspectorControlPanelModel>(folders);
            PublicInterface.Publish<IArchiverService>(archiver);
            try
            {
                ArchiveRestoreModel model = new ArchiveRestoreModel();
                model.DestinationFile = bundle;

                // The model splits the reported path: clip.mp4 in folder gives folder as
                // ProgressFilePath and "\clip.mp4", backslash included, as ProgressFileName.
                Assert.False(archiver.Report(media, 40));
                Assert.Equal(folder, model.ProgressFilePath);
                Assert.Equal(@"\clip.mp4", model.ProgressFileName);
                Assert.Equal(40, model.ProgressStep);

                // Start turns the button into Cancel; Cancel closes the dialog with false, and the
                // archiver learns it at the next file it reports.
                model.StartOkCancelCommand.Execute(null);
                Assert.Equal(ArchiveRestoreButtonState.Cancel, model.ButtonState);
                model.StartOkCancelCommand.Execute(null);
                Assert.Equal(false, model.DialogResult);
                Assert.True(archiver.Report(bundle, 60));
            }
            finally
            {
                PublicInterface.Revoke<IArchiverService>(archiver);
                PublicInterface.Revoke<IFolderSettingsInspectorControlPanelModel>(folders);
                Directory.Delete(folder, true);
            }
        }
    }
}
