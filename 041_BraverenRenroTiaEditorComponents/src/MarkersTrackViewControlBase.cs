/*
 * Shows the markers of a MarkerList as list items on a time track and lets chapter markers be
 * dragged to a new time. A drag starts in OnMarkerBeginDrag, which records the marker's start time
 * and shows the drag rectangle. The drop callbacks then store the dragged item and the time under
 * the mouse in shared fields. A CompositionTarget.Rendering handler applies that pending change to
 * the MarkerList once per frame, as a preview while dragging and as a commit after a drop. Leaving
 * the rectangle cancels the change with the recorded start time, and changes to the timing
 * properties redraw the control.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

using System.ComponentModel;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class MarkersTrackViewControlBase : BraverenListBox, INotifyPropertyChanged
    {
        public MarkersTrackViewControlBase()
            : base()
        {
           
            // Loaded and Unloaded can fire more than once as the control enters and leaves the
            // visual tree, so both handlers work together with _isLoaded.
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        #region Event Handlers

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            
            // The flag makes the setup run once per load; OnUnloaded clears it so the next load
            // runs it again.
            if (_isLoaded)
                return;

            AllowDropFlags = DropFlags.None;
            AllowDragFlags = DragFlags.None;

            _isLoaded = true;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // CompositionTarget.Rendering is a static event, so the handler must be removed or it
            // keeps being called, and keeps this control referenced, after the control is
            // unloaded.
            UnHookRendering();
            _isLoaded = false;
        }

        #endregion

        #region Override

        #region OnApplyTemplate

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Handlers are removed from the rectangle and managers held from the previous template
            // before the new template parts are looked up.
            if (_dragRect != null)
            {
                _dragRect.DragLeave -= OnDragLeaveRect;
            }

            if (_dropManager != null)
            {
                _dropManager.CanDrop -= OnMarkerCanDrop;
                _dropManager.CanDropRepeated -= OnMarkerCanDrop;
                _dropManager.Dropped -= OnMarkerDropped;
            }

            if (_dropManager != null)
            {
                _dragManager.CanDrag -= OnMarkerCanDrag;
                _dragManager.BeginDrag -= OnMarkerBeginDrag;
                _dragManager.EndDrag -= OnMarkerEndDrag;
            }
            // The presenter is the hit-test root in OnMarkerBeginDrag; if the template has no part
            // with this name, the field is null and no drag ever begins.
            _itemsPresenter = Template.FindName("PART_ItemsPresenter", this) as ItemsPresenter;
        }

        #endregion

        #endregion

        #region Drag-and-Drop-Support

        #region OnMarkerCanDrag

        private void OnMarkerCanDrag(object sender, CanDragEventArgs e)
        {
            // Only chapter markers can be dragged; before a MarkerList is set as ItemsSource
            // _markerType is null, so every drag is refused.
            e.CanDrag = (_markerType.HasValue && _markerType == MarkerTypes.Chapter) ? true : false;
        }

        #endregion

        #region OnMarkerBeginDrag

        private void OnMarkerBeginDrag(object sender, DraggingEventArgs e)
        {
            // A drag begins only with a selected item and only when the mouse is over a
            // BraverenPassiveListBoxItem inside the items presenter.
            if (base.SelectedItem != null)
            {
                if (_itemsPresenter == null) return;
                HitTestResult ret = VisualTreeHelper.HitTest(_itemsPresenter, e.MouseEventArgs.GetPosition(this));
                if (ret != null && VisualTree.FindParent<BraverenPassiveListBoxItem>(ret.VisualHit) != null)
                {
                    // The selected item is packed under the DVDMarker format, which IsDropMarker
                    // later checks for on the drop side.
                    e.DataObject = new DataObject(DragDropFormats.DVDMarker, base.SelectedItem);
                    IMarkersListItem sourceListItem = base.SelectedItem as IMarkersListItem;
                    // The start time is kept so that OnDragLeaveRect can hand it to
                    // CancelModifyMarker.
                    _dragStartTime = sourceListItem.StartTime;

                    ItemContainerGenerator generator = this.ItemContainerGenerator;
                    var listBoxItem = generator.ContainerFromItem(SelectedItem) as ListBoxItem;
                    ContentPresenter itemPresenter = VisualTree.FindAssignableChild<ContentPresenter>(listBoxItem);

                    // The first visual child of the item's content presenter is wrapped as the
                    // drag image, and the mouse position inside it becomes the feedback offset.
                    UIElement dragFeedback = VisualTreeHelper.GetChild(itemPresenter, 0) as UIElement;


                    Point pt = e.MouseEventArgs.GetPosition(dragFeedback);
                    e.DragFeedbackOffset = new Point(pt.X, pt.Y);
                    e.DragFeedback = new DragFeedbackControl(dragFeedback);
                    e.AllowedEffects = DragDropEffects.Copy;

                    _dragRect.Visibility = Visibility.Visible;
                    // No update is pending until a CanDrop call stores a time and item.
                    _receiveDragOver = false;

                    e.DragFeedbackOpacity = DragManager.DefaultDragFeedbackOpacity;
                    // The rendering hook now stays active for the whole drag and applies each
                    // change that the drop callbacks leave pending.
                    HookRendering();
                }
            }
        }

        #endregion

        #region OnDragLeaveRect

        /// <summary>
        /// Clears any pending update and restores the drag image opacity, which OnMarkerCanDrop set
        /// to zero. It then asks the source to undo the previewed move using the time recorded when
        /// the drag began.
        /// </summary>
        private void OnDragLeaveRect(object sender, DragEventArgs e)
        {
            _receiveDragOver = false;
            _dragManager.DragFeedbackOpacity = DragManager.DefaultDragFeedbackOpacity;
            _source.CancelModifyMarker(_dragStartTime);
        }          

        #endregion

        #region OnMarkerEndDrag

        private void OnMarkerEndDrag(object sender, DraggingEventArgs e)
        {
            if(_dragRect != null)
                _dragRect.Visibility = Visibility.Collapsed;
            // After a drop, _receiveDragOver is still true, so the hook stays active until the
            // next frame commits the move and unhooks itself. Without a drop it is removed at
            // once.
            if (!_receiveDragOver)
            {
                UnHookRendering();
            }
        }

        #endregion

        #region OnMarkerCanDrop

        /// <summary>
        /// This runs for the first and for every repeated drag-over. It hides the drag image by
        /// setting its opacity to zero and stores the item and the mouse time with _commit false,
        /// so the next frame only previews the move.
        /// </summary>
        private void OnMarkerCanDrop(object sender, DropEventArgs e)
        {
            if (IsDropMarker(e))
            {
                _dragManager.DragFeedbackOpacity = 0.0;
                IMarkersListItem draggedMarkerData = GetMarkerDropData(e);
               
                MTime time = GetTimeAtMousePosition(e);

                _dragOverTime = time;
                _dragOverItem = draggedMarkerData;
                
                _commit = false;
                _receiveDragOver = true;
                
                e.DragEventArgs.Effects = DragDropEffects.All;
            }
            else
            {
                // Refuse drop.
                e.DragEventArgs.Effects = DragDropEffects.None;
            }
        }

        #endregion

        #region OnMarkerDropped

        /// <summary>
        /// This stores the same data as a drag-over but sets _commit to true, so the next rendering
        /// pass commits the move and then removes the hook.
        /// </summary>
        private void OnMarkerDropped(object sender, DropEventArgs e)
        {
            if (IsDropMarker(e))
            {
                IMarkersListItem draggedMarkerData = GetMarkerDropData(e);
                MTime time = GetTimeAtMousePosition(e);
                
                _dragOverTime = time;
                _dragOverItem = draggedMarkerData;

                _commit = true;
                _receiveDragOver = true;
            }
        }

        #endregion

        #region HookRendering

        private void HookRendering()
        {
            // Removing a handler that is not attached does nothing, so unhooking first keeps the
            // handler attached at most once, however often this is called.
            UnHookRendering();
            CompositionTarget.Rendering += OnCompositionTarget_Rendering;
        }

        #endregion

        #region UnHookRendering

        private void UnHookRendering()
        {
            CompositionTarget.Rendering -= OnCompositionTarget_Rendering;
        }

        #endregion

        #region OnCompositionTarget_Rendering

        /// <summary>
        /// Rendering fires once per frame, so however many drag-over events arrive between frames,
        /// only the latest stored time and item are applied. The flag is cleared even when
        /// CanModifyMarker refuses, so a refused position is dropped until the next callback.
        /// </summary>
        private void OnCompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_receiveDragOver)
            {
                // ItemIndex identifies the marker in the source; title, duration, comment and
                // color are passed unchanged, so only the start time moves.
                int idx = _dragOverItem.ItemIndex;
                bool succeeded = _source.CanModifyMarker(idx, _dragOverTime, _dragOverItem.Duration);
                if (succeeded)
                {
                    _source.SetModifyMarker(idx, _dragOverItem.Title, _dragOverTime, _dragOverItem.Duration,
                                            _dragOverItem.Comment, _dragOverItem.MarkerColor, _commit);
                    if (_commit)
                        UnHookRendering();
                }
                _receiveDragOver = false;
            }
        }                

        #endregion

        #region GetMarkerDropData

        private IMarkersListItem GetMarkerDropData(DropEventArgs e)
        {

            // If the payload is not an IMarkersListItem, the as cast returns null.
            IMarkersListItem data =
                    DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DVDMarker) as IMarkersListItem;
            return data;
        }
        #endregion

        #region GetTimeAtMousePosition

        private MTime GetTimeAtMousePosition(DropEventArgs e)
        {
            // The mouse X is taken relative to the source's parent_panel and turned into a time by
            // that panel, using its current width.
            Point p3 = e.DragEventArgs.GetPosition(_source.parent_panel);
            MTime time = (MTime)_source.parent_panel.GetTimeFromX(p3.X, _source.parent_panel.ActualWidth);

            return time;
        }

        #endregion

        #region IsDropMarker

        private bool IsDropMarker(DropEventArgs e)
        {
            if (e.DragEventArgs.Data.GetDataPresent(DragDropFormats.DVDMarker))
            {
                return true;
            }

            return false;
        }

        #endregion

        #endregion 

        #region Properties

        /// <summary>
        /// VisibleStartTime and VisibleTimespan both call OnTimingChanged, so a change to either of
        /// them redraws the control; their defaults are 0 and 10.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(MarkersTrackViewControlBase),
                                        new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None,
                                                                      OnTimingChanged));
        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public static readonly DependencyProperty VisibleTimespanProperty =
                    DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(MarkersTrackViewControlBase),
                                                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.None,
                                                                              OnTimingChanged));
        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }
        /// <summary>
        /// PlayerPos, IsScrubbing and TopOriented have no change callback here, so changing them
        /// does not call Refresh.
        /// </summary>
        public static readonly DependencyProperty PlayerPosProperty =
                            DependencyProperty.Register("PlayerPos", typeof(double), typeof(MarkersTrackViewControlBase),
                                                        new PropertyMetadata(0.0));

        public double PlayerPos
        {
            get { return (double)GetValue(PlayerPosProperty); }
            set { SetValue(PlayerPosProperty, value); }
        }
        public static readonly DependencyProperty IsScrubbingProperty =
                                    DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(MarkersTrackViewControlBase),
                                                                new FrameworkPropertyMetadata(false,
                                                                                              FrameworkPropertyMetadataOptions.None));

        public bool IsScrubbing
        {
            get { return (bool)GetValue(IsScrubbingProperty); }
            set { SetValue(IsScrubbingProperty, value); }
        }
        public static readonly DependencyProperty TopOrientedProperty =
                    DependencyProperty.Register("TopOriented", typeof(bool), typeof(MarkersTrackViewControlBase),
                                                new PropertyMetadata(false));

        public bool TopOriented
        {
            get { return (bool)GetValue(TopOrientedProperty); }
            set { SetValue(TopOrientedProperty, value); }
        }
        /// <summary>
        /// The callback is registered only on properties owned by this type, so d is always a
        /// MarkersTrackViewControlBase.
        /// </summary>
        private static void OnTimingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MarkersTrackViewControlBase).Refresh();
        }
        #endregion

        #region Properties } Overrides

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // The old list is unsubscribed first. _source and _markerType are replaced only when
            // the new value is a MarkerList; any other value leaves the previous ones in place.
            if (oldValue != null && oldValue is MarkerList)
            {
                MarkerList markerList = oldValue as MarkerList;
                markerList.MarkersUpdated -= MarkersTrackViewControlBase_MarkersUpdated;
            }

            if (newValue != null && newValue is MarkerList)
            {
                _source = newValue as MarkerList;
                _source.MarkersUpdated += MarkersTrackViewControlBase_MarkersUpdated;
                _markerType = _source.MarkerType;
            }
        }

        void MarkersTrackViewControlBase_MarkersUpdated()
        {
        }

        /// <summary>
        /// ThumbWidth and ThumbOffset start at 10 and 0 and are overwritten from resources whenever
        /// the template selector reports a marker type.
        /// </summary>
        public static readonly DependencyProperty ThumbWidthProperty =
                    DependencyProperty.Register("ThumbWidth", typeof(double), typeof(MarkersTrackViewControlBase),
                                                new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.None));

        public double ThumbWidth
        {
            get { return (double)GetValue(ThumbWidthProperty); }
            set { SetValue(ThumbWidthProperty, value); }
        }

        public static readonly DependencyProperty ThumbOffsetProperty =
                    DependencyProperty.Register("ThumbOffset", typeof(double), typeof(MarkersTrackViewControlBase),
                                                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None));

        public double ThumbOffset
        {
            get { return (double)GetValue(ThumbOffsetProperty); }
            set { SetValue(ThumbOffsetProperty, value); }
        }

        protected override void OnItemTemplateSelectorChanged(DataTemplateSelector oldItemTemplateSelector, DataTemplateSelector newItemTemplateSelector)
        {
            base.OnItemTemplateSelectorChanged(oldItemTemplateSelector, newItemTemplateSelector);
            if (newItemTemplateSelector is MarkerTypeTemplateSelector)
            {
                MarkerTypeTemplateSelector markerTypeTemplateSelector = newItemTemplateSelector as MarkerTypeTemplateSelector;
                // Removing before adding keeps the handler from being attached twice when the same
                // selector is assigned again.
                markerTypeTemplateSelector.DataTemplateChangedEvent -= OnDataTemplateChangedEvent;
                markerTypeTemplateSelector.DataTemplateChangedEvent += OnDataTemplateChangedEvent;
            }
        }
        private void OnDataTemplateChangedEvent(DataTemplate NewDataTemplate, MarkerTypes NewMarkerType)
        {
            // Normal markers take the Normal resources, and every other marker type takes the
            // Chapter ones. A missing key yields null, and the unboxing cast then throws.
            if (NewMarkerType == MarkerTypes.Normal)
            {
                ThumbWidth = (double)Resources["NormalMarkerThumbWidth"];
                ThumbOffset = (double)Resources["NormalMarkerThumbOffset"];
            }
            else
            {
                // Chapter Marker
                ThumbWidth = (double)Resources["ChapterMarkerThumbWidth"];
                ThumbOffset = (double)Resources["ChapterMarkerThumbOffset"];
            }
        }
        #region OnRenderSizeChanged

        protected void Refresh()
        {
            // InvalidateVisual only schedules a new render pass; the layout and drawing happen
            // later.
            InvalidateVisual();
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            Refresh();
        }
        #endregion

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(String propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
       
        #region Private Fields
        /// <summary>
        /// Taken from the MarkerList source; it stays null until one is assigned.
        /// </summary>
        MarkerTypes? _markerType;
        bool _isLoaded;

        private DropManager _dropManager;
        private DragManager _dragManager;
        private Rectangle _dragRect;
        ItemsPresenter _itemsPresenter;
        /// <summary>
        /// Set by the drop callbacks and cleared by the rendering handler; it marks that a change
        /// is waiting for the next frame.
        /// </summary>
        private bool _receiveDragOver;
        IMarkersListItem _dragOverItem;
        MTime _dragOverTime;
        /// <summary>
        /// When true, the pending change is applied as final instead of as a preview.
        /// </summary>
        bool _commit;
        MTime _dragStartTime;
        MarkerList _source;
        #endregion
    }
   
}
