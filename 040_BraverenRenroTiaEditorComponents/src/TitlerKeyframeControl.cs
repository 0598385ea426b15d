/*
 * Shows the keyframes of the ExtendedTitleParameterValueProperty in DataContext as TimelineItem
 * children of timelinePanel, each holding a TitlerKeyframeButton, and keeps them in step with the
 * property's Keyframes list. On load the control subscribes to PropertyChanged and rebuilds the
 * items; later "Keyframes" notifications resync them unless a drag is running, and
 * "RefreshSelectStatus" marks the buttons for selected sub-items. Opening the context menu or
 * starting a thumb drag stores the item under the mouse in _curItem, which the Can* properties
 * read to enable or hide menu entries. Drags go through DealDrag, which clamps the offset between
 * the drag parameter's DragMin and DragMax and feeds it to the property. Seeks, selection changes
 * and refresh requests are raised as bubbling routed events for ancestors to handle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows.Input;
using System.ComponentModel;
using Braveren.RenroTia.Api;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// User control for showing and editing the keyframes of an enhanced title.
    /// </summary>
  
    public partial class TitlerKeyframeControl : UserControl
    {
        /// <summary>
        /// Mouse position relative to timelinePanel, stored at drag start and after each DealDrag
        /// step, so every step converts only the movement since the previous one into time.
        /// </summary>
        private Point _lastPt;
        //If the system in drag the keyframe
        private bool _isDrag;
        /// <summary>
        /// Item under the mouse, set when the context menu opens or a drag starts and cleared when
        /// the menu closes or the drag completes; CanDelete, CanCut, CanCopy, CanCreate, CanGroup
        /// and CanUnGroup all read it.
        /// </summary>
        private TimelineItem _curItem;
        /// <summary>
        /// Raised with no source object from ContextMenu_Opened, before the Group and UnGroup
        /// entries read CanGroup and CanUnGroup.
        /// </summary>
        public static readonly RoutedEvent RefreshCanGroupAndCanUnGroupEvent =
             EventManager.RegisterRoutedEvent("RefreshCanGroupAndCanUnGroupEvent", RoutingStrategy.Bubble,
             typeof(RoutedEventHandler), typeof(TitlerKeyframeControl));

        /// <summary>
        /// Seek request whose source is a TimelineItem; handlers get the target time from its
        /// StartTimeProperty, which is why SeekToTime builds an item just to carry a time.
        /// </summary>
        public static readonly RoutedEvent TitlerSeekRequireEvent =
            EventManager.RegisterRoutedEvent("TitlerSeekRequire", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TitlerKeyframeControl));

        /// <summary>
        /// Raised with the affected TimelineItem as source when a paste-stage keyframe gets
        /// selected in AddKeyframe and when a drag completes.
        /// </summary>
        public static readonly RoutedEvent TitleKeyFrameControlAddToSelectList =
            EventManager.RegisterRoutedEvent("TitleKeyFrameControlAddToSelectList", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TitlerKeyframeControl));

        /// <summary>
        /// Raised with no source after a Keyframes change has rebuilt the items.
        /// </summary>
        public static readonly RoutedEvent SelectChangedKeyframeEvent =
            EventManager.RegisterRoutedEvent("SelectChangedKeyframeEvent", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TitlerKeyframeControl));

        /// <summary>
        /// Raised by ReSelectKeyframe with the item under the mouse as source.
        /// </summary>
        public static readonly RoutedEvent ResetSelectListByTimeLineItemEvent =
            EventManager.RegisterRoutedEvent("ResetSelectListByTimeLineItemEvent", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(TitlerKeyframeControl));

        /// <summary>
        /// Built in InitializeCommands and exposed through DeleteCommand; it runs ExecuteDelete,
        /// guarded by CanExecuteDeleteFromShortcut.
        /// </summary>
        private ModelCommand _DeleteCommand = null;
        public TitlerKeyframeControl()
        {
            InitializeComponent();
            // Commands are created in the constructor, so DeleteCommand is already set when the
            // view command list is registered, before the control loads.
            InitializeCommands();

            //--- Register for the UserControl_Loaded and Unloaded events
            this.Loaded += new RoutedEventHandler(UserControl_Loaded);
            // Subscriptions made in Loaded are undone in Unloaded, so a control that is removed
            // and added again does not keep double handlers.
            this.Unloaded += new RoutedEventHandler(UserControl_Unloaded);
        }

        private void InitializeCommands()
        {
            // The command list comes from a resource dictionary loaded by pack URI and looked up
            // by its "KeyframeControlCommands" key.
            ResourceDictionary rDict = new ResourceDictionary();
            rDict.Source = new Uri("pack://application:,,,/X_EditorComponentsUtil;component/Timeline/KeyframeControlCommands.xaml"
                       , UriKind.Absolute);

            // The delete command runs ExecuteDelete and is enabled by
            // CanExecuteDeleteFromShortcut.
            this._DeleteCommand = new ModelCommand(this.ExecuteDelete, this.CanExecuteDeleteFromShortcut);

            //Register the view command list.
            ViewCommandList viewCommandList = rDict["KeyframeControlCommands"] as ViewCommandList;

            // If the key is missing or holds another type, no view commands are registered for
            // this control.
            if (viewCommandList != null)
            {
                // Binds the named view command to this control's model command, then attaches the
                // list to the control through CommandRegistry.
                viewCommandList.SetModelCommand("KeyframeControlCommands.Delete", this.DeleteCommand);
                CommandRegistry.SetViewCommands(this, viewCommandList);
            }
        }

        /// <summary>
        /// Event: KeyframeControl is loaded.
        /// Action: Listen to the data context changes and refresh items.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // The subscription is made on whatever DataContext holds at load time; Unloaded
            // removes it from the DataContext it finds then.
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            if (p != null)
                p.PropertyChanged += this.OnDataContextPropertyChanged;

            // Builds the items right away instead of waiting for the first Keyframes notification.
            RefreshItems();
            // Click events bubbling up from the keyframe buttons inside the panel reach
            // OnButtonClick through this handler.
            this.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// Event: KeyframeControl is unloaded.
        /// Action: Remove Events
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            if (p != null)
                p.PropertyChanged -= this.OnDataContextPropertyChanged;
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in UserControl_Loaded.
            this.RemoveHandler(Button.ClickEvent, new RoutedEventHandler(OnButtonClick));
        }

        /// <summary>
        /// Event: DataContext property changed.
        /// Action: Refresh Items.
        /// </summary>
        public void OnDataContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // While _isDrag is set, Keyframes notifications are ignored, so a rebuild cannot
            // overwrite the item positions DealDrag sets during the drag.
            if (e.PropertyName == "Keyframes" && !_isDrag)
            {
                RefreshItems();
                // Ancestors are told only after the items match the new list.
                SelectChangedKeyframe();
            }
            else if (e.PropertyName == "RefreshSelectStatus")
            {
                //Select visable item.
                ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
                // SelectedSubItem holds keyframe indexes, and RefreshItems adds children in
                // keyframe order, so an index also picks the matching panel child.
                if (p.SelectedSubItem != null && p.SelectedSubItem.Count > 0)
                {
                    foreach (int i in p.SelectedSubItem)
                    {
                        // Indexes with no matching child are skipped rather than thrown on.
                        if (i >= timelinePanel.Children.Count)
                            continue;

                        TimelineItem item = timelinePanel.Children[i] as TimelineItem;
                        if (item == null)
                            continue;
                        TitlerKeyframeButton keyframeButton = item.Content as TitlerKeyframeButton;
                        if (keyframeButton == null)
                            continue;
                        // Only sets selection; buttons whose index is not listed keep their
                        // current state.
                        keyframeButton.IsSelected = true;
                    }
                  

                    //Update the select list of the model, so that shifting the selected keyframes
                    //via keyboard shortcuts takes effect for all of them.
                    ITitlerKeyframeContentModel model = timelinePanel.DataContext as ITitlerKeyframeContentModel;

                    if (model != null)
                    {
                        // The list the model returns is changed in place, and only when it is a
                        // List; p is added at most once.
                        List<ExtendedTitleParameterValueProperty> list = model.GetSelectProperties() as List<ExtendedTitleParameterValueProperty>;
                        if (list != null && !list.Contains(p))
                            list.Add(p);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the mouse position into a panel time and, if a keyframe item is both in range and
        /// under the mouse, asks ancestors to reset their select list to it.
        /// </summary>
        public void ReSelectKeyframe()
        {
            Point pt = Mouse.GetPosition(timelinePanel);
            double time = timelinePanel.GetTimeFromX(pt.X, timelinePanel.ActualWidth);
            TimelineItem item = GetTimelineItem(time, true);
            if (item != null)
            {
                RaiseEvent(new RoutedEventArgs(ResetSelectListByTimeLineItemEvent, item));
            }
        }

        /// <summary>
        /// Exposes the named panel from the XAML so code outside the control can reach it.
        /// </summary>
        public TimelinePanel TimelinePanel
        {
            get
            {
                return this.timelinePanel;
            }
        }

        /// <summary>
        /// Refresh Items
        /// </summary>
        private void RefreshItems()
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            ITitleEditorKeyframeModel dataContext = timelinePanel.DataContext as ITitleEditorKeyframeModel;
            // With no panel model, no property or no keyframes, every item is removed and nothing
            // is rebuilt.
            if (dataContext == null || p == null || p.Keyframes == null || p.Keyframes.Count == 0)
            {
                timelinePanel.Children.Clear();
                return;
            }

            // Example: LockTime 5 and CurTime 3 give shift 2, so a keyframe at Time 1 with RecIn
            // 10 is drawn at 13. If either time is NaN, shift stays 0.
            double shift = 0;
            if (!double.IsNaN(p.LockTime) && !double.IsNaN(p.CurTime))
                shift = p.LockTime - p.CurTime;

            int index = 0;
            // AddKeyframe increments index once per call, so p.Keyframes[index] is the same
            // keyframe as tk on each pass.
            foreach (TitlerKeyframe tk in p.Keyframes)
                AddKeyframe(p.Keyframes[index].Time + shift + dataContext.RecIn, ref index, p, tk.IsPasteStage);

            // Removes children left over from a longer list; for example, 5 children and 3
            // keyframes leave index at 3, and two removals at index 3 follow.
            while (timelinePanel.Children.Count > index)
                timelinePanel.Children.RemoveAt(index);
        }

        /// <summary>
        /// Raise an event to indicate the data changed, need to recalcuate the items.
        /// </summary>
        private void SelectChangedKeyframe()
        {
            RaiseEvent(new RoutedEventArgs(SelectChangedKeyframeEvent, null));
        }

        /// <summary>
        /// Add a keyframe. If existing, update the value.
        /// </summary>
        private void AddKeyframe(double time, ref int index, ExtendedTitleParameterValueProperty property, bool isPasteStage)
        {
            // Reuses the child at the same position instead of searching by time; the loop runs at
            // most once because both paths break.
            bool existing = false;
            while (timelinePanel.Children.Count > index)
            {
                TimelineItem item = timelinePanel.Children[index] as TimelineItem;
                // If that child is not a TimelineItem, existing stays false and a new item is
                // appended to the end of Children.
                if (item == null)
                    break;
                TitlerKeyframeButton button = item.Content as TitlerKeyframeButton;
                // The default-value flag is refreshed on reused buttons because the keyframe at
                // this index may have changed.
                button.IsDefaultValue = property.GetKeyframeIsDefaultValue(index);

                //If it is paste stage and select item is not selected
                if (!button.IsSelected && isPasteStage)
                {
                    button.IsSelected = true;
                    property.SelectSubItem(index);
                    RaiseEvent(new RoutedEventArgs(TitleKeyFrameControlAddToSelectList, item));
                }

                // The start time is written only when it differs, which avoids layout work for
                // items that have not moved.
                if ((double)item.GetValue(TimelinePanel.StartTimeProperty) != time)
                    item.SetValue(TimelinePanel.StartTimeProperty, time);
                existing = true;
                break;
            }

            if (!existing)
            {
                TimelineItem item = new TimelineItem();
                // Fixed duration that GetTimelineItem also uses to work out how close the mouse
                // must be to hit the item.
                item.SetValue(TimelinePanel.DurationProperty, 19.0);
                item.SetValue(TimelinePanel.StartTimeProperty, time);
                item.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.AbsoluteDuration);

                // No resize thumbs and no TimelineItem moving; keyframes are moved only through
                // the Thumb drag handlers.
                item.IsLeftThumbVisible = false;
                item.IsRightThumbVisible = false;
                item.AllowMove = false;
                item.IsHighlighted = false;
                TitlerKeyframeButton button = new TitlerKeyframeButton();
                button.IsDefaultValue = property.GetKeyframeIsDefaultValue(index);
                button.Style = FindResource("TitlerKeyframe_Style") as Style;
                // The button's DataContext is its TimelineItem, which OnButtonClick reads back to
                // know what to seek to.
                button.DataContext = item;
                button.IsSelected = isPasteStage;
                // Passing true registers the handler for handled events too, so it runs even when
                // the button marks the mouse-down as handled; left and right presses share the
                // handler.
                button.AddHandler(UserControl.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnTitlerKeyframeButtonDown), true);
                button.AddHandler(UserControl.MouseRightButtonDownEvent, new MouseButtonEventHandler(OnTitlerKeyframeButtonDown), true);
                item.Content = button;
                timelinePanel.Children.Add(item);

                //If it is paste stage, select the item
                if (isPasteStage)
                {
                    // The new item is last, so its index is Count - 1, which equals index when the
                    // children were in step with the keyframes.
                    property.SelectSubItem(timelinePanel.Children.Count - 1);
                    RaiseEvent(new RoutedEventArgs(TitleKeyFrameControlAddToSelectList, item));
                }


            }
            // index moves on in both cases, keeping the caller's counter aligned with the keyframe
            // position.
            index++;
        }

        /// <summary>
        /// Pressing an unselected button clears the model's keyframe selection; pressing a selected
        /// one keeps a multi-selection intact.
        /// </summary>
        private void OnTitlerKeyframeButtonDown(object sender, MouseEventArgs e)
        {
            TitlerKeyframeButton btn = sender as TitlerKeyframeButton;
            if (btn != null && !btn.IsSelected)
            {
                ITitlerKeyframeContentModel model = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                if (model != null)
                    model.ClearKeyframeSelect();
            }
        }

        /// <summary>
        /// Get the timeline item with specified time.
        /// </summary>
        private TimelineItem GetTimelineItem(double time, bool isCheckMouseOver)
        {
            if (timelinePanel.Children == null || timelinePanel.Children.Count == 0)
                return null;

            //Find the item supports right click
            foreach (object item in timelinePanel.Children)
            {
                if (item is TimelineItem)
                {
                    TimelineItem ti = item as TimelineItem;
                    double start = (double)ti.GetValue(TimelinePanel.StartTimeProperty);
                    double duration = (double)ti.GetValue(TimelinePanel.DurationProperty);
                    // Hit tolerance in time. Example: duration 19, VisibleTimespan 10 and
                    // ActualWidth 950 give 19 / 2 * 10 / 950 = 0.1, so starts within 0.1 of the
                    // time match.
                    double tolerant = duration / 2 * timelinePanel.VisibleTimespan / timelinePanel.ActualWidth;

                    // The first match in child order wins; with isCheckMouseOver, an item in range
                    // but not under the mouse is skipped and the search goes on.
                    if (Math.Abs(start - time) < tolerant)
                    {
                        if (!isCheckMouseOver || ti.IsMouseOver)
                            return ti;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Get the shift between LockTime and CurTime.
        /// </summary>
        private double GetLockTimeShift()
        {
            // Same offset that RefreshItems adds to keyframe times; 0 when there is no property or
            // either time is NaN.
            double lockTimeShift = 0;
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            if (p == null)
                return lockTimeShift;

            if (!double.IsNaN(p.LockTime) && !double.IsNaN(p.CurTime))
                lockTimeShift = p.LockTime - p.CurTime;
            return lockTimeShift;
        }

        /// <summary>
        /// Get limited shift time.
        /// </summary>
        private void GetLimitedShiftTime(ref DragTitleKeyframeParameter p)
        {
            ITitlerKeyframeContentModel model = timelinePanel.DataContext as ITitlerKeyframeContentModel;
            if (model == null)
                return;
            // ldiff starting at double.MinValue means no left limit unless a selected block has a
            // keyframe before it.
            double ldiff = double.MinValue;
            // The right limit starts at the model's end (Duration + RecIn) minus the drag origin
            // and one FrameLength, and is then narrowed by neighbours.
            double rdiff = model.Duration + model.RecIn - p.DragTime - timelinePanel.VisibleStartTime - FrameLength;
            foreach (ExtendedTitleParameterValueProperty item in p.SelectProperty)
            {
                List<TitlerKeyframe> selected = new List<TitlerKeyframe>();
                foreach (TitlerKeyframe tk in item.Keyframes)
                {
                    // Keyframe times are moved into panel time (lock shift plus RecIn) and
                    // compared as MTime against the inclusive range SelectFromTime to
                    // SelectToTime.
                    if ((MTime)(tk.Time + GetLockTimeShift() + model.RecIn) >= new MTime(p.SelectFromTime) &&
                        (MTime)(tk.Time + GetLockTimeShift() + model.RecIn) <= new MTime(p.SelectToTime))
                    {
                        selected.Add(tk);
                    }
                }

                // Properties with no keyframe in the range do not limit the drag.
                if (selected == null || selected.Count == 0) continue;

                // The block is bounded by its first and last selected keyframes, and the
                // neighbours just outside it set the limits. Example: times 1.0, 2.0 and 3.0 with
                // only 2.0 selected give ldiff 1.0 + 0.04 - 2.0 = -0.96 and rdiff at most 3.0 -
                // 0.04 - 2.0 = 0.96.
                int s = item.Keyframes.IndexOf(selected[0]);
                if (s > 0)
                {
                    // Max over all properties keeps the tightest left bound; if a property appears
                    // twice in the list, the result is the same.
                    ldiff = Math.Max(item.Keyframes[s - 1].Time + FrameLength - selected[0].Time, ldiff);
                }
                int e = item.Keyframes.IndexOf(selected[selected.Count - 1]);
                if (e < item.Keyframes.Count - 1)
                {
                    // Min keeps the tightest right bound across properties.
                    rdiff = Math.Min(item.Keyframes[e + 1].Time - FrameLength - selected[selected.Count - 1].Time, rdiff);
                }
            }
            // The limits are written into the drag parameter and read by DealDrag when it clamps
            // each shift.
            p.DragMin = ldiff;
            p.DragMax = rdiff;
        }

        /// <summary>
        /// Get context menu item with the specified index.
        /// </summary>
        private MenuItem GetContextMenuItem(int nIndex)
        {
            // Returns null for a missing menu, an index past the end, or an entry that is not a
            // MenuItem, such as a Separator, so the setters below then change nothing.
            if (ContextMenu == null || !ContextMenu.HasItems || nIndex >= ContextMenu.Items.Count)
                return null;

            return ContextMenu.Items[nIndex] as MenuItem;
        }


        /// <summary>
        /// Set the context menu item's enabled state with the specified index.
        /// </summary>
        private void SetContextMenuEnabled(int nIndex, bool value)
        {
            MenuItem item = GetContextMenuItem(nIndex);
            if (item != null)
                item.IsEnabled = value;
        }

        /// <summary>
        /// Set the context menu item's visibility with the specified index.
        /// </summary>
        private void SetContextMenuVisibility(int nIndex, Visibility value)
        {
            MenuItem item = GetContextMenuItem(nIndex);
            if (item != null)
                item.Visibility = value;
        }

        /// <summary>
        /// When the context menu is opened, calculate its items' enabled state.
        /// Context Menu items list as below:
        ///  0) Delete
        ///  1) Cut
        ///  2) Copy
        ///  3) Paste
        ///  4) Paste Blank
        ///  5) Create
        ///  6) Separator
        ///  7) Group
        ///  8) UnGroup
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            Point pt = Mouse.GetPosition(timelinePanel);
            double time = timelinePanel.GetTimeFromX(pt.X, timelinePanel.ActualWidth);
            // Unlike a drag, a right-click does not require IsMouseOver; being within the time
            // tolerance is enough.
            _curItem = GetTimelineItem(time, false);
            if (_curItem != null)
            {
                Type contentType = _curItem.Content.GetType();
                // Items whose content type is named Path or TextBlock are not treated as
                // keyframes, so _curItem stays null and Create and Paste can become available.
                if (contentType.Name == "Path" || contentType.Name == "TextBlock")
                {
                    _curItem = null;
                }
            }
            // The event is marked handled here before the seek and menu updates.
            e.Handled = true;
            // Seeks to the keyframe's own start when one was hit, otherwise to the clicked time.
            if (_curItem != null)
                SeekToTimelineItem(_curItem);
            else
                SeekToTime(time);
            // Raised before CanGroup and CanUnGroup are read below, so ancestors can update state
            // first.
            RaiseEvent(new RoutedEventArgs(RefreshCanGroupAndCanUnGroupEvent, null));
            int menuIndex = 0;
            // The calls must follow the menu order in the summary above, since menuIndex advances
            // once per call; Paste and Paste Blank both use CanPaste.
            SetContextMenuEnabled(menuIndex++, CanDelete);
            SetContextMenuEnabled(menuIndex++, CanCut);
            SetContextMenuEnabled(menuIndex++, CanCopy);
            SetContextMenuEnabled(menuIndex++, CanPaste);
            SetContextMenuEnabled(menuIndex++, CanPaste);
            // Create is hidden rather than disabled when a keyframe is under the mouse.
            SetContextMenuVisibility(menuIndex++, (CanCreate ? Visibility.Visible : Visibility.Collapsed));
            SetContextMenuVisibility(menuIndex++, Visibility.Visible); //Separator is visible when we do not hide create
            // Group and UnGroup are always shown and only enabled or disabled. menuIndex is advanced only
            // by the enabled call.
            SetContextMenuVisibility(menuIndex, Visibility.Visible);
            SetContextMenuEnabled(menuIndex++, CanGroup);
            SetContextMenuVisibility(menuIndex, Visibility.Visible);
            SetContextMenuEnabled(menuIndex++, CanUnGroup);
        }

        /// <summary>
        /// When ContextMenu is closed, clear _curItem to make sure if user press Space before mouse enter this control ,it will not triger any action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            _curItem = null;
        }

        /// <summary>
        /// When the keyframe button is pressed, seek the current time indicator.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is the TimelineItem set in AddKeyframe; a click from
            // anything else gives null, which SeekToTimelineItem ignores.
            Button button = e.OriginalSource as Button;
            TimelineItem item = button == null ? null : button.DataContext as TimelineItem;
            // Marked handled so the click stops bubbling past this control.
            e.Handled = true;
            SeekToTimelineItem(item);
        }

        /// <summary>
        /// Create a new keyframe on the current side indicator.
        /// </summary>
        private void OnCreateClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            if (p != null)
                p.ToggleKeyframeCommand.Execute(null);
        }

        /// <summary>
        /// Delete keyframe when the delete menu item is clicked.
        /// </summary>
        private void OnDeleteClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            if (p == null)
                return;

            // Deletion goes through the property's command, like the keyboard path through
            // ExecuteDelete.
            p.DeleteKeyframeCommand.Execute(null);
        }

        private void OnCutClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            // Passes true, where OnCopyClick passes false; the same method handles both cut and
            // copy.
            p.CopyKeyframe(true);
        }

        private void OnCopyClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            p.CopyKeyframe(false);
        }

        private void OnPasteClick(object sender, RoutedEventArgs e)
        {
            //Paste overwirte
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            // Paste overwrite and Paste Blank call separate property methods but share the
            // CanPaste enabled check.
            p.PasteKeyframe();
        }

        private void OnPasteBlankClick(object sender, RoutedEventArgs e)
        {
            //Paste Blank
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            p.PasteBlankKeyframe();
        }

        private void OnGroupClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            // Group and UnGroup act on the property directly; whether they are enabled was decided
            // when the menu opened.
            p.Group();
        }

        private void OnUnGroupClick(object sender, RoutedEventArgs e)
        {
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            p.UnGroup();
        }

        /// <summary>
        /// Seek to specified timeline item.
        /// </summary>
        /// <param name="item"></param>
        private void SeekToTimelineItem(TimelineItem item)
        {
            // A null item sends no seek request.
            if (item == null) return;
            RaiseEvent(new RoutedEventArgs(TitlerSeekRequireEvent, item));
        }

        /// <summary>
        /// Seek to specified time.
        /// </summary>
        /// <param name="time"></param>
        private void SeekToTime(double time)
        {
            // The item exists only to carry a start time in the event; it is never added to the
            // panel.
            TimelineItem item = new TimelineItem();
            item.SetValue(TimelinePanel.StartTimeProperty, time);
            RaiseEvent(new RoutedEventArgs(TitlerSeekRequireEvent, item));
        }

        /// <summary>
        /// Indicate if the keyframe can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                if (m == null) return false;
                // The first item in the panel cannot be deleted; CanExecuteDeleteFromShortcut
                // keeps the same rule for index 0.
                return _curItem != null && timelinePanel.Children[0] != _curItem && m.CanDeleteSelectedKeyframe;
            }
        }

        /// <summary>
        /// Indicate if the keyframe can be Cut.
        /// </summary>
        public bool CanCut
        {
            get
            {
                ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                if (m == null) return false;
                // Same rule as CanDelete, since cutting removes the keyframe.
                return _curItem != null && timelinePanel.Children[0] != _curItem && m.CanDeleteSelectedKeyframe;
            }
        }

        /// <summary>
        /// Indicate if the keyframe can be Copy.
        /// </summary>
        public bool CanCopy
        {
            get
            {
                // Any keyframe under the mouse can be copied, including the first one.
                return _curItem != null;
            }
        }


        /// <summary>
        /// Indicate if the keyframe can be paste.
        /// </summary>
        public bool CanPaste
        {
            get
            {
                ExtendedTitleParameterValueProperty data = this.DataContext as ExtendedTitleParameterValueProperty;
                // Paste needs the same state as Create: no keyframe under the mouse and keyframes
                // enabled, plus clipboard content the property accepts.
                return CanCreate && data.GetCanPasteKeyframe();
            }
        }

        /// <summary>
        /// Indicate if the keyframe can be created.
        /// </summary>
        public bool CanCreate
        {
            get
            {
                ExtendedTitleParameterValueProperty data = this.DataContext as ExtendedTitleParameterValueProperty;
                // True only over empty timeline space, so Create and keyframe actions are never
                // offered at the same time.
                return _curItem == null && data.KeyframesEnabled;
            }
        }

        /// <summary>
        /// Get the Media Editor Keyframe Parent Control in VisualTree
        /// </summary>
        protected IMediaEditorKeyframeParentControl MediaEditorKeyframeParentControl
        {
            get
            {
                // Walks up the visual tree on every access; null when no ancestor implements the
                // interface.
                return VisualTree.FindParentInterface(this, typeof(IMediaEditorKeyframeParentControl)) as IMediaEditorKeyframeParentControl;
            }
        }

        /// <summary>
        /// Get ModelContentType.MediaEditorKeyframeContentModel
        /// </summary>
        protected IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get
            {
                // Null when no parent control is found.
                return MediaEditorKeyframeParentControl?.MediaEditorKeyframeContentModel;
            }
        }

        /// <summary>
        /// Get ModelContentType.MediaEditorKeyframeGroupContentModel
        /// </summary>
        protected IMediaEditorKeyframeGroupContentModel MediaEditorKeyframeGroupContentModel
        {
            get
            {
                // Null when the content model does not implement the group interface.
                return MediaEditorKeyframeContentModel as IMediaEditorKeyframeGroupContentModel;
            }
        }

        /// <summary>
        /// Indicates if the keyframe can be Group.
        /// </summary>
        public bool CanGroup
        {
            get
            {
                if (_curItem == null)
                    return false;

                var keyframeButton = _curItem.Content as TitlerKeyframeButton;
                // Grouping requires the keyframe under the mouse to be part of the selection.
                if (keyframeButton == null || !keyframeButton.IsSelected)
                    return false;

                ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                return (m != null) && m.CanGroup;
            }
        }
        public bool CanUnGroup
        {
            get
            {
                if (_curItem == null)
                    return false;

                var keyframeButton = _curItem.Content as TitlerKeyframeButton;
                // Same selection requirement as CanGroup, then the model decides.
                if (keyframeButton == null || !keyframeButton.IsSelected)
                    return false;

                ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                return (m != null) && m.CanUnGroup;
            }
        }
        private List<ExtendedTitleParameterValueProperty> GetSelectProperty()
        {
            ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
            List<ExtendedTitleParameterValueProperty> ret = new List<ExtendedTitleParameterValueProperty>();
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            // This control's property comes first, followed by the model's selected properties; if
            // p is already in that list, it appears twice.
            ret.Add(p);

            List<ExtendedTitleParameterValueProperty> selectProperty = m == null ? null : m.GetSelectProperties() as List<ExtendedTitleParameterValueProperty>;
            if (selectProperty != null)
            {
                foreach (ExtendedTitleParameterValueProperty selected in selectProperty)
                    ret.Add(selected);
            }

            return ret;
        }

        /// <summary>
        /// Event：Draged start
        /// Action：Seek to the timelineItem position if set associatedAttribute
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Point pt = Mouse.GetPosition(timelinePanel);
            double time = timelinePanel.GetTimeFromX(pt.X, timelinePanel.ActualWidth);
            // Unlike a right-click, a drag needs an item that is both within tolerance and under
            // the mouse; otherwise the drag is cancelled.
            _curItem = GetTimelineItem(time, true);
            if (_curItem == null)
            {
                (e.OriginalSource as Thumb).CancelDrag();
                return;
            }
            // From here until the drag completes or is cancelled, Keyframes notifications skip
            // RefreshItems.
            _isDrag = true;

            SeekToTimelineItem(_curItem);
            TitlerKeyframeButton button = _curItem.Content as TitlerKeyframeButton;
            // An unselected keyframe clears the existing selection first, as a plain press does in
            // OnTitlerKeyframeButtonDown.
            if (button != null && !button.IsSelected)
            {
                ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
                if (m != null)
                    m.ClearKeyframeSelect();
            }
            // time switches from the mouse position to the item's exact start, so the limits are
            // measured from the keyframe itself.
            time = (double)_curItem.GetValue(TimelinePanel.StartTimeProperty);
            // Example: start 13, VisibleStartTime 10 and a lock shift of 2 give shift 5; a result
            // of exactly 0 cancels the drag.
            double shift = time - timelinePanel.VisibleStartTime + GetLockTimeShift();
            if (shift == 0)
            {
                _isDrag = false;
                (e.OriginalSource as Thumb).CancelDrag();
                return;
            }

            //Get Group Range
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            ITitlerKeyframeContentModel m2 = timelinePanel.DataContext as ITitlerKeyframeContentModel;
            // The property gets the frame length and RecIn before the drag starts.
            p.SetDragFrameLength(FrameLength);
            p.SetDragRecIn(m2.RecIn);
            int idx = p.GetKeyframeIndex((MTime)(time - m2.RecIn));
            // If no keyframe matches the looked-up time, the drag is cancelled and _isDrag is
            // reset.
            if (idx == -1)
            {
                _isDrag = false;
                (e.OriginalSource as Thumb).CancelDrag();
                return;
            }
            TitlerKeyframe tkf = p.Keyframes[idx];
            int groupId = tkf.GroupID;
            var rootBag = ValuePropertyHelper.GetRootPropertyBag(p);
            // Selects every keyframe sharing the dragged keyframe's group ID, starting from the
            // root property bag, so the group moves together.
            ValuePropertyHelper.SelectGroup(rootBag, groupId);

            //Calculate the drag limit, not allow to drag over left and right of selected block 
            if (m2 != null)
            {
                DragTitleKeyframeParameter dp = m2.GetDragParameter(shift, time, timelinePanel.VisibleStartTime, timelinePanel);
                if (dp != null)
                {
                    dp.DragProperty = p;
                    dp.SelectProperty = this.GetSelectProperty();
                    // If the model already provided limits, they are kept; a NaN DragMin means
                    // they are computed here from the selected properties.
                    if (double.IsNaN(dp.DragMin))
                        GetLimitedShiftTime(ref dp);
                    // Starts the drag on the property; DealDrag later reads this parameter back
                    // through p.DragParameter.
                    p.StartDragKeyframe(dp);
                }
            }

            _lastPt = pt;
            // Capturing the mouse to the thumb keeps the drag events coming when the pointer
            // leaves the control.
            Mouse.Capture(sender as IInputElement);
        }

        private void SyncDisplayKeyframe(double shift, DragTitleKeyframeParameter p)
        {
            ITitlerKeyframeContentModel m = timelinePanel.DataContext as ITitlerKeyframeContentModel;
            // The lock shift is passed along because displayed times include it while keyframe
            // times do not.
            if (m != null)
                m.SyncDisplayKeyframe(shift, p, GetLockTimeShift());
            return;
        }

        /// <summary>
        /// Event：Draged in process
        /// Action：Refresh _curItem with the new star time
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Ignores deltas for drags that were cancelled in Thumb_DragStarted.
            if (!_isDrag) return;
            DealDrag(sender, false);
        }

        /// <summary>
        /// Event：Draged completed
        /// Action：Refresh _curItem with the new star time
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (!_isDrag) return;

            // Cleared before DealDrag, so Keyframes notifications raised by EndDragKeyframe do
            // rebuild the items.
            _isDrag = false;
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;

            //Select the keyframe of the new timeline item.
            p.SelectSubItem(p.GetKeyframeIndex((MTime)p.Position));

            //Focus the control after dragging.
            this.Focus();
            // The last DealDrag call aligns the position to a frame and ends the drag on the
            // property.
            DealDrag(sender, true);
            // Releases the capture taken in Thumb_DragStarted.
            Mouse.Capture(null);
            _curItem = null;
        }

        /// <summary>
        /// Deal with Drag
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="isComplete"></param>
        private void DealDrag(object sender, bool isComplete)
        {
            Point pt = Mouse.GetPosition(timelinePanel);
            // Mouse movement since the last step is converted to time. Example: 19 units with
            // VisibleTimespan 10 and ActualWidth 950 gives 0.2.
            double deltaX = (pt.X - _lastPt.X) * timelinePanel.VisibleTimespan / timelinePanel.ActualWidth;
            ExtendedTitleParameterValueProperty p = this.DataContext as ExtendedTitleParameterValueProperty;
            TimelineItem item = (sender as Thumb).DataContext as TimelineItem;

            // The new start is built step by step from the item's current start, not from the drag
            // origin.
            double startTime = (double)item.GetValue(TimelinePanel.StartTimeProperty) + deltaX;
            if (isComplete)
                startTime = (double)new MTime(startTime).Align(FrameLength);

            if (p.DragParameter != null)
            {
                // The offset from the drag origin is clamped to DragMin..DragMax. Example: start
                // 16.5, DragVisibleStartTime 10, lock shift 2 and DragTime 5 give 3.5, which
                // becomes 0.96 when DragMax is 0.96.
                double shift = Math.Max(p.DragParameter.DragMin, Math.Min(p.DragParameter.DragMax, startTime - p.DragParameter.DragVisibleStartTime + GetLockTimeShift() - p.DragParameter.DragTime));
                // Reverses the formula so the item sits at the clamped spot; continuing the
                // example, 5 + 0.96 + 10 - 2 = 13.96.
                startTime = p.DragParameter.DragTime + shift + p.DragParameter.DragVisibleStartTime - GetLockTimeShift();

                // Completion commits the shift; intermediate steps send a delta and update the
                // displayed keyframes.
                if (isComplete)
                    p.EndDragKeyframe(shift);
                else
                {
                    p.DragKeyframeDelta(shift);
                    SyncDisplayKeyframe(shift, p.DragParameter);
                }
                item.SetValue(TimelinePanel.StartTimeProperty, startTime);
                // Seeking on every step keeps the time indicator on the dragged keyframe.
                SeekToTimelineItem(item);
            }

            // The new baseline makes the next step measure only fresh movement.
            _lastPt = pt;

            if (isComplete)
                RaiseEvent(new RoutedEventArgs(TitleKeyFrameControlAddToSelectList, item));
        }

        public double FrameLength
        {
            get 
            {
                // Fixed value used both to align dropped keyframes and as the minimum gap kept
                // between neighbouring keyframes during drags.
                return 0.04;
             }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return this._DeleteCommand;
            }
        }

        private bool CanExecuteDeleteFromShortcut(object parameter)
        {
            ExtendedTitleParameterValueProperty data = this.DataContext as ExtendedTitleParameterValueProperty;
            if (data == null)
                return false;
            // Selection including index 0 disables the shortcut, matching the context menu rule
            // that the first keyframe cannot be deleted.
            foreach (var key in data.SelectedSubItem)
            {
                if (key == 0)
                    return false;
            }
            // With no blocking index, deletion still requires at least one selected keyframe.
            return data.IsHasKeyframeSelected();
        }

        protected virtual void ExecuteDelete(object parameter)
        {
            // OnDeleteClick does not use its arguments, so passing null for both is enough.
            this.OnDeleteClick(null, null);
        }

    }

}
