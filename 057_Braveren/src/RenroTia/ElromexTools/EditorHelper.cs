/*
 * Routes a file to the movie, DVD or library editor through the shared desktop service, importing
 * files into the asset database first where needed. The static OpeningProjectPath records which
 * project is being opened, and the IsOpeningFromProject and OpeningProjectName properties read
 * from it. FireEditor picks a path by document class. The movie path imports sample video, audio,
 * picture and sound-effect files, then the project itself, before it opens the editor on the
 * imported record. Every service is looked up through PublicInterface at call time.
 */
using System;
using System.Text;
using System.IO;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.AppFramework.WPF;
using ProjectFileTypes = Braveren.RenroTia.Api.ProjectFileTypes;
using IMovieEditorModelFactory = Braveren.RenroTia.Api.IMovieEditorModelFactory;

namespace Braveren.RenroTia.ElromexTools
{
    public class EditorHelper
    {
        public delegate bool OpeningProjectEditorDelegate(string file);
        public static OpeningProjectEditorDelegate FireOpeningProjectEditor;

        /// <summary>
        /// Set by FireMovieEditor and OpenAssetInLibrary from the imported record's FileName, and
        /// by FireDVDEditor from the given path. Nothing in this class clears it.
        /// </summary>
        private static string _openingProjectPath;

        public static string OpeningProjectPath
        {
            set { _openingProjectPath = value; }
            get { return _openingProjectPath; }
        }

        /// <summary>
        /// True for any non-empty path, so an empty string counts as not opening from a project.
        /// </summary>
        public static bool IsOpeningFromProject
        {
            get
            {
                if (string.IsNullOrEmpty(_openingProjectPath))
                    return false;
                else
                    return true;
            }
        }

        public static string OpeningProjectName
        {
            get
            {
                if (string.IsNullOrEmpty(_openingProjectPath))
                    return null;
                else
                    return Path.GetFileName(_openingProjectPath);
            }
        }

        private static string _lastEditedProject;
        public static string LastEditedProject
        {
            set { _lastEditedProject = value; }
            get { return _lastEditedProject; }
        }

        public static bool FireEditor(string file)
        {
            var documentManager = PublicInterface.Get<IDocumentManager>();
            string docClass;
            // Any document class other than sequence or DVD gives false, and no editor is opened.
            documentManager.QueryDocumentClass(file, out docClass);
            if(docClass == ProjectFileTypes.SequenceProjectFileType)
                return FireMovieEditor(file);
            if(docClass == ProjectFileTypes.DVDProjectFileType)
                return FireDVDEditor(file);
            return false;
        }

        public static string CreateVideoInSampleProjectPath()
        {
            var videoName = JalreVia.VedioNameInSampleProject;
            var setting = PublicInterface.Get<ISettings>();
            if (setting == null)
            {
                return null;
            }
            // The expanded folder is switched to backslashes, and the file name is appended
            // directly, with no separator inserted. When the settings service is absent, the
            // result is null, and FireMovieEditor skips that import.
            return setting.ExpandSymbolicPath("?{AllVideo}").Replace('/', '\\') + videoName;         
        }
        public static string CreateAudioInSampleProjectPath()
        {
            var audioName = JalreVia.AudioNameInSampleProject;
            var setting = PublicInterface.Get<ISettings>();
            if (setting == null)
            {
                return null;
            }
            return setting.ExpandSymbolicPath("?{AllMusic}").Replace('/', '\\') + audioName;            
        }
        public static string CreatePictureInSampleProjectPath()
        {
            var pictureName = JalreVia.PictureNameInSampleProject;
            var setting = PublicInterface.Get<ISettings>();
            if (setting == null)
            {
                return null;
            }
            return setting.ExpandSymbolicPath("?{AllPictures}").Replace('/', '\\') + pictureName;
        }

        /// <summary>
        /// Returns silently when settings or the import service are missing, or when the file is
        /// not on disk. The imported record and the success result are both discarded.
        /// </summary>
        public static void ImportAudioEffectInSampleProjectPath()
        {
            var audioName = JalreVia.SoundEffectNameInSampleProject;
            var setting = PublicInterface.Get<ISettings>();
            if (setting == null)
                return;

            var pinnacleContentDir = setting.ExpandSymbolicPath("?{PinnacleContent}");
            pinnacleContentDir = pinnacleContentDir.Replace('/', '\\');
            // The path is the content folder, then "Sound Effects", then the translated folder
            // name, then the file name. For example, "X\" gives "X\Sound
            // Effects\<translated>\<name>".
            audioName = String.Format("{0}Sound Effects\\{1}\\{2}",
                                      pinnacleContentDir,
                                      StringTranslator.GetString("__AUTO__Miscellaneous"),
                                      audioName);
            if (!File.Exists(audioName))
                return;

            var import = PublicInterface.Get<IAssetDbImport>();
            if (import == null)
                return;

            var typeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            // The asset type is taken by name instead of being matched from the file name as in
            // ImportProject.
            var assetType = typeRegistry.GetTypeIdByName("SoundStage");
            ImportInfo importInfo = new ImportInfo();
            importInfo.AssetTypeId = assetType;
            DbFileRecord fileRecord = null;
            import.ImportFile(audioName, true, importInfo, ref fileRecord);
        }

