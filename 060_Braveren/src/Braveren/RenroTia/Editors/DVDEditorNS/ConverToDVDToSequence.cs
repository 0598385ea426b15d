/*
 * Converts a DVD project file into a sequence project saved next to it. The DVD file is opened
 * through the document manager, copied as a sequence document and closed. The copy is then saved
 * under an auto-named path by running a save command through a temporary command sequence, and
 * closed. Each service comes from PublicInterface.Get, and a missing service, a wrong extension or
 * a failed copy gives an empty string instead of a path. The second class only carries an insert
 * menu and a sequence for creating a DVD from a sequence.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Documents;
using System.IO;

namespace   Braveren.RenroTia.Editors.DVDEditorNS
{
    class ConvertDVDToSequence : IConvertDVDToSequence
    {        public String Description { get { return "Convert DVD To Sequence"; } }
        public string SaveAsSequenceProject(string dvdProjectPath)
        {
            // Only a non-empty path ending in the extended DVD extension passes; the comparison
            // ignores case.
            if (string.IsNullOrEmpty(dvdProjectPath)
                || !dvdProjectPath.EndsWith(ProjectFileTypes.DVDFileTypeExtended, StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Empty;
            }
            var documentMgr = PublicInterface.Get<Braveren.TaltaNia.IDocumentManager>();
            if (documentMgr == null)
            {
                return  string.Empty;
            }
            // Recovery mode stays true when no editor model manager is registered.
            bool recoveryMode = true;
            var editorModelMgr = PublicInterface.Get<IEditorModelManager>();
            if (editorModelMgr != null)
            {
                recoveryMode = editorModelMgr.IsRecoveryMode;
            }
            var dvdProjId = documentMgr.OpenDocument(dvdProjectPath, recoveryMode);

            var convertedSeqProjId = documentMgr.CopyAsSequenceDocument(dvdProjId);
            // The DVD document is closed before the copy's id is checked, so it is released
            // whether or not the copy succeeded.
            documentMgr.CloseDocument(dvdProjId);
            if (convertedSeqProjId == 0)
            {
                return string.Empty;
            }

            // The target keeps the DVD file's folder and base name but takes the project
            // extension; AutonameFile's result then replaces it and is the path that is saved and
            // returned.
            var filePath = Path.Combine(Path.GetDirectoryName(dvdProjectPath), ProjectFileTypes.GetFileNameWithoutProjectExtension(dvdProjectPath) + ProjectFileTypes.ProjectFileTypeExtended);
            filePath = FileUtil.AutonameFile(filePath);
            var sequenceMgr = PublicInterface.Get<ICommandSequenceManager>();
            if (sequenceMgr == null)
            {
                return string.Empty;
            }
            var cmdSeq = sequenceMgr.CreateCommandSequence("temp");
            if (cmdSeq == null)
            {
                return string.Empty;
            }

            var commandRegistry = PublicInterface.Get<ICommandRegistry>();
            if (commandRegistry == null)
            {
                return string.Empty;
            }
            var cmd = commandRegistry.CreateCommand<ISaveDocumentCommand>();
            if (cmd == null)
            {
                return string.Empty;
            }
            cmd.DocumentId = convertedSeqProjId;
            cmd.FilePath = filePath;
            cmd.Overwrite = false;
            cmd.ImportDocumentFile = true;
            cmdSeq.Execute(cmd);
            // The result of Execute is not checked; the path is returned once the command has run.
            documentMgr.CloseDocument(convertedSeqProjId);

            return filePath;
        }
    }

    class CreateDVDFromSequence : ICreateDVDFromSequence
    {
        #region ICreateDVDFromSequence
        public Braveren.TaltaNia.AssetDb.IDbObject InsertMenu { get; set; }
        public ISequence Sequence { get; set; }

        #endregion

        public string Description
        {
            get { return "Create DVD from Sequence"; }
        }

    }
}
