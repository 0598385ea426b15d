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
    /// This model is used for tags that are organized in a tag tree.
    /// In addition to the tags a tag tree is managed in this model.
    /// Switches may control the GUI representation.
    /// </summary>
    /// <remarks>
    /// Eine Anzeige-Abfrage für Tag-Descriptions liefert für ein Tag ohne Description eine POST_MODEL-DB-Exception
    /// Move or copy a tag to a tag
    /// </remarks>
    public class HierarchicalTagEditorModel : TagEditorModel
    {
        #region [FIELD _treeBuilder]

        private TreeBuilder<Tag> _treeBuilder;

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
        public HierarchicalTagEditorModel(string sysTagClassId)
            : base(sysTagClassId)
        {
        }

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        public HierarchicalTagEditorModel()
            : base()
        {
        }

        #endregion




        #region [METHOD   QueryMoveTags]

        /// <summary>
        /// Queries whether the elements in __sourceTags__ may be moved to a
        /// new parent tag __targetParentTag__.
        /// </summary>
        public bool QueryMoveTags(IList<Tag> sourceTags, Tag targetParentTag)
        {
            // Check for null pointer
            if (sourceTags == null)
                return false;

            // Check for name collisions
            HashSet<string> destinations = new HashSet<string>();
            // Every source subtree is expanded into its new full paths first, so two sources whose
            // subtrees would land on the same destination path are rejected before any rename
            // runs.
            foreach (Tag sourceTag in sourceTags)
            {
                List<StringPair> names = GetMoveTagTreeNames( sourceTag, targetParentTag );
                foreach ( StringPair node in names )
                {
                    // A repeated destination means two renames would target one path; the whole
                    // batch is refused rather than partly applied.
                    if ( destinations.Contains( node.Dest ) )
                        return false;
                    destinations.Add( node.Dest );
                }
            }

            // The loop and same-parent checks run only after the collision check, so both must
            // pass; one failing tag rejects the batch.
            foreach (Tag tag in sourceTags)
            {
                if (!QueryMoveTag(tag, targetParentTag))
                    return false;
            }
            return true;
        }
        #endregion

        #region [METHOD   QueryMoveSelectedTagsTo]

        /// <summary>
        /// Queries whether the selected tags may be moved to a
        /// new parent tag __targetParentTag__
        /// </summary>
        public bool QueryMoveSelectedTagsTo(Tag targetParentTag)
        {
            List<Tag> list = new List<Tag>(FilterSelectionModel.SelectedItems);
            return QueryMoveTags(list, targetParentTag);
        }
        #endregion

        #region [METHOD   QueryMoveTag]

        /// <summary>
        /// Queries whether the element __sourceTag__ may be moved to a
        /// new parent tag __targetTag__.
        /// Actually the tags are not renamed. This is done after closing of this dialog
        /// by MoveTag() with the results of QueryMoveTag().
        /// </summary>
        public bool QueryMoveTag(Tag sourceTag, Tag targetTag)
        {
            // Null is accepted as root.
            if (targetTag == null)
            {
                // Moving to the root (null target) is refused for a tag with an empty Path, since
                // it is already at the top level.
                if (string.IsNullOrEmpty(sourceTag.Path))
                    return false;
            }
            else
            {
                // The subtree includes the source itself, so dropping a tag onto itself or onto
                // any descendant is rejected as a loop.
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

        #region [METHOD   MoveTags]

        /// <summary>
        /// Moves the elements in __sourceTags__ to a new parent tag
        /// __targetParentTag__ if the operation had been validated with 
        /// QueryMoveTags().
        /// </summary>
        /// <returns>success</returns>
        public bool MoveTags(IList<Tag> sourceTags, Tag targetParentTag)
        {
            // Validation is repeated here, so a caller cannot skip QueryMoveTags; nothing is
            // renamed when it fails.
            if (!QueryMoveTags(sourceTags, targetParentTag))
                return false;

            // Each tag is renamed in turn; a failure in RenameTag part way leaves earlier tags
            // already moved.
            foreach (Tag tag in sourceTags)
            {
                // A tag inside another source tag's subtree moves along with that subtree.
                if (!IsInOtherSubTree(tag, sourceTags))
                    MoveTagTree(tag, targetParentTag);
            }

            return true;
        }
        #endregion

        #region [METHOD   MoveTag]

        /// <summary>
        /// Moves the element __sourceTag__ to a new parent tag
        /// __targetParentTag__ if the operation had been validated with 
        /// QueryMoveTag().
        /// </summary>
        /// <returns>success</returns>
        public bool MoveTag(Tag sourceTag, Tag targetParentTag)
        {
            if (!QueryMoveTag(sourceTag, targetParentTag))
                return false;

            MoveTagTree(sourceTag, targetParentTag);

            return true;
        }
        #endregion

        #region [METHOD   MoveSelectedTagsTo]

        /// <summary>
        /// Moves the selected tags to a new parent tag __targetParentTag__ 
        /// if the operation had been validated with 
        /// QueryMoveTags().
        /// </summary>
        /// <returns>success</returns>
        public bool MoveSelectedTagsTo(Tag targetParentTag)
        {
            List<Tag> list = new List<Tag>(FilterSelectionModel.SelectedItems);
            return MoveTags(list, targetParentTag);
        }
        #endregion



        #region [METHOD   MoveTag]

        /// <summary>
        /// Moves Tag __sourceTag__ to new parent tag __targetParentTag__.
        /// </summary>
        private void MoveTagTree(Tag tagTree, Tag newParent)
        {
            // Names are computed before any rename, so the list reflects the tree as it was before
            // this move.
            List<StringPair> names = GetMoveTagTreeNames( tagTree, newParent );
            foreach (StringPair node in names)
            {
                // One rename per node in the subtree, parent and descendants alike, each from its
                // old full path to its new one.
                RenameTag(node.Source, node.Dest);
            }
        }

        /// <summary>
        /// Computes the new pathnames after moving the subtree __tagTree__
        /// to new parent __newParent__.
        /// </summary>
        private List<StringPair> GetMoveTagTreeNames( Tag tagTree, Tag newParent )
        {
            List<StringPair> list = new List<StringPair>();
            // Each node's new path is derived from its current FullPath by replacing the moved
            // tag's Path prefix with the new parent's FullPath.
            List<Tag> tags = TreeBuilder<Tag>.EnumSubTree(tagTree);
            foreach ( Tag node in tags )
            {
                // Compute new paths
                string dest;
                // root + xxx
                if (string.IsNullOrEmpty(tagTree.Path))
                {
                    // newroot + root + xxx
                    if ( newParent != null )
                        dest = newParent.FullPath + TreeNode.PathSeparator + node.FullPath;
                    // root + xxx => xxx
                    else
                        dest = node.FullPath;
                }
                else if ( newParent != null )   // yyy + root + xxx -> yyy + newroot + xxx
                {
                    // The first occurrence of the source Path is replaced; e.g. node "a/b/c" with
                    // Path "a" moved under "x/y" gives "x/y/b/c".
                    int i = node.FullPath.IndexOf( tagTree.Path );
                    dest = node.FullPath.Substring( 0, i ) + newParent.FullPath + node.FullPath.Substring( i + tagTree.Path.Length );
                }
                else //root + xxx -> xxx
                    dest = node.FullPath.Remove( 0, tagTree.Path.Length + 1 );

                StringPair pair = new StringPair();
                pair.Source = node.FullPath;
                pair.Dest = dest;
                list.Add( pair );

            }

            return list;
        }

        #endregion

        /// <summary>
        /// Creates a hierarchical tag.
        /// </summary>
        protected override Tag CreateTag()
        {
            return new Tag(this, true);
        }

        /// <summary>
        /// Adds or renames the selected tag.
        /// </summary>
        protected override void AddTagExec(object tagObj)
        {
            string tag = tagObj as string;
            // The path separator is passed along so the command can split the label into tag
            // levels.
            IAssetDbAddTagPathCmd cmd = CreateCommand<IAssetDbAddTagPathCmd>();
            cmd.Tag = tag;
            cmd.SysTagClassId = SystemTagClassId;
            cmd.PathSeparator = TreeNode.PathSeparator;
            CommandSequence.Execute(cmd);

            // Listeners are notified right after the command runs, unlike the bin model, which
            // waits for the tree update.
            SendAddTagExecuted(tag);
        }

        /// <summary>
        /// Updates the local lists of added and removed tags.
        /// </summary>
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
                delegate(Tag a, Tag b)
                {
                    return String.Compare(a.Label, b.Label, true);
                }
            );

            foreach (Tag tag in removedTags)
            {
                List<Tag> nodes = _treeBuilder.FindNode(tag.Label);
                // FindNode returns the path of nodes from the root down; the last entry is
                // unlinked from the one before it, and a top-level match (a single entry) is not
                // removed.
                if (nodes != null && nodes.Count > 1)
                {
                    int i = nodes.Count - 1;
                    nodes[i - 1].Children.Remove(nodes[i]);
                }
            }

            foreach (Tag tag in newTags)
            {
                // Labels already present are skipped, so repeated updates do not add duplicate
                // nodes.
                if (_treeBuilder.FindNode(tag.Label) == null)
                {
                    _treeBuilder.AddNodeInstance(tag.Label, tag);
                }
            }
        }

        /// <summary>
        /// Deletes the selected tags.
        /// </summary>
        protected override void DeleteTagExec(object tagObj)
        {
            Tag tag = tagObj as Tag;
            if (tag == null)
                return;

            // Deleting a tag also deletes every tag beneath it.
            List<Tag> tags = TreeBuilder<Tag>.EnumSubTree(tag);

            List<string> list = new List<string>(tags.Count);
            foreach (Tag t in tags)
                list.Add(t.Label);

            DeleteTags(list);
        }

        /// <summary>
        /// Deletes the selected tags.
        /// </summary>
        protected override void DeleteSelectedTagsExec(object param)
        {
            // A set is used because overlapping selections, such as a parent and its child, would
            // otherwise list the same label twice.
            HashSet<string> set = new HashSet<string>();

            foreach (Tag tag in FilterSelectionModel.SelectedItems)
            {
                List<Tag> tags = TreeBuilder<Tag>.EnumSubTree(tag);
                foreach (Tag t in tags)
                    set.Add(t.Label);
            }

            IAssetDbDeleteTagsCmd cmd = CreateCommand<IAssetDbDeleteTagsCmd>();
            cmd.Tags = new List<string>(set);
            cmd.SysTagClassId = SystemTagClassId;
            CommandSequence.Execute(cmd);
        }

        /// <summary>
        /// Loads the settings and stores it in the instance variables.
        /// </summary>
        /// <remarks>Do not show "Tag hierarchy" in storyboard tag editor</remarks>
        protected override void LoadSettings()
        {
            // Never read SetttingCategory.TagEditor : settings are now predefined in EditorConfigSchema.xml
        }

        /// <summary>
        /// Saves the settings from the instance variables.
        /// </summary>
        protected override void SaveSettings()
        {
            // Never save SetttingCategory.TagEditor : settings are now predefined in EditorConfigSchema.xml
        }

        /// <inheritdoc />
        public override bool IsLibraryFilteringByTagsEnabled()
        {
            return true;
        }
    }

}
