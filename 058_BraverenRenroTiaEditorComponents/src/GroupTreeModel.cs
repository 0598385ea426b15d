/*
 * Keeps a navigation tree of groups built from asset database records, and turns the selected
 * group into a filter on the library model's current view. A full build queries the records that
 * match the filter and sorts them into Group buckets keyed by path. It orders the buckets and adds
 * them to a TreeBuilder, while a map guarded by a reader-writer lock remembers which record ids
 * sit in which group. Later database change events update that map and the tree one record at a
 * time; the work is sent to the UI dispatcher and batched by one-second timers. RootNode can serve
 * a trimmed copy of the builder's root, kept in step with the builder root through PropertyChanged
 * handlers. Expanded, pinned and selected paths and the group key are saved per preset in the
 * shared settings store and applied again after each build, which does nothing until Initialize
 * has created the query, timers and builder.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading;
using System.Windows;
using System.Linq;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using AfDebug = Braveren.AppFramework.DebugUser;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Microsoft.Win32;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using DbRecordStatus = Braveren.TaltaNia.AssetDb.DbRecordStatusFlags;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Backing model for group tree views.
    /// </summary>
    public class GroupTreeModel : CommandEnabledModel
    {
        // Internal data members
        bool _needRebuildTrimmedNodes = true;
        /// <summary>
        /// Full paths of expanded nodes, kept apart for each internal group key, so switching
        /// grouping away and back brings back each grouping's own expansion;
        /// WriteTreeStateToLibrarySettings saves every key's list.
        /// </summary>
        Dictionary<BrowserSortKey, IList<string>> _expandedNodes = new Dictionary<BrowserSortKey, IList<string>>();
        /// <summary>
        /// Full paths of pinned nodes for each internal group key, filled and saved the same way as
        /// _expandedNodes; pin trees skip these lists and pin every node instead.
        /// </summary>
        Dictionary<BrowserSortKey, IList<string>> _pinnedNodes = new Dictionary<BrowserSortKey, IList<string>>();
        /// <summary>
        /// Maps each group path to the ids of its records. FindRecordGroup scans it to find a
        /// record's current group. It is read and written only under _dictRwLock, because
        /// OnAssetDbChanged may run on a thread other than the UI dispatcher's.
        /// </summary>
        Dictionary<string, HashSet<uint>> _groupToRecordSetDict = new Dictionary<string, HashSet<uint>>();
        /// <summary>
        /// Every acquire in this class passes a timeout of -1, so callers wait as long as it takes
        /// for the lock.
        /// </summary>
        ReaderWriterLock _dictRwLock = new ReaderWriterLock();
        /// <summary>
        /// Full path of the node that last raised RefreshTree in a pin tree; read through
        /// UnPinNodeFullPath.
        /// </summary>
        string unPinNodeFullPath = string.Empty;

        /// <summary>
        /// Bucket used only while a tree is being built: one per group path, holding the value
        /// ranges that place its nodes at each tree level and the ids of the records that fall into
        /// it.
        /// </summary>
        class Group
        {
            public string GroupName;
            public IList<GroupValueRange> ValueRanges;
            /// <summary>
            /// Stays empty for extra groups made by CreateExternGroups, which AddRecordGroups then
            /// keys by hash code instead of by a first record id.
            /// </summary>
            public List<uint> RecordIds = new List<uint>();
        }
        /// <summary>
        /// A name ending in PinTreeNameSuffix makes this a pin tree: it ignores database changes
        /// and marks every node pinned instead of restoring pins from settings. A model starts file
        /// based, with the Directory key and HideIfEmpty off.
        /// </summary>
        public GroupTreeModel(IMediaLibraryModel libModel, string name)
        {
            // The cast throws InvalidCastException if some other IMediaLibraryModel implementation
            // is passed in.
            LibraryModel = (MediaLibraryModel)libModel;
            if (name.EndsWith(PinTreeNameSuffix))
            {
                isPinTree = true;
            }
            Name = name;
            IsFileBased = true;
            HideIfEmpty = false;
            IsFileGroup = false;
            _groupKey = BrowserSortKey.Directory;
        }
        // Interface to calling code (view)
        public CustomFilterDescription Filter
        {
            get { return _filter; }
            set 
            {
                // Moves the CanDisplayChangedHandler subscription from the old filter's CFDSB to
                // the new one, so visibility follows only the current filter; assigning the same
                // instance again changes nothing.
                if (_filter != value)
                {
                    if (_filter != null && _filter.CFDSB != null)
                    {
                        _filter.CFDSB.CanDisplayChangedHandler -= OnCanDisplayChanged;
                    }
                    _filter = value;
                    if (_filter != null && _filter.CFDSB != null)
                    {
                        _filter.CFDSB.CanDisplayChangedHandler += OnCanDisplayChanged;
                    }
                }
            }
        }

        public BrowserSortKey GroupKey
        {
            get
            {
                // Effects and PurchaseOptions are the internal forms of Directory for trees that
                // are not file based, so callers see Directory for them; InternalGroupKey maps
                // Directory back the other way.
                if (_groupKey == BrowserSortKey.Effects || _groupKey == BrowserSortKey.PurchaseOptions)
                {
                    return BrowserSortKey.Directory;
                }
                return _groupKey;
            }
            set
            {
                if (_groupKey != value)
                {
                    // Trigger the following order from tree node click by user to ensure the nav selection is correct after switch.
                    // 1. Clear current selection.
                    // 2. Reload new metadata
                    // 3. Select nav node
                    var selectedNode = SelectedNode;
                    if (selectedNode != null)
                    {
                        selectedNode.IsSelected = false;
                        RootNode.IsSelected = true;
                    }
                    else
                    {
                        RootNode.IsSelected = true;
                    }
                    // The key is stored and saved before BuildGroupTree, because the build and
                    // RestoreTreeState read InternalGroupKey to choose the grouping and the saved
                    // expansion and pin lists.
                    _groupKey = value;
                    WriteTreeStateToLibrarySettings();
                    BuildGroupTree();
                }
            }
        }
        /// <summary>
        /// Together with IsFileGroup this decides which internal key Directory maps to; file based
        /// trees group by Directory itself.
        /// </summary>
        public bool IsFileBased { get; set; }
        public bool IsFileGroup { get; set; }
        public bool IsContent
        {
            get { return _isContent; }
            set { _isContent = value; }
        }
        /// <summary>
        /// Maps the public Directory key to the key grouping actually uses. For example,
        /// IsFileBased false with IsFileGroup false gives Effects, and with IsFileGroup true gives
        /// PurchaseOptions; any other key passes through unchanged.
        /// </summary>
        BrowserSortKey InternalGroupKey
        {
            get 
            {
                if (GroupKey == BrowserSortKey.Directory && !IsFileBased)
                {
                    if (! IsFileGroup)
                    {
                        return BrowserSortKey.Effects;
                    }
                    else
                    {
                        return BrowserSortKey.PurchaseOptions;
                    }
                }
                return GroupKey;
            }
            // Writes _groupKey directly, with the same Directory mapping so the getter gives the
            // value back; unlike the public GroupKey setter it neither saves settings nor rebuilds
            // the tree.
            set
            {
                if (! IsFileBased && value == BrowserSortKey.Directory)
                {
                    if (IsFileGroup)
                    {
                        _groupKey = BrowserSortKey.PurchaseOptions;
                    }
                    else
                    {
                        _groupKey = BrowserSortKey.Effects;
                    }
                }
                else
                {
                    _groupKey = value;
                }
            }
        }
        /// <summary>
        /// Collects the full path of every selected node, depth first from RootNode with parents
        /// before children; the list is empty when nothing is selected.
        /// </summary>
        public IList<string> SelectedGroups
        {
            get
            {
                List<string> paths = new List<string>();
                TraverseTreeYieldSelected(RootNode, paths);
                return paths;
            }
        }

        /// <summary>
        /// Returns the first selected node in depth-first pre-order, so the root wins over any
        /// child, or null when none is selected.
        /// </summary>
        public GroupTreeNode SelectedNode
        {
            get
            {
                GroupTreeNode root = RootNode;
                return FindSelectedNode(root);
            }
        }

        /// <summary>
        /// Recursive search that stops at the first selected node on the way down; the siblings
        /// after it are not visited.
        /// </summary>
        GroupTreeNode FindSelectedNode(GroupTreeNode root)
        {
            if (root.IsSelected)
            {
                return root;
            }
            foreach (GroupTreeNode node in root.Children)
            {
                GroupTreeNode selectedNode = FindSelectedNode(node);
                if (selectedNode != null)
                {
                    return selectedNode;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a fresh database query for the selected node on every read, so it reflects the
        /// database now rather than the cached group map. The list keeps the query's order and
        /// holds one object for each returned id.
        /// </summary>
        public IList<IDbObject> SelectedDbObjectsTree
        {
            get
            {
                string query = GroupDbHelper.BuildGroupTreeQuery(SelectedNode, Filter, InternalGroupKey);
                IList<uint> recordIds = _assetDbQuery.Query(query);
                List<IDbObject> dbObjList = new List<IDbObject>(recordIds.Count);
                foreach (uint id in recordIds)
                {
                    dbObjList.Add(_assetDbQuery.GetDbObject(id));
                }
                return dbObjList;
            }
        }

		/// <summary>
		/// When set, record additions, removals and clears raised off its thread are posted to it;
		/// when it is null they run at once on the calling thread.
		/// </summary>
		public Dispatcher UiDispatcher
		{
			get { return _dispatcher; }
			set { _dispatcher = value; }
		}

        /// <summary>
        /// When true, RootNode serves a trimmed copy of the builder tree, except under Time and
        /// Date grouping.
        /// </summary>
        public bool IsTreeTrimmed { get; set; }

        public string Name { get; private set; }
        //
        // Internals
        //
        internal MediaLibraryModel LibraryModel { get; private set; }
        public GroupTreeNode RootNode
        {
            get
            {
                // Returns the builder's root, or for a trimmed tree a clone whose children come
                // from BuildTrimmedTreeNodes. The clone is rebuilt only after a structural change
                // has set _needRebuildTrimmedNodes, so repeated reads cost nothing. A rebuild
                // hooks up the handler that keeps the clone and builder root in step, then applies
                // expansion and pin state again, because a fresh clone starts without them.
                var _treeBuilder_RootNode = _treeBuilder.RootNode;
                if (_treeBuilder_RootNode == null)
                    return null;

                if (IsTreeTrimmed && InternalGroupKey != BrowserSortKey.Time && InternalGroupKey != BrowserSortKey.Date)
                {
                    if (_needRebuildTrimmedNodes)
                    {
                        ObservableCollection<TreeNode> trimmedChildren = BuildTrimmedTreeNodes();
                        if (_trimmedRoot != null)
                        {
                            // The old clone is unhooked before it is replaced, so it stops passing
                            // its changes to the builder root.
                            _trimmedRoot.PropertyChanged -= OnTrimmedRootPropertyChanged;
                        }
                        // Only the root is cloned. The trimmed children are the builder's own node
                        // objects, so selecting or expanding them acts on the builder tree
                        // directly; only the root's flags need copying between the two.
                        _trimmedRoot = (GroupTreeNode)_treeBuilder_RootNode.Clone();
                        _trimmedRoot.Children = trimmedChildren;
                        // Cleared before the state setters run, because they read RootNode again;
                        // while the flag is still true, that read would start another rebuild, and
                        // so on without end.
                        _needRebuildTrimmedNodes = false;
                        _trimmedRoot.PropertyChanged += OnTrimmedRootPropertyChanged;
                        SetExpandStatesFromList();
                        if (isPinTree)
                        {
                            SetAllNodePinned();
                        }
                        else
                        {
                            SetPinnedNodeStatesFromList();
                        }

                    }
                    return _trimmedRoot;
                }
                return _treeBuilder_RootNode;
            }
        }
        /// <summary>
        /// Reads RootNode with the rebuild flag held false, so saving expansion or pin state walks
        /// the existing trimmed clone rather than a freshly built one whose flags are not yet set;
        /// the flag's value is put back afterwards.
        /// </summary>
        GroupTreeNode RootNodeNoUpdate
        {
            get
            {
                bool save = _needRebuildTrimmedNodes;
                _needRebuildTrimmedNodes = false;
                GroupTreeNode root = RootNode;
                _needRebuildTrimmedNodes = save;
                return root;
            }
        }
        /// <summary>
        /// Copies selection, expansion and pin changes on the trimmed root to the builder's root;
        /// OnTreeBuilderRootPropertyChanged copies the other way. Changes from nodes below the root
        /// need no copy, since both trees share those nodes.
        /// </summary>
        void OnTrimmedRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_trimmedRoot != null)
            {
                if (e.PropertyName == "IsSelected")
                {
                    _treeBuilder.RootNode.IsSelected = _trimmedRoot.IsSelected;
                }
                else if (e.PropertyName == "IsNodeExpanded")
                {
                    _treeBuilder.RootNode.IsNodeExpanded = _trimmedRoot.IsNodeExpanded;
                }
                else if (e.PropertyName == "IsPinned")
                {
                    _treeBuilder.RootNode.IsPinned = _trimmedRoot.IsPinned;
                }
                else if (e.PropertyName == "RefreshTree")
                {
                    // RefreshTree saves the current pin state, records the sender's path for pin
                    // trees, and raises RefreshTree again to this model's own listeners.
                    UpdatePinnedNodeList();
                    if(isPinTree)
                    {
                        GroupTreeNode newNode = sender as GroupTreeNode;
                        unPinNodeFullPath = newNode.FullPath;
                    }
                    OnPropertyChanged("RefreshTree");
                }
            }
        }
        void OnTreeBuilderRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Until a trimmed clone exists there is nothing to keep in step, so builder root
            // changes are ignored.
            if (_trimmedRoot == null)
                return;

            if (e.PropertyName == "IsSelected")
            {
                _trimmedRoot.IsSelected = _treeBuilder.RootNode.IsSelected;
            }
            else if (e.PropertyName == "IsNodeExpanded")
            {
                _trimmedRoot.IsNodeExpanded = _treeBuilder.RootNode.IsNodeExpanded;
            }
            else if (e.PropertyName == "IsPinned")
            {
                _trimmedRoot.IsPinned = _treeBuilder.RootNode.IsPinned;
            }
        }
        /// <summary>
        /// Exposes RootNode as a one-element collection for binding. The same collection object is
        /// kept, and only its element is replaced when the root has been rebuilt.
        /// </summary>
        public Collection<GroupTreeNode> RootNodes
        {
            get
            {
                var root = RootNode;

                if (_rootNodeCollection == null || _rootNodeCollection.Count == 0)
                {
                    // Created on first read, or again whenever the collection has been emptied.
                    _rootNodeCollection = new Collection<GroupTreeNode>();
                    _rootNodeCollection.Add(root);
                }
                else
                {
                    // the root is rebuilt
                    if (_rootNodeCollection[0] != root)
                    {
                        // When the root has changed, the new root is stored and its selected node
                        // is selected again with selection handling switched off, so setting
                        // IsSelected again neither rewrites settings nor filters the library
                        // again.
                        GroupTreeNode oldRoot = root;
                        GroupTreeNode oldSel = FindSelectedNode(oldRoot);
                        _rootNodeCollection[0] = oldRoot;
                        if (oldSel != null)
                        {
                            _ignoreNodeSelectionChange = true;
                            oldSel.IsSelected = true;
                            _ignoreNodeSelectionChange = false;
                        }
                    }
                }
                return _rootNodeCollection;
            }
        }

        bool isPinLibraryMediaTree()
        {
            // False when the filter has no UI hints; true only for pin trees under the
            // LibraryMedia main group.
            return Filter.UiHints != null && Filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.LibraryMedia && isPinTree;
        }

        bool isCreativeElementsTree()
        {
            return Filter.UiHints != null && Filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.CreativeElements;
        }

        bool isPinProjectsTree()
        {
            // Same test as isPinLibraryMediaTree, but for pin trees under the Projects main group.
            return Filter.UiHints != null && Filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.Projects && isPinTree;
        }

        public bool HideIfEmpty
        {
            get { return _hideIfEmpty; }
            set
            {
                // Works out IsHidden again at once, so the view reacts to the setting without a
                // rebuild.
                if (_hideIfEmpty != value)
                {
                    _hideIfEmpty = value;
                    UpdateIsHidden();
                    OnPropertyChanged("HideIfEmpty");
                }
            }
        }
        public bool IsHidden
        {
            get { return _isHidden; }
            private set
            {
                // Raises IsHidden only on a real change, so repeated calls to UpdateIsHidden do
                // not flood the view.
                if (value != _isHidden)
                {
                    _isHidden = value;
                    OnPropertyChanged("IsHidden");
                }
            }
        }

        /// <summary>
        /// Raised for records that are not temporary when a database change places them in a group.
        /// </summary>
        public event EventHandler<GroupTreeItemAddedEventArgs> ItemAdded;
        /// <summary>
        /// Raised when removing a record empties its group; the arguments say whether that group's
        /// node was selected.
        /// </summary>
        public event EventHandler<GroupTreeGroupDeletedEventArgs> GroupDeleted;

        #region Initialization

        public override void Initialize(MVCInfo info)
        {
            // Returns early when a query object already exists, so calling it again neither adds a
            // second AssetDbChanged subscription nor replaces the timers and the tree builder.
            base.Initialize(info);
            if (_assetDbQuery != null)
            {
                return;
            }
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
            _updateTreeTimer = new DispatcherTimer();
            // Both timers fire one second after the first request that starts them: this one
            // repaints, the other rebuilds the tree; requests that come in meanwhile share that
            // tick.
            _updateTreeTimer.Interval = TimeSpan.FromSeconds(1.0);
            _updateTreeTimer.Tick += OnUpdateTreeViewTick;
            _rebuildTreeTimer = new DispatcherTimer();
            _rebuildTreeTimer.Interval = TimeSpan.FromSeconds(1.0);
            _rebuildTreeTimer.Tick += OnRebuildTreeTick;

            _treeBuilder = new TreeBuilder<GroupTreeNode>();
        }

        BrowserSortKey GetActiveGroupKey()
        {
            // Default key used when settings hold no group mode: Directory for file based trees,
            // otherwise Effects or PurchaseOptions, the same mapping as InternalGroupKey.
            if (! IsFileBased)
            {
                if (! IsFileGroup)
                {
                    return BrowserSortKey.Effects;
                }
                else
                {
                    return BrowserSortKey.PurchaseOptions;
                }
            }
            return BrowserSortKey.Directory;
        }

            public void InitFromLibrarySettings(string presetName)
        {
            // Loads the preset's saved group key, falling back to the name from GetActiveGroupKey.
            // Enum.Parse throws if the stored text is not a BrowserSortKey name. A different key
            // triggers a rebuild. An unchanged key only applies saved state again to a tree
            // already built, or builds it the first time.
            using (new GBMess(AfDebug.Perf.Misc.OpenEditor, "GroupTreeModel.InitFromLibrarySettings()"))
            {
                string sortKeyString = _settings.ReadSettingString(LibraryModel.SettingsCategory,
                        GetGroupModeSettingsTag(presetName), Enum.GetName(typeof(BrowserSortKey), 
                        GetActiveGroupKey()));

                BrowserSortKey key = (BrowserSortKey)Enum.Parse(typeof(BrowserSortKey), sortKeyString);
                // Worked out before InternalGroupKey changes. A model whose key is still the
                // enum's zero value does not write the loaded key back, so the first load leaves
                // settings as they were.
                bool shouldSave = key != InternalGroupKey && InternalGroupKey != 0;
                if (key != InternalGroupKey)
                {
                    InternalGroupKey = key;
                    BuildGroupTree();
                    if (shouldSave)
                    {
                        WriteTreeGroupKeyToLibrarySettings();
                    }
                }
                else
                {
                    if (_groupTreeInitialized)
                    {
                        RestoreTreeState();
                    }
                    else
                    {
                        BuildGroupTree();
                    }
                }
            }
        }

        /// <summary>
        /// Fills this tree with clones of another model's pinned subtrees instead of querying the
        /// database. The node handler is detached while the builder is cleared and attached again
        /// before the subtrees are added, and the trimmed clone is marked stale. Does nothing
        /// before Initialize.
        /// </summary>
        public void InitFromUnPinTree(GroupTreeModel unPinTree)
        {
            if (_treeBuilder == null)
            {
                return;
            }

            _treeBuilder.PropertyChanged -= OnNodePropertyChanged;
            _treeBuilder.Clear();
            _needRebuildTrimmedNodes = true;
            _treeBuilder.PropertyChanged += OnNodePropertyChanged;
            if (_treeBuilder.RootNode != null)
            {
                // Pinned subtrees are added only when the builder still has a root after Clear;
                // the builder root's mirroring handler is attached only in that case too.
                List<TreeNode> clonedtree = unPinTree.RootNode.GetClonePinSubTree();
                foreach (TreeNode node in clonedtree)
                {
                    _treeBuilder.AddPinSubTrees(node);
                }
                _treeBuilder.RootNode.PropertyChanged += OnTreeBuilderRootPropertyChanged;
            }
            RestoreTreeState();
            InvalidateTree();
            _groupTreeInitialized = true;
        }

        public void ClearSelection()
        {
            // The selected-node setting key does not include the tree name, so clearing it blanks
            // the saved selection of every tree in the preset, not only this one.
            _settings.WriteSettingString(LibraryModel.SettingsCategory, SelectedNodeSettingsTag, "");
            ClearTreeSelection();
        }

        void ClearTreeSelection()
        {
            // VisitNodes starts at RootNode, which may be the trimmed clone; its children are
            // builder nodes, so the builder tree is deselected as well.
            _treeBuilder.VisitNodes(RootNode, n => { n.IsSelected = false; });
        }
        public void SelectGroup(string groupPath)
        {
            // FindNode returns a chain of nodes for the path; the last entry is treated as the
            // target and is selected, and every earlier entry is expanded so the target is
            // visible. An unknown path changes nothing.
            List<GroupTreeNode> nodes = _treeBuilder.FindNode(groupPath);
            if (nodes != null && nodes.Count > 0)
            {
                if (nodes.Count > 1)
                {
                    for (int j = nodes.Count - 2; j >= 0; j--)
                    {
                        nodes[j].IsNodeExpanded = true;
                    }
                }
                nodes[nodes.Count - 1].IsSelected = true;
            }
        }

        void ClearSelectionRec(GroupTreeNode node)
        {
            // Deselects the node and then its whole subtree, depth first.
            node.IsSelected = false;
            foreach (GroupTreeNode child in node.Children)
            {
                ClearSelectionRec(child);
            }
        }

        void BuildGroupTree()
        {
            // Full rebuild: detaches handlers, clears the builder and the group map, queries every
            // record that matches the filter, and groups them again through AddRecordGroups. The
            // node handler is attached again after the query but before records are added. Saved
            // expansion, pin and selection state is restored before the view is told that
            // RootNodes changed.
            if (_treeBuilder == null)
            {
                return;
            }
            using (new GBMess(AfDebug.Perf.Misc.OpenEditor, "GroupTreeModel.BuildGroupTree()"))
            {

                if (_treeBuilder.RootNode != null)
                {
                    _treeBuilder.RootNode.PropertyChanged -= OnTreeBuilderRootPropertyChanged;
                }
                _treeBuilder.PropertyChanged -= OnNodePropertyChanged;
                _treeBuilder.Clear();
                _needRebuildTrimmedNodes = true;
                // Writer lock, because the map is cleared while OnAssetDbChanged may be reading it
                // on another thread.
                _dictRwLock.AcquireWriterLock(-1);
                _groupToRecordSetDict.Clear();
                _dictRwLock.ReleaseWriterLock();
                IList<uint> recordIds = null;
                using (GBMess query = new GBMess(AfDebug.Perf.Misc.OpenEditor, "GroupTreeModel.BuildGroupTree(): QueryAssetsGrouped()"))
                {
                    // Queried with BrowserSortKey.None; AddRecordGroups works out each record's
                    // group itself from InternalGroupKey.
                    recordIds = GroupDbHelper.QueryAssetsGrouped(Filter, BrowserSortKey.None);
                }
                _treeBuilder.PropertyChanged += OnNodePropertyChanged;
                using (new GBMess(AfDebug.Perf.Misc.OpenEditor, $"GroupTreeModel.BuildGroupTree(): AddRecords({recordIds.Count})"))
                {
                    AddRecordGroups(recordIds);
                }
                if (_treeBuilder.RootNode != null)
                {
                    // The new builder root must get the mirroring handler again, since Clear and
                    // the new records replaced the root that had it.
                    _treeBuilder.RootNode.PropertyChanged += OnTreeBuilderRootPropertyChanged;
                }
                RestoreTreeState();
                InvalidateTree();
                _groupTreeInitialized = true;
            }
        }

        void RestoreTreeState()
        {
            using (new GBMess(AfDebug.Perf.Misc.OpenEditor, "GroupTreeModel.RestoreTreeState()"))
            {
                // Reads the saved lists first, then applies them. Pin trees skip the saved pin
                // list and pin every node instead.
                ReadTreeStateFromLibrarySettings(LibPresetName);
                SetExpandStatesFromList();
                if (!isPinTree)
                {
                    SetPinnedNodeStatesFromList();
                }
                else
                {
                    SetAllNodePinned();
                }
            }
        }

        ObservableCollection<TreeNode> BuildTrimmedTreeNodes()
        {
            var treeNodes = new List<TreeNode>();
            // For a file based Directory tree with several top-level children, each child's
            // trimmed roots are listed with the child's name added in brackets; for example, a
            // root under child 'X:' shows as its helper display name followed by ' (X:)'.
            if (IsFileBased && GroupKey == BrowserSortKey.Directory && _treeBuilder.RootNode.Children.Count > 1)
            {
                foreach (TreeNode node in _treeBuilder.RootNode.Children)
                {
                    // add drive name to node for virtual trees (eg. My Computer)
                    var trimmedNodes = BuildTrimmedTreeNodes(node, true);
                    foreach (TreeNode fileNode in trimmedNodes)
                    {
                        // Forward slashes are turned into backslashes before FilePathHelper is
                        // asked for a display name. DisplayName is set on the builder's own node
                        // objects.
                        fileNode.DisplayName = string.Format("{0} ({1})", FilePathHelper.GetDisplayName(fileNode.FullPath.Replace("/", "\\"), fileNode.Name), node.Name);
                    }
                    treeNodes.AddRange(trimmedNodes);
                }
            }
            else
            {
                // move file based stuff on top
                foreach (TreeNode node in _treeBuilder.RootNode.Children)
                {
                    // Children whose names have ':' as their second character, such as 'D:', are
                    // trimmed of empty nodes and placed first. All other children follow,
                    // untrimmed, in the loop below.
                    if (node.Name.Length >= 2 && node.Name[1] == ':')
                    {
                        var children = BuildTrimmedTreeNodes(node, true);
                        treeNodes.AddRange(children);
                    }
                }
                foreach (TreeNode node in _treeBuilder.RootNode.Children)
                {
                    if (node.Name.Length < 2 || node.Name[1] != ':')
                    {
                        var children = BuildTrimmedTreeNodes(node, false);
                        treeNodes.AddRange(children);
                    }
                }
            }
            return new ObservableCollection<TreeNode>(treeNodes);
        }
        /// <summary>
        /// With trimming, collects the highest nodes with a non-zero Count below rootNode; without
        /// it, every node of the subtree. FindCommonRootNodes then climbs to shared ancestors. A
        /// resulting root that is itself empty is replaced by its children, so a level with no
        /// records is skipped.
        /// </summary>
        List<TreeNode> BuildTrimmedTreeNodes(TreeNode rootNode, bool trimEmptyNodes)
        {
            var roots = new List<TreeNode>();
            ICollection<TreeNode> nonEmptyNodes = null;
            if (trimEmptyNodes)
            {
                nonEmptyNodes = new List<TreeNode>();
                TraverseTreeFindNonEmptyNodesRec(rootNode, nonEmptyNodes);
            }
            else
            {
                nonEmptyNodes = TreeBuilder<TreeNode>.EnumSubTree(rootNode);
            }
            // The check is needed because FindCommonRootNodes calls Min, which throws on an empty
            // collection.
            if (nonEmptyNodes.Count > 0)
            {
                ICollection<TreeNode> treeRoots = FindCommonRootNodes(nonEmptyNodes, 0);
                foreach (TreeNode node in treeRoots)
                {
                    if (! trimEmptyNodes || node.Count > 0)
                    {
                        roots.Add(node);
                    }
                    else
                    {
                        foreach (TreeNode child in node.Children)
                        {
                            roots.Add(child);
                        }
                    }
                }
            }
            return roots;
        }


        /// <summary>
        /// Lifts every node deeper than the current minimum level to its parent, merging duplicates
        /// in a set. On a pass where nothing moves, it lowers the level by one. For example, nodes
        /// at depths 3 and 4: the first pass lifts the deeper one, the second finds both at 3 and
        /// lowers the level, and the third lifts both to depth 2, stopping once one node remains or
        /// the level drops below topLevel.
        /// </summary>
        ICollection<TreeNode> FindCommonRootNodes(ICollection<TreeNode> nodes, int topLevel)
        {
            HashSet<TreeNode> currentNodes = new HashSet<TreeNode>(nodes);
            HashSet<TreeNode> nextNodes = new HashSet<TreeNode>();
            int currLevel = (from node in currentNodes select node.Level).Min();
            do
            {
                bool reachedTop = false;
                foreach (TreeNode node in currentNodes)
                {
                    currLevel = Math.Min(node.Level, currLevel);
                    // Nodes without a parent stay in place, so a set that already holds the top
                    // node cannot be lifted further.
                    if (node.Level > currLevel && node.Parent != null)
                    {
                        nextNodes.Add(node.Parent);
                        reachedTop = true;
                    }
                    else
                    {
                        nextNodes.Add(node);
                    }
                }
                if (! reachedTop)
                {
                    --currLevel;
                }
                currentNodes.Clear();
                // The two sets are swapped and reused instead of allocating new ones on each pass.
                HashSet<TreeNode> swap = currentNodes;
                currentNodes = nextNodes;
                nextNodes = swap;
            } while (currentNodes.Count > 1 && currLevel >= topLevel);
            return currentNodes;
        }

        /// <summary>
        /// Stops going down a branch at the first node with a non-zero Count, so only the topmost
        /// non-empty node on each branch is collected; null input is ignored.
        /// </summary>
        void TraverseTreeFindNonEmptyNodesRec(TreeNode node, ICollection<TreeNode> rootCollection)
        {
            if (node == null)
            {
                return;
            }
            if (rootCollection == null)
            {
                return;
            }
            if (node.Count > 0)
            {
                rootCollection.Add(node);
            }
            else
            {
                foreach (TreeNode child in node.Children)
                {
                    TraverseTreeFindNonEmptyNodesRec(child, rootCollection);
                }
            }
        }

        /// <summary>
        /// Depth-first walk, parents before children, that appends the full path of each selected
        /// node.
        /// </summary>
        void TraverseTreeYieldSelected(GroupTreeNode node, IList<string> paths)
        {
            if (node.IsSelected)
            {
                paths.Add(node.FullPath);
            }
            foreach (GroupTreeNode child in node.Children)
            {
                TraverseTreeYieldSelected(child, paths);
            }
        }

        /// <summary>
        /// Acts only on paths ending in '/'. It drops the trailing slash into subPath and sets
        /// displayNameIndex to the last '/' left in it; for example, 'x/y/' gives subPath 'x/y' and
        /// index 1. Any other path leaves both refs as the caller passed them.
        /// </summary>
        public void GetLegalDisplayName(string groupPath, ref string subPath, ref int displayNameIndex)
        {
            if (groupPath.EndsWith("/"))
            {
                int i = groupPath.LastIndexOf('/');
                string workspaceName = groupPath.Substring(0, i);
                subPath = workspaceName;
                displayNameIndex = subPath.LastIndexOf('/');
            }
        }

        public void SetLegalGroupPath(ref string groupPath, ref IList<GroupValueRange> ValueRanges)
        {
            // Applies only to the tree named CETitleTitleProject and to paths containing the
            // lower-cased translated Titler.MyTitles text. The last segment is swapped for the
            // translation's own casing, and the last two value ranges are rewritten to the new
            // path, with and without the trailing slash.
            if (Name == "CETitleTitleProject")
            {
                if (groupPath.Contains(StringTranslator.GetString("Titler.MyTitles").ToLower()) == true)
                {
                    string subPath = null;
                    int displayNameIndex = -1;
                    GetLegalDisplayName(groupPath, ref subPath, ref displayNameIndex);
                    // Splits subPath at its last '/'; for example, 'a/b' becomes subPath 'a' and
                    // display name 'b', and the new path is built as 'a/b/' again after the casing
                    // fix.
                    string displayName = subPath.Substring(displayNameIndex + 1);
                    subPath = subPath.Substring(0, displayNameIndex);
                    SetDisplayName(ref displayName);
                    groupPath = subPath + "/" + displayName + "/";
                    ValueRanges.Last().RangeAsString = groupPath;
                    ValueRanges[ValueRanges.Count - 2].RangeAsString = groupPath.TrimEnd('/');
                }
            }
        }

        public static void SetDisplayName(ref string displayName)
        {
            string titlesTranslated = "";
            titlesTranslated = StringTranslator.GetString("Titler.MyTitles").ToLower();
            // Compares without regard to case against the translated Titler.MyTitles text. On a
            // match the name takes the translation's casing; otherwise it is left as it was.
            if (displayName.ToLower().Equals(titlesTranslated) == true)
            {
                displayName = StringTranslator.GetString("Titler.MyTitles");
            }
        }

        public void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            // Pin trees take their content from another tree through InitFromUnPinTree, so
            // database changes are ignored here.
            if(isPinTree)
            {
                return;
            }
            // Clearing the database empties the tree, and the end of an insert batch schedules one
            // full rebuild instead of per-record updates.
            if (e.Action == AssetDbChangedAction.ClearingDb)
            {
                DispatchClearTree();
                return;
            }
            if (e.Action == AssetDbChangedAction.FinishInsert)
            {
                DispatchRebuildTree();
                return;
            }
            bool updateTreeView = false;
            // For each changed record: records that are missing, have asset type 0, are temporary
            // sub records or are of another asset type are skipped before any group lookup.
            foreach (uint id in e.RecordIds)
            {
                IDbObject dbObj = MediaBrowserSharedBackEnd.Instance.GetDbObject(id);
                if (dbObj == null)
                {
                    continue;
                }
                DbRecord record = dbObj.Record;
                if (record == null || record.AssetType == 0)
                {
                    continue;
                }
                if (record is DbSubRecord)
                {
                    if (((DbSubRecord)record).StatusFlags.HasFlag(DbRecordStatusFlags.Temporary))
                    {
                        continue;
                    }
                }
                if (!Filter.AssetTypes.Contains(record.AssetType))
                {
                    continue;
                }
                // Every flag in Filter.RecordFlags must be set on the record. For example,
                // required flags 0b0110 against record flags 0b0100 give 0b0100, which differs, so
                // the record falls outside the filter; an update then removes it from its current
                // group.
                if ((Filter.RecordFlags & record.StatusFlags) != Filter.RecordFlags)
                {
                    if (e.Action == AssetDbChangedAction.UpdateExisting)
                    {
                        RemoveRecordFromGroupTree(record);
                        updateTreeView = true;
                    }
                    continue;
                }
                // Records that carry any excluded flag, or Deleted, are skipped without touching
                // the tree.
                if (((Filter.ExcludedRecordFlags | DbRecordStatus.Deleted) & record.StatusFlags) != 0)
                {
                    continue;
                }
                string groupPath = null;
                switch (e.Action)
                {
                    // Compares the record's group in the map with the group its value ranges
                    // produce now. An unchanged path skips the record; otherwise it is removed
                    // from the old group and added to the new one. A record that no longer matches
                    // the filter is only removed.
                    case AssetDbChangedAction.UpdateExisting:
                        groupPath = FindRecordGroup(record.Id);
                        if (GroupDbHelper.IsRecordMatchingFilter(record, Filter))
                        {
                            IList<GroupValueRange> ValueRanges = GetGroupValueRanges(record.Id);
                            string newGroupPath = GroupNameForValueRanges(ValueRanges);
                            SetLegalGroupPath(ref newGroupPath, ref ValueRanges);
                            if (groupPath == newGroupPath)
                            {
                                continue;
                            }
                            if (!String.IsNullOrEmpty(groupPath))
                            {
                                DispatchRemoveRecordFromGroup(groupPath, record.Id);
                            }
                            if (!String.IsNullOrEmpty(newGroupPath))
                            {
                                NotifyItemAdded(record, newGroupPath);
                            }
                            DispatchAddRecord(record.Id, ValueRanges, newGroupPath);
                            updateTreeView = true;
                        }
                        else
                        {
                            if (String.IsNullOrEmpty(groupPath))
                                continue;
                            DispatchRemoveRecordFromGroup(groupPath, record.Id);
                            updateTreeView = true;
                        }
                        break;
                    // The first new effect seen while no new-effect group has been built schedules
                    // a full rebuild and ends handling of the whole event, because the rebuild
                    // reads every record again.
                    case AssetDbChangedAction.AddNew:
                        {
                            // A new effect without an existing new effect group requires a full rebuild of the tree.
                            DbFxRecord fxRecord = record as DbFxRecord;
                            if (record is DbSubRecord)
                                fxRecord = ((DbSubRecord)record).SuperRecord as DbFxRecord;
                            if (fxRecord != null && JalreVia.NewEffectManager.IsNewEffect(fxRecord.EffectGuid) && (bHasNewEffect == false))
                            {
                                DispatchRebuildTree();
                                return;
                            }
                            // Records whose database group name comes out empty are skipped.
                            groupPath = GetGroupPath(record.Id);
                            if (String.IsNullOrEmpty(groupPath))
                                continue;
                            IList<GroupValueRange> ValueRanges = GetGroupValueRanges(record.Id);
                            SetLegalGroupPath(ref groupPath, ref ValueRanges);
                            NotifyItemAdded(record, groupPath);
                            // This overload also adds the record to the favorites group for
                            // Effects trees and to the sound favorites group for the CEAudio tree.
                            DispatchAddRecord(record.Id, ValueRanges);
                            updateTreeView = true;
                        }
                        break;
                    case AssetDbChangedAction.Delete:
                        // A deleted record is removed only if the map knows a group for it.
                        groupPath = FindRecordGroup(record.Id);
                        if (!String.IsNullOrEmpty(groupPath))
                        {
                            DispatchRemoveRecordFromGroup(groupPath, record.Id);
                            updateTreeView = true;
                        }
                        break;
                }
            }
            if (updateTreeView)
            {
                // One repaint for the whole event, batched by the update timer.
                UpdateTreeView();
            }
        }
        void NotifyItemAdded(DbRecord record, string groupPath)
        {
            // Temporary records never raise ItemAdded, and nothing is built when there are no
            // subscribers.
            if (ItemAdded != null && !record.StatusFlags.HasFlag(DbRecordStatus.Temporary))
            {
                ItemAdded(this, new GroupTreeItemAddedEventArgs(this, record, groupPath));
            }
        }

        void NotifyGroupDeleted(string groupPath, bool isGroupSelected)
        {
            if (GroupDeleted != null)
            {
                GroupDeleted(this, new GroupTreeGroupDeletedEventArgs(this, groupPath, isGroupSelected));
            }
        }

        void RemoveRecordFromGroupTree(DbRecord record)
        {
            // Removes the record only when the map places it in some group.
            var path = FindRecordGroup(record.Id);
            if (!string.IsNullOrEmpty(path))
            {
                DispatchRemoveRecordFromGroup(path, record.Id);
            }
        }

        string FindRecordGroup(uint recordId)
        {
            // Scans the map in a straight line under a reader lock and returns the first group in
            // the dictionary's enumeration order that holds the id, or null; the lock is released
            // on both exits.
            _dictRwLock.AcquireReaderLock(-1);
            foreach (KeyValuePair<string, HashSet<uint>> p in _groupToRecordSetDict)
            {
                // No need to verify the range again, it's a rather expensive operation
                if (p.Value.Contains(recordId))
                {
                    string path = p.Key;
                    _dictRwLock.ReleaseReaderLock();
                    return path;
                }
            }
            _dictRwLock.ReleaseReaderLock();
            return null;
        }

        public override bool Shutdown()
        {
            // Unsubscribes from database changes so events stop reaching this model after
            // shutdown.
            base.Shutdown();
            _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
            return true;
        }

        void DispatchRemoveRecordFromGroup(string groupPath, uint recordId)
        {
            // Runs at once on the UI thread or when no dispatcher is set; otherwise the call is
            // queued and finishes after this method returns.
            if (UiDispatcher != null && !UiDispatcher.CheckAccess())
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<string, uint>(RemoveRecordFromGroup), groupPath, recordId);
                return;
            }
            RemoveRecordFromGroup(groupPath, recordId);
        }

        void DispatchAddRecord(uint recordId, IList<GroupValueRange> valueRanges, string groupName)
        {
            // Same dispatch rule as DispatchRemoveRecordFromGroup, for the overload whose group
            // path is already known.
            if (UiDispatcher != null && !UiDispatcher.CheckAccess())
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action<uint, IList<GroupValueRange>, string>(this.AddRecord), 
                    recordId, valueRanges, groupName);
                return;
            }
            AddRecord(recordId, valueRanges, groupName);
        }
        void DispatchAddRecord(uint recordId, IList<GroupValueRange> valueRanges)
        {
            // Same dispatch rule, for the overload that also places the record into favorites
            // groups.
            if (UiDispatcher != null && !UiDispatcher.CheckAccess())
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, 
                    new Action<uint, IList<GroupValueRange>>(this.AddRecord), recordId, valueRanges);
                return;
            }
            AddRecord(recordId, valueRanges);
        }
        string GroupNameForValueRanges(IList<GroupValueRange> valueRanges)
        {
            // The group path is the string of the last, deepest value range, with '*' in front
            // under Rating grouping; a null range string becomes empty. For example, a Rating
            // range '3' gives '*3'.
            GroupValueRange valueRange = valueRanges.Last();
            DbRecordSortKey dbGroupKey = MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey);
            string groupPath = FormatGroupName((string.IsNullOrEmpty(valueRange.RangeAsString) ? "" : valueRange.RangeAsString), dbGroupKey);
            return groupPath;
        }
        void AddRecord(uint recordId, IList<GroupValueRange> valueRanges)
        {
            // Besides the record's own group, Effects trees also add it to the translated
            // effectfavorites group, and the CEAudio tree to its sound favorites group; both then
            // go through the three-argument overload.
            if (valueRanges == null)
            {
                return;
            }
            if (InternalGroupKey == BrowserSortKey.Effects)
            {
                IList<GroupValueRange> favoritesValueRange = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(StringTranslator.GetString("effectfavorites"));
                string groupPath = GroupNameForValueRanges(favoritesValueRange);
                AddRecord(recordId, favoritesValueRange, groupPath);
            }
            else if (Name == "CEAudio")
            {
                IList<GroupValueRange> favoritesValueRange = _assetDbQuery.GetGroupValueRangeForSoundFavoritesRecord(recordId, StringTranslator.GetString("effectfavorites"));
                string groupPath = GroupNameForValueRanges(favoritesValueRange);
                AddRecord(recordId, favoritesValueRange, groupPath);
            }
            string groupPathEx = GroupNameForValueRanges(valueRanges); 
            AddRecord(recordId, valueRanges, groupPathEx);
        }

        /// <summary>
        /// Adds a new record to the tree/group
        /// </summary>
        /// <param name="recordId">The record id to add.</param>
        /// <param name="valueRanges">The value ranges that describe the position in the tree.</param>
        /// <param name="groupPath">Path of the group.</param>
        void AddRecord(uint recordId, IList<GroupValueRange> valueRanges, string groupPath)
        {
            if (valueRanges == null)
            {
                return;
            }
            _dictRwLock.AcquireWriterLock(-1);
            HashSet<uint> recordSet;
            if (!_groupToRecordSetDict.TryGetValue(groupPath, out recordSet))
            {
                recordSet = new HashSet<uint>();
                _groupToRecordSetDict.Add(groupPath, recordSet);
            }
            if (recordSet.Contains(recordId))
            {
                _dictRwLock.ReleaseWriterLock();
                return;
            }
            recordSet.Add(recordId);
            _dictRwLock.ReleaseWriterLock();
            // The builder is locked only for the node insertion, after the map lock has been
            // released.
            lock (_treeBuilder)
            {
                _treeBuilder.AddNode(groupPath, (node, level) =>
                {
                    node.ValueRange = valueRanges[level];
                });
            }

            IAssetDbQuery _assetDbQuery_ = PublicInterface.Get<IAssetDbQuery>();
            IAssetTypeRegistry _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

            // Rebuild the tree if a new effect or most common transition has no group node yet
            var dbRecord = _assetDbQuery_.GetDbObject(recordId);
            // Schedules a full rebuild when the record is a new effect or a most common
            // transition, so the matching special group is created by AddRecordGroups.
            if (dbRecord != null)
            {
                List<GroupTreeNode> nodes = _treeBuilder.FindNode(StringTranslator.GetString("effectNew"));
                List<GroupTreeNode> mostCommonNodes = _treeBuilder.FindNode(StringTranslator.GetString("mostCommon"));

                DbFxRecord fxRecord = dbRecord.Record as DbFxRecord;
                if (dbRecord.Record is DbSubRecord)
                    fxRecord = ((DbSubRecord)dbRecord.Record).SuperRecord as DbFxRecord;
                if (fxRecord != null && JalreVia.NewEffectManager.IsNewEffect(fxRecord.EffectGuid) && nodes == null)
                {
                    DispatchRebuildTree();
                }
                if (fxRecord != null && JalreVia.NewEffectManager.IsMostCommonTransition(fxRecord.EffectGuid) && mostCommonNodes == null)
                {
                    DispatchRebuildTree();
                }
            }

            // Marks the trimmed clone stale, so the next RootNode read rebuilds it.
            _needRebuildTrimmedNodes = true;
        }

        void RemoveRecordFromGroup(string groupPath, uint recordId)
        {
            // The translated effectfavorites group is never reduced by this method.
            if (groupPath == StringTranslator.GetString("effectfavorites"))
            {
                return;
            }
            // When a group's set becomes empty, the selected state of its node is read before
            // RemoveNode, so GroupDeleted can report whether the removed group was selected.
            HashSet<uint> recordSet = null;
            // This is not a reader lock because we modify the contents of the hash set.
            // Since the lock object surrounds the dictionary and the hash set,
            // we can't use a reader lock.
            _dictRwLock.AcquireWriterLock(-1);
            if (_groupToRecordSetDict.TryGetValue(groupPath, out recordSet))
            {
                recordSet.Remove(recordId);
                if (recordSet.Count == 0)
                {
                    _needRebuildTrimmedNodes = true;
                    bool isSelectedGroup = false;
                    var nodes = _treeBuilder.FindNode(groupPath);
                    if (nodes != null && nodes.Count > 0)
                    {
                        isSelectedGroup = nodes[nodes.Count - 1].IsSelected;
                    }
                    _treeBuilder.RemoveNode(groupPath);
                    NotifyGroupDeleted(groupPath, isSelectedGroup);
                }
                else
                {
                    _treeBuilder.RemoveNode(groupPath);
                }
            }
            _dictRwLock.ReleaseWriterLock();
        }

        bool IsGroupEmpty(string group)
        {
            // Returns false at the first asset whose database group name equals group. It does not
            // consult the cached map, so it costs a query plus one name lookup per record.
            IList<uint> assetIDs = GroupDbHelper.QueryAssetsGrouped(Filter, InternalGroupKey);
            foreach (uint id in assetIDs)
            {
                DbRecordSortKey dbGroupKey = MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey);
                string groupPath = _assetDbQuery.GetGroupNameForRecord(id, dbGroupKey);
                if (group == groupPath)
                {
                    return false;
                }
            }

            return true;
        }

        void CreateExternGroups(List<string> groupNames,
                                ref Dictionary<string, Group> groups, 
                                bool isExternGroupPath = false)
        {
            // Adds one empty Group for each translated name whose path is not present yet; a null
            // list or dictionary does nothing. With isExternGroupPath set, the path of the
            // effectpurchased group is stored in the static _TSMPurchased.
            if (groupNames == null ||groups == null)
            {
                return;
            }
            for (int i = 0; i < groupNames.Count; i++)
            {
                IList<GroupValueRange> externValueRange = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(StringTranslator.GetString(groupNames[i]));
                string externPath = GroupNameForValueRanges(externValueRange);
                Group externGroup;
                if (!groups.TryGetValue(externPath, out externGroup))
                {
                    externGroup = new Group
                    {
                        GroupName = externPath,
                        ValueRanges = externValueRange
                    };
                    groups.Add(externPath, externGroup);
                    if (isExternGroupPath)
                        SetExternGroupPath(groupNames[i], externPath);
                }
            }
        }

        void SetExternGroupPath(string groupName, string groupPath)
        {
            // Only the effectpurchased name is stored; other names are ignored.
            if (groupName == "effectpurchased")
            {
                _TSMPurchased = groupPath;
            }
        }

        void AddRecordGroups(IList<uint> recordIds)
        {
            // Groups the records in memory, then adds nodes in one ordered pass. Extra groups come
            // first, then each record joins the Group for its path. Groups are sorted by one key
            // id each, the group with no records and its own hash as key is moved to the front,
            // special groups are inserted after it, and finally nodes and map entries are written.
            Dictionary<string, Group> groups = new Dictionary<string, Group>();
            if (InternalGroupKey == BrowserSortKey.PurchaseOptions ||
                InternalGroupKey == BrowserSortKey.Effects)
            {
                // Create favorites group name
                if((Name == PurchaseMusicItem.TripleScoopMusicEffect) || Name == PurchaseMusicItem.MuserkMusicEffect)
                {
                    List<string> externGroupNames = new List<string>
                    {
                        "effectpurchased"
                    };
                    CreateExternGroups(externGroupNames, ref groups, true); 
                }
                else
                {
                    List<string> externGroupNames = new List<string>
                    {
                        "effectfavorites"
                    };
                    CreateExternGroups(externGroupNames, ref groups); 
                }
            }
            if (InternalGroupKey == BrowserSortKey.Directory && Name == "CEAudio")
            {
                // Only the first id whose sound favorites path is not yet present creates a group;
                // the loop stops after that one.
                foreach (uint id in recordIds)
                {
                    IList<GroupValueRange> groupValueRanges = _assetDbQuery.GetGroupValueRangeForSoundFavoritesRecord(id, StringTranslator.GetString("effectfavorites"));
                    string groupPath = GroupNameForValueRanges(groupValueRanges);
                    Group favoritesGroup;
                    if (!groups.TryGetValue(groupPath, out favoritesGroup))
                    {
                        favoritesGroup = new Group
                        {
                            GroupName = groupPath,
                            ValueRanges = groupValueRanges
                        };
                        groups.Add(groupPath, favoritesGroup);
                        break;
                    }
                }
            }

            // add normal effects
            bool bFoundMostCommon = false;
            // Set while scanning records: whether any is a new effect or a most common transition,
            // which decides below whether those special groups are created.
            bool bNeedNewEffect = false;
            // Key of the special group inserted last. The node callback sets IsNew only when a
            // node's group has this key and a new-effect group was requested, so a most common
            // group alone is never flagged.
            uint effectNewGroupId = 0;

            IEffectManager _effectManager = PublicInterface.Get<IEffectManager>();
            foreach (uint id in recordIds)
            {
                IList<GroupValueRange> groupValueRanges = GetGroupValueRanges(id);
                IAssetDbQuery _assetDbQuery_ = PublicInterface.Get<IAssetDbQuery>();
                IAssetTypeRegistry _assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();

                var dbRecord = _assetDbQuery_.GetDbObject(id);


                if (groupValueRanges != null)
                {
                    string groupPath = GroupNameForValueRanges(groupValueRanges);
                    // SetLegalGroupPath may rewrite the path, so the bucket is looked up and
                    // stored under its result.
                    SetLegalGroupPath(ref groupPath, ref groupValueRanges);
                    Group group;
                    if (!groups.TryGetValue(groupPath, out group))
                    {
                        group = new Group
                        {
                            GroupName = groupPath,
                            ValueRanges = groupValueRanges
                        };
                        groups.Add(groupPath, group);
                    }
                    group.RecordIds.Add(id);
                }

                if (dbRecord != null)
                {
                    DbFxRecord fxRecord = dbRecord.Record as DbFxRecord;
                    // A sub record counts through its super record when deciding whether it is a
                    // new effect or most common transition.
                    if (dbRecord.Record is DbSubRecord)
                        fxRecord = ((DbSubRecord)dbRecord.Record).SuperRecord as DbFxRecord;
                    if (fxRecord != null && JalreVia.NewEffectManager.IsNewEffect(fxRecord.EffectGuid))
                    {
                        bNeedNewEffect = true;
                    }
                    if (fxRecord != null && JalreVia.NewEffectManager.IsMostCommonTransition(fxRecord.EffectGuid))
                    {
                        bFoundMostCommon = true;
                    }
                }
            }

            // Get rid of duplicates by adding the record id as key
            Dictionary<uint, Group> sortedResult = new Dictionary<uint, Group>();
            // Each group gets one key id, so the database can order groups by sorting ids: its
            // first record id, or for an empty group its hash code cast to uint. For example,
            // groups holding ids {7, 9} and {4} get keys 7 and 4.
            List<uint> recordIdKeys = new List<uint>();
            foreach (var group in groups.Values)
            {
                if (group != null && group.RecordIds != null)
                {
                    if (group.RecordIds.Count != 0)
                    {
                        recordIdKeys.Add(group.RecordIds[0]);
                        sortedResult.Add(group.RecordIds[0], group);
                    }
                    else
                    {
                        recordIdKeys.Add((uint)group.GetHashCode());
                        sortedResult.Add((uint)group.GetHashCode(), group);
                    }
                }
            }
            IList<uint> sortedRecordIdKeys = recordIdKeys;
            // Purchase music trees keep insertion order; other trees are sorted ascending by the
            // database key for InternalGroupKey.
            if (Name != PurchaseMusicItem.TripleScoopMusicEffect && Name != PurchaseMusicItem.MuserkMusicEffect)
            {
                sortedRecordIdKeys = _assetDbQuery.Sort(recordIdKeys, MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey), DbRecordSortOrder.Ascending, DbRecordSortKey.Unsorted, DbRecordSortOrder.Ascending);
            }

            if (InternalGroupKey == BrowserSortKey.Effects || InternalGroupKey == BrowserSortKey.PurchaseOptions ||
                Name == "CEAudio")
            {
                // Move Favorites etc to the start of the list
                foreach (uint sortedId in sortedRecordIdKeys)
                {
                    Group v = sortedResult[sortedId];
                    if (v != null)
                    {
                        uint zeroHashCode = (uint)v.GetHashCode();
                        if (Name != PurchaseMusicItem.TripleScoopMusicEffect &&
                            Name != PurchaseMusicItem.MuserkMusicEffect && sortedId == zeroHashCode)
                        {
                            sortedRecordIdKeys.Remove(sortedId);
                            sortedRecordIdKeys.Insert(0, sortedId);
                            // The break must follow the change, because the list being looped over
                            // has just been modified.
                            break;
                        }
                    }
                }

                // The most common group is created if missing and placed at index 1, right after
                // the front group.
                if (bFoundMostCommon)
                {
                    List<string> MostCommonGroup = new List<string>
                    {
                        "mostCommon"
                    };
                    CreateExternGroups(MostCommonGroup, ref groups, false);
                    // The path is worked out the same way CreateExternGroups did, so the lookup
                    // finds the group just created or the one already there.
                    IList<GroupValueRange> MostCommonValueRange = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(StringTranslator.GetString(MostCommonGroup[0]));
                    string groupPath = GroupNameForValueRanges(MostCommonValueRange);
                    effectNewGroupId = (uint)groups[groupPath].GetHashCode();
                    sortedRecordIdKeys.Insert(1, effectNewGroupId);
                    sortedResult.Add(effectNewGroupId, groups[groupPath]);
                }

                // The new-effect group goes after the most common group when there is one,
                // otherwise at index 1.
                if (bNeedNewEffect)
                {
                    List<string> externNewEffectGroupNames = new List<string>
                    {
                        "effectNew"
                    };
                    CreateExternGroups(externNewEffectGroupNames, ref groups, false);
                    IList<GroupValueRange> externValueRange = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(StringTranslator.GetString(externNewEffectGroupNames[0]));
                    string externPath = GroupNameForValueRanges(externValueRange);
                    effectNewGroupId = (uint)groups[externPath].GetHashCode();

                    if (bFoundMostCommon)
                    {
                        sortedRecordIdKeys.Insert(2, effectNewGroupId);
                    }
                    else
                    {
                        sortedRecordIdKeys.Insert(1, effectNewGroupId);
                    }
                    sortedResult.Add(effectNewGroupId, groups[externPath]);
                    // Once set, OnAssetDbChanged stops forcing rebuilds for newly added new
                    // effects.
                    bHasNewEffect = true;
                }
            }

            // Nodes are added in the final sorted order; each call also passes the group's record
            // count.
            foreach (uint sortedId in sortedRecordIdKeys)
            {
                Group group = sortedResult[sortedId];
                if (group != null)
                {
                    // Note IsNew for effectNew is not exposed to UI. It is purposely set before setting regular properties.
                    lock (_treeBuilder)
                    {
                        _treeBuilder.AddNode(group.GroupName, (node, level) =>
                        {
                            node.ValueRange = group.ValueRanges[level];
                            if ((effectNewGroupId == sortedId) && bNeedNewEffect)
                            {
                                node.IsNew = true;
                            }

                        }, group.RecordIds.Count);
                    }
                }
            }
            // The map is filled only after all nodes exist, under one writer lock; empty extra
            // groups get empty sets.
            _dictRwLock.AcquireWriterLock(-1);
            foreach (Group group in groups.Values)
            {
                HashSet<uint> recordSet;
                if (!_groupToRecordSetDict.TryGetValue(group.GroupName, out recordSet))
                {
                    recordSet = new HashSet<uint>();
                    _groupToRecordSetDict.Add(group.GroupName, recordSet);
                }
                group.RecordIds.ForEach(delegate(uint x)
                {
                    recordSet.Add(x);
                });
            }
            _dictRwLock.ReleaseWriterLock();
            _needRebuildTrimmedNodes = true;
        }

        void AddRecords(IList<uint> recordIds)
        {
            // Adds records one at a time through the per-record path instead of the batched
            // AddRecordGroups; records without value ranges are skipped.
            foreach (uint id in recordIds)
            {
                IList<GroupValueRange> groupValueRanges = GetGroupValueRanges(id);
                if (groupValueRanges != null)
                {
                    AddRecord(id, groupValueRanges);
                }
            }
        }

        string FormatGroupName(string groupName, DbRecordSortKey dbGroupKey)
        {
            // Rating groups get a '*' prefix, e.g. '4' becomes '*4'; other keys keep the name
            // unchanged.
            if (dbGroupKey == DbRecordSortKey.Rating)
            {
                groupName = "*" + groupName;
            }
            return groupName;
        }

        /// <summary>
        /// Group path for a record already loaded; the overload below looks the record up by id.
        /// </summary>
        string GetGroupPath(DbRecord record)
        {
            DbRecordSortKey dbGroupKey = MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey);
            string groupName = _assetDbQuery.GetGroupNameForRecord(record, dbGroupKey);
            return FormatGroupName(groupName, dbGroupKey);
        }
        string GetGroupPath(uint recordId)
        {
            DbRecordSortKey dbGroupKey = MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey);
            string groupName = _assetDbQuery.GetGroupNameForRecord(recordId, dbGroupKey);
            return FormatGroupName(groupName, dbGroupKey);
        }

        IList<GroupValueRange> GetGroupValueRanges(uint recordId)
        {
            // Initial lookup; for file records under VideoCodec, Album, Artist, Genre or DateTaken
            // it is replaced below.
            DbRecordSortKey dbGroupKey = MediaBrowserBackEnd.ToDbSortKey(InternalGroupKey);
            IList<GroupValueRange> groupValueRanges = _assetDbQuery.GetGroupValueRangeForRecord(recordId, dbGroupKey);
            // For file records, these five keys look up the range by the field's own value, with a
            // fixed label such as 'No Album' when the field is empty. Records that are not file
            // records keep the initial lookup.
            if (dbGroupKey == DbRecordSortKey.VideoCodec)
            {
                IDbObject s = _assetDbQuery.GetDbObject(recordId);
                DbFileRecord fileRecord = s.Record as DbFileRecord;
                if (fileRecord != null)
                {
                    if (string.Empty.Equals(fileRecord.VideoCodec))
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord("No Codec");
                    }
                    else
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(fileRecord.VideoCodec);
                    }
                }
            }
            else if (dbGroupKey == DbRecordSortKey.Album)
            {
                IDbObject s = _assetDbQuery.GetDbObject(recordId);
                DbFileRecord fileRecord = s.Record as DbFileRecord;
                if (fileRecord != null)
                {
                    if (string.Empty.Equals(fileRecord.Album))
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord("No Album");
                    }
                    else
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(fileRecord.Album);
                    }
                }
            }
            else if (dbGroupKey == DbRecordSortKey.Artist)
            {
                IDbObject s = _assetDbQuery.GetDbObject(recordId);
                DbFileRecord fileRecord = s.Record as DbFileRecord;
                if (fileRecord != null)
                {
                    if (string.Empty.Equals(fileRecord.Artist))
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord("No Artist");
                    }
                    else
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(fileRecord.Artist);
                    }
                }
            }
            else if (dbGroupKey == DbRecordSortKey.Genre)
            {
                IDbObject s = _assetDbQuery.GetDbObject(recordId);
                DbFileRecord fileRecord = s.Record as DbFileRecord;
                if (fileRecord != null)
                {
                    if (string.Empty.Equals(fileRecord.Genre))
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord("No Genre");
                    }
                    else
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(fileRecord.Genre);
                    }
                }
            }
            else if (dbGroupKey == DbRecordSortKey.DateTaken)
            {
                IDbObject s = _assetDbQuery.GetDbObject(recordId);
                DbFileRecord fileRecord = s.Record as DbFileRecord;
                if (fileRecord != null)
                {
                    if (string.Empty.Equals(fileRecord.DateTaken))
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord("No Date Taken");
                    }
                    else
                    {
                        groupValueRanges = _assetDbQuery.GetGroupValueRangeForFavoritesRecord(fileRecord.DateTaken);
                    }
                }
            }
            else
            {
                groupValueRanges = _assetDbQuery.GetGroupValueRangeForRecord(recordId, dbGroupKey);

            }
            return groupValueRanges;
        }

        /// <summary>
        /// Delay update tree view to aggregate tree changes.
        /// </summary>
        void UpdateTreeView()
        {
            // Starts only when idle, so the first change sets the one-second deadline and later
            // changes in that second share the same tick.
            if ( !_updateTreeTimer.IsEnabled)
            {
                _updateTreeTimer.Start();
            }
        }

        void OnUpdateTreeViewTick(object sender, EventArgs e)
        {
            // Stopped first, so the next change starts a new one-second wait.
            _updateTreeTimer.Stop();
            InvalidateTree();
        }
        void DispatchRebuildTree()
        {
            // Always put off through the rebuild timer, even on the UI thread; several rebuild
            // requests within a second lead to one build.
            if (!_rebuildTreeTimer.IsEnabled)
            {
                _rebuildTreeTimer.Start();
            }
        }
        void DispatchClearTree()
        {
            // With a dispatcher the clear is queued and no repaint is requested here; without one,
            // it clears and starts the repaint timer directly.
            if (UiDispatcher != null)
            {
                UiDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(ClearTree));
            }
            else
            {
                ClearTree();
                UpdateTreeView();
            }
        }

        void ClearTree()
        {
            _treeBuilder.Clear();
        }
        void OnRebuildTreeTick(object sender, EventArgs e)
        {
            _rebuildTreeTimer.Stop();
            BuildGroupTree();
        }

        #endregion // Initialization

        #region Helpers
        void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection changes on builder nodes update the saved selection. Selecting also
            // filters the library again, queued when a dispatcher exists; deselecting only removes
            // the node from settings. _ignoreNodeSelectionChange turns both off while code
            // restores selection.
            GroupTreeNode node = sender as GroupTreeNode;
            if (e.PropertyName == "IsSelected")
            {
                if ( !_ignoreNodeSelectionChange )
                {
                    if (!node.IsSelected)
                    {
                        RemoveFromSelectedNodeSettings(node);
                    }
                    else
                    {
                        // append is false, so the whole selected-node setting is replaced by this
                        // node: one selection is kept per preset.
                        AddToSelectedNodeSettings(node, false);
                        if (_dispatcher != null)
                        {
                            _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<GroupTreeNode>(UpdateFromSelection), node);
                        }
                        else
                            UpdateFromSelection(node);
                    }
                }
            }
            else if (e.PropertyName == "RefreshTree")
            {
                UpdatePinnedNodeList();
                if(isPinTree)
                {
                    unPinNodeFullPath = node.FullPath;
                }
                OnPropertyChanged("RefreshTree");
            }
        }

        void RemoveFromSelectedNodeSettings(GroupTreeNode node)
        {
            // Entries take the form ':Name:fullPath;'; for example, tree 'T' with path 'a/b' gives
            // ':T:a/b;'. The first match is cut out and the rest kept.
            string selectedNodes = _settings.ReadSettingString(LibraryModel.SettingsCategory, SelectedNodeSettingsTag, "");
            if (!string.IsNullOrEmpty(selectedNodes))
            {
                string nodeStr = ":" + Name + ":" + node.FullPath + ";";
                int index = selectedNodes.IndexOf(nodeStr);
                if (index >= 0)
                {
                    string newSelectedNodes = selectedNodes.Remove(index, nodeStr.Length);
                    _settings.WriteSettingString(LibraryModel.SettingsCategory, SelectedNodeSettingsTag, newSelectedNodes);
                }
            }
        }
        void AddToSelectedNodeSettings(GroupTreeNode node, bool append)
        {
            string selectedNodesStr = "";
            if ( append )
            {
                selectedNodesStr = _settings.ReadSettingString(LibraryModel.SettingsCategory, SelectedNodeSettingsTag, "");
            }
            string nodeStr = ":" + Name + ":" + node.FullPath + ";";
            // Skips the write when the entry is already present, which only matters when
            // appending.
            if (!selectedNodesStr.Contains(nodeStr))
            {
                selectedNodesStr += nodeStr;
                _settings.WriteSettingString(LibraryModel.SettingsCategory, SelectedNodeSettingsTag, selectedNodesStr);
            }
        }

        void UpdateFromSelection(GroupTreeNode selectedNode)
        {
            // Passing null makes the filter update use SelectedNode rather than the node given
            // here.
            UpdateLibraryFilterFromSelectedGroups(null);
            OnPropertyChanged("SelectedGroups");
        }

        public void UpdateFromSelection()
        {
            // Public form with no node: queued on the dispatcher when one is set, otherwise run at
            // once.
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<GroupTreeNode>(UpdateFromSelection), (GroupTreeNode)null);
            }
            else
                UpdateFromSelection((GroupTreeNode)null);
        }

        void InvalidateTree()
        {
            // Raising RootNodes makes bindings read the root again, which rebuilds a stale trimmed
            // clone.
            OnPropertyChanged("RootNodes");
            UpdateIsHidden();
        }

        void OnCanDisplayChanged()
        {
            UpdateIsHidden();
        }

        void UpdateIsHidden()
        {
            // A filter without CFDSB counts as displayable. The tree is hidden when it cannot
            // display, or when HideIfEmpty is set and the root has no children; hiding also
            // deselects every node.
            bool canDisplay = Filter.CFDSB == null || Filter.CFDSB.GetCanDisplay();
            IsHidden = (!canDisplay || (HideIfEmpty && RootNode.Children.Count == 0));
            if (IsHidden)
            {
                ClearTreeSelection();
            }
        }

        void LibraryTrackUserAction(GroupTreeNode selectedNode)
        {
            // Reports 'purchaseOptions:<label>' for the root and 'purchaseOptions:<label>:<node
            // name>' for other nodes; nothing happens when no manager is registered.
            if (InternalGroupKey == BrowserSortKey.PurchaseOptions)
            {
                IPurchaseMusicManager manager = PublicInterface.Get<IPurchaseMusicManager>();
                if (manager == null)
                {
                    return;
                }

                if (selectedNode == RootNode)
                {
                    manager.TrackUserAction("purchaseOptions:" + Filter.UiHints.Label, 0, string.Empty);
                }
                else
                {
                    manager.TrackUserAction("purchaseOptions:" + Filter.UiHints.Label + ":" + 
                        selectedNode.Name, 0, string.Empty);
                }
            }
        }



        bool IsGroupNodeNameSameWithString(GroupTreeNode treeNode, string stringsourceUid)
        {
            // Compares the node's range string with the translation of the given key, ignoring
            // case.
            return (treeNode.ValueRange.RangeAsString.ToLower() == StringTranslator.GetString(stringsourceUid).ToLower());
        }

        bool IsSpecialEffectGroup(GroupTreeNode selectedNode)
        {
            // Special Effect will work under the group file criteria, not work under the group effect criteria
            return
                IsGroupNodeNameSameWithString(selectedNode, "SplitScreen.TemplatesNode") ||
                selectedNode.ValueRange.RangeAsString.ToLower() == 
                StringTranslator.GetString("SplitScreen.TemplatesNode").ToLower() + "/" +
                StringTranslator.GetString("SplitScreen.MyTemplatesNode").ToLower() ||
                selectedNode.ValueRange.RangeAsString.ToLower() == 
                StringTranslator.GetString("SplitScreen.TemplatesNode").ToLower() + "/" +
                StringTranslator.GetString("SplitScreen.SplitScreenTemplates").ToLower() ||
                IsGroupNodeNameSameWithString(selectedNode, "Overlays.AnimatedOverlays") ||
                IsGroupNodeNameSameWithString(selectedNode, "Overlays.BasicShape") ||
                IsGroupNodeNameSameWithString(selectedNode, "Overlays.Graphics") ||
                IsGroupNodeNameSameWithString(selectedNode, "Overlays.SolidColors") ||
                IsGroupNodeNameSameWithString(selectedNode, "Title.AnimatedTitles");
        }

        void UpdateLibraryFilterFromSelectedGroups(GroupTreeNode selectedNode)
        {
            // Builds the library's current view filter again from the selected node. The filter is
            // reset from this model's description, the library group key follows InternalGroupKey,
            // and non-root nodes add a pattern for their key. Options are saved at the end even
            // when no pattern is added; with no selection it returns before changing anything.
            if (selectedNode == null)
            {
                selectedNode = SelectedNode;
            }
            if (selectedNode == null)
            {
                return;
            }
            InitFilterFromDescription();
            // Check if we have switched away from the rating based group tree.
            // In this case we reset the filter rating, beacause it is not
            // neccessary anymore. Also the filter is set to at least
            // <rating>
            if ((LibraryModel.GroupKey == BrowserSortKey.Rating && InternalGroupKey != BrowserSortKey.Rating)
                 || (selectedNode == RootNode))
            {
                LibraryModel.CurrentViewFilter.IsRatingModifiable = true;
                LibraryModel.CurrentViewFilter.Rating = 0;
                LibraryModel.CurrentViewFilter.RatingMode = RatingMode.LeastRating;
            }
            // Content trees set the library key through SetContentGroupKeyIgnoreGroupOrder instead
            // of the GroupKey property.
            if (IsContent)
            {
                LibraryModel.SetContentGroupKeyIgnoreGroupOrder(InternalGroupKey);
            }
            else
            {
                LibraryModel.GroupKey = InternalGroupKey;
            }
            if (InternalGroupKey == BrowserSortKey.PurchaseOptions)
            {
                LibraryTrackUserAction(selectedNode);
            }
            // The root and nodes without a value range add no pattern, so the filter stays as the
            // description left it.
            if (selectedNode != RootNode && selectedNode.ValueRange != null)
            {
                switch (InternalGroupKey)
                {
                    case BrowserSortKey.Directory:
                        UpdateFilterFromDirectoryNames(selectedNode.ValueRange);
                        break;

                    case BrowserSortKey.Effects:
                        // Special effect groups are filtered by file group rather than by effect
                        // group.
                        if (IsSpecialEffectGroup(selectedNode))
                        {
                            UpdateFilterFromFileGroups(selectedNode.ValueRange);
                        }
                        else
                        {
                            UpdateFilterFromEffectGroups(selectedNode.ValueRange);
                        }
                        break;

                    case BrowserSortKey.Rating:
                        UpdateFilterFromRating(selectedNode.ValueRange);
                        break;

                    // Time and Date grouping both filter by a creation-date range.
                    case BrowserSortKey.Time:
                        {
                            UpdateFilterFromDate(selectedNode.ValueRange, DateRangeFilterMode.CreateDate);
                        }
                        break;

                    case BrowserSortKey.Date:
                        {
                            UpdateFilterFromDate(selectedNode.ValueRange, DateRangeFilterMode.CreateDate);
                        }
                        break;
                    case BrowserSortKey.FileType:
                        UpdateFilterFromFileExtension(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.VideoCodec:
                        UpdateFilterFromVideoCodec(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.Album:
                        UpdateFilterFromAlbum(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.Artist:
                        UpdateFilterFromArtist(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.Genre:
                        UpdateFilterFromGenre(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.DateTaken:
                        UpdateFilterFromDateTaken(selectedNode.ValueRange);
                        break;
                    case BrowserSortKey.PurchaseOptions:
                        UpdateFilterFromFileGroups(selectedNode.ValueRange);
                        break;
                }
            }

            LibraryModel.SaveOptions(LibraryOptionsBlock.Filter);
        }

        void InitFilterFromDescription()
        {
            GroupDbHelper.InitFilterFromDescription(LibraryModel, Filter);
        }

        void UpdateFilterFromDirectoryNames(GroupValueRange range)
        {
            // Only string ranges apply; the folder in RangeStart is wrapped into a folder:
            // pattern.
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("folder:", AssetFilter.WrapFolderIntoPattern(value.RangeStart));
            }
        }

        void UpdateFilterFromFileExtension(GroupValueRange range)
        {
            // For example, a range 'mp4' adds ext:"mp4" to the ext: group.
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("ext:", "ext:\"" + value.RangeStart + "\"");
            }
        }

        void UpdateFilterFromEffectGroups(GroupValueRange range)
        {
            // For example, a range 'a/b' adds exact:"a/b" and "a/b"/ to effectgroup: and joins
            // them with Or. Ranges whose second character is ':' use the folder filter instead.
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                // Test if this is the magic string that indicates the file system branch of the tree
                if (value.RangeStart.Length >= 2 && value.RangeStart[1] == ':')
                {
                    UpdateFilterFromDirectoryNames(value);
                    return;
                }

                // Exact match - result should only contain this combination
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("effectgroup:", string.Format("exact:\"{0}\"", value.RangeStart));
                // Wildcard matching any child path - will possibly return assets in multiple sub-folders
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("effectgroup:", string.Format("\"{0}\"/", value.RangeStart));

                // We're filling up the effectgroup: filters with up to 2 patterns, so we need to OR those
                // up to succeeding patterns replacing the previous conjunction pattern.
                LibraryModel.CurrentViewFilter.SetNamedPatternConjunction("effectgroup:", BoolConjunction.Or);
            }
        }

        void UpdateFilterFromFileGroups(GroupValueRange range)
        {
            // Same two patterns as UpdateFilterFromEffectGroups, added to filegroup: instead;
            // ranges whose second character is ':' use the folder filter.
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                // Test if this is the magic string that indicates the file system branch of the tree
                if (value.RangeStart.Length >= 2 && value.RangeStart[1] == ':')
                {
                    UpdateFilterFromDirectoryNames(value);
                    return;
                }

                // Exact match - result should only contain this combination
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("filegroup:", string.Format("exact:\"{0}\"", value.RangeStart));
                // Wildcard matching any child path - will possibly return assets in multiple sub-folders
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("filegroup:", string.Format("\"{0}\"/", value.RangeStart));

                // We're filling up the filegroup: filters with up to 2 patterns, so we need to OR those
                // up to succeeding patterns replacing the previous conjunction pattern.
                LibraryModel.CurrentViewFilter.SetNamedPatternConjunction("filegroup:", BoolConjunction.Or);
            }
        }
            void UpdateFilterFromVideoCodec(GroupValueRange range)
        {
            // Each of these string filters adds one quoted pattern of the form key:"value" to the
            // group named after its key; ranges that are not strings are ignored.
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("videocodec:", "videocodec:\"" + value.RangeStart + "\"");
            }
        }
        void UpdateFilterFromAlbum(GroupValueRange range)
        {
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("album:", "album:\"" + value.RangeStart + "\"");
            }
        }
        void UpdateFilterFromArtist(GroupValueRange range)
        {
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("artist:", "artist:\"" + value.RangeStart + "\"");
            }
        }
        void UpdateFilterFromGenre(GroupValueRange range)
        {
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("genre:", "genre:\"" + value.RangeStart + "\"");
            }
        }
        void UpdateFilterFromDateTaken(GroupValueRange range)
        {
            GroupStringValueRange value = range as GroupStringValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.AddToNamedPatternGroup("datetaken:", "datetaken:\"" + value.RangeStart + "\"");
            }
        }

        void UpdateFilterFromRating(GroupValueRange range)
        {
            // Sets an exact rating and leaves IsRatingModifiable false afterwards, unlike the
            // reset in UpdateLibraryFilterFromSelectedGroups, which leaves it true.
            GroupIntValueRange value = range as GroupIntValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.IsRatingModifiable = true;
                LibraryModel.CurrentViewFilter.Rating = value.RangeStart;
                LibraryModel.CurrentViewFilter.RatingMode = RatingMode.ExactRating;
                LibraryModel.CurrentViewFilter.IsRatingModifiable = false;
            }
        }

        void UpdateFilterFromDate(GroupValueRange range, DateRangeFilterMode dateMode)
        {
            // Ranges that are not dates are ignored; otherwise the range's start and end become
            // the filter's dates, and the range is switched on and applied.
            GroupDateValueRange value = range as GroupDateValueRange;
            if (value != null)
            {
                LibraryModel.CurrentViewFilter.StartDate = value.RangeStart;
                LibraryModel.CurrentViewFilter.EndDate = value.RangeEnd;
                LibraryModel.CurrentViewFilter.DateRangeMode = dateMode;
                LibraryModel.CurrentViewFilter.IsDateRangeEnabled = true;
                LibraryModel.CurrentViewFilter.IsDateRangeApplied = true;
            }
        }

        #endregion // Helpers

        #region Expand/collapse list

        public void UpdateExpandedNodeList()
        {
            // Returns at once while SetExpandStatesFromList is running, so expansion changes made
            // while saved state is being applied are not written back halfway through.
            if (_inSetExpandStates)
            {
                return;
            }
            IList<string> nodeList = null;
            // Find out if we know this tree node.
            if (!_expandedNodes.TryGetValue(InternalGroupKey, out nodeList))
            {
                nodeList = new List<string>();
                _expandedNodes.Add(InternalGroupKey, nodeList);
            }
            nodeList.Clear();
            // RootNodeNoUpdate walks the current trimmed clone, whose flags match what the user
            // sees.
            AddExpandedNodeNamesRec(RootNodeNoUpdate, nodeList);
            WriteTreeStateToLibrarySettings();
        }

        public void UpdatePinnedNodeList()
        {
            // Same as UpdateExpandedNodeList, for pin flags; returns at once while
            // SetPinnedNodeStatesFromList is running.
            if (_inSetPinnedNodeStates)
            {
                return;
            }
            IList<string> nodeList = null;
            // Find out if we know this tree node.
            if (!_pinnedNodes.TryGetValue(InternalGroupKey, out nodeList))
            {
                nodeList = new List<string>();
                _pinnedNodes.Add(InternalGroupKey, nodeList);
            }
            nodeList.Clear();
            AddPinnedNodeNamesRec(RootNodeNoUpdate, nodeList);
            WriteTreeStateToLibrarySettings();
        }

        void AddExpandedNodeNamesRec(GroupTreeNode node, IList<string> nodeList)
        {
            // Depth-first walk, parents before children, that records each expanded node's full
            // path.
            if (node.IsNodeExpanded)
            {
                nodeList.Add(node.FullPath);
            }
            foreach (GroupTreeNode child in node.Children)
            {
                AddExpandedNodeNamesRec(child, nodeList);
            }
        }

        void AddPinnedNodeNamesRec(GroupTreeNode node, IList<string> nodeList)
        {
            // Depth-first walk that records each pinned node's full path.
            if (node.IsPinned)
            {
                nodeList.Add(node.FullPath);
            }
            foreach (GroupTreeNode child in node.Children)
            {
                AddPinnedNodeNamesRec(child, nodeList);
            }
        }

        void SetExpandStatesFromList()
        {
            // With no saved list for the current key, expansion is left as it is; with a list,
            // every node not in it is collapsed.
            _inSetExpandStates = true;
            IList<string> nodeList = null;
            if (_expandedNodes.TryGetValue(InternalGroupKey, out nodeList))
            {
                SetExpandStatesRec(RootNode, nodeList);
            }
            // sfx don't collapse "container objects" - allow expanding to second level
            if (Filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.CreativeElements)
            {
                RootNode.IsExpandedAlways = true;
            }
            _inSetExpandStates = false;
        }

        void SetAllNodePinned()
        {
            // Pins the root and has it refresh pin state on all its children, without consulting
            // the saved pin list.
            RootNode.IsPinned = true;
            RootNode.RefreshPinAllChildren();
        }

        void SetPinnedNodeStatesFromList()
        {
            // The guard flag stops UpdatePinnedNodeList from saving while saved pins are being
            // applied; with no list for the key, pins are left as they are.
            _inSetPinnedNodeStates = true;
            IList<string> nodeList = null;
            if (_pinnedNodes.TryGetValue(InternalGroupKey, out nodeList))
            {
                SetPinnedNodeStatesRec(RootNode, nodeList);
            }
            _inSetPinnedNodeStates = false;
        }

        void SetExpandStatesRec(GroupTreeNode node, IList<string> nodeList)
        {

            // Every node is set, so nodes missing from the list are collapsed; each lookup
            // searches the list from the start.
            node.IsNodeExpanded = nodeList.Contains(node.FullPath);
            foreach (GroupTreeNode child in node.Children)
            {
                SetExpandStatesRec(child, nodeList);
            }
        }
        void SetPinnedNodeStatesRec(GroupTreeNode node, IList<string> nodeList)
        {

            node.IsPinned = nodeList.Contains(node.FullPath);
            foreach (GroupTreeNode child in node.Children)
            {
                SetPinnedNodeStatesRec(child, nodeList);
            }
        }

        void WriteTreeStateToLibrarySettings()
        {
            // Saves the expansion and pin lists of every group key, not only the current one,
            // under tags for this preset and tree, then the group key itself.
            DictionaryString dictStr = new DictionaryString();
            foreach (KeyValuePair<BrowserSortKey, IList<string>> pair in _expandedNodes)
            {
                dictStr.AddStringList(pair.Key.ToString(), pair.Value);
            }
            _settings.WriteSettingString(LibraryModel.SettingsCategory,
                GetExpandSettingsTag(LibPresetName), dictStr.ToString());

            dictStr = new DictionaryString();
            foreach (KeyValuePair<BrowserSortKey, IList<string>> pair in _pinnedNodes)
            {
                dictStr.AddStringList(pair.Key.ToString(), pair.Value);
            }
            _settings.WriteSettingString(LibraryModel.SettingsCategory,
                GetPinnedNodeSettingsTag(LibPresetName),  dictStr.ToString());

            WriteTreeGroupKeyToLibrarySettings();
        }

        void WriteTreeGroupKeyToLibrarySettings()
        {
            _settings.WriteSettingString(LibraryModel.SettingsCategory,
                GetGroupModeSettingsTag(LibPresetName), Enum.GetName(typeof(BrowserSortKey), InternalGroupKey));
        }

        void ReadTreeStateFromLibrarySettings(string presetName)
        {
            // Selection handling stays off while saved state is read, so selecting the saved node
            // neither rewrites settings nor filters the library again.
            _ignoreNodeSelectionChange = true;
            string dictString = _settings.ReadSettingString(LibraryModel.SettingsCategory, GetExpandSettingsTag(presetName), "");
            DictionaryString exList = new DictionaryString(dictString);
            // Loads the lists for every BrowserSortKey name found in settings; keys missing there
            // keep their lists in memory.
            foreach (BrowserSortKey key in Enum.GetValues(typeof(BrowserSortKey)))
            {
                IList<string> nodeList = exList.GetStringList(key.ToString(), null);
                if (nodeList != null)
                {
                    _expandedNodes[key] = nodeList;
                }
            }

            dictString = _settings.ReadSettingString(LibraryModel.SettingsCategory, 
                GetPinnedNodeSettingsTag(presetName), "");
            exList = new DictionaryString(dictString);
            foreach (BrowserSortKey key in Enum.GetValues(typeof(BrowserSortKey)))
            {
                IList<string> nodeList = exList.GetStringList(key.ToString(), null);
                if (nodeList != null)
                {
                    _pinnedNodes[key] = nodeList;
                }
            }

            string selectedNode = _settings.ReadSettingString(LibraryModel.SettingsCategory, GetSelectedNodeSettingsTag(presetName), "");
            // All nodes are deselected first, so only the saved node ends up selected.
            ClearTreeSelection();
            if (!string.IsNullOrEmpty(selectedNode))
            {
                string nodeTypeStr = ":" + Name + ":";
                int index = selectedNode.IndexOf(nodeTypeStr);
                if (index >= 0)
                {
                    // For the settings text ':A:x;:T:a/b;' and tree T, the search lands on ':T:'
                    // and the text up to the next ';' is 'a/b'.
                    int terminator = selectedNode.IndexOf(';', index + nodeTypeStr.Length);
                    if (terminator >= 0)
                    {
                        string fullPath = selectedNode.Substring(index + nodeTypeStr.Length, terminator - index - nodeTypeStr.Length);
                        List<GroupTreeNode> nodes = _treeBuilder.FindNode(fullPath);
                        if (nodes != null && nodes.Count > 0)
                        {
                            nodes[nodes.Count - 1].IsSelected = true;
                        }
                        else
                        {
                            // When the saved path is not found, handling is switched back on
                            // before the root is selected, so the handlers save and apply the root
                            // selection.
                            _ignoreNodeSelectionChange = false;
                            _treeBuilder.RootNode.IsSelected = true;
                        }
                    }
                }
            }
            _ignoreNodeSelectionChange = false;
        }

        string GetExpandSettingsTag(string presetName)
        {
            // Expansion, pin and group mode tags include the tree name; the selected-node tag does
            // not, so all trees of a preset share one selected-node string.
            return presetName + "_ExpandedNavNodes2_" + Name;
        }
        string GetPinnedNodeSettingsTag(string presetName)
        {
            return presetName + "_PinnedNodes2_" + Name;
        }
        string GetGroupModeSettingsTag(string presetName)
        {
            return presetName + "_GroupMode_" + Name;
        }
        string GetSelectedNodeSettingsTag(string presetName)
        {
            return presetName + "_SelectedNode2";
        }

        string LibPresetName
        {
            // Null when there is no current preset; tags then start directly with the separator,
            // e.g. '_GroupMode_T' for tree T.
            get { return LibraryModel.CurrentViewFilterPreset == null ? null : LibraryModel.CurrentViewFilterPreset.Name; }
        }

        #endregion // Expand/collapse list

        public string UnPinNodeFullPath
        {
            get { return unPinNodeFullPath; }
        }

        public void PinNode(string fullPath)
        {
            // Searches from RootNode, which may be the trimmed clone; a path that is not found
            // does nothing.
            GroupTreeNode node = RootNode.FindNode(fullPath);
            if(node != null)
            {
                node.PinCommand.Execute(null);
            }
        }

        string SelectedNodeSettingsTag
        {
            // Same tag as GetSelectedNodeSettingsTag(LibPresetName).
            get { return LibPresetName + "_SelectedNode2";}
        }

        /// <summary>
        /// Set by the constructor from the name suffix, or later through IsPinTree. It switches off
        /// database updates and makes every restore pin all nodes.
        /// </summary>
        bool isPinTree = false;
        public bool IsPinTree
        {
            get { return isPinTree; }
            set 
            { 
                if(isPinTree != value)
                {
                    isPinTree = value;
                }
            }
        }
        public bool IsCreativeElementsTree
        {
            get
            {
                return Filter.UiHints.ParentGroup == CustomFilterUiHints.MainGroup.CreativeElements;
            }
        }

        #region Data Members
        CustomFilterDescription _filter;
        bool _isContent;
        IAssetDbQuery _assetDbQuery;
        DispatcherTimer _updateTreeTimer;
        DispatcherTimer _rebuildTreeTimer;
        Dispatcher _dispatcher;
        Collection<GroupTreeNode> _rootNodeCollection;
        TreeBuilder<GroupTreeNode> _treeBuilder;
        GroupTreeNode _trimmedRoot;
        BrowserSortKey _groupKey;
        bool _inSetExpandStates;
        bool _inSetPinnedNodeStates;
        bool _ignoreNodeSelectionChange;
        bool _isHidden;
        bool _hideIfEmpty;
        bool _groupTreeInitialized;
        /// <summary>
        /// Static, so the path stored by any purchase music tree is shared by every instance.
        /// </summary>
        static string _TSMPurchased = string.Empty;
        /// <summary>
        /// Looked up once when the type is first used and shared by all instances.
        /// </summary>
        static ISettings _settings = PublicInterface.Get<ISettings>();
        /// <summary>
        /// Set once AddRecordGroups has created a new-effect group; OnAssetDbChanged checks it
        /// before forcing a rebuild for a new effect.
        /// </summary>
        bool bHasNewEffect = false;
        /// <summary>
        /// Matched with EndsWith in the constructor. It is public and not readonly, so changing it
        /// affects only models built afterwards.
        /// </summary>
        public static string PinTreeNameSuffix="PIN";
        #endregion // Data Members
    }
}
