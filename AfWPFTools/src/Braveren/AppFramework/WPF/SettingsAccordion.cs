using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A list of settings panels whose panels can be dragged into another order.
    /// </summary>
    public class SettingsAccordion : ItemsControl
    {
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register(
            "ContentTemplate", typeof(DataTemplate), typeof(SettingsAccordion), new PropertyMetadata(null));

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public event CanDragEventHandler CanDrag;

        public event DraggingEventHandler BeginDrag;

        public event CanDropEventHandler CanDrop;

        public event DroppedEventHandler Dropped;

        /// <summary>
        /// Raised when panels are opened (selected) or closed.
        /// </summary>
        public event NotifyCollectionChangedEventHandler SelectedItemsChanged;

        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();

        private readonly DragManager _dragManager;
        private readonly DropManager _dropManager;

        public SettingsAccordion()
        {
            _dragManager = new DragManager(this);
            _dragManager.CanDrag += delegate(object sender, CanDragEventArgs e) { if (CanDrag != null) CanDrag(this, e); };
            _dragManager.BeginDrag += delegate(object sender, DraggingEventArgs e) { if (BeginDrag != null) BeginDrag(this, e); };
            _dropManager = new DropManager(this);
            _dropManager.CanDrop += delegate(object sender, DropEventArgs e) { if (CanDrop != null) CanDrop(this, e); };
            _dropManager.Dropped += delegate(object sender, DropEventArgs e) { if (Dropped != null) Dropped(this, e); };
            _selectedItems.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e) { if (SelectedItemsChanged != null) SelectedItemsChanged(this, e); };
        }

        /// <summary>
        /// The items whose panels are open.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        /// <summary>
        /// The index of the first open item, -1 for none; setting it opens that item's panel alone
        /// (-1 or an index out of range closes all).
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedItems.Count == 0 ? -1 : Items.IndexOf(_selectedItems[0]); }
            set
            {
                _selectedItems.Clear();
                if (value >= 0 && value < Items.Count)
                {
                    _selectedItems.Add(Items[value]);
                }
            }
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // An item that leaves the list is no longer open.
            for (int i = _selectedItems.Count - 1; i >= 0; i--)
            {
                if (!Items.Contains(_selectedItems[i]))
                {
                    _selectedItems.RemoveAt(i);
                }
            }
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
