/*
 * Makes one item in an audio list show hover and selection and start drags of the audio selection.
 * A ModelChangeTracker watches the item's DataContext and raises installed and released events,
 * which hook and unhook the owning SmartModel's property changes and its audio selection
 * collection. Whenever that selection collection changes, IsSelected is recomputed from this
 * item's Index. A DragManager drives the drag: it is allowed only from a Visual source. Starting a
 * drag puts the SmartModel's selected audio indices into the data object under the audio-items
 * format.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    /// <summary>
    /// Interaction logic for AudioBoxItem.xaml
    /// </summary>
    public partial class AudioBoxItem : UserControl, IModelChangeTrackerTarget<AudioBoxItem>
    {
        /// <summary>
        /// Runs once for the type, before any instance builds its own tracker in the constructor.
        /// </summary>
        static AudioBoxItem()
        {
            ModelChangeTracker<AudioBoxItem>.Init();
        }

        public AudioBoxItem()
        {
            InitializeComponent();

            // The tracker receives OnModelPropertyChanged as its callback; its installed and
            // released events below attach and detach the SmartModel handlers as the DataContext
            // changes.
            _tracker = new ModelChangeTracker<AudioBoxItem>(this, OnModelPropertyChanged);
            _tracker.ModelHandlerInstalled   += OnModelHandlerInstalled;
            _tracker.ModelHandlerReleased    += OnModelHandlerReleased;

            _dragManager = new DragManager(this);
            _dragManager.CanDrag     += OnDragManager_CanDrag;
            _dragManager.BeginDrag   += OnDragManager_BeginDrag;
            _dragManager.NoDrag      += OnDragManager_NoDrag;
            _dragManager.EndDrag     += OnDragManager_EndDrag;
        }


        /// <summary>
        /// Null whenever the DataContext is not a MediaItem, and every dependent property then
        /// yields null too.
        /// </summary>
        protected MediaItem MediaItemModel
        {
            get { return DataContext as MediaItem; }
        }

        protected SmartModel SmartModel
        {
            get
            {
                return MediaItemModel != null ? MediaItemModel.SmartModel : null;
            }
        }

        /// <summary>
        /// Holds the audio selection captured when the SmartModel handlers were installed, not a
        /// live lookup through the SmartModel.
        /// </summary>
        protected SelectionModel<uint> SelectionModel
        {
            get { return _selectionModel; }
        }

        #region IModelChangeTrackerTarget

        public ModelChangeTracker<AudioBoxItem> ChangeTracker
        {
            get { return _tracker; }
        }

        #endregion

        #region Dependency Properties

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsHover
        {
            get { return (bool)GetValue(IsHoverProperty); }
            set { SetValue(IsHoverProperty, value); }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Hover tracking is subscribed here and removed again in OnUnloaded, so the two handlers
        /// must stay paired.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            MouseEnter -= OnMouseEnter;
            MouseLeave -= OnMouseLeave;
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
            IsHover = true;
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            IsHover = false;
        }

        private void OnModelHandlerInstalled(object sender, EventArgs e)
        {
            InstallSmartModelHandlers(SmartModel);
        }

        /// <summary>
        /// Uses the model carried by the release event instead of the current DataContext to reach
        /// the SmartModel whose handlers are being removed.
        /// </summary>
        private void OnModelHandlerReleased(object sender, ReleaseModelEventArgs e)
        {
            ReleaseSourceModelHandlers((e.Model as MediaItem).SmartModel);
        }

        /// <summary>
        /// Subscribes to the model's property changes and to the SmartModel's audio selection
        /// collection. The selection model is stored in _selectionModel so that release can
        /// unsubscribe the same instance. With a null model nothing is hooked and _selectionModel
        /// keeps its earlier value.
        /// </summary>
        private void InstallSmartModelHandlers(SmartModel model)
        {
            if (model != null)
            {
                model.PropertyChanged += OnSmartModelPropertyChanged;
                _selectionModel = SmartModel.SelectionAudioModel;
                if (_selectionModel != null)
                {
                    _selectionModel.SelectedItems.CollectionChanged +=
                        OnSelectedItemsChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors InstallSmartModelHandlers; it removes the selection-collection handler through
        /// the stored _selectionModel.
        /// </summary>
        private void ReleaseSourceModelHandlers(SmartModel model)
        {
            if (model != null)
            {
                model.PropertyChanged -= OnSmartModelPropertyChanged;
                if (_selectionModel != null)
                {
                    _selectionModel.SelectedItems.CollectionChanged -=
                        OnSelectedItemsChanged;
                }
            }
        }

        protected void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        protected void OnSmartModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs only while subscribed, which happens only when _selectionModel was non-null. An
        /// item with no MediaItem DataContext is always shown as unselected.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            IsSelected = MediaItemModel != null &&
                SelectionModel.IsSelected(MediaItemModel.Index);
        }

        #endregion

        #region IDragManager

        /// <summary>
        /// Leaves CanDrag untouched unless the mouse event came from a Visual. In that case
        /// dragging is allowed and the NoDrag notification is turned off.
        /// </summary>
        private void OnDragManager_CanDrag(object sender, CanDragEventArgs e)
        {
            if (!(e.MouseButtonEventArgs.OriginalSource is Visual))
                return;

            e.WantNoDragEvent = false;
            e.CanDrag = true;
        }

        /// <summary>
        /// Builds the drag payload. The drag carries the whole audio selection only if this item is
        /// already part of it; otherwise the selection is replaced by this item alone. For example,
        /// with {2,5} selected, dragging item 5 sends {2,5}, while dragging item 7 first resets the
        /// selection to {7}. MediaBox recognises this data format and refuses it as a drop.
        /// </summary>
        private void OnDragManager_BeginDrag(object sender, DraggingEventArgs e)
        {
            AudioBoxItem control = sender as AudioBoxItem;
            if (control != null && control.DataContext != null)
            {
                e.AllowedEffects = DragDropEffects.Move;
                e.DragFeedback = new DragFeedbackControl(control);

                if (e.DataObject == null)
                    e.DataObject = new DataObject();

                MediaItem item = null;
                if (control.DataContext is MediaItem)
                {
                    item = control.DataContext as MediaItem;
                    if (SmartModel.SelectedAudioItems.Count == 0 ||
                                (SmartModel.SelectedAudioItems.Count > 0 && !SmartModel.SelectedAudioItems.Contains(item.Index)))
                    {
                        SmartModel.SelectedAudioItems.Clear();
                        SmartModel.SelectedAudioItems.Add(item.Index);
                    }
                }

                e.DataObject.SetData(
                            TransferingMetadata.AudioItemsListDataName,
                            SmartModel.SelectedAudioItems);
            }

            // Marks the mouse event handled even when no payload was built, for example when there
            // is no DataContext.
            e.MouseEventArgs.Handled = true;
        }

        private void OnDragManager_EndDrag(object sender, DraggingEventArgs e)
        { }

        private void OnDragManager_NoDrag(object sender, DraggingEventArgs e)
        { }


        #endregion
        #region Dependency Properties
        /// <summary>
        /// Both dependency properties default to false and are set only from code in this class: on
        /// selection changes and on mouse enter and leave.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
            typeof(bool), typeof(AudioBoxItem), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register("IsHover",
            typeof(bool), typeof(AudioBoxItem), new UIPropertyMetadata(false));

        #endregion

        private readonly DragManager _dragManager;
        private readonly ModelChangeTracker<AudioBoxItem> _tracker;
        private SelectionModel<uint> _selectionModel;
    }
}
