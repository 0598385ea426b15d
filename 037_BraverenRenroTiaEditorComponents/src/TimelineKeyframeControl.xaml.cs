/*
 * Shows the keyframes of one ExtendedParameterValueProperty, taken from DataContext, as
 * TimelineKeyframeButton items in timelinePanel, and shows keyframes of other tracks as
 * KeyframeItemControl items in otherTrackKeyframeTimelinePanel. The model object is the
 * DataContext of timelinePanel, cast to several interfaces, and each step works only with the
 * interfaces it implements. Property change notifications cause RefreshItems to rebuild the main
 * panel in place by slot index, and a debounce timer then rebuilds the other-track panel. The
 * context menu reads the Can* properties, which depend on _curItem, the item under the pointer. A
 * thumb drag runs DragStarted, then DragDelta, then DragCompleted, and the three share _isDrag,
 * _lastPt and the property's DragParameter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TimelineKeyframeControl.xaml
    /// </summary>
    public partial class TimelineKeyframeControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Built in InitializeCommands and registered with the view command list under
        /// "TimelineKeyframeControlCommands.Delete". Running it follows the same path as the Delete
        /// menu item.
        /// </summary>
        private ModelCommand _DeleteCommand = null;
        /// <summary>
        /// The item under the pointer for the current context-menu session, drag or locked-partner
        /// drag. RefreshItems, ContextMenu_Closed and Thumb_DragCompleted clear it. CanCut,
        /// CanCopy, CanCreate, CanPaste, CanGroup and CanUnGroup all read it, so their results
        /// depend on when they are queried.
        /// </summary>
        private TimelineItem _curItem;
        /// <summary>
        /// Copied from property.IsPasteStage only when a "ResetIsPasteStage" notification arrives.
        /// RefreshItems uses it for main keyframes, while anchor points read property.IsPasteStage
        /// directly.
        /// </summary>
        private bool _isPasteStage;
        /// <summary>
        /// Created on first use by NeedRefreshOtherTrackKeyFrame. It debounces rebuilds of the
        /// other-track panel.
        /// </summary>
        private DispatcherTimer _refreshTimer;
        /// <summary>
        /// True from a drag start that was not cancelled until DragCompleted. While it is set,
        /// Value, Keyframes and KeyframesReset notifications do not rebuild items, so the dragged
        /// item is neither repositioned nor removed under the pointer. DragDelta and DragCompleted
        /// return at once when it is false.
        /// </summary>
        private bool _isDrag;
        /// <summary>
        /// Pointer position in timelinePanel coordinates at the previous drag event. Each DragDelta
        /// measures its pixel delta from it.
        /// </summary>
        private Point _lastPt;

        #region routed event define
        /// <summary>
        /// Raised with a null source each time the context menu opens, before the group and ungroup
        /// items are enabled.
        /// </summary>
        public static readonly RoutedEvent RefreshCanGroupAndCanUnGroupEvent = EventManager.RegisterRoutedEvent("RefreshCanGroupAndCanUnGroupEvent",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineKeyframeControl));

        /// <summary>
        /// Raised after Group or UnGroup runs, carrying a GroupOrUnGroupEventArgs as the event
        /// source.
        /// </summary>
        public static readonly RoutedEvent GroupOrUnGroupEvent = EventManager.RegisterRoutedEvent("GroupOrUnGroup",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineKeyframeControl));
        #endregion

        #region event property
        public static readonly DependencyProperty GroupFeatureEnableProperty =
            DependencyProperty.Register("GroupFeatureEnable", typeof(bool), typeof(TimelineKeyframeControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to false. When true, CanPaste no longer needs KeyframesEnabled, but it still
        /// needs no keyframe under the pointer.
        /// </summary>
        public static readonly DependencyProperty CanPasteEvenKeyframeNotEnableProperty =
            DependencyProperty.Register("CanPasteEvenKeyframeNotEnable", typeof(bool), typeof(TimelineKeyframeControl), new PropertyMetadata(false));

        public bool CanPasteEvenKeyframeNotEnable
        {
            get
            {
                return (bool)GetValue(CanPasteEvenKeyframeNotEnableProperty);
            }
            set
            {
                SetValue(CanPasteEvenKeyframeNotEnableProperty, value);
            }
        }

        public bool GroupFeatureEnable
        {
            get
            {
                return (bool)GetValue(GroupFeatureEnableProperty);
            }
            set
            {
                SetValue(GroupFeatureEnableProperty, value);
            }
        }

        public TimelinePanel TimelinePanel
        {
            get
            {
                return this.timelinePanel as TimelinePanel;
            }
        }

        /// <summary>
        /// Defers entirely to the property. It expects DataContext to be an
        /// ExtendedParameterValueProperty.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                var timelinepanelprop = this.DataContext as ExtendedParameterValueProperty;
                return timelinepanelprop.GetCanDeleteKeyframe();
            }
        }

        /// <summary>
        /// Needs an item under the pointer, and that item must not be Children[0], the first
        /// keyframe slot. This matches the delete shortcut, which refuses index 0.
        /// </summary>
        public bool CanCut
        {
            get
            {
                var timelinepanelprop = this.DataContext as ExtendedParameterValueProperty;
                return _curItem != null && this.timelinePanel.Children[0] != _curItem && timelinepanelprop.GetCanCutKeyframe();
            }
        }

        public bool CanCopy
        {
            get
            {
                var timelinepanelprop = this.DataContext as ExtendedParameterValueProperty;
                return _curItem != null && timelinepanelprop.GetCanCopyKeyframe();
            }
        }

        public bool CanPaste
        {
            get
            {
                // Paste is offered only where Create is: no item under the pointer, and keyframes
                // enabled on the property, unless CanPasteEvenKeyframeNotEnable is set.
                if (!CanCreate && !CanPasteEvenKeyframeNotEnable)
                {
                    return false;
                }
                var timelinepanelprop = this.DataContext as ExtendedParameterValueProperty;
                // With the flag set, the early check may have passed without CanCreate, so the
                // no-item test is repeated here. KeyframesEnabled is not consulted on this path.
                if (CanPasteEvenKeyframeNotEnable)
                {
                    return _curItem == null && timelinepanelprop.GetCanPasteKeyframe();
                }
                return timelinepanelprop.GetCanPasteKeyframe();
            }
        }

        public bool CanCreate
        {
            get
            {
                var timelinepanelprop = this.DataContext as ExtendedParameterValueProperty;
                // Create is offered only on empty timeline space of a property whose keyframes are
                // enabled.
                return _curItem == null && timelinepanelprop.KeyframesEnabled;
            }
        }

        public bool CanDrag
        {
            get
            {
                // Dragging is allowed when the panel's model is not an
                // IMediaEditorKeyframeContentModel. Otherwise it is blocked only while the model
                // reports its keyframes as locked.
                var keyframeModel = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
                return keyframeModel == null || !keyframeModel.IsKeyFrameLocked();
            }
        }

        public bool CanGroup
        {
            get
            {
                // Group needs the pointer item to hold a TimelineKeyframeButton that is already
                // selected. Items holding other content, such as a Path or TextBlock, fail the
                // cast and return false before the model is asked.
                if (_curItem == null)
                {
                    return false;
                }
                //1.Get Selected Keyframe
                var keyframeButton = _curItem.Content as TimelineKeyframeButton;
                if (keyframeButton == null)
                {
                    return false;
                }
                if (keyframeButton.IsSelected == false)
                {
                    return false;
                }
                //2.Ask the model
                var keyframeModel = this.timelinePanel.DataContext as IMediaEditorKeyframeGroupContentModel;
                return keyframeModel != null && keyframeModel.CanGroup;
            }
        }

        public bool CanUnGroup
        {
            get
            {
                // Same gating as CanGroup; only the final model flag differs.
                if (_curItem == null)
                {
                    return false;
                }
                //1.Get Selected Keyframe
                var keyframeButton = _curItem.Content as TimelineKeyframeButton;
                if (keyframeButton == null)
                {
                    return false;
                }
                if (keyframeButton.IsSelected == false)
                {
                    return false;
                }
                //2.Ask the model
                var keyframeModel = this.timelinePanel.DataContext as IMediaEditorKeyframeGroupContentModel;
                return keyframeModel != null && keyframeModel.CanUngroup;
            }
        }

        public double FrameLength
        {
            get
            {
                // Returns the model's frame length, or 0.04 when the panel model does not
                // implement IMediaEditorKeyframeContentModel. DragCompleted aligns to this value,
                // and the model uses it to compute the drag range.
                var keyframeModel = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
                if (keyframeModel != null)
                {
                    return keyframeModel.FrameLength;
                }
                return 0.04;
            }
        }
        #endregion event property

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region constructor
        // Constructor
        public TimelineKeyframeControl()
        {         
            InitializeComponent();
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The command dictionary is loaded by pack URI from another component assembly, once
            // for each constructed control.
            ResourceDictionary dict = new ResourceDictionary { Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineMediaEditor/TimelineMediaEditorCommands.xaml") };

            {
                // Execution forwards to OnDeleteClick. Whether it may run is decided by
                // CanExecuteDeleteFromShortcut.
                _DeleteCommand = new ModelCommand(new ModelCommandExecute(ExecuteDelete), new ModelCommandCanExecute(CanExecuteDeleteFromShortcut));

                // When the dictionary has no ViewCommandList under this key, the command still
                // exists but is never registered with CommandRegistry.
                ViewCommandList viewCommandList = dict["TimelineKeyframeControlCommands"] as ViewCommandList;
                if (viewCommandList != null)
                {
                    viewCommandList.SetModelCommand("TimelineKeyframeControlCommands.Delete", DeleteCommand);
                    CommandRegistry.SetViewCommands(this, viewCommandList);
                }
            }
        }
        #endregion constructor


        #region ICommand's
        public ICommand DeleteCommand
        {
            get
            {
                return (ICommand)this._DeleteCommand;
            }
        }
        //*****DeleteCommand*****

        private bool CanExecuteDeleteFromShortcut(Object parameter)
        {
            // Returns false without a property, or when index 0 is among the selected sub-items,
            // even if other deletable items are selected. For example, a selection of {2, 0}
            // returns false. Otherwise the result is whether any keyframe is selected.
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
                return false;
            foreach (var index in property.SelectedSubItem)
            {
                //First keyframe can not be deleted
                if (index == 0)
                {
                    return false;
                }
            }
            return property.IsHasKeyframeSelected();
        }
        /// <summary>
        /// OnDeleteClick ignores its sender and args, so passing nulls is enough.
        /// </summary>
        private void ExecuteDelete(Object parameter)
        {
            OnDeleteClick(null, null);
        }

        private void CanExecuteUp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void ExecuteUp(object sender, ExecutedRoutedEventArgs e)
        {

        }
        #endregion ICommand's


        #region event handlers
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {              
            // Unsubscribing before subscribing keeps one subscription when Loaded fires more than
            // once, or when DataContextChanged has already subscribed.
            var ep = this.DataContext as ExtendedParameterValueProperty;
            if (ep != null)
            {
                ep.PropertyChanged -= OnDataContextPropertyChanged;
                ep.PropertyChanged += OnDataContextPropertyChanged;
            }

            // Full rebuild, with paste-stage selection allowed.
            RefreshItems(true);

            // Catches clicks that bubble from any child button, including each keyframe button,
            // and turns them into seek requests.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));

            // Seek requests from other-track KeyframeItemControls are re-raised as
            // MediaEditorSeekRequireEvent.
            this.AddHandler(KeyframeItemControl.KeyframeItemControlSeekRequireEvent, new RoutedEventHandler(OnKeyframeItemControlSeekRequire));
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stopping the timer keeps a pending other-track rebuild from running after the
            // control leaves the tree.
            if(_refreshTimer!=null)
            {
                _refreshTimer.Stop();
            }

            var ep = this.DataContext as ExtendedParameterValueProperty;
            if (ep != null)
            {
                ep.PropertyChanged -= OnDataContextPropertyChanged;
            }
            // RemoveHandler with a new delegate instance still matches, because delegates compare
            // by target and method.
            this.RemoveHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnButtonClick));

            this.RemoveHandler(KeyframeItemControl.KeyframeItemControlSeekRequireEvent, new RoutedEventHandler(OnKeyframeItemControlSeekRequire));
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //when old value non null remove the handler
            var p = e.OldValue as ExtendedParameterValueProperty;
            // Moves the change subscription from the old property to the new one, so only the
            // current DataContext drives refreshes.
            if (p != null)
            {
                p.PropertyChanged -= OnDataContextPropertyChanged;
            }

            //when new value non null add the handler
            p = e.NewValue as ExtendedParameterValueProperty;
            if (p != null)
            {
                p.PropertyChanged += OnDataContextPropertyChanged;
            }
        }

        public void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a "Keyframes" notification passes checkPasteStage as true, so paste-stage
            // selection is applied only on that notification. The rebuild is skipped during a
            // drag.
            if (e.PropertyName == "Value" || e.PropertyName == "Keyframes" || e.PropertyName == "KeyframesReset")
            {
                if (_isDrag == false)
                {
                    RefreshItems(e.PropertyName == "Keyframes");
                    SelectChangedKeyframe();
                }
            }
            else if (e.PropertyName == "CurDragKeyframeTime")
            {
                // A locked partner is being dragged, and SyncLockedProperty raised this on the
                // partner. The matching item is found once by the DragKey time, using
                // GetTimelineItem's tolerance, and kept in _curItem for later notifications; it is
                // then moved to CurDragKeyframeTime. The next RefreshItems clears it.
                var property = this.DataContext as ExtendedParameterValueProperty;
                if (property == null)
                    return;
                if (_curItem == null)
                {
                    _curItem = GetTimelineItem((double)property.DragKey.key.Time);
                }
                if (_curItem != null)
                {
                    _curItem.SetValue(TimelinePanel.StartTimeProperty, property.CurDragKeyframeTime);
                }
            }
            else if (e.PropertyName == "RefreshSelectStatus")
            {
                var property = this.DataContext as ExtendedParameterValueProperty;
                if (property == null)
                    return;
                // Each selected slot index gets its button marked selected and its item reported
                // through TimeLineItemAddToSelectList. The HashSet drops duplicate indexes, so {3,
                // 3, 1} reports items 1 and 3 once each. Indexes at or beyond the child count are
                // skipped.
                if (property.SelectedSubItem != null && property.SelectedSubItem.Count > 0)
                {
                    ISet<int> noDupSet = new HashSet<int>(property.SelectedSubItem);
                    foreach (int index in noDupSet)
                    {
                        if (this.timelinePanel.Children.Count > index)
                        {
                            TimelineItem timelineitem = this.timelinePanel.Children[index] as TimelineItem;
                            if (timelineitem != null)
                            {
                                var tlp = timelineitem.Content as TimelineKeyframeButton;
                                this.RaiseEvent(new RoutedEventArgs(TimeLineItemAddToSelectList, timelineitem));
                                if (tlp != null)
                                {
                                    tlp.IsSelected = true;
                                }
                            }
                        }
                    }
                }
            }
            else if (e.PropertyName == "UnSelectAll")
            {
                // Clears only the visual selection. No event is raised and the property is not
                // changed.
                foreach (var child in this.timelinePanel.Children)
                {
                    var timelineitem = child as TimelineItem;
                    if (timelineitem != null)
                    {
                        var tlp = timelineitem.Content as TimelineKeyframeButton;
                        if (tlp != null)
                        {
                            tlp.IsSelected = false;
                        }
                    }
                }
            }
            else if (e.PropertyName == "ResetIsPasteStage")
            {
                var property = this.DataContext as ExtendedParameterValueProperty;
                if (property == null)
                    return;
                // Only the main keyframes in RefreshItems read this cached flag.
                _isPasteStage = property.IsPasteStage;
            }
        }

        public void ReSelectKeyframe()
        {
            // Uses the current mouse position. Nothing is raised when no item lies within
            // GetTimelineItem's tolerance of that time.
            Point pt = Mouse.GetPosition(this.timelinePanel);
            double time = this.timelinePanel.GetTimeFromX(pt.X, this.timelinePanel.ActualWidth);
            TimelineItem curItem = GetTimelineItem(time);
            if (curItem != null)
            {
                this.RaiseEvent(new RoutedEventArgs(ResetSelectListByTimeLineItem, curItem));
            }
        }

        private void NeedRefreshOtherTrackKeyFrame()
        {
            // Each call restarts a 500 ms countdown, so the other-track panel is rebuilt only
            // after calls stop. For example, three refreshes 100 ms apart lead to one rebuild, 500
            // ms after the last.
            if (_refreshTimer == null)
            {
                _refreshTimer = new DispatcherTimer();
                _refreshTimer.Interval = new System.TimeSpan(0,0,0,0,500);
                _refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);
            }
            _refreshTimer.Stop();
            _refreshTimer.Start();
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // Stopping here makes each restart produce exactly one tick.
            _refreshTimer.Stop();
            ShowOtherTrackKeyFramePoints();
        }
        #endregion event handlers


        #region functions
        /// <summary>
        /// Reconciles timelinePanel.Children with property.Keyframes in place. Each keyframe, then
        /// each of its anchor points, takes the next slot index. AddKeyframe reuses the item
        /// already at that slot or appends a new one, and leftover children are removed afterwards.
        /// </summary>
        private void RefreshItems(bool checkPasteStage)
        {
            // Cleared because after the rebuild the old item may be gone, or its slot may stand
            // for another keyframe.
            _curItem = null;

            var property = this.DataContext as ExtendedParameterValueProperty;
            var keyframeModel = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            if(keyframeModel == null || property == null)
            {
                // Children are left untouched when either the property or the model is missing.
                return;
            }
            double shift = 0;
            if (double.IsNaN(property.LockTime) == false && double.IsNaN(property.CurTime) == false)
            {
                // Display time is key time plus shift plus RecIn. For example, key 2, RecIn 10,
                // LockTime 5 and CurTime 3 give shift 2 and a display time of 14. When either time
                // is NaN the shift stays 0.
                shift = property.LockTime - property.CurTime;
            }
            int index = 0;
            foreach (Keyframe keyframe in property.Keyframes)
            {
                AddKeyframe((double)(keyframe.key.Time + (MTime)shift + (MTime)keyframeModel.RecIn), ref index, keyframe.key.IsBlank, keyframe.key.IsPasteStage && checkPasteStage && _isPasteStage, property);
                var anchorPoints = keyframe.AnchorPoints;
                if(anchorPoints != null && anchorPoints.Length > 0)
                {
                    foreach(var anchorpoint in anchorPoints)
                    {
                        // Anchor points take the parent keyframe's IsBlank flag and occupy their
                        // own slots, so slot indexes count anchors as well as keyframes.
                        AddKeyframe((double)(anchorpoint.Time + (MTime)shift + (MTime)keyframeModel.RecIn), ref index, keyframe.key.IsBlank, anchorpoint.IsPasteStage && checkPasteStage && property.IsPasteStage, property);
                    }
                }
            }
            // Removes slots left over from a longer previous list. For example, 5 children and 3
            // new slots remove indexes 4 and 3.
            while (this.timelinePanel.Children.Count > index)
            {
                this.timelinePanel.Children.RemoveAt(index);
            }
            // Other tracks are rebuilt later through the debounce timer, not inside this call.
            NeedRefreshOtherTrackKeyFrame();
            this.InvalidateVisual();
        }

        private void SelectChangedKeyframe()
        {
            // Raised with a null source; listeners get no indication of which keyframe changed.
            this.RaiseEvent(new RoutedEventArgs(SelectChangedKeyframeEvent, null));
        }
        #endregion functions

        /// <summary>
        /// Fills slot index and always advances it by one. A reused slot gets its default and blank
        /// flags refreshed. Paste stage can select a button here but never deselects one.
        /// </summary>
        private void AddKeyframe(double time, ref int index, bool isBlank, bool isPasteStage, ExtendedParameterValueProperty property)
        {
            bool updateManully = false;
            // The loop runs at most once and serves as a guarded if; each path ends in a break.
            while (this.timelinePanel.Children.Count > index)
            {
                //if no item at this index add new ones
                var item = this.timelinePanel.Children[index] as TimelineItem;
                // When the child at this slot is not a TimelineItem, the code falls through and a
                // new item is appended at the end of Children.
                if (item == null)
                {
                    break;
                }
                //notice!!!, when play back, data come from controller, so i must refresh these
                var keyframebutton = item.Content as TimelineKeyframeButton;
                // GetKeyframeIsDefaultValue receives the slot index, which counts anchor points as
                // well. Items built in this panel hold a TimelineKeyframeButton as content.
                keyframebutton.IsDefaultValue = property.GetKeyframeIsDefaultValue(index);
                keyframebutton.IsBlank = isBlank;
                // A paste-stage slot that is not yet selected is selected in three places: on the
                // button, in the property, and through TimeLineItemAddToSelectList.
                if (keyframebutton.IsSelected == false && isPasteStage == true)
                {
                    keyframebutton.IsSelected = true;
                    property.SelectSubItem(index);
                    this.RaiseEvent(new RoutedEventArgs(TimeLineItemAddToSelectList, item));
                }

                // The start time is written only when it differs from the display time computed by
                // RefreshItems.
                var st = (double)item.GetValue(TimelinePanel.StartTimeProperty);

                if (st != time)
                {
                    item.SetValue(TimelinePanel.StartTimeProperty, time);
                }
                updateManully = true;
                break;
            }
            //no item at this index, add new ones
            if (updateManully == false)
            {
                var timelineItem = new TimelineItem();
                // GetTimelineItem converts this duration with VisibleTimespan / ActualWidth, so it
                // acts as a width in pixels, and half of it becomes the hit tolerance.
                timelineItem.SetValue(TimelinePanel.DurationProperty, 19.0);
                timelineItem.SetValue(TimelinePanel.StartTimeProperty, time);
                timelineItem.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.AbsoluteDuration);
                timelineItem.IsLeftThumbVisible = false;
                timelineItem.IsRightThumbVisible = false;
                // Keyframe movement goes through the Thumb drag handlers in this file, not through
                // the panel's own item moving.
                timelineItem.AllowMove = false;
                timelineItem.IsHighlighted = false;

                var button = new TimelineKeyframeButton();
                button.IsDefaultValue = property.GetKeyframeIsDefaultValue(index);
                button.IsSelected = isPasteStage; //when in paste stage should refresh all keyframe to selected status
                button.IsBlank = isBlank;
                // FindResource throws when the style key cannot be resolved.
                button.Style = this.FindResource("TimelineKeyframe_Style") as Style;
                // The item is the button's DataContext so that OnButtonClick and the drag handlers
                // can recover the TimelineItem from the button.
                button.DataContext = timelineItem;
                // Registered with handledEventsToo set to true, so the handler runs even when the
                // button marks the mouse-down as handled.
                button.AddHandler(TimelineKeyframeButton.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnTitlerKeyframeButtonDown), true);
                timelineItem.Content = button;
                this.timelinePanel.Children.Add(timelineItem);
                if (isPasteStage == true)
                {
                    // A newly appended item sits at Children.Count - 1, and that is the index
                    // selected in the property.
                    property.SelectSubItem(this.timelinePanel.Children.Count - 1);
                    this.RaiseEvent(new RoutedEventArgs(TimeLineItemAddToSelectList, timelineItem));
                }
            }
            index++;
        }

        /// <summary>
        /// Pressing an unselected keyframe clears the model's keyframe selection first. Pressing
        /// one that is already selected leaves the current multi-selection in place.
        /// </summary>
        private void OnTitlerKeyframeButtonDown(object sender, MouseEventArgs e)
        {
            TimelineKeyframeButton keyframeButton = sender as TimelineKeyframeButton;
            if (keyframeButton != null && keyframeButton.IsSelected == false)
            {
                var mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
                if (mediaEditorKeyframeMunipulatorContorl != null)
                {
                    mediaEditorKeyframeMunipulatorContorl.ClearKeyframeSelect();
                }
            }
        }

        /// <summary>
        /// Rebuilds otherTrackKeyframeTimelinePanel from the entries the model returns for the
        /// current property. Each entry expands into the keyframes and anchor points of one
        /// parameter. Children are reused by slot index and extras are removed. Nothing changes
        /// when the model or the entry list is null.
        /// </summary>
        private void ShowOtherTrackKeyFramePoints()
        {
            IMediaEditorKeyframeContentModel mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            if (mediaEditorKeyframeMunipulatorContorl == null)
            {
                return;
            }
            ExtendedParameterValueProperty current = this.DataContext as ExtendedParameterValueProperty;
            var p = mediaEditorKeyframeMunipulatorContorl.GetKeyframes(current);
            if (p == null)
            {
                return;
            }
            int index = 0;
            foreach (var item in p)
            {
                AddOtherTrackKeyframe(item.IEP, item.Priority, item.RecIn, item.PID, item.KeyframeControlType, ref index, item.KeyframeToolTip);
            }

            while (this.otherTrackKeyframeTimelinePanel.Children.Count > index)
            {
                this.otherTrackKeyframeTimelinePanel.Children.RemoveAt(index);
            }
        }

        /// <summary>
        /// Looks up the entry's parameter and adds a slot for each keyframe and each anchor point
        /// at key time plus recIn; no lock shift is applied. When the parameter is null nothing is
        /// added and index does not move. The model's own Priority is passed as curPriority.
        /// </summary>
        private void AddOtherTrackKeyframe(IOperatorProperty iEP, uint priority, MTime recIn, int paramterID, KeyframeControlType type, ref int index, string tooltipContent)
        {
            IMediaEditorKeyframeContentModel mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            if(mediaEditorKeyframeMunipulatorContorl == null)
            {
                return;
            }
            IParameter parameter = iEP.GetParameter(paramterID);
            if (parameter != null)
            {
                foreach (Keyframe keyframe in parameter.Keyframes)
                {
                    AddOtherTrackKeyframe((double)(keyframe.key.Time + recIn), mediaEditorKeyframeMunipulatorContorl.Priority, priority, type, ref index, tooltipContent);
                    var anchorPoints = keyframe.AnchorPoints;
                    if (anchorPoints != null && anchorPoints.Length > 0)
                    {
                        foreach (var anchorpoint in anchorPoints)
                        {
                            AddOtherTrackKeyframe((double)(anchorpoint.Time + recIn), mediaEditorKeyframeMunipulatorContorl.Priority, priority, type, ref index, tooltipContent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills one other-track slot and always advances index. A reused slot gets its start time,
        /// control type and priorities updated.
        /// </summary>
        private void AddOtherTrackKeyframe(double time, uint curPriority, uint priority, KeyframeControlType type, ref int index, string tooltipContent)
        {
            //when 0xFFFFFFFF set it as 0
            if (curPriority == uint.MaxValue)
            {
                // Convert.ToInt32 throws OverflowException for uint values above int.MaxValue, and
                // this mapping keeps the MaxValue case of curPriority in range.
                curPriority = 0;
            }
            bool updateManully = false;
            while (this.otherTrackKeyframeTimelinePanel.Children.Count > index)
            {
                //if no item at this index add new ones
                var item = this.otherTrackKeyframeTimelinePanel.Children[index] as TimelineItem;
                // A slot can be reused only when it is a TimelineItem that holds a
                // KeyframeItemControl. Anything else makes a new item get appended.
                var keyframeItemControl = item == null ? null : item.Content as KeyframeItemControl;
                if (item == null || keyframeItemControl == null)
                {
                    break;
                }
                var st = (double)item.GetValue(TimelinePanel.StartTimeProperty);

                if (st != time)
                {
                    item.SetValue(TimelinePanel.StartTimeProperty, time);
                }

                keyframeItemControl.KeyframeControlType = type;
                keyframeItemControl.CurPriority = Convert.ToInt32(curPriority);
                keyframeItemControl.Priority = Convert.ToInt32(priority);
                updateManully = true;
                break;
            }
            //no item at this index, add new ones
            if (updateManully == false)
            {
                var timelineItem = new TimelineItem();
                timelineItem.Tag = "UnSelectStyle";
                // The duration of 21 matches the control's Width of 21.
                timelineItem.SetValue(TimelinePanel.DurationProperty, 21.0);
                timelineItem.SetValue(TimelinePanel.StartTimeProperty, time);
                timelineItem.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.AbsoluteDuration);
                timelineItem.IsLeftThumbVisible = false;
                timelineItem.IsRightThumbVisible = false;
                timelineItem.AllowMove = false;
                timelineItem.IsHighlighted = false;

                var control = new KeyframeItemControl();
                control.Width = 21;
                control.KeyframeControlType = type;
                control.CurPriority = Convert.ToInt32(curPriority);
                control.Priority = Convert.ToInt32(priority);
                control.ToolTipString = tooltipContent;

                timelineItem.Content = control;
                timelineItem.IsHitTestVisible = true;

                this.otherTrackKeyframeTimelinePanel.Children.Add(timelineItem);
            }
            index++;
        }

        private void SeekToTimelineItem(TimelineItem item)
        {
            // A null item raises no seek.
            if (item == null)
            {
                return;
            }

            this.RaiseEvent(new RoutedEventArgs(TimelineKeyframeControl.MediaEditorSeekRequireEvent, item));
        }

        private void SeekToTime(double time)
        {
            // A temporary TimelineItem that is never added to a panel. It exists only to carry the
            // time as its StartTime in the seek event.
            var item = new TimelineItem();
            item.SetValue(TimelinePanel.StartTimeProperty, time);
            this.RaiseEvent(new RoutedEventArgs(TimelineKeyframeControl.MediaEditorSeekRequireEvent, item));
        }

        public static readonly RoutedEvent MediaEditorSeekRequireEvent = EventManager.RegisterRoutedEvent("MediaEditorSeekRequire", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineKeyframeControl));

        /// <summary>
        /// Registered with TimelineItem as owner type, although this control raises it. The same
        /// holds for ResetSelectListByTimeLineItem.
        /// </summary>
        public static readonly RoutedEvent TimeLineItemAddToSelectList = EventManager.RegisterRoutedEvent("TimeLineItemAddToSelectList", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineItem));

        public static readonly RoutedEvent ResetSelectListByTimeLineItem = EventManager.RegisterRoutedEvent("ResetSelectListByTimeLineItem", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineItem));
        
        public static readonly RoutedEvent SelectChangedKeyframeEvent = EventManager.RegisterRoutedEvent("SelectChangedKeyframeEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TimelineKeyframeControl));

        /// <summary>
        /// Returns the first child whose start time lies within half its duration, converted from
        /// pixels to time, of the given time. For example, duration 19, VisibleTimespan 10 and
        /// ActualWidth 1000 give a tolerance of 9.5 * 10 / 1000 = 0.095, so an item at 4.0 matches
        /// times between 3.905 and 4.095, exclusive. When ActualWidth is 0, the tolerance becomes
        /// infinite for a positive VisibleTimespan.
        /// </summary>
        private TimelineItem GetTimelineItem(double time)
        {
            if (this.timelinePanel.Children == null || this.timelinePanel.Children.Count == 0)
            {
                return null;
            }

            foreach (var child in this.timelinePanel.Children)
            {
                if (child is TimelineItem)
                {
                    TimelineItem item = child as TimelineItem;
                    double st = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                    double dur = (double)item.GetValue(TimelinePanel.DurationProperty);
                    double del = dur / 2 * this.timelinePanel.VisibleTimespan / this.timelinePanel.ActualWidth;

                    if (Math.Abs(st - time) < del)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same tolerance as GetTimelineItem, but also needs a TimelineKeyframeButton as
        /// content and the pointer over the item. Drags therefore start only on a keyframe button
        /// that is actually under the mouse.
        /// </summary>
        private TimelineItem GetHoveredTimelineItem(double time)
        {
            if (this.timelinePanel.Children == null || this.timelinePanel.Children.Count == 0)
            {
                return null;
            }

            foreach (var child in this.timelinePanel.Children)
            {
                if (child is TimelineItem)
                {
                    TimelineItem item = child as TimelineItem;
                    double st = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                    double dur = (double)item.GetValue(TimelinePanel.DurationProperty);
                    double del = dur / 2 * this.timelinePanel.VisibleTimespan / this.timelinePanel.ActualWidth;

                    if (Math.Abs(st - time) < del && item.Content.GetType().Name == "TimelineKeyframeButton" && item.IsMouseOver)
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the same tolerance test, but matches only items whose content type name is "Path".
        /// </summary>
        private TimelineItem GetTimelinePathItem(double time)
        {
            if (this.timelinePanel.Children == null || this.timelinePanel.Children.Count == 0)
            {
                return null;
            }

            foreach (var child in this.timelinePanel.Children)
            {
                if (child is TimelineItem)
                {
                    TimelineItem item = child as TimelineItem;
                    double st = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                    double dur = (double)item.GetValue(TimelinePanel.DurationProperty);
                    double del = dur / 2 * this.timelinePanel.VisibleTimespan / this.timelinePanel.ActualWidth;

                    if (Math.Abs(st - time) < del && item.Content.GetType().Name == "Path")
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        //****handler Event****
        private void OnKeyframeItemControlSeekRequire(object sender, RoutedEventArgs e)
        {
            // The original source, the other-track item, is forwarded unchanged as the source of
            // the new event.
            this.RaiseEvent(new RoutedEventArgs(TimelineKeyframeControl.MediaEditorSeekRequireEvent, e.OriginalSource));
        }

        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // Buttons whose DataContext is not a TimelineItem still have their click marked
            // handled, but SeekToTimelineItem then returns without a seek.
            var button = e.OriginalSource as Button;
            var item = button == null ? null : button.DataContext as TimelineItem;

            e.Handled = true;
            SeekToTimelineItem(item);
        }

        private void OnGroupClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            property.Group();
            // The event values are the negations of CanGroup and CanUnGroup, read after the model
            // call while _curItem still holds the menu's item.
            this.RaiseEvent(new RoutedEventArgs(GroupOrUnGroupEvent, new GroupOrUnGroupEventArgs() { CanGroup = !this.CanGroup, CanUnGroup = !this.CanUnGroup }));
        }

        private void OnUnGroupClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            property.UnGroup();
            // Same argument scheme as OnGroupClick, computed after UnGroup.
            this.RaiseEvent(new RoutedEventArgs(GroupOrUnGroupEvent, new GroupOrUnGroupEventArgs() { CanGroup = !this.CanGroup, CanUnGroup = !this.CanUnGroup }));
        }

        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            property.DeleteKeyframe();
        }

        private void OnCreateClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property != null)
            {
                // Create runs through the property's ToggleKeyframeCommand, not through a direct
                // add.
                property.ToggleKeyframeCommand.Execute(null);
            }
        }

        private void OnCutClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            // Cut and copy share CopyKeyframe; true marks the cut variant.
            property.CopyKeyframe(true);
        }

        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            property.CopyKeyframe(false);
        }

        private void OnPasteClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            // Paste and paste blank call different property methods, but the menu enables both
            // with the same CanPaste value.
            property.PasteKeyframe();
        }

        private void OnPasteBlankClick(object sender, RoutedEventArgs e)
        {
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return;
            }
            property.PasteBlankKeyframe();
        }

        #region ContextMenu Handler
        /// <summary>
        /// Finds the item under the pointer and seeks to it. When no usable item is found, it seeks
        /// to the pointer time. Items whose content is a Path or TextBlock are treated as empty
        /// space for the seek only.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            Point pt = Mouse.GetPosition(this.timelinePanel);
            double time = this.timelinePanel.GetTimeFromX(pt.X, this.timelinePanel.ActualWidth);

            _curItem = GetTimelineItem(time);

            var value = _curItem;
            if (_curItem != null)
            {
                var type = _curItem.Content.GetType();
                if (type.Name == "Path" || type.Name == "TextBlock")
                {
                    _curItem = null;
                }
            }

            e.Handled = true;
            if (_curItem != null)
            {
                SeekToTimelineItem(_curItem);
            }
            else
            {
                SeekToTime(time);
            }

            // The original item is restored after the seek, so a Path or TextBlock item still
            // counts as present for the Can* checks. CanCreate is then false there.
            _curItem = value;

            // Listeners get this before group and ungroup are enabled.
            this.RaiseEvent(new RoutedEventArgs(RefreshCanGroupAndCanUnGroupEvent, null));
            // Menu items are addressed by position: 0 delete, 1 cut, 2 copy, 3 paste, 4 paste
            // blank, 5 create, 6 separator, 7 group, 8 ungroup. Reordering the menu in XAML
            // requires the same change here. Missing positions are skipped by GetContextMenuItem.
            int index = 0;
            //delete
            this.SetContextMenuEnabled(index++, CanDelete);

            //cut
            this.SetContextMenuEnabled(index++, CanCut);

            //copy
            this.SetContextMenuEnabled(index++, CanCopy);

            //paste
            this.SetContextMenuEnabled(index++, CanPaste);

            //pasteblank
            this.SetContextMenuEnabled(index++, CanPaste);

            //create
            this.SetContextMenuVisibility(index++, CanCreate ? Visibility.Visible : Visibility.Collapsed);

            //sep
            this.SetContextMenuVisibility(index++, Visibility.Visible);

            //group
            this.SetContextMenuVisibility(index, Visibility.Visible);
            // Group and ungroup stay visible at all times; only their enabled state follows the
            // model.
            this.SetContextMenuEnabled(index++, CanGroup);

            //ungroup
            this.SetContextMenuVisibility(index, Visibility.Visible);
            this.SetContextMenuEnabled(index++, CanUnGroup);
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            // Clearing here makes later Can* queries and lookups outside a menu session see no
            // item.
            _curItem = null;
        }

        private UIElement GetContextMenuItem(int nIndex)
        {
            // Returns null when there is no menu, the menu is empty or the index is past the end,
            // so the setters do nothing.
            if (this.ContextMenu == null || !this.ContextMenu.HasItems || nIndex >= this.ContextMenu.Items.Count)
            {
                return null;
            }

            return this.ContextMenu.Items[nIndex] as UIElement;
        }

        private void SetContextMenuEnabled(int nIndex, bool value)
        {
            var item = GetContextMenuItem(nIndex);
            if (item != null)
            {
                item.IsEnabled = value;
            }
        }

        private void SetContextMenuVisibility(int nIndex, Visibility value)
        {
            var item = GetContextMenuItem(nIndex);
            if (item != null)
            {
                item.Visibility = value;
            }
        }
        #endregion ContextMenu Handler

        #region Thumb Handler

        /// <summary>
        /// Uses the same LockTime - CurTime formula as RefreshItems, with 0 when either value is
        /// NaN or there is no property. For example, LockTime 5 and CurTime 3 give 2.
        /// </summary>
        private double GetLockTimeShift()
        {
            double shift = 0;
            var property = this.DataContext as ExtendedParameterValueProperty;
            if (property == null)
            {
                return shift;
            }
            if (double.IsNaN(property.LockTime) == false && double.IsNaN(property.CurTime) == false)
            {
                shift = property.LockTime - property.CurTime;
            }
            return shift;
        }

        //[notice] must contain keyframe enable one
        private List<ExtendedParameterValueProperty> GetSelectProperty()
        {
            // The current property always comes first. The model's selection is appended only when
            // GetSelectProperties returns a List<ExtendedParameterValueProperty>; any other type
            // yields just the current property.
            IMediaEditorKeyframeContentModel mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            List<ExtendedParameterValueProperty> list = new List<ExtendedParameterValueProperty>();
            var current = this.DataContext as ExtendedParameterValueProperty;
            list.Add(current);

            var result = mediaEditorKeyframeMunipulatorContorl == null ? null : mediaEditorKeyframeMunipulatorContorl.GetSelectProperties() as List<ExtendedParameterValueProperty>;
            if (result != null)
            {
                list.AddRange(result);
            }

            return list;
        }

        private void ResetMinMaxTime(ref DragKeyframeParameter p)
        {
            // The drag range comes from IMediaEditorKeyframeMunipulatorContorl, an interface
            // separate from the content model. p keeps its bounds when the model or the property
            // is missing, or when either bound is NaN.
            var mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeMunipulatorContorl;
            var current = this.DataContext as ExtendedParameterValueProperty;
            if(mediaEditorKeyframeMunipulatorContorl == null || current == null)
            {
                return;
            }
            double max;
            double min;
            mediaEditorKeyframeMunipulatorContorl.GetDragRange(current, FrameLength, out min, out max);
            if (double.IsNaN(max) || double.IsNaN(min))
            {
                return;
            }
            p.MaxDragTime = max;
            p.MinDragTime = min;
        }

        /// <summary>
        /// Clamps a shift into the drag range. With min -1 and max 3, an input of 5 becomes 3 and
        /// -2 becomes -1. A NaN bound turns clamping off.
        /// </summary>
        private double GetLimitedShiftTime(double time, DragKeyframeParameter p)
        {
            if (Double.IsNaN(p.MinDragTime) || Double.IsNaN(p.MaxDragTime))
            {
                return time;
            }
            double min = p.MinDragTime;
            double max = p.MaxDragTime;
            return Math.Max(min, Math.Min(max, time));
        }

        private void SyncDisplayKeyframe(double shift, DragKeyframeParameter p)
        {
            // The model receives the lock shift together with the clamped shift, so the keyframes
            // it displays stay in the same time system as this panel.
            var mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            if (mediaEditorKeyframeMunipulatorContorl != null)
            {
                mediaEditorKeyframeMunipulatorContorl.SyncDisplayKeyframe(shift, p, this.GetLockTimeShift());
            }
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Starts a keyframe drag, or cancels it when no keyframe button is hovered, when the
            // item starts at exactly 0.0, or when CanDrag is false. It seeks to the keyframe,
            // fixes the selection, expands it to the keyframe's group across the property tree,
            // builds the drag parameter with its range, then captures the mouse.
            Point pt = Mouse.GetPosition(this.timelinePanel);
            double time = this.timelinePanel.GetTimeFromX(pt.X, this.timelinePanel.ActualWidth);

            _curItem = GetHoveredTimelineItem(time);
            if (_curItem == null)
            {
                (e.OriginalSource as Thumb).CancelDrag();
                return;
            }
            _isDrag = true;
            SeekToTimelineItem(_curItem);

            // From here on time is the keyframe's own start time, not the pointer time, so offsets
            // are measured from the keyframe.
            time = (double)_curItem.GetValue(TimelinePanel.StartTimeProperty);

            // For example, an item at 14 with VisibleStartTime 10 and lock shift 2 gives a
            // deltaoffset of 6.
            double deltaoffset = time - this.timelinePanel.VisibleStartTime + this.GetLockTimeShift();

            // _isDrag was already set true for the seek above, so it must be reset here before the
            // drag is cancelled.
            if (time == 0.0 || CanDrag == false)
            {
                _isDrag = false;
                (e.OriginalSource as Thumb).CancelDrag();
                return;
            }
            var p = this.DataContext as ExtendedParameterValueProperty;
            var mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            var tc = this.timelinePanel.DataContext as ITitleKeyframeEditorModel;
            if (mediaEditorKeyframeMunipulatorContorl != null && p != null)
            {
                // The thumb's DataContext is the TimelineItem that owns it.
                var item = (sender as Thumb).DataContext as TimelineItem;
                var keyframeButton = item.Content as TimelineKeyframeButton;
                //just for specical condition, drag keyframe which is not selected, so invoke this method to clear all selected one first
                if (keyframeButton != null && keyframeButton.IsSelected == false)
                {
                    mediaEditorKeyframeMunipulatorContorl.ClearKeyframeSelect();
                    if(tc != null)
                    {
                        tc.ClearAnotherKeyframeSelect();
                    }
                }
                p.SetDragFrameLength(FrameLength);
                p.SetShiftTime(0);
                this.RaiseEvent(new RoutedEventArgs(TimeLineItemAddToSelectList, item));
                // Selects the keyframe index that the property reports for its current Position,
                // which the seek above has just moved.
                p.SelectSubItem(p.GetKeyframeIndex((MTime)(p.Position)));
                // Display time minus RecIn gives the key time used to look up the keyframe's
                // parameter point and its GroupID.
                var point = p.GetParameterPoint(p.GetKeyframeIndex((MTime)(time - mediaEditorKeyframeMunipulatorContorl.RecIn)));
                var groupID = point.GroupID;
                // Group selection walks the entire tree from its root bag. With a title model it
                // also walks the other model's root bag. A GroupID of -1 selects nothing.
                ValuePropertyBag noDupSet = GetRootPropertyBag(p);
                SelectGroup(noDupSet, groupID);
                if(tc != null)
                {
                    noDupSet = tc.GetAnotherRootBag();
                    if(noDupSet != null)
                    {
                        SelectGroup(noDupSet, groupID);
                    }
                }

                var result = mediaEditorKeyframeMunipulatorContorl.GetDragParameter(deltaoffset, time, this.timelinePanel.VisibleStartTime, this.timelinePanel) as DragKeyframeParameter;
                if (result != null)
                {
                    result.DragProperty = p;
                    if(tc != null)
                    {
                        // With a title model, the list holds only what
                        // GetSelectPropertiesIncludeAnotherModel returns.
                        var list = new List<ExtendedParameterValueProperty>();
                        var current = this.DataContext as ExtendedParameterValueProperty;
                        var anotherProperty = tc.GetSelectPropertiesIncludeAnotherModel() as List<ExtendedParameterValueProperty>;
                        if (anotherProperty != null)
                        {
                            list.AddRange(anotherProperty);
                        }

                        result.SelectProperty = list;
                    }
                    else
                    {
                        result.SelectProperty = GetSelectProperty();
                    }
                    // The range is set before StartDragKeyframe so that clamping applies from the
                    // first delta.
                    ResetMinMaxTime(ref result);
                    p.StartDragKeyframe(result);
                }
            }
            _lastPt = pt;
            // Capture keeps mouse moves going to the thumb when the pointer leaves the control.
            Mouse.Capture(sender as IInputElement);
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!_isDrag)
                return;

            Point pt = Mouse.GetPosition(this.timelinePanel);
            // The delta is the previous X minus the current X, converted to time, so moving right
            // gives a negative delta and time increases. For example, with VisibleTimespan 10 and
            // ActualWidth 1000, moving 50 px right gives -0.5 and a time of start + 0.5.
            double delta = (_lastPt.X - pt.X) * this.timelinePanel.VisibleTimespan / this.timelinePanel.ActualWidth;
            var p = this.DataContext as ExtendedParameterValueProperty;
            var item = (sender as Thumb).DataContext as TimelineItem;
            double time = (double)item.GetValue(TimelinePanel.StartTimeProperty) - delta;
            var mediaEditorKeyframeMunipulatorContorl = this.timelinePanel.DataContext as IMediaEditorKeyframeContentModel;
            if (mediaEditorKeyframeMunipulatorContorl != null)
            {
                // The model may adjust time through the ref argument before the shift is computed.
                mediaEditorKeyframeMunipulatorContorl.Thumb_DragDelta(this.timelinePanel, delta, pt, ref time);
            }
            if (p != null && p.DragParameter != null)
            {
                //convert to our's own time system offset, [notice] .NET is (old-new), we use (new-old) 
                double shift = GetLimitedShiftTime(time - p.DragParameter.DragVisibleStartTime + this.GetLockTimeShift() - p.DragParameter.DragTime, p.DragParameter);

                //to visible time system, [notice] .NET is (old-new), we use (new-old) 
                time = p.DragParameter.DragTime + shift + p.DragParameter.DragVisibleStartTime - this.GetLockTimeShift();

                // The order is: the property applies the shift, locked partners follow it through
                // "CurDragKeyframeTime", the model syncs the other displayed keyframes, and then
                // this item moves and the playhead seeks to it.
                p.DragKeyframeDelta(shift);
                this.SyncLockedProperty(p);
                this.SyncDisplayKeyframe(shift, p.DragParameter);
                item.SetValue(TimelinePanel.StartTimeProperty, time);

                SeekToTimelineItem(item);
            }
            // Updated on every delta so the next delta is incremental, not measured from the drag
            // start.
            _lastPt = pt;
        }

        /// <summary>
        /// Recursively selects, in every keyframe-enabled property under the bag, each keyframe
        /// whose key GroupID equals groupId. Each property with keyframes then gets a
        /// "RefreshSelectStatus" notification so its control marks the buttons. The selected index
        /// j counts keyframes only.
        /// </summary>
        private void SelectGroup(ValuePropertyBag bag, int groupId)
        {
            List<ExtendedParameterValueProperty> list = new List<ExtendedParameterValueProperty>();
            if(bag == null || groupId == -1)
            {
                return;
            }
            var count = bag.Count;
            for (int i = 0; i < count; i++)
            {
                var b = bag[i] as ValuePropertyBag;
                if (b != null)
                {
                    SelectGroup(b, groupId);
                }
                var p = bag[i] as ExtendedParameterValueProperty;
                if (p != null)
                {
                    if (p.KeyframesEnabled == true)
                    {
                        if (p.Keyframes != null && p.Keyframes.Count > 0)
                        {
                            var kc = p.Keyframes.Count;
                            for (int j = 0; j < kc; j++)
                            {
                                if (groupId == p.Keyframes[j].key.GroupID)
                                {
                                    list.Add(p);
                                    p.SelectSubItem(j);
                                }
                            }
                            p.Notify("RefreshSelectStatus");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Climbs Parent links to the top node. The result is null when that node is not a
        /// ValuePropertyBag; bag itself must not be null.
        /// </summary>
        private ValuePropertyBag GetRootPropertyBag(ValuePropertyBase bag)
        {
            while (bag.Parent != null)
            {
                bag = bag.Parent;
            }
            return bag as ValuePropertyBag;
        }

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!_isDrag)
                return;
            // Cleared first so that Value and Keyframes notifications rebuild items again from
            // here on.
            _isDrag = false;

            Point pt = Mouse.GetPosition(this.timelinePanel);
            double delta = (_lastPt.X - pt.X) * this.timelinePanel.VisibleTimespan / this.timelinePanel.ActualWidth;
            var p = this.DataContext as ExtendedParameterValueProperty;

            var item = (sender as Thumb).DataContext as TimelineItem;
            double time = (double)item.GetValue(TimelinePanel.StartTimeProperty) - delta;
            // The final time is aligned to FrameLength with MTime.Align before it is converted to
            // a clamped shift, so the committed position follows the frame grid.
            time = (double)new MTime(time).Align(FrameLength);
            if (p != null && p.DragParameter != null)
            {
                //convert to our's own time system offset, .NET is (old-new), we use (new-old) 
                double shift = GetLimitedShiftTime(time - p.DragParameter.DragVisibleStartTime + this.GetLockTimeShift() - p.DragParameter.DragTime, p.DragParameter);

                //to visible time system, .NET is (old-new), we use (new-old) 
                time = p.DragParameter.DragTime + shift + p.DragParameter.DragVisibleStartTime - this.GetLockTimeShift();

                // The clamped shift is committed through EndDragKeyframe, where DragDelta used
                // DragKeyframeDelta.
                p.EndDragKeyframe(shift);
            }
            this.SyncLockedProperty(p);

            item.SetValue(TimelinePanel.StartTimeProperty, time);

            SeekToTimelineItem(item);

            // Releases the capture taken in Thumb_DragStarted and moves keyboard focus back to
            // this control.
            Mouse.Capture(null);
            this.Focus();

            _curItem = null;
        }

        private void SyncLockedProperty(ExtendedParameterValueProperty property)
        {
            // While the property is locked, each other locked property gets "CurDragKeyframeTime",
            // and each partner control handles it by moving its matched item. The dragged property
            // itself is skipped.
            if (property.PropertyLocking != null && property.PropertyLocking.LockedProperties != null && property.PropertyLocking.IsLocked == true)
            {
                foreach (ExtendedParameterValueProperty p in property.PropertyLocking.LockedProperties)
                {
                    if (p != property)
                        p.Notify("CurDragKeyframeTime");
                }
            }
        }
        #endregion Thumb Handler
    }
}
