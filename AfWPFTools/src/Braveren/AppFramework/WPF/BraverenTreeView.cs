using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A tree view that is a drag source and a drop target.
    /// </summary>
    public class BraverenTreeView : TreeView
    {
        /// <summary>
        /// The dragged node: its item and the items of the node that holds it.
        /// </summary>
        public class BraverenTreeViewDragData
        {
            public object Item { get; set; }

            public System.Collections.IList NodeItemsSource { get; set; }
        }

        /// <summary>
        /// The data format of the dragged nodes.
        /// </summary>
        public string DragDataFormat { get; set; }

        public DragFlags AllowDragFlags { get; set; }

        public DropFlags ControlDropFlags { get; set; }

        /// <summary>
        /// How far right of a node a drop lands beside its children rather than on it.
        /// </summary>
        public double BesideChildMargin { get; set; }

        /// <summary>
        /// The tree node (or the tree itself) that holds the node of the element.
        /// </summary>
        public ItemsControl GetParentNode(DependencyObject element)
        {
            TreeViewItem item = element as TreeViewItem ?? VisualTree.FindParent<TreeViewItem>(element);
            return item != null ? ItemsControl.ItemsControlFromItemContainer(item) : null;
        }
        public event CanDragEventHandler CanDrag;

        public event DraggingEventHandler BeginDrag;

        public event CanDropEventHandler CanDrop;

        public event DroppedEventHandler Dropped;

        private readonly DragManager _dragManager;
        private readonly DropManager _dropManager;

        public BraverenTreeView()
        {
            _dragManager = new DragManager(this);
            _dragManager.CanDrag += delegate(object sender, CanDragEventArgs e) { if (CanDrag != null) CanDrag(this, e); };
            _dragManager.BeginDrag += delegate(object sender, DraggingEventArgs e) { if (BeginDrag != null) BeginDrag(this, e); };
            _dropManager = new DropManager(this);
            _dropManager.CanDrop += delegate(object sender, DropEventArgs e) { if (CanDrop != null) CanDrop(this, e); };
            _dropManager.Dropped += delegate(object sender, DropEventArgs e) { if (Dropped != null) Dropped(this, e); };
        }

        public DragManager DragManager
        {
            get { return _dragManager; }
        }

        public DropManager DropManager
        {
            get { return _dropManager; }
        }

        public DropFlags AllowDropFlags
        {
            get { return _dropManager.AllowDropFlags; }
            set { _dropManager.AllowDropFlags = value; }
        }
    }
}
