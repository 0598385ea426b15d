/*
 * Turns clicks on the media library's column headers into sort, visibility and order changes on
 * the MediaLibraryModel taken from the DataContext. A ModelChangeTracker raises installed and
 * released events as models come and go; the handlers hook and unhook the model's Columns
 * collection and refresh each column's sorting flags. Sort-key or sort-order changes reported by
 * the model rewrite every column's IsSorting and SortOrder. Header reordering, the right-click
 * column chooser and grid left-button releases each save the ColumnHeaders options block.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for ColumnHeaderControl.xaml
    /// </summary>
    public partial class ColumnHeaderControl : UserControl, IModelChangeTrackerTarget<ColumnHeaderControl>
    {
        /// <summary>
        /// Created in the constructor and exposed through ChangeTracker for the
        /// IModelChangeTrackerTarget contract.
        /// </summary>
        ModelChangeTracker<ColumnHeaderControl> _tracker;
        /// <summary>
        /// Null whenever the DataContext is missing or is not a MediaLibraryModel.
        /// </summary>
        MediaLibraryModel Model
        {
            get { return DataContext as MediaLibraryModel; }
        }

        public ModelChangeTracker<ColumnHeaderControl> ChangeTracker
        {
            get { return _tracker; }
        }

        /// <summary>
        /// Runs once for the type, before the first instance builds its tracker.
        /// </summary>
        static ColumnHeaderControl()
        {
            ModelChangeTracker<ColumnHeaderControl>.Init();
        }

        /// <summary>
        /// The installed and released handlers pair up so that only the current model's Columns
        /// collection carries this control's handler.
        /// </summary>
        public ColumnHeaderControl()
        {
            InitializeComponent();
            _tracker = new ModelChangeTracker<ColumnHeaderControl>(this, OnModelPropertyChanged);
            _tracker.ModelHandlerInstalled += OnModelHandlerInstalled;
            _tracker.ModelHandlerReleased += OnModelHandlerReleased;
        }

        /// <summary>
        /// Ignores every other property; only the sort key and sort order affect the header's sort
        /// indicators.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SortKey" || e.PropertyName == "SortOrder")
            {
                InitSortingColumnFromModel();
            }
        }

        /// <summary>
        /// Hooks the column collection so reordering headers saves the column layout, then syncs
        /// sort flags for the new model.
        /// </summary>
        void OnModelHandlerInstalled(object sender, System.EventArgs e)
        {
            if (null != Model && null != Model.Columns)
            {
                Model.Columns.CollectionChanged += OnHeaderItemsCollectionChanged;
                InitSortingColumnFromModel();
            }
        }

        void OnModelHandlerReleased(object sender, ReleaseModelEventArgs e)
        {
            // DataContext already points to the new model here, so the released one is taken
            // from the event args.
            MediaLibraryModel model = e.Model as MediaLibraryModel;
            if (null == model || null == model.Columns)
            {
                return;
            }
            model.Columns.CollectionChanged -= OnHeaderItemsCollectionChanged;
        }

        /// <summary>
        /// Fires for any change to the columns collection, such as a drag reorder, and persists the
        /// new layout at once.
        /// </summary>
        void OnHeaderItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Model.SaveOptions(LibraryOptionsBlock.ColumnHeaders);
        }

        /// <summary>
        /// Headers can only be dragged sideways and dropped to reorder.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            BraverenListBox listBox = columnHeaderListBox;
            listBox.AllowDragFlags = DragFlags.Allow | DragFlags.HorizontalOnly | DragFlags.AnimateDropTarget | DragFlags.LockHorizontalMovement;
            listBox.AllowDropFlags = DropFlags.AllowReorder;
        }

        private void OnHeaderRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            headerChooserPopup.IsOpen = true;
        }

        /// <summary>
        /// Closing the popup raises its Closed event, which writes the checkbox states back to the
        /// columns.
        /// </summary>
        private void OnColumnChooserMouseLeave(object sender, RoutedEventArgs e)
        {
            Popup popup = sender as Popup;
            popup.IsOpen = false;
        }

        /// <summary>
        /// Rebuilds the menu on each opening so it reflects current visibility; only optional
        /// columns get an item, in collection order.
        /// </summary>
        private void OnColumnChooserOpened(object sender, System.EventArgs e)
        {
            Popup popup = sender as Popup;
            Menu menu = popup.Child as Menu;

            menu.Items.Clear();

            if (null == Model.Columns)
            {
                return;
            }

            foreach (IBrowserColumnModel columnModel in Model.Columns)
            {
                if (columnModel.IsOptional)
                {
                    var menuItem = new MenuItem();
                    menuItem.Header = columnModel.ColumnLabel;
                    menuItem.IsCheckable = true;
                    menuItem.IsChecked = columnModel.IsVisible;
                    menu.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Relies on the menu items having been created in the same order as the optional columns
        /// in OnColumnChooserOpened, so the running index pairs each item with its column; with
        /// three optional columns, items 0 to 2 map to them in turn.
        /// </summary>
        private void OnColumnChooserClosed(object sender, System.EventArgs e)
        {
            Popup popup = sender as Popup;
            Menu menu = popup.Child as Menu;

            int menuItemIdx = 0;

            if (null != Model.Columns)
            {
                foreach (IBrowserColumnModel columnModel in Model.Columns)
                {
                    if (columnModel.IsOptional)
                    {
                        columnModel.IsVisible = (menu.Items[menuItemIdx++] as MenuItem).IsChecked;
                    }
                }
            }
            // Saves even when the column collection is null.
            Model.SaveOptions(LibraryOptionsBlock.ColumnHeaders);
        }

        /// <summary>
        /// Together these tell a click apart from a drag: a press arms the flag and records where
        /// it happened.
        /// </summary>
        bool _buttonPressed = false;
        Point _buttonPressPosition;

        private void OnColumnMouseDown(object sender, MouseButtonEventArgs e)
        {
            _buttonPressed = true;
            _buttonPressPosition = e.GetPosition(this);
        }

        /// <summary>
        /// Any movement away from the press point, even one pixel, disarms the flag so a drag to
        /// reorder does not also change the sort.
        /// </summary>
        private void OnColumnMouseMove(object sender, MouseEventArgs e)
        {
            if (_buttonPressed && (e.GetPosition(this) != _buttonPressPosition))
            {
                _buttonPressed = false;
            }
        }

        private void OnColumnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if( _buttonPressed)
            {
                OnColumnClick(sender, e);
            }
        }

        /// <summary>
        /// Clicking the column that already sorts flips its direction, so Ascending becomes
        /// Descending; clicking any other column makes its SortKey the current key and starts
        /// Ascending.
        /// </summary>
        private void OnColumnClick(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is expected to be the column model it displays.
            IBrowserColumnModel columnModel = (sender as FrameworkElement).DataContext as IBrowserColumnModel;

            if (columnModel.IsSorting)
            {
                ListSortDirection sortOrder = columnModel.SortOrder == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                Model.SortOrder = sortOrder;
            }
            else
            {
                Model.CurrentSortKey = columnModel.SortKey;
                Model.SortOrder = ListSortDirection.Ascending;
            }
        }

        /// <summary>
        /// Marks exactly the columns whose SortKey equals the model's CurrentSortKey as sorting and
        /// copies the model's direction onto them; all others are cleared.
        /// </summary>
        void InitSortingColumnFromModel()
        {
            if (null == Model.Columns)
            {
                return;
            }

            foreach (IBrowserColumnModel columnModel in Model.Columns)
            {
                if (columnModel.SortKey == Model.CurrentSortKey)
                {
                    columnModel.IsSorting = true;
                    columnModel.SortOrder = Model.SortOrder;
                }
                else
                {
                    columnModel.IsSorting = false;
                }
            }
        }

        /// <summary>
        /// Saves the column header options after every left-button release on the grid, whatever
        /// changed.
        /// </summary>
        private void OnGridMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Model.SaveOptions(LibraryOptionsBlock.ColumnHeaders);
        }
    }

    /// <summary>
    /// Keeps a Grid's column count equal to a requested number; existing columns are kept and only
    /// the surplus at the end is added or removed.
    /// </summary>
    class GridColumnHelper
    {
        // XAML putting a textblock in the first column of a GridWrapPanel pushes the 
        // textblock outside the cell area. StackPanel works for first column, but GridWrapPanel
        // is necessary for "wrapping" button in each cell. To work around, we will create
        // a grid with a column for each textblock and assign a textblock to each grid column.
        // Add the grid to the first column of the GridWrapPanel.
        public static void SyncHeaderGridColumnCount(Grid grid, int newColumnCount)
        {
            // A null grid is silently ignored.
            if (null != grid)
            {
                int curColumnCount = grid.ColumnDefinitions.Count;
                // For example, going from 5 to 3 columns gives -2, and from 2 to 4 gives 2.
                int numToAdd = newColumnCount - curColumnCount;

                if (numToAdd > 0)
                {
                    for (int i = 0; i < numToAdd; ++i)
                    {
                        var gridCol = new ColumnDefinition();
                        // New columns size to their content.
                        gridCol.Width = GridLength.Auto;
                        grid.ColumnDefinitions.Add(gridCol);
                    }
                }
                else if (numToAdd < 0)
                {
                    // Removes from the end: with 5 columns and a target of 3 this is
                    // RemoveRange(3, 2), dropping the last two.
                    grid.ColumnDefinitions.RemoveRange(curColumnCount + numToAdd, -numToAdd);
                }
            }
        }
    }

    /// <summary>
    /// Plain data holder with public fields; nothing in this file reads or writes it.
    /// </summary>
    class BrowserGroupInfo
    {
        public int GroupIndex;
        public BrowserSortKey GroupKey;
        public string GroupName;
        public bool IsCollapsed;
        public int Index;
        public int ItemCount;
        public int SelectedCount;
        public System.Windows.Size HeaderSize;
    }
}
