/*
 * Shows chapter markers in a list box laid over a time window and lets the user drag a marker, or
 * drop a DVD button, to a new time. A DragManager starts a marker drag when the press lands on a
 * chapter item and packs that item into the drag data. While the pointer is over this list or the
 * overlay control, the drag-over handlers turn the mouse X into a time and store it, with the
 * dragged object, in shared fields. They also hook a per-frame rendering handler. Each frame that
 * handler passes the pending time to the model, as a preview while dragging or as a commit after a
 * drop, and it unhooks after a commit. QueryContinueDrag handlers watch for the pointer leaving
 * both surfaces and then cancel or notify the model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows.Input;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class ChapterTrackViewControlBase : BraverenListBox
    {
        public static readonly DependencyProperty IntroVideoMarkerWidthProperty = DependencyProperty.Register("IntroVideoMarkerWidth", typeof(double), typeof(ChapterTrackViewControlBase), new FrameworkPropertyMetadata(0.0));

        /// <summary>
        /// Changing the visible start re-renders the control through OnTimingChanged and Refresh.
        /// GetTimeFromX also reads this value to map a pixel to a time.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(ChapterTrackViewControlBase),
                                                                                                         new FrameworkPropertyMetadata((double)0.0, FrameworkPropertyMetadataOptions.None, OnTimingChanged));
        /// <summary>
        /// The visible width of the window in seconds, 10 by default. Together with
        /// VisibleStartTime it sets how many seconds one pixel covers.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(ChapterTrackViewControlBase),
                                                                                                         new FrameworkPropertyMetadata((double)10.0, FrameworkPropertyMetadataOptions.None, OnTimingChanged));
        public static readonly DependencyProperty PlayerPosProperty = DependencyProperty.Register("PlayerPos", typeof(double), typeof(ChapterTrackViewControlBase),
                                                                                                  new FrameworkPropertyMetadata((double)0, FrameworkPropertyMetadataOptions.None, OnPlayerPositionChanged));
        public static readonly DependencyProperty IsScrubbingProperty = DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(ChapterTrackViewControlBase),
                                                                                             new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, null));

        public double IntroVideoMarkerWidth
        {
            get
            {
                return (double)GetValue(IntroVideoMarkerWidthProperty);
            }
            set
            {
                SetValue(IntroVideoMarkerWidthProperty, value);
            }
        }

        /// <summary>
        /// MyModel is read-only from outside. Only SetMyModel writes it, through the private key,
        /// whenever the DataContext changes.
        /// </summary>
        private static readonly DependencyPropertyKey MyModelPropertyKey = DependencyProperty.RegisterReadOnly("MyModel", typeof(DVDChapterListModel), typeof(ChapterTrackViewControlBase), new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty MyModelProperty = ChapterTrackViewControlBase.MyModelPropertyKey.DependencyProperty;

        public FrameworkElement OverlayDropControl
        {
            get { return _overlayDropControl; }
            // The value must not be null, because AllowDrop is set on it directly. The handlers
            // are attached at once only if the control is already loaded; otherwise OnLoaded
            // attaches them.
            set 
            {
                _overlayDropControl = value;
                _overlayDropControl.AllowDrop = true;
                SetupDropManagerForOverlay();
            }
        }

        /// <summary>
        /// свойство модели
        /// </summary>
        public DVDChapterListModel MyModel
        {
            get {
                return (DVDChapterListModel)GetValue(MyModelProperty); 
            }
        }

        private void SetMyModel(DVDChapterListModel value)
        {
            SetValue(ChapterTrackViewControlBase.MyModelPropertyKey, value);
        }
        
        /// <summary>
        /// Return a new instance of ListBoxItem
        /// </summary>
        /// <returns>The ListBoxItem container</returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each container is a ChapterTrackListBoxItem. GetChapterListItemAtPosition relies on
            // this, because it walks up from a hit to find that container type.
            return new ChapterTrackListBoxItem();
        }

        public ChapterTrackViewControlBase()
            : base(false)
        {
            // MyModel follows the DataContext, so binding a DVDChapterListModel as the data
            // context is what gives this control a model.
            this.DataContextChanged += OnDataContextChanged;

            AllowDropFlags = DropFlags.Files;
            // Marker dragging goes through a separate DragManager instead of the list box's own
            // drag flags, which are turned off.
            AllowDragFlags = DragFlags.None;

            _dragManagerItemsControl = new DragManager(this);
            _dragManagerItemsControl.CanDrag += OnMarkerCanDrag;
            _dragManagerItemsControl.BeginDrag += OnMarkerBeginDrag;
            _dragManagerItemsControl.EndDrag += OnMarkerEndDrag;

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The flag makes the overlay setup run once per load,
            // and OnUnloaded clears it so the next load sets up again.
            if (_isLoaded == true)
                return;

            _isLoaded = true;
            SetupDropManagerForOverlay();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other kind of DataContext clears MyModel. Every drag path checks MyModel for
            // null and then skips its model calls.
            if (e.NewValue is DVDChapterListModel)
                SetMyModel(e.NewValue as DVDChapterListModel);
            else
                SetMyModel(null);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // CompositionTarget.Rendering is a static event. Removing the handler on unload stops
            // frame callbacks from reaching, and holding on to, a control that is no longer shown.
            UnHookRendering();

            _isLoaded = false;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // If the template has no PART_ItemsPresenter, this stays null.
            // GetChapterListItemAtPosition then always returns null, so no marker drag can start.
            _itemsPresenter = Template.FindName("PART_ItemsPresenter", this) as ItemsPresenter;
        }

        /// <summary>
        /// Records what kind of data the current drag carries. The frame handler uses it to choose
        /// a model command, and the leave-cancel path uses it to decide whether to cancel.
        /// </summary>
        private enum dropTypes
        {
            Marker,
            Link,
            Button,
            None
        }
        
        private void SetupDropManagerForOverlay()
        {
            if (_isLoaded == false)
                return;
                
            if (OverlayDropControl != null)
            {
                // Remove existing so that they do not get hooked more than once. 
                OverlayDropControl.RemoveHandler(DragOverEvent, new DragEventHandler(OnOverlayDropControl_DragOver));
                OverlayDropControl.RemoveHandler(DropEvent, new DragEventHandler(OnOverlayDropControl_Drop));

                // Passing true for handledEventsToo makes these handlers run even after a child of
                // the overlay has marked the event handled.
                OverlayDropControl.AddHandler(DragOverEvent, new DragEventHandler(OnOverlayDropControl_DragOver), true);
                OverlayDropControl.AddHandler(DropEvent, new DragEventHandler(OnOverlayDropControl_Drop), true);
            }
        }

        protected override void OnCanDrop(object sender, DropEventArgs e)
        {
            // Only marker or button data gets the Link effect. For any other data the effects are
            // left as the base class set them.
            if (IsDropMarker(e.DragEventArgs.Data) || IsDropButton(e.DragEventArgs.Data))
                e.DragEventArgs.Effects = DragDropEffects.Link;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // A drag over the list itself goes through the same logic as a drag over the overlay,
            // so both surfaces move the marker the same way.
            OnOverlayDropControl_DragOver(this, e);
        }

        protected override void OnDropped(object sender, DropEventArgs e)
        {
            OnOverlayDropControl_Drop(this, e.DragEventArgs);
        }

        #region Dragging

        private void OnMarkerCanDrag(object sender, CanDragEventArgs e)
        {
            Point mousePos = e.MouseButtonEventArgs.GetPosition(this);
            e.WantNoDragEvent = true;

            ChapterTrackListBoxItem listBoxItem;
            // A drag is allowed only when the press lands on a chapter item and a model is
            // present.
            IChapterListItem item = GetChapterListItemAtPosition(mousePos, out listBoxItem);
            if (item != null && MyModel != null)
            {
                e.CanDrag = true;
                e.Handled = true;
            }
            else
                e.CanDrag = false;
        }

        private void OnMarkerBeginDrag(object sender, DraggingEventArgs e)
        {
            Point startDrag = e.StartPoint;

            ChapterTrackListBoxItem listBoxItem;     // the marker
            IChapterListItem dragItem = GetChapterListItemAtPosition(startDrag, out listBoxItem);

            if (dragItem != null)
            {
                FrameworkElement feSource = VisualTree.FindAssignableChild<ContentPresenter>(listBoxItem) as FrameworkElement;
                // The drag feedback copies the first visual child of the item's content presenter.
                // If that child is not a UIElement, no drag data or effects are set.
                UIElement feDrag = VisualTreeHelper.GetChild(feSource, 0) as UIElement; // hack
                if (feDrag != null)
                {
                    // The offset is the press point in the marker's own coordinates, which keeps
                    // the grab point under the pointer. For example, with the marker's left edge
                    // at x=100 and the press at x=106, the offset X is 6.
                    Point offset = TranslatePoint(e.StartPoint, feDrag);
                    e.DragFeedbackOffset = new Point(offset.X, offset.Y);

                    e.DragFeedback = new DragFeedbackControl(feDrag);

                    e.AllowedEffects = DragDropEffects.Link;
                    e.DragFeedbackOpacity = DragManager.DefaultDragFeedbackOpacity;
                    // The DVDMarker format carries the IChapterListItem itself. The drag-over and
                    // drop handlers read it back through GetMarkerDropData.
                    e.DataObject = new DataObject(DragDropFormats.DVDMarker, dragItem);

                    // Removing the handler before adding it keeps one subscription when a drag
                    // begins again. The event is reached through the DragManager type, so it keeps
                    // this control referenced until OnMarkerEndDrag removes it.
                    DragManager.QueryContinueDrag -= MarkerDragManager_QueryContinueDrag;
                    DragManager.QueryContinueDrag += MarkerDragManager_QueryContinueDrag;
                }
            }
        }

        /// <summary>
        /// Each query that finds the pointer outside both the overlay and this control calls
        /// ObjectDraggedOutOfTrough, so the model can be told several times during one drag.
        /// </summary>
        void MarkerDragManager_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Test if the position is over the overlay drop control.
            Point pos = OverlayDropControl != null ? MouseUtil.GetPosition(OverlayDropControl) : new Point();
            // The overlay is tested first. When there is no overlay, the hit result is null and
            // only this control is tested.
            HitTestResult hitTestResult = OverlayDropControl != null ? VisualTreeHelper.HitTest(OverlayDropControl, pos) : null;

            if (hitTestResult == null)
            {
                // Test if the position is over the drop control itself.
                pos = MouseUtil.GetPosition(this);
                hitTestResult = VisualTreeHelper.HitTest(this, pos);
            }

            if (hitTestResult == null) // not over dragover control
            {
                if (MyModel != null)
                    MyModel.ObjectDraggedOutOfTrough();
            }
        }

        /// <summary>
        /// Return the IChapterListItem and the TrackListBoxItem at the specified position. 
        /// Return null when no item located at the position.
        /// </summary>
        /// <param name="position">position</param>
        /// <param name="listBoxItem">TrackListBoxItem at specified position</param>
        /// <returns> IChapterListItem at specified position</returns>
        private IChapterListItem GetChapterListItemAtPosition(Point position, out ChapterTrackListBoxItem listBoxItem)
        {
            // The result is null when there is no presenter, when nothing is hit, when the hit is
            // not inside a ChapterTrackListBoxItem, or when that item's content is not an
            // IChapterListItem. In every null case the out item is null as well.
            if (_itemsPresenter != null)
            {
                HitTestResult hitTestResult = VisualTreeHelper.HitTest(_itemsPresenter, position);
                if (hitTestResult != null)
                {
                    listBoxItem = VisualTree.FindParent<ChapterTrackListBoxItem>(hitTestResult.VisualHit);

                    if (listBoxItem != null)
                    {
                        if (listBoxItem.Content is IChapterListItem)
                            return listBoxItem.Content as IChapterListItem;
                    }
                }
            }

            listBoxItem = null;
            return null;
        }

        private void OnMarkerEndDrag(object sender, DraggingEventArgs e)
        {
            // We need to unhook the QueryContinueDrag, in case the drag went
            // off over our own DropControl. 
            DragManager.QueryContinueDrag -= MarkerDragManager_QueryContinueDrag;

            // If no pending move is waiting, nothing is left for a frame to do, so rendering
            // stops. After a drop the flag is still true, so the hook stays until the commit frame
            // runs and unhooks itself.
            if (_receiveDragOver == false)
                UnHookRendering();                              // no MyModel.DragOver commands been processed
        }

        #endregion

        #region Dropping

        void OnOverlayDropControl_DragOver(object sender, DragEventArgs e)
        {
            // Marker data is handled first. If its time cannot be worked out, the code falls
            // through and checks for button data.
            if (IsDropMarker(e.Data))
            {
                // the list itself is clear now, so need to display DragMarker by graphics card
                // the content of item being dragged should be in DragFeedback panel
                HookRendering();

                // we need to have the list reflect the drag movement.
                _dropType = dropTypes.Marker;               // set to marker drop
                // The drag image is hidden while the real marker moves along the list. The leave
                // path restores the default opacity.
                _dragManagerItemsControl.DragFeedbackOpacity = 0;

                IChapterListItem dropItem = GetMarkerDropData(e);

                MTime position = GetTimeAtMousePosition(e);
                if (position.IsAssigned)
                {
                    _dragOverTime = position;
                    _dragOverItem = dropItem;
                    // A preview step: the model moves the marker but does not commit the change.
                    _commit = false;                        // only update the marker time
                    _receiveDragOver = true;
                    e.Effects = DragDropEffects.Link;
                    e.Handled = true;
                    return;
                }
            }

            if (IsDropButton(e.Data))
            {
                // the list itself is clear now, so need to display DragMarker by graphics card
                // the content of item being dragged should be in DragFeedback panel
                HookRendering();

                // we need to have the list reflect the drag movement.
                _dropType = dropTypes.Button;               // set to button drop
                _buttonDropItem = GetButtonDropData(e);

                MTime position = GetTimeAtMousePosition(e);
                if (position.IsAssigned)
                {
                    _dragOverTime = position;
                    _commit = false;                        // only update the marker time
                    _receiveDragOver = true;
                    e.Effects = DragDropEffects.Link;
                    e.Handled = true;
                    return;
                }
            }

            // Reached when the data is neither kind or no time could be worked out. Setting None
            // also stops a later leave from calling AnchorCommand_Cancel.
            _dropType = dropTypes.None;
            if (e.Handled == false)
                e.Effects = DragDropEffects.None;
        }

        /// <summary>
        /// Drop only stores the final time with the commit flag set. The model call happens on the
        /// next rendering frame, which relies on rendering having been hooked by an earlier
        /// DragOver.
        /// </summary>
        void OnOverlayDropControl_Drop(object sender, DragEventArgs e)
        {
            if (IsDropMarker(e.Data))
            {
                _dropType = dropTypes.Marker;               // set to marker drop
                IChapterListItem dropItem = GetMarkerDropData(e);

                MTime position = GetTimeAtMousePosition(e);
                if (position.IsAssigned)
                {
                    _dragOverTime = position;
                    _dragOverItem = dropItem;
                    _commit = true;                         // update the marker time and dock to tracks
                    _receiveDragOver = true;
                }

            }
            else if (IsDropButton(e.Data))
            {
                _dropType = dropTypes.Button;               // set to button drop
                _buttonDropItem = GetButtonDropData(e);

                MTime position = GetTimeAtMousePosition(e);
                if (position.IsAssigned)
                {
                    _dragOverTime = position;
                    _commit = true;                         // update the marker time and dock to tracks
                    _receiveDragOver = true;
                }
            }
        }

        #endregion

        #region Rendering when dragging

        private void HookRendering()
        {
            if (_hooked == true)
                return;

            // HookRendering unhooks first so no handler is added twice. It also resets the
            // previous time, so the first frame always sends a move to the model.
            UnHookRendering();

            _prevDragOverTime = MTime.Unassigned;
            // Rendering fires once for each frame WPF draws. Pushing moves from here limits model
            // updates to the frame rate, however often drag-over events arrive.
            System.Windows.Media.CompositionTarget.Rendering += OnCompositionTarget_Rendering;
            DragManager.QueryContinueDrag += OnDragManager_QueryContinueDrag;
            _hooked = true;
        }

        private void UnHookRendering()
        {
            System.Windows.Media.CompositionTarget.Rendering -= OnCompositionTarget_Rendering;
            DragManager.QueryContinueDrag -= OnDragManager_QueryContinueDrag;
            // Clearing the pending flag means a frame that is still in flight after unhooking
            // sends nothing to the model.
            _receiveDragOver = false;
            _hooked = false;
        }

        void OnDragManager_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Test if the position is over the overlay drop control.
            Point pos = OverlayDropControl != null ? MouseUtil.GetPosition(OverlayDropControl) : new Point();
            HitTestResult hitTestResult = OverlayDropControl != null ? VisualTreeHelper.HitTest(OverlayDropControl, pos) : null;

            if (hitTestResult == null)
            {
                // Test if the position is over the drop control itself.
                pos = MouseUtil.GetPosition(this);
                hitTestResult = VisualTreeHelper.HitTest(this, pos);
            }

            // The pointer has left both surfaces, so the preview ends. The drag image is shown
            // again, frame updates stop, and the model is told to cancel any marker or button move
            // in progress.
            if (hitTestResult == null) // not over dragover control
            {
                _receiveDragOver = false;
                _dragManagerItemsControl.DragFeedbackOpacity = DragManager.DefaultDragFeedbackOpacity;
                UnHookRendering();

                if (MyModel != null)
                {
                    if (_dropType == dropTypes.Marker || _dropType == dropTypes.Link || _dropType == dropTypes.Button)
                        MyModel.AnchorCommand_Cancel();
                }
            }
        }

        /// <summary>
        /// Executed when it is time to render a frame. We use this to sync our calcuations with
        /// the refresh rate.
        /// </summary>
        void OnCompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_receiveDragOver == true)
            {
                // A preview frame at the same time as the last one is skipped. A commit always
                // goes through, even when the drop time equals the last preview time.
                if (_prevDragOverTime == _dragOverTime && _commit == false)
                    return;                                 // doesn't move

                _prevDragOverTime = _dragOverTime;

                // The move is made only when the model reports it can be done. If it cannot, the
                // pending flag is still cleared, and OnMarkerEndDrag then finds it false and
                // unhooks rendering.
                if((_dropType == dropTypes.Marker) && MyModel != null && MyModel.MoveAnchorCommand_CanDo(_dragOverItem, _dragOverTime) == true)
                {
                    MyModel.MoveAnchorCommand_Do(_dragOverItem, _dragOverTime, _commit);

                    if (_commit == true)
                        UnHookRendering();
                }
                else if (_dropType == dropTypes.Button && MyModel != null && MyModel.LinkButtonToPositionCommand_CanDo(_buttonDropItem, _dragOverTime) == true)
                {
                    MyModel.LinkButtonToPosition_Do(_buttonDropItem, _dragOverTime, _commit);

                    if (_commit == true)
                        UnHookRendering();
                }

                // The pending move is used up. Later frames do nothing until another DragOver or
                // Drop sets the flag again.
                _receiveDragOver = false;
            }
        }

        #endregion

        private IChapterListItem GetMarkerDropData(DragEventArgs e)
        {
            return DataObjectHelper.GetData(e.Data, DragDropFormats.DVDMarker) as IChapterListItem;
        }

        private IDVDButtonInfo GetButtonDropData(DragEventArgs e)
        {
            return DataObjectHelper.GetData(e.Data, DragDropFormats.DVDButton) as IDVDButtonInfo;
        }

        private MTime GetTimeAtMousePosition(DragEventArgs e)
        {
            Point mousePos = e.GetPosition(this);
            // X is clamped to the control's width, so the time never falls outside the visible
            // window. With start 5, span 10 and width 200, X=250 clamps to 200 and gives 15 s, and
            // X=-20 clamps to 0 and gives 5 s.
            if (mousePos.X < 0)
                mousePos.X = 0;
            if (mousePos.X > ActualWidth)
                mousePos.X = ActualWidth;

            return (MTime)GetTimeFromX(mousePos.X, ActualWidth);
        }

        public double GetTimeFromX(double x, double dWidth)
        {
            if (dWidth > 0)
            {
                // The time is start plus the pixel's share of the span. For example, 5 + 50 * 10 /
                // 200 = 7.5 s. The value passes through MTime before Seconds is read back.
                MTime time = new MTime(VisibleStartTime + x * VisibleTimespan / dWidth);
                return time.Seconds;
            }
            // A zero or negative width returns 0, not VisibleStartTime.
            return 0;
        }

        #region Helper methods

        private bool IsDropMarker(IDataObject Data)
        {
            if (Data.GetDataPresent(DragDropFormats.DVDMarker))
            {
                return true;
            }
            return false;
        }

        private bool IsDropButton(IDataObject Data)
        {
            if (Data.GetDataPresent(DragDropFormats.DVDButton))
            {
                return true;
            }
            return false;
        }

        #endregion

        /// <summary>
        /// This is the start timestamp from which the tracks are holding some image and audio.
        /// </summary>
        public double VisibleStartTime
        {
            get
            {
                return (double)GetValue(VisibleStartTimeProperty);
            }
            set
            {
                SetValue(VisibleStartTimeProperty, value);
            }
        }

        /// <summary>
        /// the time span between visible start time and visible end time
        /// </summary>
        public double VisibleTimespan
        {
            get
            {
                return (double)GetValue(VisibleTimespanProperty);
            }
            set
            {
                SetValue(VisibleTimespanProperty, value);
            }
        }

        public double PlayerPos
        {
            get
            {
                return (double)GetValue(PlayerPosProperty);
            }
            set
            {
                SetValue(PlayerPosProperty, value);
            }
        }

        public bool IsScrubbing
        {
            get
            {
                return (bool)GetValue(IsScrubbingProperty);
            }
            set
            {
                SetValue(IsScrubbingProperty, value);
            }
        }

        private static void OnTimingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ChapterTrackViewControlBase).Refresh();
        }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        private static void OnPlayerPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Resizing changes how many pixels each second covers, so the control is redrawn.
            this.Refresh();
        }

        protected void Refresh()
        {
            InvalidateVisual();
        }

        // Drag and drop
        private DragManager _dragManagerItemsControl;
        private ItemsPresenter _itemsPresenter;
        private bool _isLoaded;
        /// <summary>
        /// The field starts unassigned so that the first comparison in the frame handler always
        /// sees a change.
        /// </summary>
        private MTime _prevDragOverTime = MTime.Unassigned;
        /// <summary>
        /// Set by DragOver or Drop when a new time is ready, and cleared by the frame handler once
        /// it has used it.
        /// </summary>
        private bool _receiveDragOver;
        private IChapterListItem _dragOverItem;
        private MTime _dragOverTime;
        /// <summary>
        /// False during drag-over previews and true only after a drop. It chooses between
        /// previewing a move and committing it.
        /// </summary>
        private bool _commit;
        private dropTypes _dropType = dropTypes.None;
        private IDVDButtonInfo _buttonDropItem;
        /// <summary>
        /// Guards HookRendering, so the static events get at most one subscription from this
        /// control.
        /// </summary>
        private bool _hooked = false;
        private FrameworkElement _overlayDropControl;      // marker will be automatically move while dragover this control
    }
}
