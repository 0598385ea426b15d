/*
 * Shows one media entry (a MediaItem in DataContext) as a thumbnail tile, mirrors whether that
 * entry is selected, tracks mouse hover and starts drag-and-drop of the current selection. A
 * ModelChangeTracker watches the bound item. When it installs handlers, the control subscribes to
 * the item's SmartModel and to the selection model that matches the item's kind (audio or video).
 * When it releases them, it unsubscribes from the same objects. Selection changes flow from the
 * selection model into IsSelected, which then pulls keyboard focus to the tile, and a DragManager
 * supplies the drag callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    public partial class MediaBoxItem : UserControl, IModelChangeTrackerTarget<MediaBoxItem>
    {
        #region Private Members
        private readonly DragManager _dragManager;
        private readonly ModelChangeTracker<MediaBoxItem> _tracker;
        /// <summary>
        /// Selection model captured at install time, so that release detaches from the same object
        /// even if the item's kind is different by then.
        /// </summary>
        private SelectionModel<uint> _selectionModel;
        /// <summary>
        /// Starts true so the first successful install pulls the initial selection state, which
        /// would otherwise stay false until the selection next changed; it is cleared after that
        /// one use.
        /// </summary>
        private bool isNewlyAdded;

        #endregion

        /// <summary>
        /// Runs once for the MediaBoxItem type, before any instance builds its tracker in the
        /// constructor.
        /// </summary>
        static MediaBoxItem()
        {
            ModelChangeTracker<MediaBoxItem>.Init();
        }

        public MediaBoxItem()
        {
            InitializeComponent();

            //Is newly added,use to init adding
            isNewlyAdded = true;

            // OnModelPropertyChanged receives property changes of the bound item, while the
            // install and release events drive the SmartModel subscriptions.
            _tracker = new ModelChangeTracker<MediaBoxItem>(this, OnModelPropertyChanged);
            _tracker.ModelHandlerInstalled += OnModelHandlerInstalled;
            _tracker.ModelHandlerReleased += OnModelHandlerReleased;

            // Drag is tied to this control, so the sender seen in the drag callbacks is normally
            // this MediaBoxItem.
            _dragManager = new DragManager(this);
            _dragManager.CanDrag += OnDragManager_CanDrag;
            _dragManager.BeginDrag += OnDragManager_BeginDrag;
            _dragManager.NoDrag += OnDragManager_NoDrag;
            _dragManager.EndDrag += OnDragManager_EndDrag;
        }

        #region Models

        /// <summary>
        /// Null whenever DataContext is not a MediaItem, and every getter below then returns null
        /// as well.
        /// </summary>
        protected MediaItem MediaItemModel
        {
            get { return DataContext as MediaItem; }
        }

        protected SmartModel SmartModel
        {
            get { return MediaItemModel == null ? null : MediaItemModel.SmartModel; }
        }

        private SelectionModel<uint> SelectionModel
        {
            get => _selectionModel;
            set => _selectionModel = value;
        }

        /// <summary>
        /// Returns the SmartModel's selected indices for the item's kind. Anything that is not
        /// audio uses the video list: a picture item has IsAudio false, so it gets
        /// SelectedVideoItems.
        /// </summary>
        private IList<uint> SelectedItemsList
        {
            get
            {
                if (MediaItemModel == null)
                    return null;

                return MediaItemModel.IsAudio
                    ? SmartModel.SelectedAudioItems
                    : SmartModel.SelectedVideoItems;
            }
        }

        /// <summary>
        /// The drag-data key that matches SelectedItemsList, so a drop target can tell audio
        /// selections from video ones.
        /// </summary>
        private string ItemsListDataName
        {
            get
            {
                if (MediaItemModel == null)
                    return null;

                return MediaItemModel.IsAudio
                    ? TransferingMetadata.AudioItemsListDataName
                    : TransferingMetadata.VideoItemsListDataName;
            }
        }

        #endregion

        #region ChangeTracker

        public ModelChangeTracker<MediaBoxItem> ChangeTracker
        {
            get { return _tracker; }
        }

        #endregion

        #region IsSelected

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(MediaBoxItem),
                new UIPropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MediaBoxItem)d).OnIsSelectedChanged();
        }

        /// <summary>
        /// Shared by the IsSelected callback and the end of a selection change, so a tile that
        /// becomes selected takes focus. Being deselected never moves focus away.
        /// </summary>
        private void OnIsSelectedChanged()
        {
            if(IsSelected && IsFocused == false)
                Focus();
        }

        #endregion

        #region IsHover

        public static readonly DependencyProperty IsHoverProperty =
            DependencyProperty.Register("IsHover", typeof(bool), typeof(MediaBoxItem), new UIPropertyMetadata(false));

        public bool IsHover
        {
            get { return (bool)GetValue(IsHoverProperty); }
            set { SetValue(IsHoverProperty, value); }
        }

        #endregion

        #region Public / Protected Methods

        /// <summary>
        /// Picks the audio or video selection model on the same IsAudio test as SelectedItemsList,
        /// so the selection and its indices come from the same side.
        /// </summary>
        private SelectionModel<uint> GetSelectionModel()
        {
            if (MediaItemModel == null)
                return null;

            return MediaItemModel.IsAudio
                ? SmartModel.SelectionAudioModel
                : SmartModel.SelectionVideoModel;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Hover tracking is attached only while the control is loaded, and OnUnloaded removes
        /// exactly these two handlers again.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            MouseEnter -= OnMouseEnter;
            MouseLeave -= OnMouseLeave;
        }

        void OnMouseEnter(object sender, MouseEventArgs e)
        {
            IsHover = true;
        }

        void OnMouseLeave(object sender, MouseEventArgs e)
        {
            IsHover = false;
        }

        #endregion

        #region Handlers of Smart model

        private void OnModelHandlerInstalled(object sender, EventArgs e)
        {
            InstallSmartModelHandlers(SmartModel);
        }

        /// <summary>
        /// Reaches the SmartModel through the released model carried in the event args rather than
        /// through the current DataContext.
        /// </summary>
        private void OnModelHandlerReleased(object sender, ReleaseModelEventArgs e)
        {
            ReleaseSourceModelHandlers(((MediaItem)e.Model).SmartModel);
        }

        /// <summary>
        /// Does nothing when the item has no SmartModel. It caches the selection model first,
        /// because the handlers and the initial sync below both read the cached field.
        /// </summary>
        private void InstallSmartModelHandlers(SmartModel model)
        {
            if (model != null)
            {
                model.PropertyChanged += OnSmartModelPropertyChanged;

                SelectionModel = GetSelectionModel();
                if (SelectionModel != null)
                {
                    SelectionModel.SelectionChangeEnded += OnSelectionModelChangedEnded;
                    SelectionModel.SelectedItems.CollectionChanged += OnSelectedItemsChanged;

                    //Init SelectedItems if Newly Added
                    if (isNewlyAdded == true)
                    {
                        // OnSelectedItemsChanged ignores its sender and args, so placeholder
                        // objects are enough to force an immediate recompute of IsSelected.
                        this.OnSelectedItemsChanged(new object(), new NotifyBraverenCollectionChangedEventArgs(NotifyBraverenCollectionChangedAction.Add, new object()));
                        isNewlyAdded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the cached SelectionModel, which is the one chosen at install, but it
        /// leaves that field set.
        /// </summary>
        private void ReleaseSourceModelHandlers(SmartModel model)
        {
            if (model != null)
            {
                model.PropertyChanged -= OnSmartModelPropertyChanged;
                if (SelectionModel != null)
                {
                    SelectionModel.SelectionChangeEnded -= OnSelectionModelChangedEnded;
                    SelectionModel.SelectedItems.CollectionChanged -= OnSelectedItemsChanged;
                }
            }
        }

        /// <summary>
        /// Repeats the focus rule once a whole batch of selection changes has ended.
        /// </summary>
        private void OnSelectionModelChangedEnded(object sender, EventArgs e)
        {
            OnIsSelectedChanged();
        }

        #endregion

        #region Handlers of transition item model

        protected void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Only a new image source affects this tile, so the thumbnail reloads. Every other
                // item property is ignored.
                case "ImgSource":
                    _thumbnailImage.Reload();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Handlers of SmartModel

        protected void OnSmartModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Recomputes from scratch with the item's Index rather than reading the change details.
        /// With no item or no selection model the tile shows as unselected.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            if (MediaItemModel != null && SelectionModel != null)
                IsSelected = SelectionModel.IsSelected(MediaItemModel.Index);
            else
                IsSelected = false;
        }

        #endregion

        #region Handlers of Drag and mouse operations

        void OnDragManager_CanDrag(object sender, CanDragEventArgs e)
        {
            // A press whose original source is not a Visual leaves CanDrag unset, so no drag
            // starts. Otherwise dragging is allowed and no NoDrag notification is requested.
            if(e.MouseButtonEventArgs.OriginalSource is Visual == false)
                return;
            e.WantNoDragEvent = false;
            e.CanDrag = true;
        }

        void OnDragManager_BeginDrag(object sender, DraggingEventArgs e)
        {
            var mediaBoxItem = sender as MediaBoxItem;
            if (mediaBoxItem != null && mediaBoxItem.DataContext != null)
            {
                e.AllowedEffects = DragDropEffects.Move;
                e.DragFeedback = new DragFeedbackControl(mediaBoxItem);
                if (e.DataObject == null)
                {
                    e.DataObject = new DataObject();
                }
                // Carries the whole selected list for the item's kind, not just this tile's index,
                // so dragging one selected tile moves the entire selection.
                e.DataObject.SetData(ItemsListDataName, SelectedItemsList);
            }

            // Marked handled even when the sender check above fails.
            e.MouseEventArgs.Handled = true;
        }

        void OnDragManager_EndDrag(object sender, DraggingEventArgs e)
        {

        }

        void OnDragManager_NoDrag(object sender, DraggingEventArgs e)
        {

        }

        /// <summary>
        /// Clicking gives the tile keyboard focus directly, regardless of its selection state.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Keyboard.Focus(this);
        }

        /// <summary>
        /// Refreshes the placeholder images for the new item's kind. IsSelected is updated only if
        /// a selection model has already been cached by an earlier install.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MediaItemModel == null)
                return;
            SetThumbnailIcons();

            // This is the previously cached selection model, which may belong to the earlier
            // DataContext's SmartModel.
            if(SelectionModel != null)
                IsSelected = SelectionModel.IsSelected(MediaItemModel.Index);
        }

        /// <summary>
        /// Audio sets the load-failed image, while video and picture set the load-progress image.
        /// An item that is none of the three keeps its current images.
        /// </summary>
        private void SetThumbnailIcons()
        {
            if (MediaItemModel == null)
                return;

            if (MediaItemModel.IsAudio)
            {
                _thumbnailImage.SetResourceReference(DelayLoadedImage.LoadFailedImageSourceProperty, "Skin02_LibThumbMusic_Image");
            }
            else if (MediaItemModel.IsVideo)
            {
                _thumbnailImage.SetResourceReference(DelayLoadedImage.LoadProgressImageSourceProperty, "Skin02_LibThumbVideo_Image");
            }
            else if (MediaItemModel.IsPicture)
            {
                _thumbnailImage.SetResourceReference(DelayLoadedImage.LoadProgressImageSourceProperty, "Skin02_LibThumbImage_Image");
            }
        }

        #endregion

    }

}
