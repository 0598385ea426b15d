/*
 * Imports ".dtl" files into the asset database as factory assets of the "TDMenu" type, which the
 * static constructor registers once. The files come from folders listed through AddTDMDirs. The
 * type ID, translator and folder list are static and shared by all instances. IsWatchedFile
 * accepts a ".dtl" file whose lowercased folder contains one of the listed folders. ImportFile
 * turns the part of the folder after that prefix into the display group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class TitleDekoMenuWatcher : FolderWatcher
    {
        static IStringTranslator ist;
        /// <summary>
        /// Taken from the registration call; while zero, IsWatchedFile refuses every file.
        /// </summary>
        static private uint TitleDekoMenuAssetID = 0;
        static List<string> TDMDirs;

        static TitleDekoMenuWatcher()
        {
            IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (null != typeReg)
            {
                // Need to make sure the English name is not changed in future.
                TitleDekoMenuAssetID = typeReg.RegisterAssetType("TDMenu", AssetTypeOption.BasicInfoAvailable);
            }
            TDMDirs = new List<string>();
            ist = PublicInterface.Get<IStringTranslator>();
        }

        private static bool IsTitleDekoMenuFile(string filename)
        {
            if (Path.GetExtension(filename).ToLower() == ".dtl")
            {
                string newPath = Path.GetDirectoryName(filename).ToLower();
                foreach (string item in TDMDirs)
                {
                    // Substring test; which of the two TitleDeko watchers takes a ".dtl" file
                    // depends only on which folder list contains its folder.
                    if (newPath.Contains(item))
                        return true;
                }
            }
            return false;
        }
        public static void AddTDMDirs(IEnumerable<string> Folders)
        {
            foreach (string folder in Folders)
            {
                // Lowercased to match the lowercased folder in IsTitleDekoMenuFile; duplicates are
                // kept.
                TDMDirs.Add(folder.ToLower());
            }
        }

        public TitleDekoMenuWatcher() : base("titledekomenufolders")
        { }

        protected override bool ImportFile(string filename, bool _alwaysUpdate, ref DbFileRecord newDbRecord)
        {

            var info = new ImportInfo();
            info.AssetTypeId = TitleDekoMenuAssetID;
            info.IsFactoryAsset = true;
            // asset name
            String newGroupPath = Path.GetDirectoryName(filename);
            foreach (String item in TDMDirs)
            {
                // Strips the entry's length from the front: entry "d:\menus" and folder
                // "D:\Menus\Kids" leave "\Kids", then "Kids".
                if (newGroupPath.ToLower().Contains(item))
                    newGroupPath = newGroupPath.Remove(0, item.Length);
            }
            if ((newGroupPath.Length > 0) && (newGroupPath[0] == '\\'))
                newGroupPath = newGroupPath.Remove(0, 1);
            info.DisplayGroupName = newGroupPath;
            info.DisplayName = Path.GetFileNameWithoutExtension(filename);
            if (null != ist) info.DisplayName = ist.Translate(info.DisplayName, "__AUTO__");

            // This call passes no fourth flag, and no user-activity delay precedes it.
            return _dbImport.ImportFile(filename, _alwaysUpdate, info, ref newDbRecord);
        }

        protected override bool IsWatchedFile(string filename)
        {
            // The base IsWatchedFile is not consulted; only the type ID and the extension and
            // folder test decide.
            if (TitleDekoMenuAssetID == 0) { return false; }
            return IsTitleDekoMenuFile(filename);
        }
    }
}
