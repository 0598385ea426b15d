/*
 * Imports WAV and MP3 files into the asset database as factory assets of the existing "Audio"
 * type, for folders supplied through AddSEDirs. The type ID, translator and folder list are static
 * and shared by every instance. Each instance owns a CPixie object, initialized in the constructor
 * and freed in the finalizer. IsWatchedFile admits a file only after the base check, a nonzero
 * type ID, the OEM restriction check and a folder match. ImportFile then runs CheckWav on WAV
 * files and turns the folder path into the display group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.Pixie;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class SoundEffectWatcher : FolderWatcher
    {
        static IStringTranslator ist;
        /// <summary>
        /// Looked up, not registered, so it stays zero when no "Audio" type exists, and then
        /// nothing is watched.
        /// </summary>
        static private uint SoundEffectAssetID = 0;
        private CPixie _myPixie;
        /// <summary>
        /// Lowercased folder strings, matched by substring, so an entry can match anywhere inside a
        /// file's folder path.
        /// </summary>
        static List<string> SEDirs;

        static SoundEffectWatcher()
        {
            IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (null != typeReg)
            {
                SoundEffectAssetID = typeReg.GetTypeIdByName("Audio");
            }
            SEDirs = new List<string>();
            ist = PublicInterface.Get<IStringTranslator>();
        }

        private static bool IsSoundEffectFile(string filename)
        {
            if (AssetOEMRestrictions.SoundEffectIsOEMRestricted(filename))
                return false;

            if ((Path.GetExtension(filename).ToLower() == ".wav") ||
                (Path.GetExtension(filename).ToLower() == ".mp3"))
            {
                string newPath = Path.GetDirectoryName(filename).ToLower();

                foreach (string item in SEDirs)
                {
                    if (newPath.Contains(item))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Appends without removing duplicates; while the list is empty no file passes
        /// IsSoundEffectFile.
        /// </summary>
        public static void AddSEDirs(IEnumerable<string> Folders)
        {
            foreach (string folder in Folders)
            {
                SEDirs.Add(folder.ToLower());
            }
        }

        public SoundEffectWatcher()
        : base("soundeffectfolders")
        {
            _myPixie = new CPixie();
            _myPixie.PixieInit();
        }
        ~SoundEffectWatcher()
        {
            _myPixie.PixieFree();
        }

        protected override bool ImportFile(string filename, bool alwaysUpdate, ref DbFileRecord newDbRecord)
        {
            //Check user activities for 5 seconds, and delay importing thread if any activities occurred recently
            if (Statistics.GetLastActivity(ActivityType.All) < 5000)
            {
                System.Threading.Thread.Sleep(USERACTIVITY_IMPORT_DELAY_MS);
            }

            if (Path.GetExtension(filename).ToLower() == ".wav")
            {
                // Prevent audio watchfolder job loop, time stamp for wav
                AddToIgnoredFiles(filename);
                // CheckWav runs between the ignore and un-ignore calls, so any write it makes to
                // the file is not reported back as a change.
                _myPixie.CheckWav(filename);
                RemoveFromIgnoredFiles(filename);
            }

            var info = new ImportInfo();
            info.AssetTypeId = SoundEffectAssetID;
            info.IsFactoryAsset = true;
            // asset name
            String newGroupPath = Path.GetDirectoryName(filename);
            foreach (String item in SEDirs)
            {
                // Removes the entry's length from the front, which assumes the match starts there:
                // entry "c:\sfx" turns "C:\SFX\Whoosh" into "\Whoosh", and the next step makes it
                // "Whoosh".
                if (newGroupPath.ToLower().Contains(item))
                    newGroupPath = newGroupPath.Remove(0, item.Length);
            }
            if ((newGroupPath.Length > 0) && (newGroupPath[0] == '\\'))
                newGroupPath = newGroupPath.Remove(0, 1);
            info.DisplayGroupName = newGroupPath;
            info.DisplayName = Path.GetFileNameWithoutExtension(filename);
            if (null != ist) info.DisplayName = ist.Translate(info.DisplayName, "__AUTO__");

            return _dbImport.ImportFile(filename, alwaysUpdate, info, true, ref newDbRecord);
        }

        protected override bool IsWatchedFile(string filename)
        {
            if (!base.IsWatchedFile(filename) ||
                (SoundEffectAssetID == 0))
            {
                return false;
            }
            // The folder and extension test comes last, after the cheaper base and ID checks.
            return IsSoundEffectFile(filename);
        }
    }
}
