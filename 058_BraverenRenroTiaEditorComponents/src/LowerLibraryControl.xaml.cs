/*
 * WPF control for the lower library browser whose height is a whole number of rows: the scroll
 * viewer is the group panel's row height times VisibleRowCount, and it is resized whenever the
 * panel changes size. A change tracker built in the constructor raises installed and released
 * events for the media library model in DataContext. On install the control subscribes to the
 * model's selected-items notifications, gives the model its dispatcher, then enables and runs a
 * view update. On release it drops that subscription.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public partial class LowerLibraryControl : UserControl, IModelChangeTrackerTarget<LowerLibraryControl>
    {
        private SelectionModel<uint> _selectionModel;
        private ModelChangeTracker<LowerLibraryControl> _libModelTracker;
        private int _visibleRowCount = 1;

        /// <summary>
        /// Runs once for the type before the first instance is built, so the tracker's type-level
        /// Init precedes every constructor.
        /// </summary>
        static LowerLibraryControl()
        {
            ModelChangeTracker<LowerLibraryControl>.Init();
        }

        public int VisibleRowCount
        {
            get { return _visibleRowCount; }
            set
            {
                _visibleRowCount = value;
                // Example: a row height of 40 and a value of 3 give a scroll viewer 120 high.
                scrollViewer.Height = lowerLibBrowserGroupPanel.RowHeight * value;
            }
        }

        private MediaLibraryModel LibModel
        {
            // Null when DataContext is unset or is not a MediaLibraryModel; the install handler
            // dereferences it, so a MediaLibraryModel must be in DataContext by then.
            get { return DataContext as MediaLibraryModel; }
        }

        public ModelChangeTracker<LowerLibraryControl> ChangeTracker
        {
            get { return _libModelTracker; }
        }

        public LowerLibraryControl()
        {
            InitializeComponent();
            _libModelTracker = new ModelChangeTracker<LowerLibraryControl>(this, null);
            _libModelTracker.ModelHandlerInstalled += OnModelHandlerInstalled;
            _libModelTracker.ModelHandlerReleased += OnModelHandlerReleased;
        }

        private void OnGroupPanelSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-applies the current row count each time the panel size changes, so the height
            // follows the panel's row height.
            VisibleRowCount = _visibleRowCount;
        }

        private void OnModelHandlerInstalled(object sender, System.EventArgs e)
        {
            // Kept in a field so the release handler detaches from the same object it attached to.
            _selectionModel = LibModel.SelectionModel;
            if (_selectionModel != null)
            {
                ((INotifyPropertyChanged)_selectionModel.SelectedItems).PropertyChanged += OnSelectionModelPropertyChanged;
            }
            LibModel.UiDispatcher = Dispatcher;
            LibModel.IsUpdateViewEnabled = true;
            LibModel.UpdateViewImmediate(false);
        }

        private void OnModelHandlerReleased(object sender, ReleaseModelEventArgs e)
        {
            if (_selectionModel != null)
            {
                ((INotifyPropertyChanged)_selectionModel.SelectedItems).PropertyChanged -= OnSelectionModelPropertyChanged;
            }
        }

        private void OnSelectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
