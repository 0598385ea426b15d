using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.IO;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Model class containing data for a Panorama Preset
    /// </summary>
    public class PanoramaPresetModel : Braveren.AppFramework.WPF.Model
    {
        private string _name;
        private string _defaultPath;
        private string _defaultName;
        private List<string> _memoryPresetList;

        /// <summary>
        /// Assignment Constructor
        /// </summary>
        /// <param name="defaultPath">Path to save the preset to</param>
        public PanoramaPresetModel(string defaultPath, List<string> memoryPresetList)
        {
            // The caller's list is kept by reference, so names it adds later are still seen by
            // NameExists.
            _memoryPresetList = memoryPresetList;
            _defaultPath = defaultPath;
            // The translated base name is read once here and used whenever PrepareFileName gets a
            // blank name.
            _defaultName = StringTranslator.GetString("Desktop.NewPanoramaPresetName");
        }

        /// <summary>
        /// The name of the preset
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The filename type for Panorama Presets
        /// </summary>
        public static readonly string PresetFileType = ".preset";

        /// <summary>
        /// The asset type for Panorama Presets
        /// </summary>
        public static readonly string AssetTypeString = "Preset";

        /// <summary>
        /// This method prepares the filename used to save the preset.
        /// It handles both cases where a name may or may not be provided.
        /// </summary>
        /// <param name="FileName">The name of the file, or null.</param>
        /// <param name="rememberPathAsUsed">True to save the path we autoname, false not to</param>
        /// <returns>The path of the filename used to save the preset</returns>
        public string PrepareFileName(string FileName, bool rememberPathAsUsed)
        {
            //Check if a name was provided
            if (string.IsNullOrWhiteSpace(FileName))
            {
                //No name provided, handle this case
                FileName = _defaultName + PresetFileType; //New file should end in .preset
                // The default name always goes into _defaultPath, whatever folder is current.
                FileName = Path.Combine(_defaultPath, FileName); //Gets the path of the filename
                // Only the file-name part of the autonamed result is kept, so the returned path
                // always lies under _defaultPath.
                FileName = Path.Combine(_defaultPath, Path.GetFileName(FileUtil.AutonameFile(FileName, rememberPathAsUsed))); //Autonames the file and gets the proper path to save
                return FileName;
            }
            else
            {
                //A name was provided, handle this case
                //Add the preset extension to the end if the extension is not already provided
                if (!FileName.EndsWith(PresetFileType))
                    FileName = FileName + PresetFileType;
                //Build the filename path
                return Path.Combine(_defaultPath, FileName);
            }
        }

        /// <summary>
        /// This method checks whether the given name exists already.
        /// </summary>
        /// <param name="FileName">The name of the file</param>
        /// <returns>True if the file exists, false otherwise</returns>
        public bool NameExists(string FileName)
        {
            // A blank name never counts as existing, so it cannot trigger the overwrite prompt.
            if (string.IsNullOrWhiteSpace(FileName))
            {
                return false;
            }

            // In-memory names are matched exactly and case-sensitively, as typed and without the
            // preset extension added.
            if (_memoryPresetList.Contains(FileName))
            {
                return true;
            }

            //Run helper function to build the path
            FileName = PrepareFileName(FileName, false);
            //Return whether the file exists
            return File.Exists(FileName);
        }
    }
}
