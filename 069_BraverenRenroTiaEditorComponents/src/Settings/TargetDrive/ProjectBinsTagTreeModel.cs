/*
 * Keeps a sorted tree of project-bin system tags read from the asset database and tracks the bin
 * chosen for export. The constructor creates a command sequence, a sorted TreeBuilder and the
 * query service, then publishes the instance as IProjectBinsTagTreeModel. Activate and
 * RefreshTagTree rebuild the tree and raise the "Activate" or "UpdateSelectedTag" notifications,
 * which the tree view control uses to restore its selection. AddNewTag runs a database command,
 * inserts the tag into the tree, makes it the only filter selection and stores its label through
 * SelectedTag.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.EditorComponents.MediaBrowser;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public class ProjectBinsTagTreeModel : TagEditorModel,IProjectBinsTagTreeModel
    {
        /// <summary>
        /// Its RootNode is exposed as TagTree. The builder is created in the constructor, and
        /// UpdateTagsOverride creates it again if it is still null when that method runs.
        /// </summary>
        private TreeBuilder<Tag> _treeBuilder;
        private IAssetDbQuery _assetDbQuery;
        private Tag _selectedTag;

        public ProjectBinsTagTreeModel():base(SystemTagsClass.ProjectBin)
        {
            ICommandSequenceManager seqMgr = PublicInterface.Get<ICommandSequenceManager>();
            // The command sequence uses the current WPF Application's dispatcher for
            // notifications, so a running Application is required when this model is constructed.
            ICommandSequence seq = seqMgr.CreateCommandSequence("ProjectBinsTreeTag", true, new WPFCommandNotificationDispatcher(System.Windows.Application.Current.Dispatcher));
            // Assigned through base because this class's CommandSequence setter discards values.
            base.CommandSequence = seq;
            _treeBuilder = new TreeBuilder<Tag>();
            _treeBuilder.IsSorted = true;
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            PublicInterface.Publish<IProjectBinsTagTreeModel>(this);
        }
        public void InitTagTree()
        {
            // If the root has no Children collection, the method returns early, leaving the tree
            // and _selectedTag as they were.
            if (TagTree.Children == null)
            {
                return;
            }
            
            TagTree.Children.Clear();
            
            // Copied into a list because the tags are enumerated twice below.
            List<String> allTagList = new List<String>(_assetDbQuery.GetSystemTags(SystemTagsClass.ProjectBin));
            // The first pass adds only the default sample bin, whose label equals the translated
            // "createProjectBinSamplesTag", via AddNodeInstance. The second pass adds every other
            // label via AddProjrctBinNodeInstance, so the default bin is always inserted first.
            foreach (String tagText in allTagList)
            {
                if(IsProjectBinsDefaultBin(tagText))
                {
                    Tag tag = CreateTag();
                    if (tag != null)
                    {
                        tag.Label = tagText;
                        _treeBuilder.AddNodeInstance(tag.Label, tag);
                    }
                }
            }

            foreach (String tagText in allTagList)
            {
                if (!IsProjectBinsDefaultBin(tagText))
                {
                    Tag tag = CreateTag();
                    if (tag != null)
                    {
                        tag.Label = tagText;
                        _treeBuilder.AddProjrctBinNodeInstance(tag.Label, tag);
                    }
                }
            }
            // The selection is cleared after a rebuild. The view control restores it from the
            // stored JalreVia.ProjectBinSelectTag label.
            _selectedTag = null;
        }
        public override void Activate()
        {
            base.Activate();
            // The tree is rebuilt before the notification, so handlers of "Activate" already see
            // the new children.
            InitTagTree(); 
            OnPropertyChanged("Activate");
        }
        public override ICommandSequence CommandSequence
        {
            get
            {
                return base.CommandSequence;
            }
            // Values assigned through this property, including any assignment made by the base
            // class, are ignored; only the constructor's base.CommandSequence assignment takes
            // effect.
            set { }
        }
        private bool IsProjectBinsDefaultBin(string binLabel)
        {
            // Uses exact, case-sensitive equality with the translated label.
            if (StringTranslator.GetString("createProjectBinSamplesTag") == binLabel)
            {
                return true;
            }
            return false;
        }
        public Tag TagTree
        {
            get { return _treeBuilder.RootNode; }
        }

        public Tag SelectedTag
        {
            get { return _selectedTag; }
            set
            {
                // Only real changes take effect. Setting null clears the field but leaves
                // ExportProjectBinsTag at its last label.
                if (_selectedTag != value)
                {
                    _selectedTag = value;
                    if (_selectedTag != null)
                    {
                        JalreVia.ExportProjectBinsTag = _selectedTag.Label;
                    }
                }
            }
        }

        public void AddNewTag(string label)
        {
            // A null or empty label runs no command and changes nothing.
            if (string.IsNullOrEmpty(label))
            {
                return;
            }
            IAssetDbAddTagPathCmd pcmd = CreateCommand<IAssetDbAddTagPathCmd>();
            pcmd.Tag = label;
            pcmd.SysTagClassId = SystemTagClassId;
            pcmd.PathSeparator = TreeNode.PathSeparator;
            // The database command runs first, then the local tree and selection are updated, and
            // then the add-tag notification is sent.
            CommandSequence.Execute(pcmd);
            AddProjectBinsTag(label);
            SendAddTagExecuted(label);
        }

        public bool IsContainProjectBinsTag(string labelName)
        {
            // FindNode returns null when no node has this label.
            return _treeBuilder.FindNode(labelName) != null;
        }

        public string Description
        {
            get { return "Project Bins Tag Tree Model"; }
        }

        protected override void AddTagExec(object tagObj)
        {
            // A non-string argument becomes null, so AddNewTag returns without effect.
            string label = tagObj as string;
            AddNewTag(label);
        }

        private void AddProjectBinsTag(string label)
        {
            Tag tag = CreateTag();
            if (tag != null)
            {
                tag.Label = label;
                List<Tag> addTags = new List<Tag>();
                addTags.Add(tag);
                // Routed through UpdateTagsOverride with an empty removal list. That method adds
                // the node only if no node with this label is already in the tree.
                UpdateTagsOverride(addTags, new List<Tag>());
                // Clearing before adding leaves the new tag as the only filter selection. The view
                // control's SelectionChanged handler then stores its label.
                FilterSelectionModel.SelectedItems.Clear();
                FilterSelectionModel.SelectedItems.Add(tag);
                SelectedTag = tag;
            }
        }

        protected override void UpdateTagsOverride(List<Tag> addedTags, List<Tag> removedTags)
        {
            if (_treeBuilder == null)
            {
                _treeBuilder = new TreeBuilder<Tag>();
                _treeBuilder.IsSorted = true;
            }
            base.UpdateTagsOverride(addedTags, removedTags);

            // Works on a copy so the caller's list is not reordered. Labels are sorted
            // case-insensitively, so "beta" and "Alpha" are processed as "Alpha", "beta".
            List<Tag> addedTagsCopy = new List<Tag>(addedTags);
            addedTagsCopy.Sort(delegate(Tag a, Tag b)
                {
                    return string.Compare(a.Label, b.Label, true);
                }
            );
            foreach (Tag removedTag in removedTags)
            {
                List<Tag> removedTagList = _treeBuilder.FindNode(removedTag.Label);
                // FindNode gives a list of tags, and the last tag is removed from the Children of
                // the one before it. With [root, binX], lastIndex is 1 and root.Children loses
                // binX. A list of one entry removes nothing.
                if (removedTagList != null && removedTagList.Count > 1)
                {
                    int lastIndex = removedTagList.Count - 1;
                    removedTagList[lastIndex - 1].Children.Remove(removedTagList[lastIndex]);
                }
            }
            foreach (Tag tag in addedTagsCopy)
            {
                // Tags whose label already has a node are skipped, which keeps labels unique in
                // the tree.
                if(_treeBuilder.FindNode(tag.Label) == null)
                {
                    _treeBuilder.AddProjrctBinNodeInstance(tag.Label, tag);
                }
            }
        }

        public override bool Shutdown()
        {
            return base.Shutdown();
        }

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
        }

        public override bool IsLibraryFilteringByTagsEnabled()
        {
            // Always true, so library filtering by these tags is enabled.
            return true;
        }

        public void RefreshTagTree()
        {
            InitTagTree();
            // The view control handles "UpdateSelectedTag" exactly like "Activate".
            OnPropertyChanged("UpdateSelectedTag");
        }
    }
}
