/*
 * Runs the first-run setup screen. Four commands bound to the view either start a guided tour,
 * open the watch folder page of the control panel, or finish setup and open the studio. Finishing
 * calls SetWatchFolderSettings, which registers the sample movie's media files and re-reads the
 * previous version's watch folders. It then maps asset type ids between this version's
 * AssetTypes.xml and up to three earlier ones, loads those older caches into the asset database,
 * and recreates their collection tags through the command sequence. Effect tags need two things:
 * the pre-version collection cache has been read, and the effect watcher has reported its initial
 * update. Two flags track these, and only a call to ApplyTagToEffect made after both are set does
 * any work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using System.IO;
using AppFW = Braveren.AppFramework;
using WAPFW = Braveren.AppFramework.WPF;
using SVCFW = Braveren.TaltaNia;
using SVCFWDBS = Braveren.TaltaNia.AssetDb;
using SVCFWWCH = Braveren.TaltaNia.AssetWatcherService;
using JT = Braveren.RenroTia.ElromexTools;
using Api = Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Threading;

namespace Braveren.RenroTia.HelpTools
{
    /// <summary>
    /// Extends the editor model, whose CreateCommand and CommandSequence carry every database tag
    /// command built here.
    /// </summary>
    public class FirstTimeUsageModel : JT.EditorModel
    {
        /// <summary>
        /// Read by ExecuteStartStudio. When true, the import editor's command also runs after the
        /// sample movie is loaded.
        /// </summary>
        public bool IsOpenImport;
        /// <summary>
        /// Both media options start true until GetWatchFolderSettings recomputes them from the
        /// watcher's folder list.
        /// </summary>
        private bool _usePublicMedia = true;
        private bool _useCurrentUserMedia = true;
        /// <summary>
        /// Captured once in the constructor. OnWatcherRefreshActivity uses it to look up the effect
        /// watcher.
        /// </summary>
        private SVCFWWCH.IAssetWatcherService _watcherService;
        /// <summary>
        /// Set once the effect watcher reports that its initial update is complete.
        /// ApplyTagToEffect does nothing until both flags are true.
        /// </summary>
        bool _isLoadEffect;
        /// <summary>
        /// Set by AddPreCacheColltionTag as soon as a previous-version collection cache has been
        /// read.
        /// </summary>
        bool _isReadPreCache;
        /// <summary>
        /// Only its length is used: it is the lowest position at which GetCollectionTagName accepts
        /// the ';' separator.
        /// </summary>
        private static string SYSTAG_PREFIX = "_sys:";
        /// <summary>
        /// Asset type names kept when AssetTypes.xml is read. Entries with any other name are
        /// dropped from the id mapping.
        /// </summary>
        private static List<string> SUPPORTASSETTYPEITEMS = new List<string>
        { "Picture", "Audio", "Video", "MovieProject", "MovieProjectBundle",
          "MultiCameraProject", "DVDProject", "DVDProjectBundle" };
        /// <summary>
        /// Number of earlier major versions scanned. With a major version of 5, versions 4, 3 and 2
        /// are visited.
        /// </summary>
        private const int SUPPORTVERSIONSPAN  = 3;
        private const int SUPPORTCOLLECTIONSPAN = 1;

       // The first time user experience for using UltimateServicesPtex
        public FirstTimeUsageModel() 
        {
            SetCustomWatchFolder =  new WAPFW.ModelCommand(ExecuteSetCustomWatchFolder);
            StartGuidedTour      =  new WAPFW.ModelCommand(ExecuteStartGuidedTour);
            StartGuidedTourOnline = new WAPFW.ModelCommand(ExecuteStartGuidedTourOnline);
            StartStudio          =  new WAPFW.ModelCommand(ExecuteStartStudio);
            
            // Creates the command sequence that AddCollectionTag and ApplyTagToDbObjects execute
            // through, so it must exist before any tag work runs.
            CreateCommandSequence("FirstTimeUsageModel");
            
            // Without this service the refresh event is never subscribed, so _isLoadEffect stays
            // false and effect tags are never applied.
            _watcherService = AppFW.PublicInterface.Get<SVCFWWCH.IAssetWatcherService>();
            if(_watcherService != null)
                _watcherService.WatcherActivity += OnWatcherRefreshActivity;
            _isLoadEffect = false;
            _isReadPreCache = false;
        }

        public bool UsePublicMedia
        {
            get { return _usePublicMedia; }
            set
            {
                // The notification is raised only on a real change, so setting the same value
                // twice sends nothing.
                if (_usePublicMedia != value)
                {
                    _usePublicMedia = value;
                    OnPropertyChanged("UsePublicMedia");
                }
            }
        }

        public bool UseCurrentUserMedia
        {
            get { return _useCurrentUserMedia; }
            set
            {
                // Same change-only notification as UsePublicMedia. GetWatchFolderSettings writes
                // through this setter so the view updates.
                if (_useCurrentUserMedia != value)
                {
                    _useCurrentUserMedia = value;
                    OnPropertyChanged("UseCurrentUserMedia");
                }
            }
        }

        public WAPFW.ModelCommand SetCustomWatchFolder { get; private set; }
        public WAPFW.ModelCommand StartGuidedTour { get; private set; }
        public WAPFW.ModelCommand StartGuidedTourOnline { get; private set; }
        public WAPFW.ModelCommand StartStudio { get; private set; }

        /// <summary>
        /// Looks the tour command up by its registry name. If no active model provides it, the
        /// click does nothing.
        /// </summary>
        private void ExecuteStartGuidedTour(object parameter)
        {
            ICommand cmd = AppFW.WPF.CommandRegistry.GetActiveModelCommand("HelpTools.ShowGuidedTour");
            if (cmd != null)
                cmd.Execute(null);
        }

        private void ExecuteStartGuidedTourOnline(object parameter)
        {
            ICommand cmd = AppFW.WPF.CommandRegistry.GetActiveModelCommand("HelpTools.ShowOnlineTraining");
            if (cmd != null)
                cmd.Execute(null);
        }

        /// <summary>
        /// Runs the same watch folder setup as finishing, then opens the control panel on its watch
        /// folder page. Afterwards it reads the watcher's folders back to refresh the two media
        /// flags.
        /// </summary>
        private void ExecuteSetCustomWatchFolder(object parameter)
        {
            SetWatchFolderSettings(false);
            ICommand command = WAPFW.CommandRegistry.GetActiveModelCommand("ControlPanel.ShowControlPanel");
            if (command != null)
                command.Execute("Watch folders");
            GetWatchFolderSettings();
        }

        // Nagivate studio screen
        public void ExecuteStartStudio(object parameter)
        {
            // The project settings are switched to standard definition and applied before anything
            // loads into the project.
            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();
            Api.IProjectSettingsInspectorControlPanelModel pm = AppFW.PublicInterface.Get<Api.IProjectSettingsInspectorControlPanelModel>();
            uint j = 0;

            // Project is set standard by request
            pm.IsHighDefinition = false;
            pm.ApplyChanges();
            // Watch folder setup and pre-correction loading both run before the sample movie
            // command, so the database caches are filled first.
            SetWatchFolderSettings(true);
            LoadPreCorrectionsSettings();
            // don't need to create new project, it is display desktop. copy the old logic from HelpTools.
            ICommand command = AppFW.WPF.CommandRegistry.GetActiveModelCommand("HelpTools.ShowLoadSampleMovie");
            if (command != null)
            {
                // This is the same sample file name that AnalysisSampleMovie resolves and scans
                // for media.
                command.Execute("The-Sky-is-the-Limit_PS25.Movie.AXP");
            }
            // The optional import runs only when the caller set IsOpenImport and the import
            // command reports it can execute.
            if (IsOpenImport)
            {
                ICommand cmd = AppFW.WPF.CommandRegistry.GetActiveModelCommand("ImportEditor.Import");
                if (cmd.CanExecute(null))
                {
                    cmd.Execute(null);
                }
            }
            ICommand smartMessageCommand = AppFW.WPF.CommandRegistry.GetActiveModelCommand("HelpTools.AutoSmartMessageCheck");
            if (smartMessageCommand != null)
            {
                smartMessageCommand.Execute(null);
            }
            // j starts at 0, so the pre-increment always writes 1 to Desktop/FTUAgain.
            if (settings != null)
                settings.WriteSettingUInt("Desktop", "FTUAgain", ++j);
        }

        /// <summary>
        /// Creates a remote command by name and runs it only when CanExecute allows it.
        /// </summary>
        private void DoStartImporter()
        {
            WAPFW.RemoteModelCommand cmd = new WAPFW.RemoteModelCommand();
            cmd.RemoteCommandName = "Import.General";
            if (cmd.CanExecute(null))
                cmd.Execute(null);
        }
        
        // the same way from HelpToolsModel
        private string CreateSampleMoviePath(string filename)
        {
            // An empty name yields an empty path, which AnalysisSampleMovie treats as no sample.
            if (string.IsNullOrEmpty(filename))
            {
                return string.Empty;
            }

            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();
            if (settings == null)
            {
                return string.Empty;
            }
            

            // User requirement describes that it always use public media for sample movie 
            return settings.ExpandSymbolicPath("?{AllVideo}").Replace('/', '\\') + filename;
        }

        /// <summary>
        /// Walks VFNGDocument, then ArchiveData, then MediaArchive, and returns null if any level
        /// is missing. XmlDocument.Load throws if the file is unreadable or is not well-formed XML.
        /// </summary>
        private XmlNode GetSampleFilePath(string filePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            XmlNode pNode = xmlDoc.SelectSingleNode("VFNGDocument");
            if (pNode != null)
            {
                pNode = pNode.SelectSingleNode("ArchiveData");
                if (pNode != null)
                {
                    return pNode.SelectSingleNode("MediaArchive");
                }
            }
            return null;
        }

        private void AnalysisSampleMovie()
        {
            string sampleMoviePath = CreateSampleMoviePath("The-Sky-is-the-Limit_PS25.Movie.AXP");
            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();
            SVCFWDBS.IAssetDbQuery service = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDbQuery>();
            // Returns without doing anything if the sample file or either service is missing.
            if (string.IsNullOrEmpty(sampleMoviePath) || !File.Exists(sampleMoviePath) ||
                settings == null || service == null)
            {
                return;
            }

            XmlNode pNode = GetSampleFilePath(sampleMoviePath);
            if (pNode == null)
                return;

            // Only Directory children are used. Each must carry a Path attribute, whose expanded
            // value is joined with the element text to form a full file name.
            foreach (XmlNode xmlNode in pNode)
            {
                if (xmlNode.Name == "Directory")
                {
                    string directoryPath = xmlNode.Attributes["Path"].Value;
                    string filePath = settings.ExpandSymbolicPath(directoryPath) + xmlNode.InnerText;

                    // To make sure the sample movie jsaf are not exist in DB(FTU may be wrokaround)
                    SVCFWDBS.DbFileRecordKeyPattern pattern = new SVCFWDBS.DbFileRecordKeyPattern(filePath);
                    Guid guidID;
                    // A file is added to the shared sample list only if it exists on disk, is not
                    // already listed, and has no record in the asset database.
                    if (File.Exists(filePath) &&
                        !JT.JalreVia.SampleFiles.Contains(filePath) &&
                        !service.FindRecord(pattern, out guidID))
                    {
                        JT.JalreVia.SampleFiles.Add(filePath);
                    }
                }
            }
        }

        /// <summary>
        /// The folder path is concatenated directly with the file name, so it must end with a
        /// separator. A missing folder or file yields an empty list.
        /// </summary>
        private List<AssetTypeInfo> GetAssetTypeInfo(string filePath)
        {
            List<AssetTypeInfo> srcTypes = new List<AssetTypeInfo>();

            if (!string.IsNullOrEmpty(filePath) && Directory.Exists(filePath))
            {
                filePath += "AssetTypes.xml";
                if (File.Exists(filePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(filePath);
                    XmlNode xmlNode = xmlDoc.SelectSingleNode("AssetTypes");
                    // Every child of AssetTypes needs Name and Id attributes, and Id must parse as
                    // an unsigned integer.
                    foreach (XmlNode pNode in xmlNode.ChildNodes)
                    {
                        string name = pNode.Attributes["Name"].Value;
                        UInt32 id = Convert.ToUInt32(pNode.Attributes["Id"].Value);
                        // Stops at the first matching supported name, so each child is added at
                        // most once.
                        foreach (string item in SUPPORTASSETTYPEITEMS)
                        {
                            if (item == name)
                            {
                                AssetTypeInfo assetType = new AssetTypeInfo(name, id);
                                srcTypes.Add(assetType);
                                break;
                            }
                        }
                    }
                }
            }

            return srcTypes;
        }
        /// <summary>
        /// Pairs ids by name: each first-list entry that has a same-named second-list entry adds
        /// both ids at the same index. For example, Picture with id 2 in the first list and id 7 in
        /// the second gives [2] and [7]. The method returns false only when either list is null.
        /// </summary>
        private bool GetAssetTypeMap(List<AssetTypeInfo> srcTypes, List<AssetTypeInfo> dstTypes,
                                     out List<UInt32> srcItems, out List<UInt32> dstItems)
        {
            srcItems = new List<uint>();
            dstItems = new List<uint>();

            if (srcTypes == null || dstTypes == null)
            {
                return false;
            }

            foreach (AssetTypeInfo type in srcTypes)
            {
                int index = dstTypes.FindIndex(x => x.Name == type.Name);
                if (index != -1)
                {
                    srcItems.Add(type.ID);
                    dstItems.Add(dstTypes[index].ID);
                }
            }
            return true;
        }

        private void SetWatchFolderSettings(bool bStartWatcher)
        {
            SVCFWWCH.IAssetWatcherService service = AppFW.PublicInterface.Get<SVCFWWCH.IAssetWatcherService>();
            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();

            // Works only on the folder watcher named "watchfolders". If it is absent, none of the
            // version work below runs.
            SVCFWWCH.IFolderWatcher imageWatcher = service.Watchers.OfType<SVCFWWCH.IFolderWatcher>().Where(w => w.Name == "watchfolders").FirstOrDefault();

            // find collection image and use and set to db and close
            // it must be write before depositMoveEngineDBOperation thread
            if (imageWatcher != null)
            {
                AnalysisSampleMovie();
                imageWatcher.TrackedEvents = SVCFWWCH.FolderWatcherEvents.Stable | SVCFWWCH.FolderWatcherEvents.FileAdd | SVCFWWCH.FolderWatcherEvents.FileDelete;

                // add precorrect collection sysTag and aplly to relevant files
                string path = string.Empty;
                // Stops before any version work when the executable path cannot be expanded.
                if (!RestoreSymbolicPath(settings, "?{AppDir}RenroTia.exe", out path))
                {
                    return;
                }

                // read current version e.g. 4,1,1
                FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
                // The executable's file major version picks which earlier version's folders are
                // read before the current set is written back.
                imageWatcher.ReadPreVersionFoldersFromStorage(info.FileMajorPart);
                imageWatcher.WriteFoldersToStorage();

                // get Source types
                List<AssetTypeInfo> src = GetAssetTypeInfo(settings.ExpandSymbolicPath("?{UserCompanyVersData}NGDatabase/"));
                SVCFWDBS.IAssetDb dbService = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDb>();

                bool isCurVersion = true;
                // With major version 5, i takes the values 4, 3 and 2, and isCurVersion is true
                // only for 4.
                for (int i = info.FileMajorPart - 1; i >= info.FileMajorPart - SUPPORTVERSIONSPAN; i--)
                {
                    isCurVersion = (i == info.FileMajorPart - 1);
                    string pathVar = "?{UserCompanyPrevVersData" + i.ToString() + "}NGDatabase/";
                    List<AssetTypeInfo> dst = GetAssetTypeInfo(settings.ExpandSymbolicPath(pathVar));

                    List<UInt32> srcItems, dstItems;
                    // The earlier version's list is passed first, so srcItems holds that version's
                    // type ids and dstItems holds the current version's matching ids.
                    if (GetAssetTypeMap(dst, src, out srcItems, out dstItems))
                    {
                        dbService.LoadPreVersionCache((UInt32)i, srcItems, dstItems, isCurVersion);
                    }
                }

                // The loop runs once, with i one below the major version. For example, with 5 it
                // reads version 4's collection cache against 5.
                for (int i = info.FileMajorPart - 1; i < info.FileMajorPart; i++)
                {
                    AddPreCacheColltionTag((UInt32)info.FileMajorPart, (UInt32)i);
                }
            }
        }
        /// <summary>
        /// Blank names are skipped. This covers the empty string GetCollectionTagName returns for a
        /// malformed tag, so such tags never create a collection.
        /// </summary>
        private void AddCollectionTag(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) {
                return;
            }

            SVCFWDBS.IAssetDbAddTagCmd cmd = CreateCommand<SVCFWDBS.IAssetDbAddTagCmd>();
            if (cmd != null)
            {
                cmd.Tag = name;
                cmd.SysTagClassId = SVCFWDBS.SystemTagsClass.Collection;

                CommandSequence.Execute(cmd);        
            }
        }
        /// <summary>
        /// Builds a single command that carries one tag, in the Collection class, together with
        /// every given record, and executes it once through the sequence.
        /// </summary>
        private void ApplyTagToDbObjects(string tagName, IList<SVCFWDBS.IDbObject> dbObjects)
        {
            SVCFWDBS.IAssetDbRecordAddTagsCmd cmd = CreateCommand<SVCFWDBS.IAssetDbRecordAddTagsCmd>();
            if (cmd == null)
            {
                return;
            }

            List<string> itemTag = new List<string>();
            itemTag.Add(tagName);

            cmd.Tags = itemTag;
            cmd.SysTagClassId = SVCFWDBS.SystemTagsClass.Collection;

            foreach (SVCFWDBS.IDbObject db in dbObjects)
            {
                cmd.Records.Add(db.Record);
            }
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Order matters here. The cache is read first, then the flag is set, then the tags are
        /// created, and only then applied. Setting the flag before
        /// ApplyPreCacheCollectionTagToDbObjects lets its closing ApplyTagToEffect call tag effects
        /// if the effect watcher has already finished.
        /// </summary>
        private void AddPreCacheColltionTag(UInt32 uSrcVer, UInt32 uVer)
        {
            SVCFWDBS.IAssetDb dbService = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDb>();
            if (dbService == null)
            {
                return;
            }

            // Load collection tags from pre cache
            dbService.ReadPreVersionCollectionCache(uSrcVer, uVer);
            _isReadPreCache = true;

            UInt32 tagItems = dbService.GetCollectionTagItems();
            // Indexes 0 to count−1 address the tags of the cache that was just read.
            for (UInt32 index = 0; index < tagItems; ++index)
            {
                string name = dbService.GetCollectionTagName(index);
                AddCollectionTag(GetCollectionTagName(name));
            }

            // Apply collection tags to Db objects 
            ApplyPreCacheCollectionTagToDbObjects(uVer);
        }

        /// <summary>
        /// For each cached tag, its record ids are resolved to database objects and tagged with the
        /// tag's cleaned name. Effects are handled afterwards by ApplyTagToEffect.
        /// </summary>
        private void ApplyPreCacheCollectionTagToDbObjects(UInt32 uVer)
        {
            SVCFWDBS.IAssetDb dbService = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDb>();
            if (dbService == null)
            {
                return;
            }

            // Collection tags
            UInt32 tagItems = dbService.GetCollectionTagItems();
            for (UInt32 index = 0; index < tagItems; ++index)
            {
                IList<UInt32> dbList = dbService.GetCollectionTagRecords(index);
                IList<SVCFWDBS.IDbObject> dbObjects = GetDBRecord(dbList);

                string name = dbService.GetCollectionTagName(index);
                ApplyTagToDbObjects(GetCollectionTagName(name), dbObjects);
            }

            // Effect tag no need to wait for effect watcher finsiehd when update bin manager

            ApplyTagToEffect();
        }

        /// <summary>
        /// Reacts only to a completed refresh in which the effect watcher has finished its initial
        /// update. It then runs ApplyTagToEffect synchronously on the application dispatcher. It is
        /// skipped when there is no current Application.
        /// </summary>
        void OnWatcherRefreshActivity(object sender, SVCFWWCH.AssetWatcherActivityEventArgs e)
        {
            if (e.Activity == SVCFWWCH.AssetWatcherActivity.CompleteRefreshActivity)
            {

                // Effect collection Tag
                SVCFWWCH.IEffectWatcher service = this._watcherService.GetWatcherByName("EffectWatcher") as SVCFWWCH.IEffectWatcher;
                if (service.IsInitialUpdateCompleted)
                {
                    // the effect watcher is initialized
                    _isLoadEffect = true;

                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new DispatcherOperationCallback(o =>
                        { ApplyTagToEffect(); return null; }), null);
                    }
                }
            }
        }

        // handle refresh event effect list
        private void ApplyTagToEffect()
        {
            SVCFWDBS.IAssetDb dbService = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDb>();

            if (dbService == null)
            {
                return;
            }

            UInt32 tagItems = dbService.GetCollectionTagItems();
            // The tag count is read first, but nothing is tagged until both the effect watcher and
            // the pre-version cache are ready.
            if (!_isLoadEffect || !_isReadPreCache)
                return;
            // Effect tags
            for (UInt32 index = 0; index < tagItems; ++index)
            {
                // Uses the same tag indexes as the record pass, but resolves the effect ids listed
                // under each tag.
                IList<UInt32> dbList = dbService.GetCollectionTagEffects(index);
                IList<SVCFWDBS.IDbObject> dbObjects = GetDBRecord(dbList);

                string name = dbService.GetCollectionTagName(index);
                ApplyTagToDbObjects(GetCollectionTagName(name), dbObjects);
            }
        }
        /// <summary>
        /// Produces one database object per id, in the same order. It returns an empty list when
        /// the query service is unavailable.
        /// </summary>
        private IList<SVCFWDBS.IDbObject> GetDBRecord(IList<UInt32> dbList)
        {
            SVCFWDBS.IAssetDbQuery service = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDbQuery>();
            List<SVCFWDBS.IDbObject> result = new List<SVCFWDBS.IDbObject>();
            if (service == null)
            {
                return result;
            }

            for (int i = 0; i < dbList.Count; ++i)
            {
                SVCFWDBS.IDbObject temp = service.GetDbObject(dbList[i]);
                result.Add(temp);
            }

            return result;
        }

        /// <summary>
        /// Returns the text after ';'. For "_sys:x;Holiday" the ';' is at position 6, which is at
        /// least 5 and not the last character, so the result is "Holiday". If there is no ';', or
        /// it sits before position 5, or it is the last character, the result is empty.
        /// </summary>
        private string GetCollectionTagName(string wrappedSysTag)
        {
            int nPrefixLen = SYSTAG_PREFIX.Length;
            int nPos = wrappedSysTag.IndexOf(';');

            if (nPos < nPrefixLen || nPos == (wrappedSysTag.Length - 1))
            {
                return string.Empty;
            }

            return wrappedSysTag.Substring(nPos + 1);
        }

        /// <summary>
        /// Reports a null expansion through its return value. The string overload below passes null
        /// through instead.
        /// </summary>
        private static bool RestoreSymbolicPath(AppFW.ISettings settings, string symPath, out string dir)
        {
            dir = settings.ExpandSymbolicPath(symPath);
            if (dir == null)
            {
                return false;
            }
            dir = dir.Replace('/', '\\');
            return true;
        }

        private static string RestoreSymbolicPath(AppFW.ISettings settings, string symPath)
        {
            string dir = settings.ExpandSymbolicPath(symPath);
            if (dir != null)
            {
                dir = dir.Replace('/', '\\');
            }
            return dir;
        }

        /// <summary>
        /// For each watched folder, compares its path by exact string equality against six expanded
        /// user and public locations. A flag becomes true if any folder matches it.
        /// </summary>
        private void GetWatchFolderSettings()
        {
            SVCFWWCH.IAssetWatcherService watcherService = AppFW.PublicInterface.Get<SVCFWWCH.IAssetWatcherService>();
            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();

            bool bUseCurrentUser = false;
            bool bUseUserMusic = false;
            bool bUseUserPicture = false;

            bool bUsePublic = false;
            bool bUsePublicMusic = false;
            bool bUsePublicPicture = false;

            SVCFWWCH.IFolderWatcher imageWatcher = watcherService.Watchers.OfType<SVCFWWCH.IFolderWatcher>().Where(w => w.Name == "watchfolders").FirstOrDefault();
            if (imageWatcher != null)
            {
                // Uses the same tracked events that SetWatchFolderSettings assigns to this
                // watcher.
                imageWatcher.TrackedEvents = SVCFWWCH.FolderWatcherEvents.Stable | SVCFWWCH.FolderWatcherEvents.FileAdd | SVCFWWCH.FolderWatcherEvents.FileDelete;

                string sDir;
                foreach (SVCFWWCH.WatchFolder watcher in imageWatcher.Folders)
                {
                    if (RestoreSymbolicPath(settings, "?{UserVideo}", out sDir) && watcher.Path == sDir)
                        bUseCurrentUser = true;

                    if (RestoreSymbolicPath(settings, "?{UserPictures}", out sDir) && watcher.Path == sDir)
                        bUseUserPicture = true;

                    if (RestoreSymbolicPath(settings, "?{UserMusic}", out sDir) && watcher.Path == sDir)
                        bUseUserMusic = true;

                    if (RestoreSymbolicPath(settings, "?{AllVideo}", out sDir) && watcher.Path == sDir)
                        bUsePublic = true;

                    if (RestoreSymbolicPath(settings, "?{AllPictures}", out sDir) && watcher.Path == sDir)
                        bUsePublicPicture = true;

                    if (RestoreSymbolicPath(settings, "?{AllMusic}", out sDir) && watcher.Path == sDir)
                        bUsePublicMusic = true;
                }

                // Each option is true only when all three of its video, picture and music folders
                // are watched. For example, user video and pictures without user music leaves
                // UseCurrentUserMedia false.
                this.UseCurrentUserMedia = bUseCurrentUser && bUseUserMusic && bUseUserPicture;
                this.UsePublicMedia = bUsePublic && bUsePublicMusic && bUsePublicPicture;
            }
        }

        // read the precorrect settings for using mobile media FTE
        private void LoadPreCorrectionsSettings()
        {
            AppFW.ISettings settings = AppFW.PublicInterface.Get<AppFW.ISettings>();
            if (settings == null)
            {
                return;
            }

            string path = string.Empty;
            if (!RestoreSymbolicPath(settings, "?{AppDir}RenroTia.exe", out path))
            {
                return;
            }

            // read current version e.g. 4,1,1
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(path);
            SVCFWDBS.IAssetDb service = AppFW.PublicInterface.Get<SVCFWDBS.IAssetDb>();
            if (info == null || service == null)
            {
                return;
            }

            for (int i = info.FileMajorPart - 1; i >= info.FileMajorPart - SUPPORTVERSIONSPAN; i--)
            {
                service.LoadPreCorrectionsSettings((UInt32)i);
            }
        }
    }
}
