/*
 * Imports overlay image and video files into the asset database as factory assets of the
 * "Overlays" type. The files come from folders under the "Main Path" value of a fixed registry
 * key. The constructor registers that type with a filter that judges a file by its folder group
 * and extension, then caches the type ID, which IsWatchedFile requires to be nonzero. InitFolders
 * loads per-file thumbnail positions from OverlayConfig.xml and, on a first run with no stored
 * folders, adds and persists the OverlayAssets, Overlays and Buttons folders. ImportFile works out
 * the group from the file's folder, translates the names, looks up the thumbnail position and
 * passes the record to the database importer.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;
using Microsoft.Win32;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    internal class OverlayWatcher : FolderWatcher
    {
        /// <summary>
        /// Translator for display names and group paths; while null, names are used untranslated.
        /// </summary>
        private IStringTranslator _ist = null;
        /// <summary>
        /// Zero until the constructor resolves it; IsWatchedFile refuses every file while it stays
        /// zero.
        /// </summary>
        private uint OverlayAssetID = 0;
        private string OverlaysID = "Overlays";
        /// <summary>
        /// Position used for any file not listed in the config; the config's
        /// DefaultThumbnailPosition element can replace it.
        /// </summary>
        private double _defaultThumbnailPosition = 1.0;
        /// <summary>
        /// Keys are the config's FileName attributes, lowercased, and they are matched against file
        /// names without extension.
        /// </summary>
        private Dictionary<string, double> _assetThumbnailPositionMap = new Dictionary<string, double>();
        private string OverlayConfigFileName = "OverlayConfig.xml";

        public OverlayWatcher()
            : base("overlaysfolders")
        {
            IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
            typeReg.RegisterAssetType(OverlaysID, AssetTypeOption.BasicInfoAvailable |
                                                  AssetTypeOption.GroupsAvailable |
                                                  AssetTypeOption.IsInitialImported,
                                      filename =>
            {
                // A file directly in OverlayAssets, or outside all three folders, yields an empty
                // group and is refused.
                var groupName = GetGroupName(filename);
                // some of group path were remove so filter out the file without group name
                if (string.IsNullOrEmpty(groupName))
                    return false;
                // The "Buttons" directory only registers TGA files, the "Overlays" directory
                // only registers PNG, TGA and JPG files, all other directories register
                // PNG and MOV files.
                if (groupName == "Buttons")
                {
                    if (Path.GetExtension(filename).ToLower() != ".tga")
                        return false;
                }
                else if (groupName == "Overlays")
                {
                    if ((Path.GetExtension(filename).ToLower() != ".png") &&
                        (Path.GetExtension(filename).ToLower() != ".tga") &&
                        (Path.GetExtension(filename).ToLower() != ".jpg"))
                    {
                        return false;
                    }
                }
                else if ((Path.GetExtension(filename).ToLower() != ".png") &&
                       (Path.GetExtension(filename).ToLower() != ".mov"))
                {
                    return false;
                }
                return true;
            });
            // Read back by name because the registration call's result is not kept.
            OverlayAssetID = typeReg.GetTypeIdByName(OverlaysID);
            _ist = PublicInterface.Get<IStringTranslator>();
        }

        public void InitFolders()
        {
            var folders = new List<WatchFolder>();
            // Only the count of this copy is used, to tell a first run (nothing stored) from a
            // later one.
            folders.AddRange(Folders);

            string watchFolder = "";
            // A missing key gives null and a missing value the default, a single space; without a
            // path no default folder is added.
            string overlayPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Studio Content 25", "Main Path", " ") as string;
            if (!string.IsNullOrEmpty(overlayPath))
            {
                // Collapsing doubled backslashes covers a Main Path ending in a separator:
                // "C:\Content\" plus "\OverlayAssets" gives "C:\Content\\OverlayAssets" and then
                // "C:\Content\OverlayAssets".
                watchFolder = (overlayPath + @"\OverlayAssets").Replace(@"\\", @"\");
            }
            // Runs on every call, before the first-run test, so thumbnail positions load even when
            // the folders come from storage.
            InitAssetThumbnailPositionMap(watchFolder);

            if (folders.Count == 0 && !string.IsNullOrWhiteSpace(overlayPath))
            {   // first init
                AddFolder(watchFolder, FolderWatcherOptions.DeleteNonExistent | FolderWatcherOptions.Recursive | FolderWatcherOptions.EnableStartupQuery);
                watchFolder = (overlayPath + @"\Overlays").Replace(@"\\", @"\");
                AddFolder(watchFolder, FolderWatcherOptions.DeleteNonExistent | FolderWatcherOptions.Recursive | FolderWatcherOptions.EnableStartupQuery);
                watchFolder = (overlayPath + @"\Buttons").Replace(@"\\", @"\");
                AddFolder(watchFolder, FolderWatcherOptions.DeleteNonExistent | FolderWatcherOptions.Recursive | FolderWatcherOptions.EnableStartupQuery);
                // Persists the three new folders so later runs find a stored list and skip this
                // block.
                WriteFoldersToStorage();
            }
        }

        private string GetGroupName(string fileName)
        {
            // The registry is read again on each call rather than cached.
            string overlayPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Studio Content 25", "Main Path", " ") as string;
            if (string.IsNullOrEmpty(overlayPath))
                return string.Empty;

            string basePath = overlayPath.Replace(@"\\", @"\").ToLower();
            var dir = Path.GetDirectoryName(fileName);
            // Only the lowercased folder is compared; the file name itself plays no part in the
            // group.
            string comparePath = dir.ToLower();

            // Buttons and Overlays match only files directly inside them, not files in their
            // subfolders.
            if (comparePath == Path.Combine(basePath, "buttons"))
            {
                return "Buttons";
            }
            if (comparePath == Path.Combine(basePath, "overlays"))
            {
                return "Overlays";
            }
            var defaultPath = Path.Combine(basePath, "overlayassets");
            // Subfolders of OverlayAssets become the group in their original case: with Main Path
            // "C:\Content", "C:\Content\OverlayAssets\Frames\a.png" gives "\Frames", and
            // ImportFile strips the leading backslash.
            if (comparePath.StartsWith(defaultPath))
            {
                return dir.Remove(0, defaultPath.Length);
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
            info.AssetTypeId = OverlayAssetID;
            info.IsFactoryAsset = true;
            // asset name
            var groupName = GetGroupName(filename);
            // Same empty-group rule as the registration filter, checked again at import time.
            if (string.IsNullOrEmpty(groupName))
                return false;
            //  "Buttons" only registers TGA files.
            if ((groupName == "Buttons") &&
                (Path.GetExtension(filename).ToLower() != ".tga"))
            {
                return false;
            }
            // Both fixed folders share one display group.
            if ((groupName == "Buttons") || (groupName == "Overlays"))
                groupName = "Basic Shapes";
            // Removes the separator that GetGroupName leaves in front of an OverlayAssets
            // subfolder name.
            if ((groupName.Length > 0) && (groupName[0] == '\\'))
                groupName = groupName.Remove(0, 1);
            info.DisplayGroupName = groupName;
            info.DisplayName = null == _ist
                                    ? Path.GetFileNameWithoutExtension(filename)
                                    : _ist.Translate(Path.GetFileNameWithoutExtension(filename), "__AUTO__");
            info.GroupPath = null == _ist ? groupName : _ist.Translate(groupName, "__AUTO__");
            // The lookup uses the lowercased name without extension, so "Star.PNG" takes the
            // config entry whose FileName is "star".
            info.ThumbnailTime = (MTime)GetAssetThumbnailPosition(Path.GetFileNameWithoutExtension(filename));

            return _dbImport.ImportFile(filename, alwaysUpdate, info, true, ref newDbRecord);
        }

        protected override bool IsWatchedFile(string filename)
        {
            // The base-class filter applies first; the type ID check then refuses everything if
            // the type lookup returned zero.
            if (!base.IsWatchedFile(filename) ||
                (OverlayAssetID == 0))
            {
                return false;
            }
            return true;
        }

        private void InitAssetThumbnailPositionMap(string overlayPath)
        {
            // Without the OverlayAssets folder or its config file the map stays empty and every
            // file gets the default position.
            if (!Directory.Exists(overlayPath))
            {
                return;
            }

            String filePath = Path.Combine(overlayPath, OverlayConfigFileName);
            if (!File.Exists(filePath))
            {
                return;
            }

            // Any load or parse error is swallowed, which keeps whatever values were set before
            // it.
            try{

                // A fixed culture keeps '.' as the decimal separator on any machine locale, so
                // "0.5" reads as one half.
                CultureInfo ci = new CultureInfo(1033 /*en-US*/);

                XmlDocument document = new XmlDocument();
                document.Load(filePath);

                // Expected layout: a root OverlayConfig element holding DefaultThumbnailPosition
                // with a value attribute, and ThumbnailPositionDetails whose child elements carry
                // FileName and value attributes.
                XmlElement thumbnailPositonElem = document.SelectSingleNode("OverlayConfig/DefaultThumbnailPosition") as XmlElement;
                if (thumbnailPositonElem != null &&
                    thumbnailPositonElem.HasAttribute("value"))
                {
                    double.TryParse(thumbnailPositonElem.GetAttribute("value"),
                                                         NumberStyles.Any,
                                                         ci.NumberFormat,
                                                         out _defaultThumbnailPosition);
                }

                XmlElement ThumbnailPositionDetailsElem = document.SelectSingleNode("OverlayConfig/ThumbnailPositionDetails") as XmlElement;
                if (ThumbnailPositionDetailsElem != null &&
                    ThumbnailPositionDetailsElem.ChildNodes != null)
                {
                    foreach (var singleAssetElem in ThumbnailPositionDetailsElem.ChildNodes)
                    {
                        // Comments, text nodes and children missing either attribute are skipped.
                        XmlElement singleAssetNode = singleAssetElem as XmlElement;
                        if (singleAssetNode != null &&
                            singleAssetNode.HasAttribute("FileName") &&
                            singleAssetNode.HasAttribute("value"))
                        {
                            double pos = _defaultThumbnailPosition;
                            string fileName = singleAssetNode.GetAttribute("FileName").ToLower();
                            double.TryParse(singleAssetNode.GetAttribute("value"),
                                                                 NumberStyles.Any,
                                                                 ci.NumberFormat,
                                                                 out pos);
                            // Dictionary.Add throws on a repeated FileName, and because names are
                            // lowercased the test ignores case; the empty catch then ends loading
                            // but keeps the entries already added.
                            _assetThumbnailPositionMap.Add(fileName, pos);
                        }
                    }
                }
            }
            catch{}
        }
        private double GetAssetThumbnailPosition(string fileName)
        {
            // Lowercased to match the keys stored by InitAssetThumbnailPositionMap.
            fileName = fileName.ToLower();
            if (_assetThumbnailPositionMap.ContainsKey(fileName))
            {
                return _assetThumbnailPositionMap[fileName];
            }

            return _defaultThumbnailPosition;
        }
    }
}
