/*
 * Drives the speed-keyframe strip of a timeline editor by mirroring the model's SpeedKeyframeList
 * as fixed TimelineItem markers inside KeyframeTimelinePanel. It handles dragging of an anchor
 * thumb and of keyframe thumbs, and routes context-menu and speed-slider actions to the
 * TimelineMediaEditorModel taken from DataContext. Model PropertyChanged notifications rebuild the
 * markers, but a drag flag holds off rebuilds so the marker being dragged is not replaced
 * mid-drag. Selection is kept as a list of TimelineItems whose start times are matched against the
 * new markers after each rebuild. Pointer positions become times through the panels' GetTimeFromX
 * and are matched to markers using a tolerance derived from each marker's Duration.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// TimelineTimeRemappingControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimelineTimeRemappingControl : UserControl
    {
        /// <summary>
        /// Items whose start times mark the selection. After a rebuild these entries may no longer
        /// be children of the panel, and RefreshSelectItems uses only their StartTime to select the
        /// new markers. The list is emptied only by ClearAllSelect.
        /// </summary>
        private List<TimelineItem> SelectTimelineItems = new List<TimelineItem>();
        /// <summary>
        /// Marker found under the pointer when the context menu last opened, or null; it decides
        /// CanDelete, CanCopy and CanCreate.
        /// </summary>
        private TimelineItem _curItem;
        public TimelineTimeRemappingControl()
        {
            InitializeComponent();
            // Subscribed in code so the reset button's look follows every slider change; see
            // SpeedSliderChanged.
            speedSlider.ValueChanged += SpeedSliderChanged;
        }

        public bool CanDelete
        {
            get { return _curItem != null; }
        }

        public bool CanCopy
        {
            get { return _curItem != null; }
        }

        public bool CanPaste
        {
            get 
            {
                // Pasting is only offered where a new keyframe could be created. The ref locals
                // receive outputs from the model that are not used here.
                if (CanCreate == false)
                {
                    return false;
                }
                double time = 0;
                bool canPaste = false;
                TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                return model.CanPasteSpeedKeyframe(ref time, ref canPaste);
            }
        }

        public bool CanCreate
        {
            get
            {
                TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                // Creation needs a spot with no marker under the pointer when the menu opened, and
                // speed keyframes enabled on the model.
                return _curItem == null && model.SpeedKeyframesEnabled;
            }
        }

        #region egvents

        /// <summary>
        /// Subscribes to the model here as well as in DataContextChanged, because that handler
        /// skips subscribing before the control is loaded; Unloaded undoes this subscription.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Init the model event handlers
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model != null)
            {
                model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnModelPropertyChanged);
            }
            AnchorItem.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.AbsoluteDuration);
            AnchorTimelinePanel.InvalidateVisual();
            RefreshKeyframeTimelinePanel();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model != null)
            {
                // A new delegate for the same method and target compares equal, so this removes
                // the handler added on load.
                model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnModelPropertyChanged);
            }
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TimelineMediaEditorModel oldModel = e.OldValue as TimelineMediaEditorModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnModelPropertyChanged);
            }

            TimelineMediaEditorModel model = e.NewValue as TimelineMediaEditorModel;
            // Subscribing only when loaded avoids a second subscription, since UserControl_Loaded
            // subscribes to a DataContext that was set earlier.
            if (model != null && IsLoaded)
            {
                model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnModelPropertyChanged);
            }
            RefreshKeyframeTimelinePanel();
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            // Selecting first lets the rebuild below reapply the selection to the newly created
            // markers.
            if (e.PropertyName == "SpeedKeyframeList")
            {
                SelectChangedKeyframe();
                keyframePanel.InvalidateVisual();
                RefreshKeyframeTimelinePanel();
            }
            else if (e.PropertyName == "BasedOnOriginalFrame")
            {
                // Both layouts end at the same row: row 1 with span 8 and row 0 with span 9 both
                // reach row 8, so the scrubber only gives up or regains the top row.
                if (model.BasedOnOriginalFrame)
                {
                    scrubberGrid.SetValue(Grid.RowProperty, 1);
                    scrubberGrid.SetValue(Grid.RowSpanProperty, 8);
                }
                else
                {
                    scrubberGrid.SetValue(Grid.RowProperty, 0);
                    scrubberGrid.SetValue(Grid.RowSpanProperty, 9);
                }
                scrubberGrid.InvalidateVisual();
            }
        }

        private bool _isKeyframeDragging = false;
        private Point _lastPt;

        /// <summary>
        /// Rebuilds all markers from the model by clearing the panel, adding one marker per
        /// keyframe time, then re-marking the selected ones with the model's FrameLength as
        /// matching tolerance. During a keyframe drag DealKeyframeDrag keeps moving the marker it
        /// got from the Thumb, and a rebuild would detach that marker from the panel.
        /// </summary>
        private void RefreshKeyframeTimelinePanel()
        {
            if (_isKeyframeDragging)
            {
                // Don't refresh the keyframe items when dragging
                return;
            }
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            KeyframeTimelinePanel.Children.Clear();
            if (model != null)
            {
                if (model.SpeedKeyframeList.Count > 0)
                {
                    foreach (ViewKeyFrame item in model.SpeedKeyframeList)
                    {
                        AddKeyframe(item.Time);
                    }
                }
                RefreshSelectItems(model.FrameLength);
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Marks a marker selected when its start time lies within FrameLength of any remembered
        /// selection. For example, with FrameLength 1 a remembered time of 100 selects markers at
        /// 99.4 or 101, but not one at 101.5. Returns early when there are no markers or no
        /// selection.
        /// </summary>
        private void RefreshSelectItems(double FrameLength)
        {
            if (KeyframeTimelinePanel.Children == null 
                || KeyframeTimelinePanel.Children.Count == 0
                || SelectTimelineItems == null
                || SelectTimelineItems.Count == 0)
            {
                return;
            }
            foreach (var item in KeyframeTimelinePanel.Children)
            {
                if (item is TimelineItem)
                {
                    TimelineItem caseElement = item as TimelineItem;
                    foreach (TimelineItem timalineElement in SelectTimelineItems)
                    {
                        if (Math.Abs((double)timalineElement.GetValue(TimelinePanel.StartTimeProperty) - (double)caseElement.GetValue(TimelinePanel.StartTimeProperty)) <= FrameLength)
                        {
                            var button = (caseElement.Content as TimelineKeyframeButton);
                            button.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each marker is a fixed, non-resizable TimelineItem at the given time. Its button gets
        /// the item as DataContext, and DealKeyframeDrag reads the dragged Thumb's DataContext as
        /// this TimelineItem.
        /// </summary>
        private void AddKeyframe(double time)
        {
            TimelineItem item = new TimelineItem();
            // This Duration feeds the hit tolerance in GetTimelineItem and
            // KeyframeThumb_DragStarted.
            item.SetValue(TimelinePanel.DurationProperty, 20.0d);
            item.SetValue(TimelinePanel.StartTimeProperty, time);
            item.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.AbsoluteDuration);
            item.IsLeftThumbVisible = false;
            item.IsRightThumbVisible = false;
            item.AllowMove = false;
            item.IsHighlighted = false;
            TimelineKeyframeButton button = new TimelineKeyframeButton();
            button.Style = this.FindResource("TimelineKeyframe_Style") as Style;
            button.DataContext = item;
            item.Content = button;
            KeyframeTimelinePanel.Children.Add(item);
        }
        /// <summary>
        /// Adds the marker under the mouse to the selection and then rebuilds. The pointer time
        /// comes from AnchorTimelinePanel's mapping and is then matched against
        /// KeyframeTimelinePanel's markers.
        /// </summary>
        public void ReSelectKeyframe()
        {
            Point pt = Mouse.GetPosition(this.AnchorTimelinePanel);
            double time = this.AnchorTimelinePanel.GetTimeFromX(pt.X, this.AnchorTimelinePanel.ActualWidth);
            TimelineItem item = GetTimelineItem(time);
            if (item != null){
                SelectTimelineItems.Add(item);
            }
            RefreshKeyframeTimelinePanel();
        }

        /// <summary>
        /// The model's IsAnchorDragging flag gates the delta and completion handlers. Capturing the
        /// mouse keeps move events reaching the thumb when the pointer leaves it.
        /// </summary>
        private void Thumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            model.IsAnchorDragging = true;
            Mouse.Capture(sender as IInputElement);
        }

        private void Thumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (!model.IsAnchorDragging)
            {
                return;
            }
            // The anchor follows the absolute pointer position rather than adding up
            // e.HorizontalChange.
            Point pt = Mouse.GetPosition(AnchorTimelinePanel);
            double time = AnchorTimelinePanel.GetTimeFromX(pt.X, AnchorTimelinePanel.ActualWidth);
            model.AnchorPosition = time;
        }

        private void Thumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (!model.IsAnchorDragging)
            {
                return;
            }
            // Completion clears the flag and releases capture before the final position is
            // written.
            model.IsAnchorDragging = false;
            Mouse.Capture(null);
            Point pt = Mouse.GetPosition(AnchorTimelinePanel);
            double time = AnchorTimelinePanel.GetTimeFromX(pt.X, AnchorTimelinePanel.ActualWidth);
            model.AnchorPosition = time;
        }

        /// <summary>
        /// Starts a keyframe drag only when the press lands on a marker, using the same hit search
        /// as GetTimelineItem. Selection is cleared first, so the dragged marker becomes the only
        /// selection once DealKeyframeDrag adds it.
        /// </summary>
        private void KeyframeThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            ClearAllSelect();
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            Point pt = Mouse.GetPosition(KeyframeTimelinePanel);
            double time = KeyframeTimelinePanel.GetTimeFromX(pt.X, KeyframeTimelinePanel.ActualWidth);
            TimelineItem timelineElement = null;
            foreach (var item in KeyframeTimelinePanel.Children)
            {
                if (item is TimelineItem)
                {
                    TimelineItem caseElement = item as TimelineItem;
                    double keyframeTime = (double)caseElement.GetValue(TimelinePanel.StartTimeProperty);
                    double keyframeDuration = (double)caseElement.GetValue(TimelinePanel.DurationProperty);
                    // Takes half the marker's Duration as pixels and converts it to time. Duration
                    // 20, VisibleTimespan 1000 and ActualWidth 500 give 10 × 2 = 20, so presses
                    // within 20 time units of the start time count as a hit.
                    double timeDistance = keyframeDuration / 2.0d * KeyframeTimelinePanel.VisibleTimespan / KeyframeTimelinePanel.ActualWidth;
                    if (Math.Abs(keyframeTime - time) < timeDistance)
                    {
                        timelineElement = caseElement;
                        break;
                    }
                }
            }
            if (timelineElement == null)
            {
                (e.OriginalSource as System.Windows.Controls.Primitives.Thumb).CancelDrag();
                return;
            }
            // _lastPt anchors the incremental deltas computed in DealKeyframeDrag.
            _lastPt = pt;

            double totalKeyframeTime = (double)timelineElement.GetValue(TimelinePanel.StartTimeProperty);
            // The model works in times relative to the panel's visible start, as DealKeyframeDrag
            // does too.
            double relativeKeyframeTime = totalKeyframeTime - KeyframeTimelinePanel.VisibleStartTime;
            // Set before BeginDragKeyframe so that a SpeedKeyframeList notification raised during
            // the call would not rebuild the markers.
            _isKeyframeDragging = true;
            model.BeginDragKeyframe(relativeKeyframeTime);
            Mouse.Capture(sender as IInputElement);
        }

        private void KeyframeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            DealKeyframeDrag(sender, false);
        }

        private void KeyframeThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            DealKeyframeDrag(sender, true);
            // The committing call runs while the flag is still set, so DealKeyframeDrag does not
            // return early.
            _isKeyframeDragging = false;
            Mouse.Capture(null);
        }

        /// <summary>
        /// Moves the dragged marker by the pointer movement since the last call and lets the model
        /// adjust it; commit is true only from DragCompleted. For example, _lastPt.X 200, pointer X
        /// 210, VisibleTimespan 1000 and ActualWidth 500 give deltaTime -20. A marker at 300 is
        /// then proposed at 320 and passed to the model as 320 minus VisibleStartTime.
        /// </summary>
        private void DealKeyframeDrag(object sender, bool commit)
        {
            if (!_isKeyframeDragging)
            {
                return;
            }
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            Point pt = Mouse.GetPosition(KeyframeTimelinePanel);
            double deltaTime = (_lastPt.X - pt.X) * KeyframeTimelinePanel.VisibleTimespan / KeyframeTimelinePanel.ActualWidth;
            TimelineItem timelineElement = (sender as System.Windows.Controls.Primitives.Thumb).DataContext as TimelineItem;
            double totalKeyframeTime = (double)timelineElement.GetValue(TimelinePanel.StartTimeProperty) - deltaTime;
            double relativeKeyframeTime = totalKeyframeTime - KeyframeTimelinePanel.VisibleStartTime;
            double resultTime = model.DealDrag(relativeKeyframeTime, commit);
            // The model's returned relative time, converted back to panel time, becomes the marker
            // position, so the marker need not follow the pointer exactly.
            timelineElement.SetValue(TimelinePanel.StartTimeProperty, resultTime + KeyframeTimelinePanel.VisibleStartTime);
            // Keeps the dragged marker among the remembered selection for later RefreshSelectItems
            // calls.
            SelectTimelineItems.Add(timelineElement);
            // Updated on each call so that the next delta is incremental.
            _lastPt = pt;
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            model.ToggleSpeedKeyframeCommand.Execute(null);
        }

        private void OnCutClick(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            model.CopySpeedKeyframe(isCut: true);
        }

        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            model.CopySpeedKeyframe();
        }

        private void OnPasteClick(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            model.PasteSpeedKeyframe();
        }

        #endregion

        /// <summary>
        /// Recomputes the target each time the menu opens. _curItem becomes the marker under the
        /// pointer, and the model's SpeedPosition snaps to that marker's start time or else takes
        /// the raw pointer time. Entries are addressed by position: the first two follow CanDelete,
        /// the third CanCopy, the fourth CanPaste, and the fifth is collapsed unless CanCreate.
        /// </summary>
        private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            Point pt = Mouse.GetPosition(KeyframeTimelinePanel);
            double time = KeyframeTimelinePanel.GetTimeFromX(pt.X, KeyframeTimelinePanel.ActualWidth);
            _curItem = null;
            _curItem = GetTimelineItem(time);
            // don't let anyone else handle it
            e.Handled = true;
            if (_curItem != null)
            {
                model.SpeedPosition = (double)_curItem.GetValue(TimelinePanel.StartTimeProperty);
            }
            else
            {
                model.SpeedPosition = time;
            }
            SetContextMenuEnabled(0, CanDelete);
            SetContextMenuEnabled(1, CanDelete);
            SetContextMenuEnabled(2, CanCopy);
            SetContextMenuEnabled(3, CanPaste);
            SetContextMenuVisibility(4, CanCreate ? Visibility.Visible : Visibility.Collapsed);
        }

        /// <summary>
        /// Returns the first marker whose start time is within the Duration-based tolerance of time
        /// (see KeyframeThumb_DragStarted). Returns null when none is, including when the panel is
        /// empty.
        /// </summary>
        private TimelineItem GetTimelineItem(double time)
        {
            if (KeyframeTimelinePanel.Children == null || KeyframeTimelinePanel.Children.Count == 0)
            {
                return null;
            }

            foreach (var item in KeyframeTimelinePanel.Children)
            {
                if (item is TimelineItem)
                {
                    TimelineItem caseElement = item as TimelineItem;
                    double keyframeTime = (double)caseElement.GetValue(TimelinePanel.StartTimeProperty);
                    double keyframeDuration = (double)caseElement.GetValue(TimelinePanel.DurationProperty);
                    double timeDistance = keyframeDuration / 2.0d * KeyframeTimelinePanel.VisibleTimespan / KeyframeTimelinePanel.ActualWidth;
                    if (Math.Abs(keyframeTime - time) < timeDistance)
                    {
                        return caseElement;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null when there is no menu, the menu is empty, the index is past the end, or the
        /// entry is not a MenuItem; callers then skip it.
        /// </summary>
        private MenuItem GetContextMenuItem(int nIndex)
        {
            if (keyframeTimelinePanelGrid.ContextMenu == null 
                || keyframeTimelinePanelGrid.ContextMenu.HasItems == false
                || nIndex >= keyframeTimelinePanelGrid.ContextMenu.Items.Count)
            {
                return null;
            }
            return keyframeTimelinePanelGrid.ContextMenu.Items[nIndex] as MenuItem;
        }

        private void SetContextMenuEnabled(int nIndex, bool value)
        {
            MenuItem menuItem = GetContextMenuItem(nIndex);
            if (menuItem != null)
            {
                menuItem.IsEnabled = value;
            }
        }

        private void SetContextMenuVisibility(int nIndex, Visibility value)
        {
            MenuItem menuItem = GetContextMenuItem(nIndex);
            if (menuItem != null)
            {
                menuItem.Visibility = value;
            }
        }

        #region Pinpoint condition Grid

        #region Base on sponser material or source, capture mouse condition

        /// <summary>
        /// While the pointer is over a marker in either keyframe view, the scrubber stops taking
        /// hits so presses reach the keyframe. This is skipped during a scrubber drag so that drag
        /// keeps its input.
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (scrubber.IsDragging)
            {
                return;
            }
            if (CheckOverTimelineKeyframe(e) || CheckOverKeyframePanelItem(e))
            {
                scrubber.IsHitTestVisible = false;
                scrubberGrid.IsHitTestVisible = false;
            }
            else
            {
                scrubber.IsHitTestVisible = true;
                scrubberGrid.IsHitTestVisible = true;
            }
        }

        private bool CheckOverTimelineKeyframe(MouseEventArgs e)
        {
            Point pt = Mouse.GetPosition(keyframeTimelinePanelGrid);
            HitTestResult hitResult = VisualTreeHelper.HitTest(keyframeTimelinePanelGrid, pt);
            if (hitResult == null || hitResult.VisualHit == null)
            {
                return false;
            }
            // The hit may be any visual inside the marker, so the tree is walked up to a
            // TimelineItem.
            TimelineItem caseElement = VisualTree.FindParent<TimelineItem>(hitResult.VisualHit);
            if (caseElement != null)
            {
                return true;
            }
            return false;
        }

        private bool CheckOverKeyframePanelItem(MouseEventArgs e)
        {
            Point pt = Mouse.GetPosition(keyframePanel);
            ViewKeyFrame keyframe = keyframePanel.GetKeyFrameFromMousePosition(pt);
            return keyframe != null;
        }

        /// <summary>
        /// A double-click resets the current speed to its default, except while the slider value is
        /// still changing.
        /// </summary>
        private void xSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            SliderRangeBase slider1 = sender as SliderRangeBase;
            if (!slider1.IsValueChanging)
            {
                TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                model.CurSpeedProperty.ResetValueToDefault();
            }
        }

        private void ClearAllSelect()
        {
            if (KeyframeTimelinePanel.Children == null || KeyframeTimelinePanel.Children.Count == 0)
            {
                return;
            }
            foreach (var item in KeyframeTimelinePanel.Children)
            {
                if (item is TimelineItem)
                {
                    TimelineItem caseElement = item as TimelineItem;
                    var button = (caseElement.Content as TimelineKeyframeButton);
                    button.IsSelected = false;
                }
            }
            SelectTimelineItems.Clear();
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Hit-tests this control to find the enclosing TimelineMediaEditorControl and its
            // selectKeyFrameCanvas.
            Point pt = Mouse.GetPosition(this);
            HitTestResult hitResult = VisualTreeHelper.HitTest(this, pt);
            Canvas selectKeyFrameCanvas = VisualTree.FindParent<TimelineMediaEditorControl>(hitResult.VisualHit).selectKeyFrameCanvas;
            pt = Mouse.GetPosition(selectKeyFrameCanvas);
            // Only the right and bottom edges are compared, so any point left of or above the
            // canvas's far edges clears the selection.
            if (pt.X < selectKeyFrameCanvas.ActualWidth && pt.Y < selectKeyFrameCanvas.ActualHeight)
            {
                ClearAllSelect();
            }
        }
        #endregion

        /// <summary>
        /// The sender's Name chooses the direction, each click moves the current speed by 0.01, and
        /// other names do nothing.
        /// </summary>
        private void UpDown_Click(object sender, RoutedEventArgs e)
        {
            StateButton updown = sender as StateButton;
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (updown != null)
            {
                if (updown.Name == "UpButton")
                {
                    if (model.CurSpeedProperty != null)
                    {
                        model.CurSpeedProperty.Value = model.CurSpeedProperty.Value + 0.01;
                    }
                }
                else if (updown.Name == "DownButton")
                {
                    if (model.CurSpeedProperty != null)
                    {
                        model.CurSpeedProperty.Value = model.CurSpeedProperty.Value - 0.01;
                    }
                }
            }
        }

        private void btReset_Click(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            // Resets only when the value is not already at its default, and makes the button
            // unclickable at once; SpeedSliderChanged applies the same rule on later slider
            // changes.
            if (model.CurSpeedProperty.Value != model.CurSpeedProperty.Default)
            {
                model.CurSpeedProperty.Value = model.CurSpeedProperty.Default;
                speedSliderResetButton.IsHitTestVisible = false;
            }
        }

        private void SpeedSliderChanged(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            // At the default value the reset button is dimmed to half opacity and ignores clicks.
            if (model.CurSpeedProperty.Value == model.CurSpeedProperty.Default)
            {
                speedSliderResetButton.Opacity = 0.5;
                speedSliderResetButton.IsHitTestVisible = false;
            }
            else
            {
                speedSliderResetButton.Opacity = 1.0;
                speedSliderResetButton.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// Handles the model's one-shot request to select the keyframe it last changed.
        /// LastChangedPosition is offset by RecIn to reach panel time, so 150 with RecIn 50 looks
        /// for a marker at 100. If none matches and the model holds more keyframes than the panel
        /// has children, the markers are rebuilt and the lookup is retried.
        /// </summary>
        private void SelectChangedKeyframe()
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null)
            {
                return;
            }
            if (model.NeedSelectChangedKeyframe)
            {
                double time = model.LastChangedPosition;
                TimelineItem item = GetTimelineItem(time - model.RecIn);
                if (item != null)
                {
                    SelectTimelineItems.Add(item);
                }
                else
                {
                    if (model.SpeedKeyframeList.Count  > KeyframeTimelinePanel.Children.Count)
                    {
                        KeyframeTimelinePanel.Children.Clear();
                        if (model.SpeedKeyframeList.Count > 0)
                        {
                            foreach (ViewKeyFrame keyframe in model.SpeedKeyframeList)
                            {
                                AddKeyframe(keyframe.Time);
                            }
                        }
                        item = GetTimelineItem(time - model.RecIn);
                        if (item != null)
                        {
                            SelectTimelineItems.Add(item);
                        }
                    }
                }
                // The request is cleared whether or not a marker was found, so it is acted on only
                // once.
                model.NeedSelectChangedKeyframe = false;
                model.LastChangedPosition = -1;
                model.LastChangedValueProperty = null;
            }
        }

        #endregion
        /// <summary>
        /// Opens or closes the keyframe panel's context menu, and does nothing when there is no
        /// menu.
        /// </summary>
        public void SetContextMenuIsOpen(bool isOpen)
        {
            if (keyframeTimelinePanelGrid.ContextMenu != null)
            {
                keyframeTimelinePanelGrid.ContextMenu.IsOpen = isOpen;
            }
        }
    }
}
