/*
 * Holds the per-node state of a grouping tree: selection, expansion and new-media flags plus the
 * value range the node stands for, with each setter raising a property change only when the value
 * actually changes. Clone copies the base node state through CopyFrom and carries over selection,
 * expansion and the range, but not IsNew or the always-expanded flag. IsSubNodeSelected and
 * FindNode walk Children recursively, and their foreach loops cast every child to GroupTreeNode.
 */
using System.Collections.Generic;
using System.Windows;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class GroupTreeNode : TreeNode
    {
        public override object Clone()
        {
            GroupTreeNode GroupTreeNode = new GroupTreeNode();
            GroupTreeNode.CopyFrom(this);
            // Fields are written directly, so building the copy raises no property change
            // notifications.
            GroupTreeNode._selected = _selected;
            GroupTreeNode._isExpanded = _isExpanded;
            GroupTreeNode.ValueRange = ValueRange;
            return GroupTreeNode;
        }
        private bool _isNew;
        
        public GroupTreeNode()
        {
        }
		public GroupTreeNode(string name) : base(name)
		{
		}
        // IsSelected is "sticky" meaning that it should be kept during
        // a rebuild of the tree such that the selection can be restored.
        private bool _selected;
        public bool IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        // IsRootNode allows us to style the root node differently than its children
        public bool IsRootNode
        {
            get { return Parent == null; }
        }
        private bool _isExpanded;

        /// <summary>
        /// This property is NewFile/new media notification
        /// </summary>
        public bool IsNew
        {
            get
            {
                return _isNew;
            }

            set
            {
                if (_isNew != value)
                {
                    _isNew = value;
                    RaisePropertyChanged("IsNew");
                }
            }
        }

        /// <summary>
        /// Display text for a node whose media is unavailable: the full path, a space, then the
        /// translated suffix.
        /// </summary>
        public string FullPathMissing 
        {
            get { return FullPath + " " + StringTranslator.GetString("unavailableMediaString"); }
        }

        public bool IsSubNodeSelected
        {
            get
            {
                return FindSelectedNodeRec(Children);
            }
        }

        bool _isExpandedAlways = false;
        public bool IsNodeExpanded
        {
            get
            {
                return _isExpanded;    
            }
            set
            {
                // Once the always-expanded lock is on, false is turned into true: setting
                // IsNodeExpanded to false on such a node leaves _isExpanded true and raises
                // nothing.
                value = _isExpandedAlways || value;
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    RaisePropertyChanged("IsNodeExpanded");
                }
            }
        }

        // This will never turn off if set... should get automatically off with new sources tree
        public bool IsExpandedAlways
        {
            // Turning the lock on also expands the node through IsNodeExpanded; turning it off
            // only clears the lock and leaves the node expanded until it is collapsed explicitly.
            set
            {
                if (_isExpandedAlways != value)
                {
                    _isExpandedAlways = value;
                    if (_isExpandedAlways)
                    {
                        IsNodeExpanded = true;
                    }
                }
            }
        }

        public GroupValueRange ValueRange 
        { 
            get; 
            set;
        }

        /// <summary>
        /// Checks every node of one level before descending, so a selected direct child is found
        /// without searching any grandchildren; an empty sequence yields false.
        /// </summary>
        bool FindSelectedNodeRec(IEnumerable<TreeNode> nodes)
        {
            foreach (GroupTreeNode node in nodes)
            {
                if (node.IsSelected)
                {
                    return true;
                }
            }
            foreach (GroupTreeNode node in nodes)
            {
                if (FindSelectedNodeRec(node.Children))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depth-first search by exact, case-sensitive match on FullPath, starting with this node
        /// itself; returns null when nothing in the subtree matches.
        /// </summary>
        public GroupTreeNode FindNode(string fullPath)
        {
            if (fullPath.Equals(FullPath))
            {
                // Found it
                return this;
            }
            foreach (GroupTreeNode child in Children)
            {
                GroupTreeNode target = child.FindNode(fullPath);
                if (target != null)
                {
                    return target;
                }
            }
            return null;
        }

    }
}
