/*
 * Defines a tree node that stores its position as a path plus a name, keeps reference counts, and
 * raises PropertyChanged for the changes it tracks. Its Children collection sets each added
 * child's Parent and clears it on removal. Pinning flows both ways: toggling a node pushes its
 * state to all descendants, and each ancestor is pinned exactly when all of its children are.
 * Default-pinned nodes are locked as pinned. GetClonePinSubTree collects clones of pinned leaf
 * nodes.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class TreeNode : INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Always creates a plain TreeNode and copies only the fields CopyFrom handles; subclasses
        /// can override it.
        /// </summary>
        public virtual object Clone()
        {
            var node = new TreeNode();
            node.CopyFrom(this);
            return node;
        }

        private ObservableCollection<TreeNode> _children;
        private TreeNode _parent;
        private string _label;
        private int _count;
        private int _totalCount;
        private bool _isPinned = false;
        private bool _isDefaultPin = false;
        private ICommand _pinCommand = null;

        public event PropertyChangedEventHandler PropertyChanged;

        // Public methods

        public static char PathSeparator
        {
            get { return '/'; }
        }

        /// <summary>
        /// Static, so turning it off silences RaisePropertyChanged on every node in the process,
        /// not on one node.
        /// </summary>
        public static bool NotifyChanges
        {
            get { return _notifyChanges; }
            set { _notifyChanges = value; }
        }

        public int Count
        {
            get { return _count; }
            set 
            {
                _count = value;
                RaisePropertyChanged("Count");
            }
        }

        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                _totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }

        public int Level { get; set; }

        private string _name = "";
        private string _path = "";

        public TreeNode() 
        {
            _pinCommand = new ModelCommand(OnPinExec, null);
        }

        public TreeNode(string name)
        {
            this.FullPath = name;
            _pinCommand = new ModelCommand(OnPinExec, null);
        }

        public TreeNode Parent
        {
            get { return _parent; }
            private set
            {
                _parent = value;
                RaisePropertyChanged("Parent");
            }
        }

        public ObservableCollection<TreeNode> Children
        {
            // Created lazily on first read with the parent-tracking handler attached, so reading
            // Children never returns null.
            get
            {
                if (_children == null)
                {
                    _children = new ObservableCollection<TreeNode>();
                    _children.CollectionChanged += OnChildrenCollectionChanged;
                    RaisePropertyChanged("Children");
                }
                return _children;
            }
            set
            {
                // Moves the handler from the old collection to the new one; the Parent of items in
                // either collection is not changed here.
                if (_children != null)
                    _children.CollectionChanged -= OnChildrenCollectionChanged;
                _children = value;
                if (_children != null)
                    _children.CollectionChanged += OnChildrenCollectionChanged;
                RaisePropertyChanged("Children");
            }
        }

        public string FullPath
        {
            get
            {
                if (!String.IsNullOrEmpty(_path))
                {
                    return _path + PathSeparator.ToString() + _name;
                }
                else
                {
                    return _name;
                }

            }
            set
            {
                // Splits at the last separator and trims leading separators from the path part.
                // Example: "a/b/c" gives Path "a/b" and Name "c", and the getter rebuilds "a/b/c";
                // "/a/b" gives Path "a" and Name "b", so the getter returns "a/b".
                int i = value.LastIndexOf(PathSeparator);
                if (i >= 0)
                {
                    _path = value.Substring(0, i).TrimStart(PathSeparator);
                    _name = value.Substring(i + 1);
                }
                else
                {
                    _path = "";
                    _name = value;
                }
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Label");
                RaisePropertyChanged("FullPath");
                RaisePropertyChanged("Path");
            }
        }

        public string Name
        {
            get { return _name; }
        }

        public string DisplayName
        {
            // Falls back to Name when no label is set or the label is empty. The setter raises no
            // change notification.
            get { return String.IsNullOrEmpty(_label) ? Name : _label; }
            set
            {
                if (_label != value)
                {
                    _label = value;
                }
            }
        }

        public string Path
        {
            get { return _path; }
        }

        //shallow copy
        public void CopyFrom(TreeNode otherNode)
        {
            // Copies counts, name, path and pin flags only; children, parent, label, Level and the
            // pin command are left as they are.
            _count = otherNode._count;
            _totalCount = otherNode._totalCount;
            _name = otherNode._name;
            _path = otherNode._path;
            _isPinned = otherNode._isPinned;
            _isDefaultPin = otherNode._isDefaultPin;
        }

        // Private methods and atributes
        private static bool _notifyChanges = true;

        public void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null && _notifyChanges)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handles only the first item of Add and Remove events, which is enough for single
            // Add, Insert and Remove calls. Other actions, such as Reset from Clear, leave Parent
            // unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    TreeNode node = e.NewItems[0] as TreeNode;
                    node.Parent = this;
                    break;
                }
                case NotifyCollectionChangedAction.Remove:
                {
                    TreeNode node = e.OldItems[0] as TreeNode;
                    node.Parent = null;
                    break;
                }

            }
        }

        public bool IsPinned
        {
            get { return _isPinned; }
            set 
            {
                // Ignored while the node is default-pinned, and raises IsPinned only when the
                // value really changes.
                if (!_isDefaultPin && _isPinned != value)
                {
                    _isPinned = value;
                    this.RaisePropertyChanged("IsPinned");
                }
            }
        }

        public bool IsDefaultPin
        {
            get { return _isDefaultPin; }
            set
            {
                if (_isDefaultPin != value)
                {
                    _isDefaultPin = value;
                    // Turning default pin on also forces the node to pinned. Turning it off leaves
                    // the node pinned but lets IsPinned change again.
                    if (_isDefaultPin)
                    {
                        _isPinned = true;
                        this.RaisePropertyChanged("IsPinned");
                    }
                }
            }
        }

        //set all this treeNode and its children to default pin, and unable to change
        public void SetDefaultPinTree(bool isDefaultPin)
        {
            this.IsDefaultPin = isDefaultPin;
            foreach(var t in this.Children)
            {
                t.SetDefaultPinTree(isDefaultPin);
            }
        }

        public ICommand PinCommand
        {
            get
            {
                return _pinCommand;
            }
        }

        /// <summary>
        /// Runs through PinCommand. The "RefreshTree" notification reaches a TreeBuilder's
        /// PropertyChanged when this node is subscribed to it.
        /// </summary>
        void OnPinExec(object param)
        {
            //change self pin state
            IsPinned = !IsPinned;
            //change all children's state
            RefreshPinAllChildren();
            //change all parents' state
            RefreshPinAllParent();
            //refresh all node's binding source
            RaisePropertyChanged("RefreshTree");
        }

        public void RefreshPinAllChildren()
        {
            foreach (var t in this.Children)
            {
                // Descendants that are default-pinned keep true, because the IsPinned setter
                // ignores them.
                t.IsPinned = this._isPinned;
                t.RefreshPinAllChildren();
            }
        }

        private void RefreshPinAllParent()
        {
            TreeNode p = Parent;
            if (p != null)
            {
                // Example: a parent with children [pinned, unpinned] becomes unpinned; once both
                // are pinned it becomes pinned, and the check repeats on its own parent up to the
                // root.
                bool allPinned = true;
                foreach(TreeNode t in p.Children)
                {
                    if (!t.IsPinned)
                    {
                        allPinned = false;
                        break;
                    }
                }
                p.IsPinned = allPinned;
                p.RefreshPinAllParent();
            }
        }

        /// <summary>
        /// Returns a flat list of clones of pinned leaves anywhere below this node. Folder nodes
        /// are never included themselves, only searched. Example: children [x pinned leaf, y with
        /// leaves z pinned and w unpinned] give [clone of x, clone of z].
        /// </summary>
        public List<TreeNode> GetClonePinSubTree()
        {

            List<TreeNode> pinedTreeNodes = new List<TreeNode>();
            foreach (var item in this.Children)
            {
                if(item.Children == null || item.Children.Count == 0)
                {
                    if (item.IsPinned)
                    {
                        var cloneTreeNode = item.Clone() as TreeNode;
                        pinedTreeNodes.Add(cloneTreeNode);
                    }
                }
                else
                {
                    pinedTreeNodes = pinedTreeNodes.Concat(item.GetClonePinSubTree()).ToList();
                }
            }

            return pinedTreeNodes;
        }
    }
}
