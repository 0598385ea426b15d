using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.EditorComponents.Util;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// This model is used for Project Bin tags that are organized in a tag tree.
    /// In addition to the tags a tag tree is managed in this model.
    /// Switches may control the GUI representation.
    /// </summary>
    /// <remarks>create a new binTagEditor with no Project structure hierarchy, Except of the inheriance the skeleton is same</remarks>
    public class ProjectBinTagEditorModel : TagEditorModel
    {
        #region [FIELD _treeBuilder]

        /// <summary>
        /// Builds and holds the bin tree; it is null until the first tag update.
        /// </summary>
        private TreeBuilder<Tag> _treeBuilder;
        /// <summary>
        /// Set when a bin is created and cleared once its tag arrives in an update, so the new bin
        /// can be announced and selected.
        /// </summary>
        private bool isSelectTag;

        #endregion

        #region [PROPERTY TagTree]

        /// <summary>
        /// The root tag of the tag tree
        /// </summary>
        public Tag TagTree
        {
            get { return _treeBuilder.RootNode; }
        }

        /// <summary>
        /// The corresponding tag to the single selected item in Tags.
        /// </summary>
        public Tag SelectedTag
        {
            get { return FindSelectedTag(TagTree); }
        }

        #endregion

        #region [LIFECYCLE]

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sysTagClassId">The tag class id of the tags to be managed.</param>
        /// <remarks>Tag Editor und User Settings</remarks>
        public ProjectBinTagEditorModel(string sysTagClassId)
            : base(sysTagClassId)
        {
        }

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        /// <remarks>Tag Editor und User Settings</remarks>
        public ProjectBinTagEditorModel()
            : base()
        {
        }

        #endregion

        #region [METHOD   AddTagExec]

        /// <summary>
        /// Adds or renames the selected tag.
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        protected override void AddTagExec(object tagObj)
        {
            string tag = tagObj as string;
            IAssetDbAddTagPathCmd cmd = CreateCommand<IAssetDbAddTagPathCmd>();
            cmd.Tag = tag;
            cmd.SysTagClassId = this.SystemTagClassId;
            cmd.PathSeparator = TreeNode.PathSeparator;
            CommandSequence.Execute(cmd);
            // Notification is deferred to UpdateTagsOverride because the new tag is not yet in the
            // tree when the command returns.
            isSelectTag = true;
        }

        #endregion

        #region [METHOD   UpdateTagsOverride]

        /// <summary>
        /// Updates the local lists of added and removed tags.
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        protected override void UpdateTagsOverride(List<Tag> addedTags, List<Tag> removedTags)
        {
            // The tree is created on the first update, so TagTree and SelectedTag are unusable
            // before tags have been loaded once.
            if (_treeBuilder == null)
            {
                _treeBuilder = new TreeBuilder<Tag>();
                _treeBuilder.IsSorted = true;
            }

            base.UpdateTagsOverride(addedTags, removedTags);

            // A copy is sorted so the caller's list keeps its order; labels are compared without
            // regard to case.
            List<Tag> newTags = new List<Tag>(addedTags);
            newTags.Sort(
                delegate (Tag a, Tag b)
                {
                    return String.Compare(a.Label, b.Label, true);
                }
            );

            foreach (Tag tag in removedTags)
            {
                List<Tag> nodes = this._treeBuilder.FindNode(tag.Label);
                // FindNode returns the path of nodes from the root down; the last entry is
                // unlinked from the one before it, and a top-level match is not removed.
                if (nodes != null && nodes.Count > 1)
                {
                    int i = nodes.Count - 1;
                    nodes[i - 1].Children.Remove(nodes[i]);
                }
            }

            // iterate the list of project bin first else we could not represent Samples bin as root anyway
            foreach (Tag tag in newTags)
            {
                // The default samples bin is inserted before all others, as the code comment above
                // notes.
                if (IsProjectBinsDefaultBin(tag.Label))
                {
                    if (_treeBuilder.FindNode(tag.Label) == null)
                    {
                        _treeBuilder.AddNodeInstance(tag.Label, tag);
                    }
                }
            }

            // handling other cases the proper arrangment of the bins in treeview
            foreach (Tag tag in newTags)
            {
                if (!IsProjectBinsDefaultBin(tag.Label))
                {
                    if (_treeBuilder.FindNode(tag.Label) == null)
                    {
                        // Other bins go through the project-bin insert so they are arranged
                        // relative to the default bin.
                        _treeBuilder.AddProjrctBinNodeInstance(tag.Label, tag);
                    }
                }
            }
            // Announces only when this update carries exactly one new tag; otherwise the flag
            // stays set for a later update.
            if (isSelectTag && newTags.Count == 1)
            {
                SendAddTagExecuted(newTags[0].Label);
                isSelectTag = false;
            }
        }

        /// <summary>
        /// Checks the label is for projectbin or samplebin tag
        /// </summary>
        /// <param name="binLabel">label of the tag</param>
        /// <returns></returns>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        bool IsProjectBinsDefaultBin(string binLabel)
        {
            // Compares with a translated string, so the match depends on the current UI language.
            if (StringTranslator.GetString("createProjectBinSamplesTag") == binLabel)
                return true;
            return false;
        }
        #endregion

        #region [METHOD   MoveTags]

        /// <summary>
        /// Moves the elements in __sourceTags__ to a new parent tag
        /// __targetParentTag__ if the operation had been validated with 
        /// QueryMoveTags().
        /// </summary>
        /// <returns>success</returns>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        public bool MoveTags(IList<Tag> sourceTags, Tag targetParentTag)
        {
            // Validation is repeated here; nothing is renamed when it fails, and a failing rename
            // part way leaves earlier tags moved.
            if (!QueryMoveTags(sourceTags, targetParentTag))
                return false;

            foreach (Tag tag in sourceTags)
            {
                // A tag inside another source tag's subtree moves along with that subtree.
                if (!IsInOtherSubTree(tag, sourceTags))
                    MoveTagTree(tag, targetParentTag);
            }

            return true;
        }

        #endregion

        #region [METHOD   GetMoveTagTreeNames]

        /// <summary>
        /// Computes the new pathnames after moving the subtree __tagTree__
        /// to new parent __newParent__.
        /// </summary>
        private List<StringPair> GetMoveTagTreeNames(Tag tagTree, Tag newParent)
        {
            List<StringPair> list = new List<StringPair>();
            // Each node's new path is derived from its FullPath by replacing the moved tag's Path
            // prefix with the new parent's FullPath.
            List<Tag> tags = TreeBuilder<Tag>.EnumSubTree(tagTree);
            foreach (Tag node in tags)
            {
                // Compute new paths
                string dest;
                // root + xxx
                if (string.IsNullOrEmpty(tagTree.Path))
                {
                    // newroot + root + xxx
                    if (newParent != null)
                        dest = newParent.FullPath + TreeNode.PathSeparator + node.FullPath;
                    // root + xxx => xxx
                    else
                        dest = node.FullPath;
                }
                else if (newParent != null)   // yyy + root + xxx -> yyy + newroot + xxx
                {
                    // The first occurrence of the source Path is replaced; e.g. "a/b/c" with Path
                    // "a" moved under "x/y" gives "x/y/b/c".
                    int i = node.FullPath.IndexOf(tagTree.Path);
                    dest = node.FullPath.Substring(0, i) + newParent.FullPath + node.FullPath.Substring(i + tagTree.Path.Length);
                }
                else //root + xxx -> xxx
                    dest = node.FullPath.Remove(0, tagTree.Path.Length + 1);

                StringPair pair = new StringPair();
                pair.Source = node.FullPath;
                pair.Dest = dest;
                list.Add(pair);

            }

            return list;
        }

        #endregion

        #region [METHOD   MoveTag]

        /// <summary>
        /// Moves Tag __sourceTag__ to new parent tag __targetParentTag__.
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        private void MoveTagTree(Tag tagTree, Tag newParent)
        {
            // Names are computed before any rename, so they reflect the tree before this move.
            List<StringPair> names = GetMoveTagTreeNames(tagTree, newParent);
            foreach (StringPair node in names)
            {
                RenameTag(node.Source, node.Dest);
            }
        }

        #endregion

        #region [METHOD   QueryMoveTag]

        /// <summary>
        /// Queries whether the element __sourceTag__ may be moved to a
        /// new parent tag __targetTag__.
        /// Actually the tags are not renamed. This is done after closing of this dialog
        /// by MoveTag() with the results of QueryMoveTag().
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        public bool QueryMoveTag(Tag sourceTag, Tag targetTag)
        {
            // Null is accepted as root.
            if (targetTag == null)
            {
                // Moving to the root is refused for a tag whose Path is empty, since it is already
                // at the top level.
                if (string.IsNullOrEmpty(sourceTag.Path))
                    return false;
            }
            else
            {
                // The subtree includes the source itself, so targeting it or any descendant is
                // rejected as a loop.
                List<Tag> tags = TreeBuilder<Tag>.EnumSubTree(sourceTag);

                // May we move tag1 to tag1.a? (this creates loop!)
                if (tags.Contains(targetTag))
                    return false;

                // May we move tag1 to tag1 (unnecessary move of src to dest)
                if (targetTag.Children.Contains(sourceTag))
                    return false;
            }
            return true;
        }

        #endregion

        #region [METHOD   QueryMoveTags]

        /// <summary>
        /// Queries whether the elements in __sourceTags__ may be moved to a
        /// new parent tag __targetParentTag__.
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        public bool QueryMoveTags(IList<Tag> sourceTags, Tag targetParentTag)
        {
            // Check for null pointer
            if (sourceTags == null)
                return false;

            // Check for name collisions
            HashSet<string> destinations = new HashSet<string>();
            // All destination paths from all sources are gathered first, so colliding subtrees are
            // rejected before any rename.
            foreach (Tag sourceTag in sourceTags)
            {
                List<StringPair> names = GetMoveTagTreeNames(sourceTag, targetParentTag);
                foreach (StringPair node in names)
                {
                    if (destinations.Contains(node.Dest))
                        return false;
                    destinations.Add(node.Dest);
                }
            }

            // Loop and same-parent checks run after the collision check; one failing tag rejects
            // the batch.
            foreach (Tag tag in sourceTags)
            {
                if (!QueryMoveTag(tag, targetParentTag))
                    return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// Creates a hierarchical tag.
        /// </summary>
        /// <remarks>Tag Editor und User Settings</remarks>
        protected override Tag CreateTag()
        {
            return new Tag(this, true);
        }
        /// <summary>
        /// Loads the settings and stores it in the instance variables.
        /// </summary>
        /// <remarks>UI: New settings page</remarks>
        /// <remarks>Tag Editor und User Settings</remarks>
        protected override void LoadSettings()
        {
            // Never read SetttingCategory.TagEditor : settings are now predefined in EditorConfigSchema.xml
        }

        /// <summary>
        /// Saves the settings from the instance variables.
        /// </summary>
        /// <remarks>UI: New settings page</remarks>
        /// <remarks>Tag Editor und User Settings</remarks>
        protected override void SaveSettings()
        {
            // Never save SetttingCategory.TagEditor : settings are now predefined in EditorConfigSchema.xml
        }

        /// <inheritdoc />
        public override bool IsLibraryFilteringByTagsEnabled()
        {
            return true;
        }

        /// <summary>
        /// behaviouralise ProjectBinTagEditor
        /// </summary>
        /// <remarks>display the newly created bin while creating a newly selected bin.(8.3.0 regression)</remarks>
        public bool IsProjectBin
        {
            get
            {
                return true;
            }
        }
    }
}
