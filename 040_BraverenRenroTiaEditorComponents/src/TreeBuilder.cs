/*
 * Builds and maintains a tree of TNode objects from separator-delimited paths, keeping reference
 * counts per node. Adding a path creates missing nodes and increments TotalCount along the whole
 * path and Count on the last node. Removing a path decrements them and prunes childless nodes
 * whose TotalCount reaches zero. Optional sorted insertion orders siblings case-insensitively by
 * name. Every node added through the builder is subscribed to OnNodePropertyChanged, so one
 * PropertyChanged event on the builder reports changes from all nodes, with the node as sender.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TreeBuilder<TNode> : INotifyPropertyChanged where TNode : TreeNode, new()
    {
        private TNode _root = null;
        /// <summary>
        /// Read only when a new node is inserted; setting it does not reorder children that already
        /// exist.
        /// </summary>
        private bool _sorted = false;

        public event PropertyChangedEventHandler PropertyChanged;

        // Public methods

        public TNode RootNode
        {
            get { return _root; }
        }

        public bool IsSorted
        {
            get { return _sorted; }
            set { _sorted = value; }
        }


        /// <summary>
        /// Clear runs here, so RootNode is never null.
        /// </summary>
        public TreeBuilder()
        {
            Clear();
        }

        /// <summary>
        /// The number of leading root children that AddProjrctBinNodeInstance keeps in front when
        /// sorting.
        /// </summary>
        private static int DefaultProjectBinNodeNum = 1;
        public void Clear()
        {
            if (_root != null)
                _root.PropertyChanged -= OnNodePropertyChanged;

            // The root's FullPath "root" gives it Name "root" and an empty Path. FindNode compares
            // against this name.
            _root = new TNode();
            _root.FullPath = "root";
            _root.PropertyChanged += OnNodePropertyChanged;
        }

        public void AddNode(string fullNodePath)
        {
            AddNode(fullNodePath, null);
        }

        public void AddNode(string fullNodePath, Action<TNode, int> nodeInitAction)
        {
            AddNode(fullNodePath, nodeInitAction, 1);
        }

        /// <summary>
        /// Empty segments are dropped, so "a//b/" and "/a/b" both become ["a","b"].
        /// addedReferencesCount is added to TotalCount of the root and of every node on the path,
        /// and to Count of the last node.
        /// </summary>
        public void AddNode(string fullNodePath, Action<TNode, int> nodeInitAction, int addedReferencesCount)
        {
            string[] path = fullNodePath.Split(new char[] { TreeNode.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            AddRefPathToTreeRec(path, 0, _root, null, null, false, nodeInitAction, addedReferencesCount);
        }

        public void AddNodeInstance(string fullNodePath, TNode node)
        {
            AddNodeInstance(fullNodePath, node, TreeNode.PathSeparator);
        }

        public void AddNodeInstance(string fullNodePath, TNode node, char separator)
        {
            string[] path = fullNodePath.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            AddRefPathToTreeRec(path, 0, _root, node, null, false, null, 1);
        }

        /// <summary>
        /// Adds the node straight under the root, with FullPath and DisplayName set to name;
        /// reference counts are not touched. Example: with sorting on and root children [first,
        /// "b", "d"], adding "c" skips index 0, passes "b", and inserts before "d" at index 2.
        /// </summary>
        public void AddProjrctBinNodeInstance(string name, TNode node)
        {
            int startIndex = 0;
            if (_root != null && _root.Children != null && _root.Children.Count >= DefaultProjectBinNodeNum)
            {
                startIndex = DefaultProjectBinNodeNum;
            }
            AddRefPathToProjectBinRec(name, _root, node, startIndex);
        }

        private void AddRefPathToProjectBinRec(string name, TNode node, TNode addNode, int startNodeIndex)
        {
            TNode treeNode = default(TNode);

            // A name containing '/' is split by the FullPath setter, so Name is only the text
            // after the last separator.
            treeNode = addNode != null ? addNode : new TNode();
            treeNode.FullPath = name;
            treeNode.DisplayName = name;
            
            treeNode.PropertyChanged += OnNodePropertyChanged;
            // insert node
            if (_sorted)
            {
                int index = 0;
                bool bInserted = false;
                foreach (TreeNode sibling in node.Children)
                {
                    if (index < startNodeIndex)
                    {
                        index++;
                        continue;
                    }
                    if (String.Compare(sibling.Name, treeNode.Name, true) >= 0)
                    {
                        node.Children.Insert(index, treeNode);
                        bInserted = true;
                        break;
                    }
                    index++;
                }
                if (!bInserted)
                    node.Children.Add(treeNode);
            }
            else
            {
                node.Children.Add(treeNode);
            }
        }

        public void InsertNodeInstance(string fullNodePath, TNode node, TNode insertRelativeNode, bool insertBefore)
        {
            string[] path = fullNodePath.Split(new char[] { TreeNode.PathSeparator }, StringSplitOptions.RemoveEmptyEntries);
            AddRefPathToTreeRec(path, 0, _root, node, insertRelativeNode, insertBefore, null, 1);
        }

        public void RemoveNode(string fullNodePath)
        {
            RemoveNode(fullNodePath, TreeNode.PathSeparator);
        }

        public void RemoveNode(string fullNodePath, char separator)
        {
            string[] path = fullNodePath.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            UnrefRemovePathFromTreeRec(path, 0, _root);
        }

        /// <summary>
        /// Returns the subtree in pre-order, starting with node itself.
        /// </summary>
        public static List<TNode> EnumSubTree(TNode node)
        {
            List<TNode> nodes = new List<TNode>();
            EnumSubTreeRec(node, nodes);
            return nodes;
        }

        private static void EnumSubTreeRec(TNode node, List<TNode> nodes)
        {
            nodes.Add(node);

            foreach (var child in node.Children)
            {
                // The cast requires every child in the subtree to be a TNode; any other TreeNode
                // throws InvalidCastException.
                TNode childNode = (TNode)child;
                EnumSubTreeRec(childNode, nodes);
            }
        }

        public void VisitNodes(Action<TNode> visitAction)
        {
            VisitNodes(_root, visitAction);
        }

        /// <summary>
        /// Pre-order and recursive: the action runs on a parent before its children.
        /// </summary>
        public void VisitNodes(TNode node, Action<TNode> visitAction)
        {
            visitAction(node);
            foreach (TreeNode n in node.Children)
            {
                var childNode = (TNode)n;
                VisitNodes(childNode, visitAction);
            }
        }

        /// <summary>
        /// Returns the nodes from the root down to the match, root first. Matching is
        /// case-insensitive, and null is returned as soon as a segment has no matching child. A
        /// path equal to the root's name, or one with no segments, returns just the root.
        /// </summary>
        public List<TNode> FindNode(string nodePath, char separator)
        {
            string[] path = nodePath.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            var list = new List<TNode>();
            var node = _root;
            list.Add(node);
            if (nodePath == _root.Name)
            {
                return list;
            }
            for (int i = 0; i < path.Length; i++)
            {
                bool search = false;
                foreach (TreeNode child in node.Children)
                {
                    TNode childTNdoe = (TNode)child;
                    if (String.Compare(path[i], childTNdoe.Name, true) == 0)
                    {
                        node = childTNdoe;
                        list.Add(node);
                        search = true;
                        break;
                    }
                }
                if (!search)
                    return null;
            }
            return list;
        }

        public List<TNode> FindNode(string nodePath)
        {
            return FindNode(nodePath, TreeNode.PathSeparator);
        }

        // Private methods

        //将某节点的子父节点，父父节点...加入树中
        private void AddRefPathToTreeRec(string[] names, int dirIndex, TNode node, TNode addNode, TNode insertRelativeNode, bool insertBefore, Action<TNode,int> nodeInitAction, int addedRefCount)
        {
            // Runs before the end check, so every node on the path, the root included, gets the
            // added count. Example: AddNode("a/b") on an empty tree leaves root, "a" and "b" each
            // with TotalCount 1, and only "b" with Count 1; a second call makes these 2.
            node.TotalCount += addedRefCount;
            if (dirIndex == names.Length)
            {
                node.Count += addedRefCount;
                return;
            }


            TNode treeNode = default(TNode);

            // Segments match existing children case-insensitively, so "A" and "a" resolve to the
            // same node.
            foreach (TreeNode child in node.Children)
            {
                TNode tChild = (TNode)child;
                if (String.Compare(tChild.Name, names[dirIndex], true) == 0)
                {
                    treeNode = tChild;
                    break;
                }
            }

            if (treeNode == null)
            {
                if (addNode != null)
                {
                    // A supplied node can only be the final segment. If an intermediate node is
                    // missing, the walk stops here without creating it.
                    if (dirIndex < names.Length - 1)    //addNode should append to last node
                        return;
                    //参数中可以事先创建节点 放到指定的路径下
                    treeNode = addNode;
                }
                else
                {
                    treeNode = new TNode();
                }
                // FullPath is rebuilt from the segments up to this depth, so "x/y" gets FullPath
                // "x/y", Name "y", Path "x".
                treeNode.FullPath = String.Join(TreeNode.PathSeparator.ToString(), names, 0, dirIndex + 1);
                // The helper receives the full path with '/' turned into '\' together with the
                // node's Name.
                treeNode.DisplayName = Braveren.RenroTia.ElromexTools.FilePathHelper.GetDisplayName(treeNode.FullPath.Replace("/","\\"), treeNode.Name);

                // Only for nodes created here, not for a supplied node. Level is 1-based, while
                // the action receives the 0-based segment index.
                if (addNode == null && nodeInitAction != null)
                {
                    treeNode.Level = dirIndex + 1;
                    nodeInitAction(treeNode, dirIndex);
                }

                treeNode.PropertyChanged += OnNodePropertyChanged;

                // The check sits inside the creation branch, so the exception is raised only when
                // a new node has to be inserted.
                if (_sorted && insertRelativeNode != null)
                    throw new Exception("TreeBuilder::AddRefPathToTreeRec - cannot insert node when sorted option is turned on");

                // insert node
                if (_sorted)
                {
                    int index = 0;
                    bool bInserted = false;
                    foreach (TreeNode sibling in node.Children)
                    {
                        // Inserts in front of the first sibling whose name is equal or greater,
                        // ignoring case. If none is, the node is appended.
                        if (String.Compare(sibling.Name, treeNode.Name, true) >= 0)
                        {
                            node.Children.Insert(index, treeNode);
                            bInserted = true;
                            break;
                        }
                        index++;
                    }
                    if (!bInserted)
                        node.Children.Add(treeNode);
                }
                else if (insertRelativeNode != null)
                {
                    int index = 0;
                    foreach (TreeNode tempNode in node.Children)
                    {
                        if (tempNode == insertRelativeNode)
                        {
                            if (insertBefore)
                            {
                                node.Children.Insert(index, treeNode);
                            }
                            else
                            {
                                // For "after", a relative node in last place means an append.
                                // Example: with children [x, y] and y as the relative node, index
                                // 1 equals Count-1, so the result is [x, y, new].
                                if (index >= node.Children.Count - 1)
                                {
                                    node.Children.Add(treeNode);
                                }
                                else
                                {
                                    node.Children.Insert(index + 1, treeNode);
                                }
                            }
                            break;
                        }
                        index++;
                    }
                }
                else
                {
                    node.Children.Add(treeNode);
                }
            }

            // Recurses with the node just found or created, so the counts of a node that already
            // existed are also updated.
            AddRefPathToTreeRec(names, dirIndex + 1, treeNode, addNode, insertRelativeNode, insertBefore, nodeInitAction, addedRefCount);
        }

        //将所有在DirNode中存在的names节点路径（bin/star.mp4）的Count -1、并将Count为0的节点移除
        private void UnrefRemovePathFromTreeRec(string[] names, int dirIndex, TNode node)
        {
            // Every child whose name matches is visited, not just the first, so differently cased
            // duplicates are all unreferenced.
            if (dirIndex < names.Length)
            {
                foreach (TreeNode child in node.Children)
                {
                    TNode childNode = (TNode)child;
                    if (String.Compare(childNode.Name, names[dirIndex], true) == 0)
                    {
                        UnrefRemovePathFromTreeRec(names, dirIndex + 1, childNode);
                    }
                }
            }
            else
            {
                node.Count--;
            }
            // Decremented on every node the call reaches, including the root, whether or not the
            // rest of the path exists.
            node.TotalCount--;

            // Removals are collected and applied after the loop, because removing from the
            // ObservableCollection while enumerating it throws. Example: after one AddNode("a/b"),
            // RemoveNode("a/b") brings "b" to 0 and removes it from "a"; "a" then has TotalCount 0
            // and no children, so the root removes it too.
            List<TNode> emptyChildren = new List<TNode>();
            foreach (TreeNode child in node.Children)
            {
                TNode childNode = (TNode)child;
                if (childNode.TotalCount == 0 && childNode.Children.Count == 0 && childNode.DisplayName != StringTranslator.GetString("effectfavorites")) //mediabrowser effectfavorites folder not delete
                {
                    emptyChildren.Add(childNode);
                    childNode.PropertyChanged -= OnNodePropertyChanged;
                }
            }
            foreach (TNode child in emptyChildren)
            {
                node.Children.Remove(child);
            }
        }

        // pass through the nodes changed notifications to the tree
        private void OnNodePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(sender, e);
        }

        /// <summary>
        /// The subtree is attached as given, with no counting or sorting. Every node in it is
        /// subscribed so its changes also reach PropertyChanged.
        /// </summary>
        public void AddPinSubTrees(TreeNode pinSubTree)
        {
            this.RootNode.Children.Add(pinSubTree);
            SetTreePropertyChanged(pinSubTree);
        }

        private void SetTreePropertyChanged(TreeNode tree)
        {
            if (tree == null)
                return;
            tree.PropertyChanged += OnNodePropertyChanged;
            foreach (TreeNode r in tree.Children)
            {
                SetTreePropertyChanged(r);
            }
        }
    }
}
