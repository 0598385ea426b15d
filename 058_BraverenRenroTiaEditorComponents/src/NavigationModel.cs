/*
 * Builds and coordinates the media browser's navigation side: a fixed set of main categories, each
 * holding a list of group trees that filter one shared media library model. The constructor wires
 * library events and registers the categories, and CreateCategoryTrees must then run to fill those
 * lists with trees, each paired with a pinned twin whose name carries the pin suffix. Selecting a
 * main category saves settings and rebuilds the library filter from that category's trees.
 * InitFromSettings restores expanded states, selection and group keys for each view preset. Tree
 * and library events keep pinned and unpinned trees in step and move selection back to AllMedia
 * when a selected group disappears.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using System.Linq;
using System.ComponentModel;
using System.Windows.Threading;
using Braveren.TaltaNia.AssetWatcherService;
using System.Diagnostics;
using Braveren.RenroTia;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Raises PropertyChanged with names that match its own properties, some of them built from
    /// enum names at run time, so bindings depend on those names staying in step.
    /// </summary>
    public class NavigationModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The numeric order matters: checks of the form category &lt;= ProjectBins pick None
        /// through ProjectBins (values 0 to 5), which leaves out AllMedia (6) and every later
        /// member.
        /// </summary>
        public enum GroupCategory
        {
            None,
            Projects,
            CreativeElements,
            Collections,
            AllGroups,
            ProjectBins,
            AllMedia,
            Photos,
            Video,
            Audio,
            MissingMedia,
            StudioMovieProjects,
            StudioDiscProjects,
            StudioProjectPackages,
            Content,
            Pinned
        };

        /// <summary>
        /// Per-category record. CategoryLabel is the translated text shown and used in preset
        /// labels, GroupKeyPropName is the property name announced when group keys change, and
        /// Category is the string passed on when the view filter preset is set. GroupTreeModels is
        /// the list CreateCategoryTrees fills.
        /// </summary>
        private class GroupCategoryInfo
        {
            public GroupCategoryInfo(string label, string propName, string category)
            {
                CategoryLabel = label;
                GroupKeyPropName = propName;
                Category = category;
                GroupTreeModels = new List<GroupTreeModel>();
            }
            public string CategoryLabel;
            public string GroupKeyPropName;
            public string Category;
            public System.Collections.Generic.List<GroupTreeModel> GroupTreeModels = null;
            public bool IsExpanded = false;
        }
        
        /// <summary>
        /// True while InitFromSettings runs; WriteToSettings returns at once while it is set, so
        /// state restored through the normal setters is not written back half done.
        /// </summary>
        private bool _isReadingSettings;
        private IMediaLibraryModel _libraryModel;
        private RichLibraryModel _richLibModel;
        /// <summary>
        /// Keyed by category and holding only the seven entries made by CreateMainCategories, so
        /// its indexer throws KeyNotFoundException for any other member, such as None or Photos.
        /// </summary>
        private Dictionary<GroupCategory, GroupCategoryInfo> _groupCategories;
		/// <summary>
		/// The subset of three (AllMedia, Projects, CreativeElements) whose trees GetGroupKey and
		/// SetGroupKey search by tree name.
		/// </summary>
		private System.Collections.Generic.List<GroupCategoryInfo> _groupCategoriesInfo; // initialized in CreateMainCategories

        private GroupCategory _selectedMainCategory;
        /// <summary>
        /// Static, so the last added record is shared by every NavigationModel, while the change
        /// notification goes only to the instance whose setter ran.
        /// </summary>
        private static LastAddedRecordInfo _lastAddedRecordInfo;
        private static AppFramework.ISettings _settings;
        private static IAssetTypeRegistry _assetTypeRegistry;
        private static IAssetMessageTransceiver _messageTransceiver;
        private static IAssetWatcherService _watcherService;
        /// <summary>
        /// Set by UpdateCreativeElemTreesLibraryFilter; SetGroupKey changes the Content group key
        /// only on this tree.
        /// </summary>
        private GroupTreeModel _selectedCreativeElementTree;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Empty names are skipped, so a blank GroupKeyPropName or Category, as several categories
        /// have, raises nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propName)
        {
            if (PropertyChanged != null && !string.IsNullOrEmpty(propName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public LastAddedRecordInfo LastAddedRecordInfo
        {
            get
            {
                return _lastAddedRecordInfo;
            }
            set
            {
                if (_lastAddedRecordInfo != value)
                {
                    _lastAddedRecordInfo = value;
                    NotifyPropertyChanged("LastAddedRecordInfo");
                }
            }
        }

		/// <summary>
		/// The services are resolved once for the type and shared by all instances; the null tests
		/// on _messageTransceiver, _watcherService and _settings elsewhere cover a lookup that
		/// returned nothing.
		/// </summary>
		static NavigationModel() {
            _settings = PublicInterface.Get<AppFramework.ISettings>();
            _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            _messageTransceiver = PublicInterface.Get<IAssetMessageTransceiver>();
            _watcherService = PublicInterface.Get<IAssetWatcherService>();
        }

        /// <summary>
        /// Cached group keys for the three categories whose keys come from the library model;
        /// InitFilterFromCategory refreshes the AllMedia one from the library when that category is
        /// applied, and the setters forward new values to SetGroupKey.
        /// </summary>
        private BrowserSortKey _allMediaGroupKey = BrowserSortKey.ByFilename;
        private BrowserSortKey _projectBinGroupKey = BrowserSortKey.ByFilename;
        private BrowserSortKey _collectionsGroupKey = BrowserSortKey.ByFilename;

		/// <summary>
		/// Write-only; assigning also sets LibraryModel from the rich model, which installs the
		/// library event handlers.
		/// </summary>
		public RichLibraryModel RichLibraryModel
		{
			set
			{
				_richLibModel = value;
                this.LibraryModel = _richLibModel.LibraryModel;
            }
		}
        /// <summary>
        /// Write-only; every assignment reinstalls handlers on the new model through
        /// InstallHandlers.
        /// </summary>
        public IMediaLibraryModel LibraryModel
        {
            set
            {
                _libraryModel = value;
                InstallHandlers();
            }
        }
        private System.Collections.Generic.List<GroupTreeModel> _treeModels = new System.Collections.Generic.List<GroupTreeModel>();

        private bool _createProjectEnabled = true;
        public bool CreateProjectEnabled
        {
            get { return _createProjectEnabled; }
            set
            {
                if (_createProjectEnabled != value)
                {
                    _createProjectEnabled = value;
                    NotifyPropertyChanged("CreateProjectEnabled");
                }
            }
        }

        public event EventHandler TreeModelsUpdated;

		/// <summary>
		/// Releasing first means calling this again on the same model does not subscribe a handler
		/// twice. Needs a non-null library model with a CurrentViewFilter.
		/// </summary>
		public void InstallHandlers()
		{
            ReleaseHandlers();
			_libraryModel.CurrentViewFilter.PropertyChanged += OnLibraryFilterPropertyChanged;
			_libraryModel.PropertyChanged += OnLibraryPropertyChanged;
		}
		public void ReleaseHandlers()
		{
			_libraryModel.CurrentViewFilter.PropertyChanged -= OnLibraryFilterPropertyChanged;
			_libraryModel.PropertyChanged -= OnLibraryPropertyChanged;
		}
		/// <summary>
		/// Order matters: the library model and its handlers are in place before the categories
		/// exist, and CreateMainCategories must run before any tree list, label or expand-state
		/// access. Trees are not built here; CreateCategoryTrees does that later, and
		/// OnLibraryPropertyChanged ignores events until then.
		/// </summary>
		public NavigationModel(RichLibraryModel richLibModel)
		{
			RichLibraryModel = richLibModel;

            if (_messageTransceiver != null)
            {
                _messageTransceiver.MessageActivity += OnMessageReceiveActivity;
            }

            CreateMainCategories();
        }

        /// <summary>
        /// Only status messages with these two descriptions act. Visibility is set to the inverse of
        /// the watcher's IsEnable, and the watcher is looked up by name on every message.
        /// </summary>
        private void OnMessageReceiveActivity(object sender, AssetMessageActivityEventArgs e)
        {
            if(_watcherService != null)
            {
                var watchFolder = _watcherService.GetWatcherByName("watchfolders") as IFolderWatcher;
                if (watchFolder != null && e.MessageType == AssetMessageType.StatusMessage)
                    {
                        if (e.Description == "WatchedMediaVisible" || e.Description == "WatchedMediaCollapsed")
                        {
                        IsAllMediaVisibility = !watchFolder.IsEnable;
                        }
                    }
            }
        }

        /// <summary>
        /// Each label reads CategoryLabel from _groupCategories; NotifyCategoryLabelChanged raises
        /// "&lt;enum name&gt;Label", which is exactly these property names.
        /// </summary>
        public string AllMediaLabel => GetCategoryLabel(GroupCategory.AllMedia);
        public string ProjectsLabel => GetCategoryLabel(GroupCategory.Projects);
        public string CollectionsLabel => GetCategoryLabel(GroupCategory.Collections);
        public string CreativeElementsLabel => GetCategoryLabel(GroupCategory.CreativeElements);
        public string ProjectBinsLabel => GetCategoryLabel(GroupCategory.ProjectBins);
        public string PinnedLabel => GetCategoryLabel(GroupCategory.Pinned);

        /// <summary>
        /// Replaces the dictionary with seven fresh entries, each with an empty tree list, so trees
        /// listed before are dropped from the categories without being shut down here. A label
        /// notification follows each entry so bound labels refresh when this runs again after
        /// construction.
        /// </summary>
        public void CreateMainCategories()
        {
            _groupCategories = new Dictionary<GroupCategory, GroupCategoryInfo>();
            var allMediaCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.watchedMediaCategoryString"), "AllMediaGroupKey", "AllMedia");
            _groupCategories.Add(GroupCategory.AllMedia, allMediaCat);
            NotifyCategoryLabelChanged(GroupCategory.AllMedia);
            var projectsCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.projectsCategoryString"), "ProjectsGroupKey", "Projects");
            _groupCategories.Add(GroupCategory.Projects, projectsCat);
            NotifyCategoryLabelChanged(GroupCategory.Projects);
            var creativeCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.creativeElementsCategoryString"), "CreativeElementsGroupKey", "CreativeElements");
            _groupCategories.Add(GroupCategory.CreativeElements, creativeCat);
            NotifyCategoryLabelChanged(GroupCategory.CreativeElements);

            // These three have no GroupKeyPropName, so the group key notification loop at the end
            // of InitFromSettings passes an empty name for them and nothing is raised.
            var collectionsCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.collectionsCategoryString"), "", "Collections");
            _groupCategories.Add(GroupCategory.Collections, collectionsCat);
            NotifyCategoryLabelChanged(GroupCategory.Collections);
            var projectBinsCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.projectBinsCategoryString"), "", "ProjectBins");
            _groupCategories.Add(GroupCategory.ProjectBins, projectBinsCat);
            NotifyCategoryLabelChanged(GroupCategory.ProjectBins);
            var pinnedCat = new GroupCategoryInfo(StringTranslator.GetString("NavigationPanel.pinnedCategoryString"), "", "Pinned");
            _groupCategories.Add(GroupCategory.Pinned, pinnedCat);
            NotifyCategoryLabelChanged(GroupCategory.Pinned);
            // AllGroups has a blank label, property name and category; it exists so GetGroupKey
            // and SetGroupKey have an entry for AllCategoriesGroupKey.
            var allGroupsCat = new GroupCategoryInfo("", "", "");
            _groupCategories.Add(GroupCategory.AllGroups, allGroupsCat);
            NotifyCategoryLabelChanged(GroupCategory.AllGroups);

            // Only these three categories are searched when GetGroupKey and SetGroupKey look up
            // trees by name.
            _groupCategoriesInfo = new List<GroupCategoryInfo>();
            _groupCategoriesInfo.Add(allMediaCat);
            _groupCategoriesInfo.Add(projectsCat);
            _groupCategoriesInfo.Add(creativeCat);
        
        }

        /// <summary>
        /// Rebuilds every tree: old trees are unsubscribed and shut down, a new _treeModels list is
        /// started, and each category list is cleared and refilled. Every tree added gets a twin
        /// named the same plus GroupTreeModel.PinTreeNameSuffix, and each twin goes into the Pinned
        /// list. Each unpinned tree is created before its twin, so it comes first in _treeModels.
        /// Needs CreateMainCategories to have run, since the lists come from _groupCategories.
        /// </summary>
        public void CreateCategoryTrees()
        {
            ShutdownGroupTrees();
            _treeModels = new System.Collections.Generic.List<GroupTreeModel>();
            var pinnedGroups = GetGroupTreeModels(GroupCategory.Pinned);
            var mediaGroups = GetGroupTreeModels(GroupCategory.AllMedia);
            // Settles the watched media visibility before the media trees are built.
            FirstTimeWatchedMedia();

            pinnedGroups.Clear();

            // One shared hint object marks the Picture, Video, Audio and MissingMedia filters as
            // belonging to the AllMedia group.
            CustomFilterUiHints uiHints = new CustomFilterUiHints(null, null, null, null, CustomFilterUiHints.MainGroup.AllMedia);

            // All Media
            CustomFilterDescription pictureFilter = new CustomFilterDescription(new AssetTypeSet("Picture", _assetTypeRegistry.GetTypeIdByName("Picture")), uiHints);
            // The unpinned and pinned trees share the same filter instance for each of Picture,
            // Video and Audio.
            CustomFilterDescription videoFilter = new CustomFilterDescription(new AssetTypeSet("Video", _assetTypeRegistry.GetTypeIdByName("Video")), uiHints);

            mediaGroups.Clear();


            mediaGroups.Add(AddCategory(pictureFilter, "Picture", true, false));
            mediaGroups.Add(AddCategory(videoFilter, "Video", true, false));

            pinnedGroups.Add(AddCategory(pictureFilter, "Picture" + GroupTreeModel.PinTreeNameSuffix, true, false));
            pinnedGroups.Add(AddCategory(videoFilter, "Video" + GroupTreeModel.PinTreeNameSuffix, true, false));
            
            CustomFilterDescription audioFilter = new CustomFilterDescription(new AssetTypeSet("Audio", _assetTypeRegistry.GetTypeIdByName("Audio")), uiHints);
            // Audio records carrying any of these three flags are left out of both Audio trees;
            // two of them, IsTripleScoop and IsMuserk, are the flags that give separately named
            // trees in the loops below.
            audioFilter.ExcludedRecordFlags = DbRecordStatusFlags.IsSoundstage | DbRecordStatusFlags.IsTripleScoop | DbRecordStatusFlags.IsMuserk;

            mediaGroups.Add(AddCategory(audioFilter, "Audio", true, false));

            pinnedGroups.Add(AddCategory(audioFilter, "Audio" + GroupTreeModel.PinTreeNameSuffix, true, false));

            // Missing Media one is special: its filter requires multiple file asset types.
            var groupTreeModel = AddCategory(
                new CustomFilterDescription(_libraryModel.FileAssetTypes, DbRecordStatusFlags.Offline, uiHints),
                "MissingMedia",
                true
            );

            // Unlike Picture, Video and Audio, the pinned MissingMedia tree gets its own filter
            // object built from the same arguments, and isFileGroup keeps its false default.
            var groupTreeModelPinned = AddCategory(
                new CustomFilterDescription(_libraryModel.FileAssetTypes, DbRecordStatusFlags.Offline, uiHints),
                "MissingMedia" + GroupTreeModel.PinTreeNameSuffix,
                true
            );

            // Both MissingMedia trees hide themselves when empty; a hidden tree whose root was
            // selected sends the selection back to AllMedia through OnGroupTreePropertyChanged.
            groupTreeModel.HideIfEmpty = groupTreeModelPinned.HideIfEmpty = true;


            mediaGroups.Add(groupTreeModel);
            pinnedGroups.Add(groupTreeModelPinned);

            // Projects
            var projects = GetGroupTreeModels(GroupCategory.Projects);
            projects.Clear();

            // Only library custom filters whose UI hints name Projects as parent become project
            // trees; filters without hints are skipped. Each gets a copied filter and a pinned
            // twin.
            foreach (CustomFilterDescription filter in _libraryModel.CustomFilters)
            {
                if (filter.UiHints != null && filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.Projects)
                {
                    // Hack to work around the scaling bug for now:
                    CustomFilterDescription hackedFilter = new CustomFilterDescription(filter.AssetTypes, filter.RecordFlags, filter.UiHints);
                    hackedFilter.CFDSB = filter.CFDSB;

                    // The tree name comes from the first asset type only: a filter for type ids
                    // [x, y] is named after x. The TripleScoop flag renames it "TripleScoopMusic"
                    // and the Muserk flag "MuserkMusic"; Muserk is checked second, so it wins when
                    // both are set. Either flag also marks the tree as a file group that is not
                    // file-based.
                    string assetTypes = _assetTypeRegistry.GetTypeNameById(filter.AssetTypes.First());
                    bool isFileAsset = _assetTypeRegistry.IsFileAsset(filter.AssetTypes.First());
                    bool fileGroup = false;
                    if ((filter.RecordFlags & DbRecordStatusFlags.IsTripleScoop) != 0)
                    {
                        assetTypes = GetTripleScoopMusicTypeNames();
                        isFileAsset = false;
                        fileGroup = true;
                    }
                    if ((filter.RecordFlags & DbRecordStatusFlags.IsMuserk) != 0)
                    {
                        assetTypes = GetMuserkMusicTypeNames();
                        isFileAsset = false;
                        fileGroup = true;
                    }

                    var group = AddCategory(
                        hackedFilter,
                        assetTypes,
                        isFileAsset, fileGroup);

                    // GetGroupKey(Projects) returns the key of the first tree in this list, so the
                    // first matching project filter in library order sets the Projects group key.
                    projects.Add(group);

                    var groupPin = AddCategory(
                        hackedFilter,
                        assetTypes + GroupTreeModel.PinTreeNameSuffix,
                        isFileAsset, fileGroup);

                    pinnedGroups.Add(groupPin);
                }
            }

            var creativeGroups = GetGroupTreeModels(GroupCategory.CreativeElements);
            creativeGroups.Clear();

            // Same pattern for CreativeElements, except the name joins every asset type name of
            // the filter with no separator and is prefixed "CE": types named A and B give "CEAB",
            // and its twin "CEAB" plus the pin suffix. UpdateCreativeElemTreesLibraryFilter later
            // finds these trees by a substring of the lowercased name.
            foreach (CustomFilterDescription filter in _libraryModel.CustomFilters)
            {
                if (filter.UiHints != null && filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.CreativeElements)
                {
                    string assetTypes = String.Join("", filter.AssetTypes.Select(assetId =>
                    {
                        return _assetTypeRegistry.GetTypeNameById(assetId);
                    }).ToArray());

                    bool isFileAsset = _assetTypeRegistry.IsFileAsset(filter.AssetTypes.First());
                    bool fileGroup = false;
                    if ((filter.RecordFlags & DbRecordStatusFlags.IsTripleScoop) != 0)
                    {
                        assetTypes = GetTripleScoopMusicTypeNames();
                        isFileAsset = false;
                        fileGroup = true;
                    }
                    if ((filter.RecordFlags & DbRecordStatusFlags.IsMuserk) != 0)
                    {
                        assetTypes = GetMuserkMusicTypeNames();
                        isFileAsset = false;
                        fileGroup = true;
                    }
                    // A filter whose label equals the translated text for this key is made
                    // non-file-based; coming after the flag checks, this overrides them.
                    if(filter.UiHints.Label == StringTranslator.GetString("Braveren.RenroTia.Editors.OverlayEditor.OverlayEditorRegistration.iRichLibraryModel.FilterLabel"))
                    {
                        isFileAsset = false;
                    }

                    var hackedFilter = new CustomFilterDescription(filter.AssetTypes, filter.RecordFlags, filter.UiHints);
                    var group = AddCategory(
                        hackedFilter,
                        "CE" + assetTypes,
                         isFileAsset, fileGroup);
                    // Both trees of each creative element pair are flagged as content.
                    group.IsContent = true;
                    creativeGroups.Add(group);

                    var groupPin = AddCategory(
                        hackedFilter,
                        "CE" + assetTypes + GroupTreeModel.PinTreeNameSuffix,
                        isFileAsset, fileGroup);
                    groupPin.IsContent = true;
                    pinnedGroups.Add(groupPin);
                }
            }

            // Raised only after every list is filled, so handlers see the complete set.
            if(TreeModelsUpdated != null)
            {
                TreeModelsUpdated(this, new EventArgs());
            }
        }

        private string GetMuserkMusicTypeNames()
        {
            return "MuserkMusic";
        }

        private string GetTripleScoopMusicTypeNames()
        {
            return "TripleScoopMusic";
        }

        /// <summary>
        /// Acts only when the watcher service, the "watchfolders" folder watcher and settings are
        /// all present. A stored uint of 0, also what a missing setting reads as, takes the first
        /// branch: the major version of the application file at the expanded path is passed to the
        /// watcher to decide visibility. Any other stored value restores the saved IsWatchedMedia
        /// flag. If the symbolic path cannot be expanded, visibility is left as it was.
        /// </summary>
        private void  FirstTimeWatchedMedia()
        {
            var lastSeenVersion = (uint)0;
            if(_watcherService != null)
            {
                var watchFolders = _watcherService.Watchers.OfType<IFolderWatcher>().FirstOrDefault(w => w.Name == "watchfolders");
                if(_settings != null && watchFolders != null)
                {
                    lastSeenVersion = _settings.ReadSettingUInt("Desktop", "FTUAgain", 0);
                    if (lastSeenVersion == 0)
                    {
                        string dir;
                        if(!RestoreSymbolicPath("?{AppDir}" + "RenroTia.exe", out dir))
                        {
                            return;
                        }

                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(dir);
                        // Setting IsAllMediaVisibility also writes IsWatchedMedia, the flag the
                        // else branch reads back when the stored uint is nonzero.
                        IsAllMediaVisibility = watchFolders.IsContainPreVersionFolders(fvi.FileMajorPart);
                    }
                    else
                    {
                        IsAllMediaVisibility = _settings.ReadSettingBool("Desktop", "IsWatchedMedia", false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false with dir null when expansion yields null; otherwise every forward slash
        /// becomes a backslash, so C:/App/RenroTia.exe becomes C:\App\RenroTia.exe.
        /// </summary>
        private bool RestoreSymbolicPath(string symPath, out string dir)
        {
            dir = _settings.ExpandSymbolicPath(symPath);
            if (dir == null)
            {
                return false;
            }
            dir = dir.Replace('/', '\\');
            return true;
        }

        /// <summary>
        /// The two narrower overloads end in the filter overload: a type name is resolved to an id
        /// through the registry, and an id is wrapped in a single-type AssetTypeSet and a filter
        /// without UI hints, both named after the tree.
        /// </summary>
        private GroupTreeModel AddCategory(string assetType, string name, bool isFileBased, bool isFileGroup = false)
        {
            return AddCategory(
                _assetTypeRegistry.GetTypeIdByName(assetType),
                name,
                isFileBased, isFileGroup);
        }

        private GroupTreeModel AddCategory(uint assetTypeId, string name, bool isFileBased, bool isFileGroup = false)
        {
            return AddCategory(
                new CustomFilterDescription(new AssetTypeSet(name, assetTypeId)),
                name,
                isFileBased, isFileGroup);
        }

        /// <summary>
        /// Creates a trimmed tree on the shared library model and sets its filter and flags before
        /// calling Initialize through the AppFramework.WPF.Model type. The tree is registered in
        /// _treeModels with its event handlers but not added to any category list; callers do that
        /// with the return value.
        /// </summary>
        private GroupTreeModel AddCategory(CustomFilterDescription filter, string name, bool isFileBased, bool isFileGroup = false)
        {
            var groupTreeModel = new GroupTreeModel(_libraryModel, name);
            groupTreeModel.IsTreeTrimmed = true;
            groupTreeModel.Filter = filter;
            groupTreeModel.IsFileBased = isFileBased;
            groupTreeModel.IsFileGroup = isFileGroup;
            ((AppFramework.WPF.Model)groupTreeModel).Initialize();

            AddGroupTreeModel(groupTreeModel);
            return groupTreeModel;
        }

        /// <summary>
        /// Goes around the setter, which refuses None. SwitchCategory still saves settings,
        /// recording "none" as the selected category, and InitFilterFromCategory returns at once
        /// for None, so the library filter is left as it was.
        /// </summary>
        public void ClearMainCategory()
        {
            _selectedMainCategory = GroupCategory.None;
            NotifyPropertyChanged("SelectedMainCategory");
            SwitchCategory(GroupCategory.None);
        }

        /// <summary>
        /// A change to None is ignored here; ClearMainCategory handles that. The new category is
        /// applied through SwitchCategory before listeners are notified.
        /// </summary>
        public GroupCategory SelectedMainCategory
        {
            get { return _selectedMainCategory; }
            set
            {
                if (_selectedMainCategory != value && value != GroupCategory.None)
                {
                    _selectedMainCategory = value;
                    SwitchCategory(_selectedMainCategory);
                    NotifyPropertyChanged("SelectedMainCategory");
                }
            }
        }

        /// <summary>
        /// Each group key property reads through GetGroupKey and writes through SetGroupKey, except
        /// AllMedia, ProjectBins and Collections, which read their cached fields and update them on
        /// set.
        /// </summary>
        public BrowserSortKey AllCategoriesGroupKey
        {
            get { return GetGroupKey(GroupCategory.AllGroups); }
            set { SetGroupKey(GroupCategory.AllGroups, value); }
        }
        public BrowserSortKey AllMediaGroupKey
        {
            get { return _allMediaGroupKey; }
            set
            {
                _allMediaGroupKey = value;
                SetGroupKey(GroupCategory.AllMedia, value);
            }
        }
        public BrowserSortKey ProjectBinGroupKey
        {
            get { return _projectBinGroupKey; }
            set
            {
                _projectBinGroupKey = value;
                SetGroupKey(GroupCategory.ProjectBins, value);
            }
        }
        public BrowserSortKey CollectionsGroupKey
        {
            get { return _collectionsGroupKey; }
            set
            {
                _collectionsGroupKey = value;
                SetGroupKey(GroupCategory.Collections, value);
            }
        }
        public BrowserSortKey PhotosGroupKey
        {
            get { return GetGroupKey(GroupCategory.Photos); }
            set { SetGroupKey(GroupCategory.Photos, value); }
        }
        public BrowserSortKey VideoGroupKey
        {
            get { return GetGroupKey(GroupCategory.Video); }
            set { SetGroupKey(GroupCategory.Video, value); }
        }
        public BrowserSortKey AudioGroupKey
        {
            get { return GetGroupKey(GroupCategory.Audio); }
            set { SetGroupKey(GroupCategory.Audio, value); }
        }
        public BrowserSortKey MissingMediaGroupKey
        {
            get { return GetGroupKey(GroupCategory.MissingMedia); }
            set { SetGroupKey(GroupCategory.MissingMedia, value); }
        }
        public BrowserSortKey StudioMovieProjectsGroupKey
        {
            get { return GetGroupKey(GroupCategory.StudioMovieProjects); }
            set { SetGroupKey(GroupCategory.StudioMovieProjects, value); }
        }
        public BrowserSortKey StudioDiscProjectsGroupKey
        {
            get { return GetGroupKey(GroupCategory.StudioDiscProjects); }
            set { SetGroupKey(GroupCategory.StudioDiscProjects, value); }
        }
        public BrowserSortKey StudioProjectPackagesGroupKey
        {
            get { return GetGroupKey(GroupCategory.StudioProjectPackages); }
            set { SetGroupKey(GroupCategory.StudioProjectPackages, value); }
        }
        public BrowserSortKey ContentGroupKey
        {
            get { return GetGroupKey(GroupCategory.Content); }
            set { SetGroupKey(GroupCategory.Content, value); }
        }
        public BrowserSortKey ProjectsGroupKey
        {
            get { return GetGroupKey(GroupCategory.Projects); }
            set { SetGroupKey(GroupCategory.Projects, value); }
        }
        public BrowserSortKey CreativeElementsGroupKey
        {
            get { return GetGroupKey(GroupCategory.CreativeElements); }
            set { SetGroupKey(GroupCategory.CreativeElements, value); }
        }

        /// <summary>
        /// Returns the live list, so callers such as CreateCategoryTrees clear and fill a category
        /// directly; null for a category without an entry.
        /// </summary>
        public List<GroupTreeModel> GetGroupTreeModels(GroupCategory category)
        {
            GroupCategoryInfo info;
            if (_groupCategories.TryGetValue(category, out info))
            {
                return info.GroupTreeModels;
            }
			return null;
        }

        /// <summary>
        /// First tree in the category whose filter's UI hint label equals label, or null.
        /// </summary>
        private GroupTreeModel GetGroupTreeModel(GroupCategory category, string label)
        {
            var groups = GetGroupTreeModels(category);
            if (groups != null && groups.Count > 0)
            {
                foreach (GroupTreeModel model in groups)
                {
                    if (model.Filter != null && model.Filter.UiHints != null && model.Filter.UiHints.Label == label)
                        return model;
                }
            }
            return null;
        }

        /// <summary>
        /// Two lookups. Categories from Projects to ProjectBins return the key of the first tree in
        /// their own list; None has no entry and must not be passed. Later members search the trees
        /// of AllMedia, Projects and CreativeElements for a fixed name, for example Video returns
        /// the key of the first tree named "Video". AllMedia matches no rule in that search, so it
        /// reports ByFilename, as do empty lists and names not found; its property reads the cached
        /// field instead.
        /// </summary>
        public BrowserSortKey GetGroupKey(GroupCategory category)
        {
            if(category <= GroupCategory.ProjectBins)
            {
				var groups = _groupCategories[category].GroupTreeModels;
				if (groups.Count > 0)
					return groups[0].GroupKey;
			}
			else
			{
				foreach(var info in _groupCategoriesInfo)
				{
					foreach(var treeModel in info.GroupTreeModels)
					{
						if(category == GroupCategory.Photos && treeModel.Name == "Picture")
							return treeModel.GroupKey;
						if(category == GroupCategory.Video && treeModel.Name == "Video")
							return treeModel.GroupKey;
						if(category == GroupCategory.Audio && treeModel.Name == "Audio")
							return treeModel.GroupKey;
						if(category == GroupCategory.MissingMedia && treeModel.Name == "MissingMedia")
							return treeModel.GroupKey;
						if(category == GroupCategory.StudioMovieProjects && treeModel.Name == "MovieProject")
							return treeModel.GroupKey;
						if(category == GroupCategory.StudioDiscProjects && treeModel.Name == "DVDProject")
							return treeModel.GroupKey;
						if(category == GroupCategory.StudioProjectPackages && treeModel.Name == "DVDProjectBundle")
							return treeModel.GroupKey;
						if(category == GroupCategory.ProjectBins && treeModel.Name == "ProjectBins")
							return treeModel.GroupKey;
						// Content matches only inside a category whose label equals "Content" and
						// only a tree that has a selected node.
						if(category == GroupCategory.Content && info.CategoryLabel == "Content" && treeModel.SelectedNode != null)
							return treeModel.GroupKey;
					}
				}
            }
			
			return BrowserSortKey.ByFilename;
        }

        /// <summary>
        /// For AllMedia, ProjectBins and Collections the library is first queried grouped by the
        /// new key, AllMedia over a fixed set of three type ids and the other two over every
        /// registered type. Then, unless the key is None, matching trees in the three searched
        /// categories take the new key, using the same names as GetGroupKey. Each searched category
        /// then raises its group key and category notifications, and the selected main category's
        /// filter is rebuilt so the view picks up the key.
        /// </summary>
        public void SetGroupKey(GroupCategory category, BrowserSortKey newGroupKey)
        {
            if (category == GroupCategory.AllMedia)
            {
                IEnumerable<uint> AssetTypeIds;
                AssetTypeIds = new uint[] { 1, 2, 3 };
                QueryAssetsGrouped(AssetTypeIds, newGroupKey);
            }
            else if (category == GroupCategory.ProjectBins || category == GroupCategory.Collections)
            {
                IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                if (assetTypeRegistry != null)
                    QueryAssetsGrouped(assetTypeRegistry.AllAssetTypeIds, newGroupKey);
            }

            if (newGroupKey != BrowserSortKey.None)
            {
                foreach (var info in _groupCategoriesInfo)
                {
                    foreach (GroupTreeModel groupTree in info.GroupTreeModels)
                    {
                        // Projects has no tree of its own name; a key K set through
                        // ProjectsGroupKey goes to both MovieProject and DVDProject trees,
                        // skipping any already at K.
                        if (category == GroupCategory.Projects && (groupTree.Name == "MovieProject" || groupTree.Name == "DVDProject"))
                        {
                            if (groupTree.GroupKey == newGroupKey)
                                continue;
                            groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.Photos && groupTree.Name == "Picture")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.Video && groupTree.Name == "Video")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.Audio && groupTree.Name == "Audio")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.MissingMedia && groupTree.Name == "MissingMedia")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.StudioMovieProjects && groupTree.Name == "MovieProject")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.StudioDiscProjects && groupTree.Name == "DVDProject")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.StudioProjectPackages && groupTree.Name == "DVDProjectBundle")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.ProjectBins && groupTree.Name == "ProjectBins")
                        {
                            if (groupTree.GroupKey != newGroupKey)
                                groupTree.GroupKey = newGroupKey;
                        }
                        else if (category == GroupCategory.Content && info.CategoryLabel == "Content" && groupTree.GroupKey != newGroupKey && groupTree == _selectedCreativeElementTree)
                        {
                            groupTree.GroupKey = newGroupKey;
                        }
                    }
                    // Raised as AllMediaGroupKey/AllMedia, ProjectsGroupKey/Projects and
                    // CreativeElementsGroupKey/CreativeElements after each category's trees,
                    // whether or not a tree changed.
                    NotifyPropertyChanged(info.GroupKeyPropName);
                    NotifyPropertyChanged(info.Category);
                }
                // Reapplying the filter pushes the new key into the library for the category on
                // display.
                if(SelectedMainCategory != GroupCategory.None) {
                    InitFilterFromCategory(SelectedMainCategory);
                }
            }
        }

        public bool IsAllMediaExpanded
        {
            get { return GetIsExpanded(GroupCategory.AllMedia); }
            set { SetIsExpanded(GroupCategory.AllMedia, value); }
        }
        public bool IsProjectsExpanded
        {
            get { return GetIsExpanded(GroupCategory.Projects); }
            set { SetIsExpanded(GroupCategory.Projects, value); }
        }
        public bool IsCollectionsExpanded
        {
            get { return GetIsExpanded(GroupCategory.Collections); }
            set { SetIsExpanded(GroupCategory.Collections, value); }
        }
        public bool IsCreativeElementsExpanded
        {
            get { return GetIsExpanded(GroupCategory.CreativeElements); }
            set { SetIsExpanded(GroupCategory.CreativeElements, value); }
        }
        public bool IsProjectBinsExpanded
        {
            get { return GetIsExpanded(GroupCategory.ProjectBins); }
            set { SetIsExpanded(GroupCategory.ProjectBins, value); }
        }

        /// <summary>
        /// Throws KeyNotFoundException for categories outside _groupCategories; the five
        /// Is...Expanded properties pass only registered ones.
        /// </summary>
        public bool GetIsExpanded(GroupCategory category)
        {
            return _groupCategories[category].IsExpanded;
        }

        /// <summary>
        /// Only a real change is saved and notified, and while settings are being read
        /// WriteToSettings returns without writing.
        /// </summary>
        public void SetIsExpanded(GroupCategory category, bool newValue)
        {
            if (GetIsExpanded(category) != newValue)
            {
                _groupCategories[category].IsExpanded = newValue;
                WriteToSettings();
                NotifyIsExpandedChanged(category);
            }
        }

        /// <summary>
        /// Markers in the expanded-categories setting: the default marker is what a missing setting
        /// reads as and expands every category, and the empty marker is written when none is
        /// expanded and collapses them all. The category marker stands for no selected main
        /// category and is compared in lower case.
        /// </summary>
        static string SETTINGS_EMPTYNODELIST = "<empty>";
        static string SETTINGS_DEFAULTNODELIST = "<default>";
        static string SETTINGS_EMPTYCATEGORYLIST = "none";

        private bool _isAllMediaVisibility;

        /// <summary>
        /// Each change is saved at once under Desktop/IsWatchedMedia and announced;
        /// OnMessageReceiveActivity and FirstTimeWatchedMedia both set it.
        /// </summary>
        public bool IsAllMediaVisibility
        {
            get
            {
                return _isAllMediaVisibility;
            }
            set
            {
                if (_isAllMediaVisibility != value)
                {
                    _isAllMediaVisibility = value;
                    if (_settings != null)
                    {
                        _settings.WriteSettingBool("Desktop", "IsWatchedMedia", _isAllMediaVisibility);
                    }
                    NotifyPropertyChanged("IsAllMediaVisibility");
                }
            }
        }
        private string GetCategoryLabel(GroupCategory category)
        {
            return _groupCategories[category].CategoryLabel;
        }

        private void SetCategoryLabel(GroupCategory category, string label)
        {
            _groupCategories[category].CategoryLabel = label;
            NotifyCategoryLabelChanged(category);
        }

        /// <summary>
        /// The property name comes from the enum name: AllMedia gives "AllMediaLabel".
        /// </summary>
        private void NotifyCategoryLabelChanged(GroupCategory category)
        {
            NotifyPropertyChanged(System.Enum.GetName(typeof(GroupCategory), category) + "Label");
        }

        /// <summary>
        /// Projects gives "IsProjectsExpanded", matching the expanded properties above.
        /// </summary>
        private void NotifyIsExpandedChanged(GroupCategory category)
        {
            NotifyPropertyChanged("Is" + System.Enum.GetName(typeof(GroupCategory), category) + "Expanded");
        }

        /// <summary>
        /// ShutdownGroupTrees removes the same three handlers, but only from trees still in
        /// _treeModels.
        /// </summary>
        public void AddGroupTreeModel(GroupTreeModel treeModel)
        {
            _treeModels.Add(treeModel);
            treeModel.ItemAdded += OnGroupTreeItemAdded;
            treeModel.GroupDeleted += OnGroupTreeGroupDeleted;
            treeModel.PropertyChanged += OnGroupTreePropertyChanged;
        }

        /// <summary>
        /// Exact, case-sensitive name match; returns the first tree or null.
        /// </summary>
        public GroupTreeModel FindTree(string treeName)
        {
            return _treeModels.Find(tree => tree.Name == treeName);
        }

        /// <summary>
        /// Returns at once for None or with no library model. Collections and ProjectBins select
        /// all their groups in the rich library model and set a label of the category name with the
        /// translated "all" text. Every other category merges the filters of its trees into one
        /// library filter and then sets the group key for that category.
        /// </summary>
        public void InitFilterFromCategory(GroupCategory category)
        {
            if (_libraryModel == null || category == GroupCategory.None)
                return;
            if (category == GroupCategory.Collections)
            {
                _richLibModel.SelectAllCollections();
                UpdateCurrentCollectionName(StringTranslator.GetString("groupNameCollectionsString"), StringTranslator.GetString("navHeaderCategoryAllString"), _groupCategories[category].Category);
            }
            else if (category == GroupCategory.ProjectBins)
            {
                _richLibModel.SelectAllProjectBins();
                UpdateCurrentCollectionName(StringTranslator.GetString("groupNameProjectBinsString"), StringTranslator.GetString("navHeaderCategoryAllString"), _groupCategories[category].Category);
            }
            else
            {
                // View updates are turned off while the filter and group key change, and turned
                // back on with an immediate refresh only if they were on before.
                bool enableUpdateView = _libraryModel.IsUpdateViewEnabled;
                _libraryModel.IsUpdateViewEnabled = false;

                AssetTypeSet assetTypes = new AssetTypeSet();
                DbRecordStatusFlags requiredFlags = DbRecordStatusFlags.None;
                DbRecordStatusFlags excludedFlags = DbRecordStatusFlags.None;
                Dictionary<uint, DbRecordStatusFlags> assetTypeRequiredStatusFlagsPerAssetType = new Dictionary<uint, DbRecordStatusFlags>();
                Dictionary<uint, DbRecordStatusFlags> assetTypeExcludedStatusFlagsPerAssetType = new Dictionary<uint, DbRecordStatusFlags>();
                // MissingMedia trees are left out, and every other tree's selection is cleared.
                // Flags merge per asset type with OR: if one tree excludes three flags for a type
                // and another tree with that type excludes a fourth, the type ends up excluding
                // all four. The filter-wide required and excluded flags stay None.
                foreach (GroupTreeModel groupTree in _groupCategories[category].GroupTreeModels)
                {
                    if (groupTree.Name == "MissingMedia")
                    {
                        continue;
                    }
                    groupTree.ClearSelection();
                    assetTypes.UnionWith(groupTree.Filter.AssetTypes);
                    foreach (var assetType in groupTree.Filter.AssetTypes)
                    {
                        if (assetTypeRequiredStatusFlagsPerAssetType.ContainsKey(assetType))
                        {
                            assetTypeRequiredStatusFlagsPerAssetType[assetType] |= groupTree.Filter.RecordFlags;
                        }
                        else
                        {
                            assetTypeRequiredStatusFlagsPerAssetType.Add(assetType, groupTree.Filter.RecordFlags);
                        }
                        if (assetTypeExcludedStatusFlagsPerAssetType.ContainsKey(assetType))
                        {
                            assetTypeExcludedStatusFlagsPerAssetType[assetType] |= groupTree.Filter.ExcludedRecordFlags;
                        }
                        else
                        {
                            assetTypeExcludedStatusFlagsPerAssetType.Add(assetType, groupTree.Filter.ExcludedRecordFlags);
                        }
                    }
                }
                CustomFilterDescription filter = new CustomFilterDescription(assetTypes, requiredFlags);
                filter.ExcludedRecordFlags = excludedFlags;
                filter.AssetTypeExcludedStatusFlags = assetTypeExcludedStatusFlagsPerAssetType;
                filter.AssetTypeRequiredStatusFlags = assetTypeRequiredStatusFlagsPerAssetType;
                GroupDbHelper.InitFilterFromDescription(_libraryModel, filter);

                // Projects pushes GetGroupKey into the library's Projects key; AllMedia takes the
                // library's own AllMediaGroupKey as the cache, queries with it and copies it into
                // the library's GroupKey. Other categories set the library's GroupKey from
                // GetGroupKey when it differs.
                if (category == GroupCategory.Projects)
                {
                    _libraryModel.ProjectsGroupKey = GetGroupKey(category);
                }
                else if (category == GroupCategory.AllMedia)
                {
                    _allMediaGroupKey = _libraryModel.AllMediaGroupKey;
                    IEnumerable<uint> AssetTypeIds;
                    AssetTypeIds = new uint[] { 1, 2, 3 };

                    QueryAssetsGrouped(AssetTypeIds, _allMediaGroupKey);
                    if (_libraryModel.GroupKey != AllMediaGroupKey)
                        _libraryModel.GroupKey = AllMediaGroupKey;

                }
                else if (category == GroupCategory.ProjectBins)
                {
                    _projectBinGroupKey = _libraryModel.ProjectBinGroupKey;
                    IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                    if (assetTypeRegistry != null)
                    {
                        QueryAssetsGrouped(assetTypeRegistry.AllAssetTypeIds, _projectBinGroupKey);
                        if (_libraryModel.GroupKey != ProjectBinGroupKey)
                            _libraryModel.GroupKey = ProjectBinGroupKey;
                    }
                }
                else if (category == GroupCategory.Collections)
                {
                    _collectionsGroupKey = _libraryModel.CollectionsGroupKey;
                    IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                    if (assetTypeRegistry != null)
                    {
                        QueryAssetsGrouped(assetTypeRegistry.AllAssetTypeIds, _collectionsGroupKey);
                        if (_libraryModel.GroupKey != _collectionsGroupKey)
                            _libraryModel.GroupKey = _collectionsGroupKey;
                    }
                }
                else if (_libraryModel.GroupKey != GetGroupKey(category))
                    _libraryModel.GroupKey = GetGroupKey(category);


                if (enableUpdateView)
                {
                    _libraryModel.IsUpdateViewEnabled = true;
                    _libraryModel.UpdateDbViewImmediate();
                }

                // The preset label is the category label with no group name and no icon.
                UpdateCurrentSelectionLabel(_groupCategories[category].CategoryLabel, null, null, (_groupCategories[category]).Category);
            }
        }

        /// <summary>
        /// Restores a preset in order: tree state, expanded categories, selected category and
        /// current collection, then group key notifications. _isReadingSettings stays on until
        /// after the selection step, so the setters used do not write partial state back. Unpinned
        /// trees read library settings under the current view preset's name, not presetName.
        /// </summary>
        public void InitFromSettings(string presetName)
        {
            // This GBMess is disposed at the end of the method; the inner ones are scoped by using
            // blocks.
            GBMess gbm = new GBMess(DebugUser.Perf.Misc.OpenEditor, "NavigationModel.InitFromSettings()");
            _isReadingSettings = true;
            foreach (GroupTreeModel treeModel in _treeModels)
            {
                if (!treeModel.IsPinTree)
                {
                    treeModel.InitFromLibrarySettings(_libraryModel.CurrentViewFilterPreset.Name);
                }
                else
                {
                    // A pinned tree finds its twin as the tree whose name plus the pin suffix
                    // equals its own. For trees built by CreateCategoryTrees the twin comes
                    // earlier in _treeModels, so it has already been initialized when the copy is
                    // made.
                    foreach (GroupTreeModel tree in _treeModels)
                    {
                        string pinName = tree.Name + GroupTreeModel.PinTreeNameSuffix;
                        if (!tree.IsPinTree && treeModel.Name.Equals(pinName))
                        {
                            treeModel.InitFromUnPinTree(tree);
                        }
                    }
                }
                
            }
                       
            using (GBMess gbm3 = new GBMess(DebugUser.Perf.Misc.OpenEditor, "init expand states"))
            {
                NotifyPropertyChanged("IsAllMediaVisibility");
                string states = _settings.ReadSettingString(_libraryModel.SettingsCategory, presetName + "_ExpandedMainCategories", SETTINGS_DEFAULTNODELIST);
                if (states == SETTINGS_DEFAULTNODELIST)
                {
                    SetAllCategoryExpandStates(true);
                }
                else if (states == SETTINGS_EMPTYNODELIST)
                {
                    SetAllCategoryExpandStates(false);
                }
                else
                {

                    // With a stored value of "Projects;Collections", those two are expanded and
                    // CreativeElements, AllGroups and ProjectBins collapsed; names must match
                    // exactly. These direct assignments notify but do not save.
                    string[] mainCategoryList = states.Split(';');
                    foreach (GroupCategory category in System.Enum.GetValues(typeof(GroupCategory)))
                    {
                        if (category != GroupCategory.None && category <= GroupCategory.ProjectBins)
                        {
                            _groupCategories[category].IsExpanded = mainCategoryList.Contains(System.Enum.GetName(typeof(GroupCategory), category));
                            NotifyIsExpandedChanged(category);
                        }
                    }
                }
            }
            using (GBMess gbm4 = new GBMess(DebugUser.Perf.Misc.OpenEditor, "init selection"))
            {
                // A missing setting reads as "None", which in lower case equals the "none" marker
                // and clears the selection. Any other text is parsed as a GroupCategory name, and
                // Enum.Parse throws if it is not one.
                string mainCategory = _settings.ReadSettingString(_libraryModel.SettingsCategory, presetName + "_SelectedMainCategory", System.Enum.GetName(typeof(GroupCategory), GroupCategory.None));
                if (mainCategory.ToLower() == SETTINGS_EMPTYCATEGORYLIST)
                {
                    ClearMainCategory();
                }
                else
                {
                    GroupCategory category = (GroupCategory)System.Enum.Parse(typeof(GroupCategory), mainCategory);
                    // The setter ignores the same value, so the filter is reapplied directly.
                    if (SelectedMainCategory == category)
                    {
                        // make sure the library is refreshed to match the selected tab
                        InitFilterFromCategory(SelectedMainCategory);
                    }
                    else
                    {
                        SelectedMainCategory = category;
                    }
                }

                SelectCurrentCollectionName();
            }
            _isReadingSettings = false;
            // These notifications run after the flag is cleared, so settings writes they trigger
            // are not suppressed; empty property names raise nothing.
            using (GBMess gbm4 = new GBMess(DebugUser.Perf.Misc.OpenEditor, "notify group by settings"))
            {
                foreach (var info in _groupCategories.Values)
                {
                    NotifyPropertyChanged(info.GroupKeyPropName);
                }
            }
			gbm.Dispose();
        }

        /// <summary>
        /// Trees are shut down before the library handlers are released.
        /// </summary>
        public void Shutdown()
        {
            ShutdownGroupTrees();
            ReleaseHandlers();
        }

        /// <summary>
        /// The filter carries asset types only; the grouping comes from the key passed to
        /// GroupDbHelper.
        /// </summary>
        private void QueryAssetsGrouped(IEnumerable<uint> AssetTypeIds, BrowserSortKey groupKey)
        {
            AssetTypeSet assetTypeSet = new AssetTypeSet(AssetTypeIds);
            CustomFilterDescription filter = new CustomFilterDescription(assetTypeSet);
            GroupDbHelper.QueryAssetsGrouped(filter, groupKey);
        }

        /// <summary>
        /// Unsubscribes and shuts down each tree but leaves it in _treeModels; CreateCategoryTrees
        /// replaces the list right after calling this.
        /// </summary>
        private void ShutdownGroupTrees()
        {
            foreach (var tree in _treeModels)
            {
                tree.ItemAdded -= OnGroupTreeItemAdded;
                tree.GroupDeleted -= OnGroupTreeGroupDeleted;
                tree.PropertyChanged -= OnGroupTreePropertyChanged;
                tree.Shutdown();
            }
        }

        /// <summary>
        /// Sets each category from Projects to ProjectBins through SetIsExpanded, so each change is
        /// saved and notified unless settings are being read.
        /// </summary>
        private void SetAllCategoryExpandStates(bool state)
        {
            foreach (GroupCategory category in System.Enum.GetValues(typeof(GroupCategory)))
            {
                if (category != GroupCategory.None && category <= GroupCategory.ProjectBins)
                {
                    if (category == GroupCategory.AllMedia)
                        SetIsExpanded(category, false);
                    else
                        SetIsExpanded(category, state);
                }
            }
        }

        /// <summary>
        /// Stores the record id and name, the tree's name and group path, and the local time;
        /// NavigateToLastAddedItem uses the tree name, path and id to find the item again.
        /// </summary>
        private void OnGroupTreeItemAdded(object sender, GroupTreeItemAddedEventArgs e)
        {
            LastAddedRecordInfo = new LastAddedRecordInfo
            {
                RecordId = e.Record.Id,
                Name = e.Record.DisplayName,
                GroupPath = e.GroupPath,
                DateAdded = System.DateTime.Now,
                TreeModelName = e.TreeModel.Name
            };
        }

        /// <summary>
        /// When the deleted group was the selected one, selection moves to AllMedia, which
        /// reapplies the filter.
        /// </summary>
        private void OnGroupTreeGroupDeleted(object sender, GroupTreeGroupDeletedEventArgs e)
        {
            if (e.IsGroupSelected)
            {
                SelectedMainCategory = GroupCategory.AllMedia;
            }
        }

        /// <summary>
        /// Leaves pinTree untouched when no tree matches; with several matches the last one in
        /// _treeModels wins.
        /// </summary>
        private void FindPinTree(GroupTreeModel unPinTree,ref GroupTreeModel pinTree)
        {
            if (_treeModels == null)
                return;
            String name = unPinTree.Name + GroupTreeModel.PinTreeNameSuffix;
            foreach (var tree in _treeModels)
            {
                if (tree.Name.Equals(name))
                {
                    pinTree = tree;
                }
            }
        }

        /// <summary>
        /// Strips the last occurrence of the pin suffix, so "Video" plus the suffix gives "Video".
        /// Returns null if the name has no suffix or no tree has the stripped name.
        /// </summary>
        private GroupTreeModel FindUnPinTree(GroupTreeModel pinTree)
        {
            if (_treeModels == null)
                return null;
            int index = pinTree.Name.LastIndexOf(GroupTreeModel.PinTreeNameSuffix);
            if (index == -1)
            {
                return null;
            }
            string name = pinTree.Name.Substring(0, index);
            foreach (var tree in _treeModels)
            {
                if (tree.Name.Equals(name))
                {
                    return tree;
                }
            }
            return null;
        }

        /// <summary>
        /// IsHidden: a hidden tree whose root node is selected sends selection to AllMedia.
        /// RefreshTree keeps twins in step both ways: a pinned tree makes its unpinned twin pin the
        /// node at UnPinNodeFullPath, and an unpinned tree makes its pinned twin copy it again.
        /// </summary>
        private void OnGroupTreePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var groupTree = sender as GroupTreeModel;
            if (e.PropertyName == "IsHidden")
            {
                if (groupTree.IsHidden)
                {
                    if (groupTree.RootNode.IsSelected)
                    {
                        SelectedMainCategory = GroupCategory.AllMedia;
                    }
                }
            }
            else if (e.PropertyName == "RefreshTree")
            {
                if (groupTree.IsPinTree)
                {
                    GroupTreeModel tree = FindUnPinTree(groupTree);
                    if(tree != null)
                        tree.PinNode(groupTree.UnPinNodeFullPath);
                }
                else
                {
                    GroupTreeModel pinTree = null;
                    FindPinTree(groupTree, ref pinTree);
                    if (pinTree != null)
                    {
                        pinTree.InitFromUnPinTree(groupTree);
                    }
                }
            }
        }

        /// <summary>
        /// Saves three values under the current view preset name: expanded categories from Projects
        /// to ProjectBins joined by semicolons, or the empty marker; the selected category name or
        /// "none"; and a _NavSettings flag of true. With only Projects and ProjectBins expanded the
        /// first value is "Projects;ProjectBins".
        /// </summary>
        public void WriteToSettings()
        {
            if (_isReadingSettings)
                return;

            System.Collections.Generic.List<string> expandStates = new System.Collections.Generic.List<string>();
            foreach (GroupCategory category in System.Enum.GetValues(typeof(GroupCategory)))
            {
                if(category != GroupCategory.None && category <= GroupCategory.ProjectBins && GetIsExpanded(category))
                    expandStates.Add(System.Enum.GetName(typeof(GroupCategory), category));
            }
            string expandStatesStr;
            if (expandStates.Count > 0)
                expandStatesStr = string.Join(";", expandStates.ToArray());
            else
                expandStatesStr = SETTINGS_EMPTYNODELIST;
            _settings.WriteSettingString(_libraryModel.SettingsCategory, _libraryModel.CurrentViewFilterPreset.Name + "_ExpandedMainCategories", expandStatesStr);

            GroupCategory selectedMainCategory = SelectedMainCategory;
            _settings.WriteSettingString(_libraryModel.SettingsCategory, _libraryModel.CurrentViewFilterPreset.Name + "_SelectedMainCategory", selectedMainCategory != GroupCategory.None ? System.Enum.GetName(typeof(GroupCategory), selectedMainCategory) : SETTINGS_EMPTYCATEGORYLIST);
            _settings.WriteSettingBool(_libraryModel.SettingsCategory, _libraryModel.CurrentViewFilterPreset.Name + "_NavSettings", true);
        }

        /// <summary>
        /// Uses the first "collections:" pattern that contains a double quote and returns the text
        /// after its first quote up to the next: collections:"Summer" splits into three parts and
        /// gives Summer. Returns null when no pattern has a quote.
        /// </summary>
        public string GetCurrentCollectionName()
        {
            foreach (var namedPattern in _libraryModel.CurrentViewFilter.GetNamedPatterns("collections:"))
            {
                var loc = namedPattern.Split('\"');
                if (loc.Length > 1)
                    return loc[1];
            }
            return null;
        }

        /// <summary>
        /// Same parsing for "projectbins:" patterns.
        /// </summary>
        public string GetCurrentProjectBinName()
        {
            foreach (var namedPattern in _libraryModel.CurrentViewFilter.GetNamedPatterns("projectbins:"))
            {
                var loc = namedPattern.Split('\"');
                if (loc.Length > 1)
                    return loc[1];
            }
            return null;
        }

        /// <summary>
        /// A collection name takes precedence; a project bin name is used only when no collection
        /// is named, and with neither nothing changes.
        /// </summary>
        public void SelectCurrentCollectionName()
        {
            string collectionName = GetCurrentCollectionName();
            if (!string.IsNullOrEmpty(collectionName))
            {
                UpdateCurrentCollectionName(StringTranslator.GetString("groupNameCollectionsString"), collectionName, "Collections");
                return;
            }

            string projectBinName = GetCurrentProjectBinName();
            if (!string.IsNullOrEmpty(projectBinName))
            {
                UpdateCurrentCollectionName(StringTranslator.GetString("groupNameProjectBinsString"), projectBinName, "ProjectBins");
            }
        }

        /// <summary>
        /// Matches by the category label alone, the same label InitFilterFromCategory sets for
        /// tree-based categories.
        /// </summary>
        public string FindPresetByCategory(GroupCategory category)
        {
            string label = CreatePresetLabel(_groupCategories[category].CategoryLabel, null);

            return _libraryModel.FindPresetByLabel(label);
        }

        /// <summary>
        /// The collections icon is used whether the call is for a collection or a project bin.
        /// </summary>
        public void UpdateCurrentCollectionName(string categoryName, string groupName, string category)
        {
            UpdateCurrentSelectionLabel(categoryName, groupName, "Skin02_CollectionsMultiple_Geometry", category);
        }

        public void UpdateCurrentSelectionLabel(string categoryName, string groupName, string categoryIcon = null, string category = "None")
        {
            _libraryModel.SetCurrentViewFilterPreset(CreatePresetLabel(categoryName, groupName), categoryIcon, category);
        }

        /// <summary>
        /// A null or empty group name gives the category name alone; otherwise "category: group",
        /// except that the translated project bins name is replaced by the bin text, so a bin named
        /// Trip gives "&lt;bin text&gt;: Trip".
        /// </summary>
        public string CreatePresetLabel(string categoryName, string groupName)
        {
            string presetLabel;
            if (String.IsNullOrEmpty(groupName))
            {
                presetLabel = categoryName;
            }
            else
            {
                if(StringTranslator.GetString("groupNameProjectBinsString") == categoryName)
                    presetLabel = StringTranslator.GetString("groupNameBinString") + ": " + groupName;
                else
                    presetLabel = categoryName + ": " + groupName;
            }
            return presetLabel;
        }

        /// <summary>
        /// Only NamedPatterns changes act. A named collection wins over a project bin; either one
        /// updates the preset label and clears the selection in every tree.
        /// </summary>
        private void OnLibraryFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "NamedPatterns")
            {
                string collectionName = GetCurrentCollectionName();
                if (!string.IsNullOrEmpty(collectionName))
                {
                    UpdateCurrentCollectionName(StringTranslator.GetString("groupNameCollectionsString"), collectionName, "Collections");
                    ClearGroupTreeSelection();
                    return;
                }
                string projectBinName = GetCurrentProjectBinName();
                if (!string.IsNullOrEmpty(projectBinName))
                {
                    UpdateCurrentCollectionName(StringTranslator.GetString("groupNameProjectBinsString"), projectBinName, "ProjectBins");
                    ClearGroupTreeSelection();
                    return;
                }
            }
        }

        /// <summary>
        /// Ignored until CreateCategoryTrees has produced trees; a new view preset reloads the
        /// whole navigation state for it.
        /// </summary>
        private void OnLibraryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_treeModels == null || _treeModels.Count == 0)
                return;

            if (e.PropertyName == "CurrentViewFilterPreset")
            {
                InitFromSettings(_libraryModel.CurrentViewFilterPreset.Name);
            }
        }

        /// <summary>
        /// The setter has already stored the new category, so the settings written here record it
        /// before the filter is rebuilt.
        /// </summary>
        private void SwitchCategory(GroupCategory category)
        {
            WriteToSettings();
            InitFilterFromCategory(category);
        }

        private void ClearGroupTreeSelection()
        {
            foreach (GroupTreeModel tree in _treeModels)
                tree.ClearSelection();
        }

        /// <summary>
        /// Works only while a tree with the recorded name exists. All tree selections are cleared,
        /// the recorded group path is selected, and the first category holding the tree is
        /// expanded. The record is selected through the current thread's dispatcher at
        /// ApplicationIdle priority, after pending higher priority work has run.
        /// </summary>
        public void NavigateToLastAddedItem()
        {
            // Find the tree that contains this item
            GroupTreeModel tree = _treeModels.Find(t => t.Name == LastAddedRecordInfo.TreeModelName);

            if (tree == null)
                return;

            // Clear all current group selections
            foreach (GroupTreeModel t in _treeModels)
            {
                t.ClearSelection(); 
            }

            tree.SelectGroup(LastAddedRecordInfo.GroupPath);

            foreach (var category in _groupCategories)
            {
                if (category.Value.GroupTreeModels.Contains(tree))
                {
                    SetIsExpanded(category.Key, true);
                    break;
                }
            }

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action<uint>(_libraryModel.SingleSelect), LastAddedRecordInfo.RecordId
            );
        }

        public void DisableCreateProject()
        {
            CreateProjectEnabled = false;
        }

        /// <summary>
        /// The first tree with a selected node reapplies it and ends the loop; later trees are not
        /// touched.
        /// </summary>
        private void UpdateGroupTreeListLibraryFilter(List<GroupTreeModel> trees)
        {
            if (trees == null || trees.Count == 0)
                return;
            foreach (var tree in trees)
            {
                if (tree.SelectedNode != null)
                {
                    tree.UpdateFromSelection();
                    return;
                }
            }
            // if no tree had data from the settings, the library will be left empty:
            // in this case select the first one (the root)
            trees[0].RootNode.IsSelected = true;
        }

        private void UpdateAllMediaTreesLibraryFilter()
        {
            var mediaTrees = GetGroupTreeModels(GroupCategory.AllMedia);
            UpdateGroupTreeListLibraryFilter(mediaTrees);
        }

        private void UpdateProjectsTreesLibraryFilter()
        {
            var projectsTrees = GetGroupTreeModels(GroupCategory.Projects);
            UpdateGroupTreeListLibraryFilter(projectsTrees);
        }

        /// <summary>
        /// Every tree whose lowercased name contains the text is processed, and the last one
        /// becomes _selectedCreativeElementTree for SetGroupKey's Content case: "transition"
        /// matches a tree named CETransition. If no tree matches, the previous choice stays.
        /// </summary>
        private void UpdateCreativeElemTreesLibraryFilter(string name)
        {
            var creElemTrees = GetGroupTreeModels(GroupCategory.CreativeElements);
            foreach (var tree in creElemTrees)
            { 
                if (tree.Name.ToLower().Contains(name))
                {
                    if (tree.SelectedNode == null)
                    {
                        tree.RootNode.IsSelected = true;
                    }
                    else
                    {
                        tree.UpdateFromSelection();
                    }
                    _selectedCreativeElementTree = tree;
                }
            }
        }

        /// <summary>
        /// Tab names are compared case-sensitively, and an unknown name does nothing. Creative
        /// element tabs map to name substrings, such as "TSM" to "triplescoopmusic", which matches
        /// the lowercased name of trees built with the TripleScoop flag.
        /// </summary>
        public void UpdateLibraryfilterFromTabSelection(String tabItemName)
        {
            if (tabItemName.Equals("ProjectBins"))
            {
                _richLibModel.UpdateProjectBinsFilterFromSelection();
            }
            else if (tabItemName.Equals("Media"))
            {
                UpdateAllMediaTreesLibraryFilter();

            }
            else if (tabItemName.Equals("Projects"))
            {
                UpdateProjectsTreesLibraryFilter();
            }
            else if (tabItemName.Equals("Collections"))
            {
                _richLibModel.UpdateCollectionsFilterFromSelection();
            }
            else if (tabItemName.Equals("Effects"))
            {
                UpdateCreativeElemTreesLibraryFilter("effect");
            }
            else if (tabItemName.Equals("Transitions"))
            {
                UpdateCreativeElemTreesLibraryFilter("transition");
            }
            else if (tabItemName.Equals("SoundEffects"))
            {
                UpdateCreativeElemTreesLibraryFilter("audio");
            }
            else if (tabItemName.Equals("Title"))
            {
                 UpdateCreativeElemTreesLibraryFilter("title");
            }
            else if (tabItemName.Equals("Montage"))
            {
                UpdateCreativeElemTreesLibraryFilter("montage");
            }
            else if (tabItemName.Equals("SoundStage"))
            {
                UpdateCreativeElemTreesLibraryFilter("soundstage");
            }
            else if (tabItemName.Equals("TSM"))
            {
                UpdateCreativeElemTreesLibraryFilter("triplescoopmusic");
            }
            else if (tabItemName.Equals("Muserk"))
            {
                UpdateCreativeElemTreesLibraryFilter("muserkmusic");
            }
            else if (tabItemName.Equals("DiscMenu"))
            {
                UpdateCreativeElemTreesLibraryFilter("menu");
            }
            else if (tabItemName.Equals("Overlay"))
            {
                UpdateCreativeElemTreesLibraryFilter("overlay");
            }
        }

        /// <summary>
        /// Same effect as selecting the Projects tab.
        /// </summary>
        public void SelectProjects()
        {
            UpdateProjectsTreesLibraryFilter();
        }
    }
}
