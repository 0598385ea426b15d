/*
 * Hosts the tag manager list, combining a selection adorner, drag and drop with rearranging turned
 * off, and delayed refreshes of tag match statistics. Loading runs once per load and unload cycle:
 * it builds the adorner only when the model has a ManagerSelectionModel, computes matches straight
 * away and subscribes to model changes. Changes to the selected objects or to the tags schedule
 * UpdateTagMatches through DelayedInvoke after 500 ms. Unloading detaches the adorner,
 * unsubscribes and shuts down drag and drop.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public partial class TagManagerControl : UserControl
    {
        private SelectionAdorner<TagListItem, Tag> _selectionAdorner;
        private TagEditorListSelectionInfo _selectionInfo;
        private TagListDragDrop _dragDrop;
        /// <summary>
        /// Guards against repeated Loaded events, which would otherwise subscribe the handler
        /// twice.
        /// </summary>
        private bool _isLoaded;
        private DelayedInvoke _delayedInvoke;

        /// <summary>
        /// Gives the same default view of the model's Tags that the sort control and drag and drop
        /// code sort and refresh.
        /// </summary>
        public ICollectionView TagCollectionView
        {
            get
            {
                TagEditorModel model = DataContext as TagEditorModel;
                return CollectionViewSource.GetDefaultView(model.Tags);
            }
        }

        public TagManagerControl()
        {
            InitializeComponent();

            _dragDrop = new TagListDragDrop();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!IsArrangeValid)
                return;

            if (_isLoaded)
                return;
            _isLoaded = true;

            TagEditorModel tagEditorModel = DataContext as TagEditorModel;

            if (tagEditorModel.ManagerSelectionModel != null)
            {
                _selectionInfo = new TagEditorListSelectionInfo(tagEditorModel);
                _selectionAdorner = new SelectionAdorner<TagListItem, Tag> (tagListBox, _selectionInfo, tagEditorModel.ManagerSelectionModel);
                // Selection is by click only: no lasso, selecting on mouse down and not while
                // dragging the mouse.
                _selectionAdorner.IsLassoEnabled = false;
                _selectionAdorner.ManualSelectionMode = SelectionAdornerSelectionMode.Control;
                _selectionAdorner.SelectOnPreviewMouseDown = true;
                _selectionAdorner.SelectOnMouseMove = false;
            }

            // The delay helper must exist before PropertyChanged is subscribed, because the
            // handler triggers it.
            _delayedInvoke = new DelayedInvoke(Dispatcher, DispatcherPriority.Normal);
            UpdateTagMatches();
            tagEditorModel.WantSimulatedMatchStats = false;

            tagEditorModel.PropertyChanged += OnTagEditorModelPropertyChanged;

            // Rearranging is turned off here, so only database object drops are accepted.
            _dragDrop.Init(DataContext as TagEditorModel, tagListBox, false);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoaded)
                return;

            if (_selectionAdorner != null)
            {
                _selectionAdorner.Detach();
                _selectionAdorner = null;
            }

            TagEditorModel tagEditorModel = DataContext as TagEditorModel;
            tagEditorModel.PropertyChanged -= OnTagEditorModelPropertyChanged;

            _dragDrop.Shutdown();
            _isLoaded = false;
        }

        private void OnTagEditorModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsLoaded is the framework's own flag, separate from _isLoaded.
            if (IsLoaded)
            {
                if (e.PropertyName == "SelectedDbObjects" || e.PropertyName == "Tags")
                {
                    // Defers the refresh by 500 ms instead of running it on every change
                    // notification.
                    _delayedInvoke.Trigger(TimeSpan.FromMilliseconds(500), UpdateTagMatches);
                }
            }
        }

        private void UpdateTagMatches()
        {
            TagEditorModel tagEditorModel = DataContext as TagEditorModel;
            tagEditorModel.UpdateTagMatchStats(tagEditorModel.SelectedDbObjects);        // update the Tags model, so the selection handling will have it
            tagEditorModel.SelectTagsMatching(TagMatchClass.All);  // When new items are selected, remember checked tags.
        }
    }
}
