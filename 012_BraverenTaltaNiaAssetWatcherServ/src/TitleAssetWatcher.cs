/*
 * Watches the "Animated Titles" folder under the registry "Main Path" and imports ".Title.AXP"
 * project files into the asset database as the "TitleProject" type. The constructor registers that
 * type with a suffix filter. InitFolders adds that folder only when no folders are stored, then
 * persists the list. ImportFile sets the type for files with the project suffix. It sets the group
 * and translated names only when such a file lies directly inside that folder, and it always asks
 * the importer to update. IsWatchedFile accepts every file, so selection rests on ImportFile's
 * suffix test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System.IO;

namespace Braveren.TaltaNia.AssetWatcherService
{
    internal class TitleAssetWatcher : FolderWatcher
    {
        public static readonly string TitleProjectID = "TitleProject";
        /// <summary>
        /// Compared without regard to case wherever it is used, so "intro.title.axp" qualifies.
        /// </summary>
        public static readonly string TitleFileType = ".Title.AXP";

        private IStringTranslator _ist = null;
        private uint TitleProjectAssetID = 0;
        public TitleAssetWatcher()
            : base("AnimatedTitlesFolders")
        {
            IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
            // Register AssetType for Legacy Title Project
            typeReg.RegisterAssetType(TitleProjectID, AssetTypeOption.BasicInfoAvailable | 
                                                  AssetTypeOption.GroupsAvailable |
                                                  AssetTypeOption.EntireContentInIndex,
                                      filename =>
            {
                // Lowercases both sides so the suffix test ignores case.
                return filename.ToLower().EndsWith(TitleFileType.ToLower());
            });
            TitleProjectAssetID = typeReg.GetTypeIdByName(TitleProjectID);
            _ist = PublicInterface.Get<IStringTranslator>();
        }
       
        public void InitFolders()
        {
            var folders = new List<WatchFolder>();
            // Only the count of this copy matters, to tell a first run from a later one.
            folders.AddRange(Folders);

            string watchFolder = "";
            string overlayPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Studio Content 25", "Main Path", " ") as string;
            if (!string.IsNullOrEmpty(overlayPath))
            {
                // Doubled backslashes from a Main Path that ends in "\" collapse to one.
                watchFolder = (overlayPath + @"\Animated Titles").Replace(@"\\", @"\");
            }

            // IsNullOrWhiteSpace also rules out the single-space default that Registry.GetValue
            // returns when the value is absent.
            if (folders.Count == 0 && !string.IsNullOrWhiteSpace(overlayPath))
            {
                AddFolder(watchFolder, FolderWatcherOptions.DeleteNonExistent | FolderWatcherOptions.Recursive | FolderWatcherOptions.EnableStartupQuery);
                WriteFoldersToStorage();
            }
        }

        private string GetGroupName(string fileName)
        {
            string overlayPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Studio Content 25", "Main Path", " ") as string;
            if (string.IsNullOrEmpty(overlayPath))
                return string.Empty;

            string basePath = overlayPath.Replace(@"\\", @"\").ToLower();
            var dir = Path.GetDirectoryName(fileName);
            string comparePath = dir.ToLower();

            // Only files directly in the folder match; files in subfolders get an empty group.
            if (comparePath.Equals(Path.Combine(basePath, "Animated Titles"), StringComparison.OrdinalIgnoreCase))
            {
                return "Animated Titles";
            }
            return string.Empty;
        }

        protected override bool ImportFile(string filename, bool alwaysUpdate, ref DbFileRecord newDbRecord)
        {
            //Check user activities for 5 seconds, and delay importing thread if any activities occurred recently
            if (Statistics.GetLastActivity(ActivityType.All) < 5000)
            {
                System.Threading.Thread.Sleep(USERACTIVITY_IMPORT_DELAY_MS);
            }

            var info = new ImportInfo();
            // A file without the suffix reaches the importer with an ImportInfo still at its
            // initial values.
            if (filename.EndsWith(TitleFileType, StringComparison.OrdinalIgnoreCase))
            {
                info.AssetTypeId = TitleProjectAssetID;
                var path = GetGroupName(filename);
                // With an empty group the type ID is set, but no names and no group are.
                if (!string.IsNullOrEmpty(path))
                {
                    if ((path.Length > 0) && (path[0] == '\\'))
                        path = path.Remove(0, 1);
                    info.DisplayGroupName = path;

                    info.GroupPath = null == _ist ? path : _ist.Translate(path, "__AUTO__");
                    info.DisplayName = null == _ist
                                        ? Path.GetFileNameWithoutExtension(filename)
                                        : _ist.Translate(Path.GetFileNameWithoutExtension(filename), "__AUTO__");
                }
            }
            // Passes true for the update flag regardless of alwaysUpdate.
            return _dbImport.ImportFile(filename, true, info, false, ref newDbRecord);
        }

        protected override bool IsWatchedFile(string filename)
        {
            return true;
        }
    }
}
