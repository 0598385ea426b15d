/*
 * Sets up this extender's asset watchers and hands each one to the asset watcher service.
 * GetDependencies reports the interfaces the extender needs and that it publishes none, and Init
 * then gets the watcher service and adds each watcher to it. Some watchers load their folders
 * first. If no sound-effect folder is stored, Init adds and saves a default folder under the
 * install path read from the registry. ShutDown does nothing.
 */
using Braveren.AppFramework;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public class AssetWatchersRegistration : ExtenderRegistration
    {
        public override Error GetDependencies(
            out string[] depending,
            out string[] publishing)
        {
            // Both out values are the shared static arrays themselves, so every caller gets the
            // same array instances.
            depending = dependon;
            publishing = publish;
            return Error.None;
        }

        public override Error Init()
        {
            _watcherService = PublicInterface.Get<IAssetWatcherService>();

            _watcherService.AddWatcher(new DbEntryWatcher());

            IFolderWatcher folderWatcher = new FolderWatcher();
            folderWatcher.ReadFoldersFromStorage();
            _watcherService.AddWatcher(folderWatcher);

			var seWatcher = new SoundEffectWatcher();
			seWatcher.ReadFoldersFromStorage();
			var seFolders = new List<WatchFolder>(seWatcher.Folders);
			// The default folder is only added when storage returned no sound-effect folders.
			if (seFolders.Count == 0)
			{
				string defaultPath = "";
				// get install path so we can set it as default watch folder
				if (Environment.Is64BitProcess)
				{
					var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Studio Content 25", "Main Path", " ");
					// Registry.GetValue returns null when the key is missing, and the default " "
					// when the key exists but the value does not; only a non-blank string is used.
					if (val is string && !string.IsNullOrWhiteSpace((string)val))
					{
						defaultPath = (string)val;
						defaultPath = defaultPath + "\\Sound Effects";
						// A stored path ending in a separator, such as "C:\Content\", gives
						// "C:\Content\\Sound Effects", which this collapses to "C:\Content\Sound
						// Effects".
						defaultPath = defaultPath.Replace("\\\\", "\\");
						// add the path default with the right options
						seWatcher.AddFolder(defaultPath, (FolderWatcherOptions)7);
						// done, save it
						seWatcher.WriteFoldersToStorage();
					}
				}
				else
				{
					var val = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Braveren\\Content", "Main Path", " ");
					if (val is string && !string.IsNullOrWhiteSpace((string)val))
					{
						defaultPath = (string)val;
						defaultPath = defaultPath + "\\Sound Effects";
						defaultPath = defaultPath.Replace("\\\\", "\\");
						// add the path default with the right options
						seWatcher.AddFolder(defaultPath, (FolderWatcherOptions)7);
						// done, save it
						seWatcher.WriteFoldersToStorage();
					}
				}
				
			}
			// This passes the path of every sound-effect folder, including a default added just
			// above, to the static AddSEDirs.
			SoundEffectWatcher.AddSEDirs(new List<WatchFolder>(seWatcher.Folders).ConvertAll<string>(f => f.Path));
			_watcherService.AddWatcher(seWatcher);

			var effectWatcher = new EffectWatcher();
            _watcherService.AddWatcher(effectWatcher);

			var overlayWatcher = new OverlayWatcher();
			overlayWatcher.InitFolders();
			_watcherService.AddWatcher(overlayWatcher);

			var titleAssertWatcher = new TitleAssetWatcher();
			titleAssertWatcher.InitFolders();
			_watcherService.AddWatcher(titleAssertWatcher);

			return Error.None;
        }

        public override Error ShutDown()
        {
            return Error.None;
        }

        private IAssetWatcherService _watcherService;
        /// <summary>
        /// These interface names are returned through GetDependencies.
        /// </summary>
        private static string[] dependon = new string[] { "IAssetTypeRegistry",
                                                          "IAssetWatcherService", "IOperatorManager", "IEffectManager",
                                                          "ISystem", "ISettings", "IStringTranslator",
                                                          "IAssetDbImport", "IStatistics"};
        /// <summary>
        /// The array is empty, so the extender publishes no interfaces.
        /// </summary>
        private static string[] publish = new string[0];
    }
}