        /// <summary>
        /// The sample media is imported before the project, presumably so that items the project
        /// refers to are already in the database. A failed import of the project returns false and
        /// no editor opens.
        /// </summary>
        public static bool FireMovieEditor(string file)
        {
            var sampleVideoPath = CreateVideoInSampleProjectPath();
            var sampleAudioPath = CreateAudioInSampleProjectPath();
            var samplePicturePath = CreatePictureInSampleProjectPath();
            if (!string.IsNullOrEmpty(sampleVideoPath))
            {
                ImportFile(sampleVideoPath);
            }

            if (!string.IsNullOrEmpty(sampleAudioPath))
            {
                ImportFile(sampleAudioPath);
            }

            if (!string.IsNullOrEmpty(samplePicturePath))
            {
                ImportFile(samplePicturePath);
            }

            ImportAudioEffectInSampleProjectPath();
            var fileRecord = ImportProject(file);
            if (fileRecord == null)
                return false;
            // The path is recorded only when the record has a file name. Otherwise an earlier
            // value stays.
            if(!string.IsNullOrEmpty(fileRecord.FileName))
                OpeningProjectPath = fileRecord.FileName;
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.OpenNewEditor(fileRecord.FullPath, "Movie", false, null, false, null);
            return true;
        }

        /// <summary>
        /// Has the same behavior as ImportProject, for any file type.
        /// </summary>
        public static DbFileRecord ImportFile(string file)
        {
            return ImportProject(file);
        }

        public static DbFileRecord ImportProject(string file)
        {
            var import = PublicInterface.Get<IAssetDbImport>();
            if (import == null)
                return null;
            // The lowercased full path is used only to match an asset type. The original path
            // string is what gets imported.
            var fileName = System.IO.Path.GetFullPath(file).ToLower();
            var typeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            var assetType = typeRegistry.MatchFileName(fileName);
            ImportInfo importInfo = new ImportInfo();
            importInfo.AssetTypeId = assetType;
            DbFileRecord fileRecord = null;
            // Null signals either a missing import service or a failed import. Callers treat null
            // as failure.
            if (!import.ImportFile(file, true, importInfo, ref fileRecord))
            {
                return null;
            }
            return fileRecord;
        }

        /// <summary>
        /// Records and opens the path without importing it. The result is always true.
        /// </summary>
        public static bool FireDVDEditor(string file)
        {
            if(!string.IsNullOrEmpty(file))
                OpeningProjectPath = file;
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.OpenNewEditor(file, "DVD", false, null, false, null);
            return true;
        }

        /// <summary>
        /// Imports the file, then shows and navigates the first open editor that implements
        /// IRichLibraryModel to the record's Guid.
        /// </summary>
        public static bool OpenAssetInLibrary(string file)
        {
            var fileRecord = ImportProject(file);
            if (fileRecord == null)
                return false;

            if(!string.IsNullOrEmpty(fileRecord.FileName))
                OpeningProjectPath = fileRecord.FileName;

            IDesktop desktop = PublicInterface.Get<IDesktop>();
            if (desktop != null)
            {
                // Only the first library editor found is used, thanks to the break.
                foreach (IEditorModel editor in desktop.GetOpenEditors())
                {
                    if (editor is IRichLibraryModel)
                    {
                        desktop.ShowFullsizedEditorView(editor, false);
                        (editor as IRichLibraryModel).NavigateToDbItem(fileRecord.Guid);
                        break;
                    }
                }
            }

            // True whenever the import succeeded, even when no desktop or library editor was
            // available to navigate.
            return true;
        }
        
        /// <summary>
        /// Runs the same movie-editor command as OpenMovieEditor. It passes no parameter and
        /// reports success without checking.
        /// </summary>
        public static bool OpenDefaultEditor()
        {
            var movieModelFactory = PublicInterface.Get<IMovieEditorModelFactory>();
            movieModelFactory.EditMovieCommand.Execute(null);

            return true;
        }

        // open Welcome Editor
        public static bool OpenWelcomeEditor()
        {
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.OpenNewEditor(string.Empty, "Welcome", false, null, false, null);
            return true;
        }

        // open movie editor
        public static bool OpenMovieEditor()
        {         
            var movieModelFactory = PublicInterface.Get<IMovieEditorModelFactory>();
            movieModelFactory.EditMovieCommand.Execute(null);
          
            return true;
        }

        // open dvd editor
        public static bool OpenDVDEditor()
        {
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.OpenNewEditor(string.Empty, "DVD", false, null, false, null);
            

            return true;
        }
    }
}
