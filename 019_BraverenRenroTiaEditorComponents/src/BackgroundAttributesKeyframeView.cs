/*
 * A WPF view that shows the timeline keyframes of a background's colour or opacity and manages
 * which of them are selected. Its keyframe control hosts the timeline rows and uses the view
 * itself as its DataContext. The selection state is not stored in the view: it lives in the
 * model's colour or opacity editor, chosen by the current background type, and is reached through
 * the private selection properties near the end. Mouse handlers and a rubber-band rectangle record
 * selected times per row. RefreshKeyframeStatus then rebuilds button highlights and grouped
 * selections from those times. Delegates are attached to the active editor so it can list the rows
 * and move selected keyframes during a drag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Most members choose between the model's OpacityEditor and ColorEditor by _type. For any type
    /// other than Opacity or Color, they return null or return early.
    /// </summary>
    public class BackgroundAttributesKeyframeView : View, IPublicInterface, IBackgroundAttributesKeyframeView
    {
        /// <summary>
        /// The control returned as UIElement. All visual-tree searches for TimelineKeyframeControl
        /// rows start from it.
        /// </summary>
        private BackgroundAttributesKeyframeControl _keyframeControl;
        /// <summary>
        /// Starts as Movement, which matches neither editor, so selection calls find no editor
        /// until SetBackgroundKeyframeType picks Color or Opacity.
        /// </summary>
        private BackgroundKeyframeType _type = BackgroundKeyframeType.Movement;

        public BackgroundAttributesKeyframeView()
        {
            // The control is created once per view. Setting its DataContext to the view lets its
            // XAML bind to view members such as Model.
            _keyframeControl = new BackgroundAttributesKeyframeControl();
            _keyframeControl.DataContext = this;
        }

		//--------------------------------------------------------------------
        #region IBackgroundAttributesKeyframeView Members

        public string Description
        {
            get { return "Background Attributes Keyframe"; }
        }
                
        #endregion IBackgroundAttributesKeyframeView Members

        //--------------------------------------------------------------------
        #region IView Members

        public override string ViewName
        {
            get { return "BackgroundAttributesKeyframeView"; }
        }

        public override FrameworkElement UIElement
        {
            get { return _keyframeControl; }
        }

		public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
            base.OnModelPropertyChanged(sender, e);

            // A bag change refreshes the effect panel only when it is the bag this view is
            // showing, so an opacity change is ignored while colour is displayed. The other three
            // names are command-like notifications, not real properties.
            if (e.PropertyName == "OpacityBag" && 
                _type == BackgroundKeyframeType.Opacity)
            {
                _keyframeControl.effectPanel.RefreshItems();
            }
            else if (e.PropertyName == "ColorBag" &&
                _type == BackgroundKeyframeType.Color)
            {
                _keyframeControl.effectPanel.RefreshItems();
            }
            else if (e.PropertyName == "RefreshKeyframeStatus")
            {
                RefreshKeyframeStatus();
            }
            else if (e.PropertyName == "ClearColorKeyframeSelect")
            {
                // Clears the named editor's selection whatever type this view shows, so one editor
                // can clear the other's selection.
                ClearAnotherKeyframeSelect(BackgroundKeyframeType.Color);
            }
            else if (e.PropertyName == "ClearOpacityKeyframeSelect")
            {
                ClearAnotherKeyframeSelect(BackgroundKeyframeType.Opacity);
            }
		}

        /// <summary>
        /// 這是為了處理群組內的 keyframe 選擇問題
        /// </summary>
        private SelectKeyframeItem GetSelectKeyframeItem(TimelineKeyframeControl tlkfc)
        {
            // Find-or-create: the SelectKeyframeItem for a row is reused if it exists, so each row
            // has at most one entry collecting its selected times. A new entry is added and then
            // looked up again, so the result is not null as long as SelectKeyframes exists.
            SelectKeyframeItem tmpSelectKeyframeItem = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);

            if (tmpSelectKeyframeItem == null)
            {
                SelectKeyframes.Add(new SelectKeyframeItem { KeyframeControl = tlkfc });
                tmpSelectKeyframeItem = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);
            }

            return tmpSelectKeyframeItem;
        }

        /// <summary>
        /// Rubber-band selection. A keyframe is chosen when its row's bounds intersect selectRec
        /// and its X position lies strictly inside the rectangle's left and right edges.
        /// selectGroups is shared with the caller and is only added to, never cleared. Group IDs
        /// found here can therefore spread the selection, and other views can read them.
        /// </summary>
        public void SelectKeyframe(Rect selectRec, ref List<int> selectGroups)
        {
            // The previous selection of the active editor is dropped first, so a drag replaces the
            // selection rather than adding to it.
            SelectKeyframes.Clear();

            TitleKeyframeEditorModel effect = null;
            BackgroundAttributesModel model = Model as BackgroundAttributesModel;
            if (_type == BackgroundKeyframeType.Opacity)
                effect = model.OpacityEditor;
            else if (_type == BackgroundKeyframeType.Color)
                effect = model.ColorEditor;

            if (effect != null)
                effect.ClearKeyframeSelect();

            // An empty rectangle works as a click on empty space. The selection is cleared, the
            // buttons are redrawn unselected, and the method stops before any hit testing.
            if (Rect.Empty == selectRec)
            {
                RefreshKeyframeStatus();
                return ;
            }

            Point pointTopLeft = new Point(selectRec.Left, selectRec.Top);
            Point pointBottomRight = new Point(selectRec.Right, selectRec.Bottom);

            // The row's vertical position is checked only through its whole rectangle. Inside a
            // hit row, just the X of each keyframe is compared.
            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            foreach (DependencyObject dp in list)
            {
                TimelineKeyframeControl kfc = dp as TimelineKeyframeControl;
                if (kfc != null)
                {
                    // Converts the row's origin into UIElement coordinates, the same space as
                    // selectRec, so the two rectangles can be compared.
                    Point mousePointKFC = kfc.TranslatePoint(new Point(0, 0), UIElement);
                    Rect kfcRec = new Rect(mousePointKFC, new Size(kfc.ActualWidth, kfc.ActualHeight));

                    bool kfcSelect = false;
                    if (kfcRec.IntersectsWith(selectRec))
                        kfcSelect = true;

                    for (int i = 0; i < kfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty evp = kfc.DataContext as ExtendedParameterValueProperty;
                        TimelineItem timelineItem = kfc.TimelinePanel.Children[i] as TimelineItem;
                        if (evp != null && timelineItem != null &&
                            timelineItem.Content is TimelineKeyframeButton)
                        {
                            // X comes from the keyframe item's panel start time scaled to the
                            // whole control's width. For example, if GetXFromTime maps a 0 to 10
                            // timeline onto a 500-pixel control, time 4 gives 200. That keyframe
                            // is selected by a rectangle spanning 150 to 250, but not by one whose
                            // left edge is exactly 200.
                            double keyframeStartTime = (double)timelineItem.GetValue(TimelinePanel.StartTimeProperty);
                            Point mousePointItem = new Point();
                            mousePointItem.X = kfc.TimelinePanel.GetXFromTime(keyframeStartTime, _keyframeControl.ActualWidth);
                            
                            if (kfcSelect && mousePointItem.X > pointTopLeft.X  &&
                                mousePointItem.X < pointBottomRight.X)
                            {
                                // Child index i is used both for the panel item and for
                                // evp.Keyframes, so the panel children and the keyframes must be
                                // in the same order.
                                SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kfc);

                                if (tmpSelectKeyframeItem != null)
                                {
                                    evp.SelectSubItem(i);
                                    // The recorded time is what RefreshKeyframeStatus later
                                    // matches against. The SelectSubItem call just before it is
                                    // undone there by UnSelectAll and then redone from these
                                    // times.
                                    tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time);
                                    // GroupID -1 marks an ungrouped keyframe. Any other ID is
                                    // collected once so the whole group can be selected next.
                                    if (evp.Keyframes[i].key.GroupID != -1)
                                    {
                                        if (!selectGroups.Contains(evp.Keyframes[i].key.GroupID))
                                                                selectGroups.Add(evp.Keyframes[i].key.GroupID);
                                    }
                                    
                                    // Each hit item takes focus in turn, so focus ends on the last
                                    // keyframe selected.
                                    timelineItem.Focus();
                                }
                            }
                        }
                    }
                }
            }

            //Select group others keyframe
            foreach (DependencyObject dp in list)
            {
                // Second pass over all rows: every keyframe whose group was collected above has
                // its time recorded, even outside the rectangle. The Contains check keeps a time
                // from being added twice to the same row entry.
                TimelineKeyframeControl kfc = dp as TimelineKeyframeControl;
                if (kfc != null)
                {
                    for (int i = 0; i < kfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty evp = kfc.DataContext as ExtendedParameterValueProperty;
                        TimelineItem timelineItem = kfc.TimelinePanel.Children[i] as TimelineItem;
                        if (timelineItem.Content is TimelineKeyframeButton && evp != null && evp.Keyframes.Count > i)
                        {
                            if (selectGroups.Contains(evp.Keyframes[i].key.GroupID))
                            {
                                SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kfc);
                                if (tmpSelectKeyframeItem != null)
                                {
                                    if (!tmpSelectKeyframeItem.SelectTimes.Contains(evp.Keyframes[i].key.Time))
                                        tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time);
                                }
                            }
                        }
                    }
                }
            }

            // Passing the same group list on lets the refresh highlight grouped keyframes and add
            // any groups it finds itself.
            RefreshKeyframeStatus(ref selectGroups);
        }

        /// <summary>
        /// Same group expansion as the second pass of SelectKeyframe, but driven only by a group
        /// list supplied from outside. The current selection is not cleared first, so the new times
        /// add to it.
        /// </summary>
        public void RefreshByGroupList(ref List<int> selectGroups)
        {
            //Select group others keyframe
            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            foreach (DependencyObject dp in list)
            {
                TimelineKeyframeControl kfc = dp as TimelineKeyframeControl;
                if (kfc != null)
                {
                    for (int i = 0; i < kfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty evp = kfc.DataContext as ExtendedParameterValueProperty;
                        TimelineItem timelineItem = kfc.TimelinePanel.Children[i] as TimelineItem;
                        if (timelineItem.Content is TimelineKeyframeButton && evp != null && evp.Keyframes.Count > i)
                        {
                            if (selectGroups.Contains(evp.Keyframes[i].key.GroupID))
                            {
                                SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kfc);
                                if (tmpSelectKeyframeItem != null)
                                {
                                    if (!tmpSelectKeyframeItem.SelectTimes.Contains(evp.Keyframes[i].key.Time))
                                        tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time);
                                }
                            }
                        }
                    }
                }
            }

            RefreshKeyframeStatus(ref selectGroups);
        }

        /// <summary>
        /// Handles a click on one keyframe item. An unselected keyframe becomes the only selection
        /// across both colour and opacity. A click on a keyframe that is already selected leaves
        /// the existing multi-selection alone and only redraws it.
        /// </summary>
        public void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            TitleKeyframeEditorModel effect = null;
            BackgroundAttributesModel model = Model as BackgroundAttributesModel;
            if (_type == BackgroundKeyframeType.Opacity)
                effect = model.OpacityEditor;
            else if (_type == BackgroundKeyframeType.Color)
                effect = model.ColorEditor;
            else
                return;

            TimelineItem item = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl kfc = VisualTree.FindParent<TimelineKeyframeControl>(item);

            if (effect == null)
                return;

            // item and kfc are taken from the event's source before the effect check. The code
            // expects the source to be a TimelineItem holding a TimelineKeyframeButton inside a
            // keyframe row.
            TimelineKeyframeButton keyframeButton = item.Content as TimelineKeyframeButton;
            if (!keyframeButton.IsSelected)
            {
                // Both editors are cleared, not only the active one, so clicking a colour keyframe
                // also drops any opacity selection.
                model.ClearColorandOpacityKeyframeSelect();
                keyframeButton.IsSelected = true;

                // The entry is added to the editor directly. GetSelectKeyframeItem below then
                // returns the first entry for this row and records the clicked time there.
                effect.SelectKeyframes.Add(new SelectKeyframeItem { KeyframeControl = kfc });
                // The editor's control list may not exist yet, so it is created on first use. The
                // row added here is later replaced when RefreshKeyframeStatus writes its rebuilt
                // list.
                if (SelectKeyframeControls == null)
                    SelectKeyframeControls = new List<TimelineKeyframeControl>();

                SelectKeyframeControls.Add(kfc);

                // Searches the row for the clicked item to find its index, which is also the index
                // into evp.Keyframes.
                for (int i = 0; i < kfc.TimelinePanel.Children.Count; i++)
                {
                    ExtendedParameterValueProperty evp = kfc.DataContext as ExtendedParameterValueProperty;
                    TimelineItem timelineItem = kfc.TimelinePanel.Children[i] as TimelineItem;
                    if (evp != null && timelineItem != null &&
                        timelineItem == item)
                    {
                        SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kfc);

                        if (tmpSelectKeyframeItem != null)
                        {
                            evp.SelectSubItem(i);
                            tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time);
                        }
                    }
                }
            }

            RefreshKeyframeStatus();
        }

        /// <summary>
        /// 選取的 Keyframe 改變，Select 要同步改變此 Keyframe
        /// </summary>
        public void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            // Runs only while the editor's NeedSelectChangedKeyframe flag is set. It selects the
            // keyframe at LastChangedPosition in the row whose property was last changed, then
            // clears that pending state.
            TitleKeyframeEditorModel effect = null;
            BackgroundAttributesModel model = Model as BackgroundAttributesModel;
            if (_type == BackgroundKeyframeType.Opacity)
                effect = model.OpacityEditor;
            else if (_type == BackgroundKeyframeType.Color)
                effect = model.ColorEditor;
            else
                return;

            if (effect == null || effect.NeedSelectChangedKeyframe == false)
                return;

            // The changed value may be a child of the row's property or the property itself, so
            // the parent is tried first and the value second.
            ExtendedParameterValueProperty eParameterValueProperty = effect.LastChangedValueProperty.Parent as ExtendedParameterValueProperty;
            double _time = effect.LastChangedPosition;

            if (eParameterValueProperty == null)
                eParameterValueProperty = effect.LastChangedValueProperty as ExtendedParameterValueProperty;

            // A negative position means nothing is pending. It is also the value written back
            // below once the keyframe has been selected.
            if (_time < 0 || eParameterValueProperty == null)
                return;

            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            for (int i = 0; i < list.Count; i++)
            {
                TimelineKeyframeControl kfc = list[i] as TimelineKeyframeControl;
                if (kfc != null)
                {
                    ExtendedParameterValueProperty evp = kfc.DataContext as ExtendedParameterValueProperty;
                    if (evp != null && evp == eParameterValueProperty)
                    {
                        for (int j = 0; j < evp.Keyframes.Count; j++)
                        {
                            // Times are compared for exact equality, so the stored position must
                            // be the very value held in the keyframe.
                            if(evp.Keyframes[j].key.Time == _time)
                            {
                                SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kfc);
                                if (tmpSelectKeyframeItem != null)
                                {
                                    evp.SelectSubItem(j);
                                    tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[j].key.Time);
                                    // The pending state is cleared only when a match is found. If
                                    // no keyframe has that time, the flag stays set and the next
                                    // event tries again.
                                    effect.NeedSelectChangedKeyframe = false;
                                    effect.LastChangedPosition = -1;
                                    effect.LastChangedValueProperty = null;
                                }
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Adds the clicked keyframe to the current selection without clearing it first. Unlike the
        /// other handlers it does not check _type, so it relies on Color or Opacity having been
        /// set.
        /// </summary>
        public void AddToSelectKeyFrames(object sender, RoutedEventArgs e)
        {
            TimelineItem timelineItem = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl kframeControl = VisualTree.FindParent<TimelineKeyframeControl>(timelineItem);

            TimelineKeyframeButton keyframeButton = timelineItem.Content as TimelineKeyframeButton;
            keyframeButton.IsSelected = true;
            SelectKeyframes.Add(new SelectKeyframeItem { KeyframeControl = kframeControl });
            if (SelectKeyframeControls == null) 
                SelectKeyframeControls = new List<TimelineKeyframeControl>();
            SelectKeyframeControls.Add(kframeControl);

            for (int i = 0; i < kframeControl.TimelinePanel.Children.Count; i++)
            {
                ExtendedParameterValueProperty evp = kframeControl.DataContext as ExtendedParameterValueProperty;
                TimelineItem item = kframeControl.TimelinePanel.Children[i] as TimelineItem;
                if (evp != null && item != null && item == timelineItem)
                {
                    SelectKeyframeItem tmpSelectKeyframeItem = GetSelectKeyframeItem(kframeControl);

                    if (tmpSelectKeyframeItem != null)
                    {
                        // During a drag the keyframe's stored time has not moved yet, so the time
                        // recorded is where it will land. For example, a key at 2.0 with a
                        // ShiftTime of 0.5 is recorded as 2.5.
                        if (evp.DragParameter != null)
                            tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time + evp.DragParameter.ShiftTime);
                        else
                            tmpSelectKeyframeItem.SelectTimes.Add(evp.Keyframes[i].key.Time);
                    }
                }
            }

            // The refresh matches times within FrameLength, so the shifted time above must be
            // close to a real keyframe time or the new item will show as unselected.
            RefreshKeyframeStatus();            
        }

        /// <summary>
        /// 是用來決定Group 與 UnGroup 是不是可用的
        /// </summary>
        public void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            // selectCount adds up the selected keyframes across both editors. Grouping and
            // ungrouping are then judged on that shared total.
            BackgroundAttributesModel model = Model as BackgroundAttributesModel;
            int selectCount = 0;

            // Each editor starts as grouping allowed and ungrouping not allowed. Any selected
            // keyframe with a group ID of zero or more switches it to ungroup only.
            if (model.ColorEditor != null)
            {
                model.ColorEditor.CanGroup = true;
                model.ColorEditor.CanUngroup = false;

                foreach(TimelineKeyframeControl tlkfc in model.ColorEditor.SelectKeyframeControls)
                {
                    ExtendedParameterValueProperty eparam = tlkfc.DataContext as ExtendedParameterValueProperty;
                    selectCount += eparam.SelectedSubItem.Count;
                    foreach (int i in eparam.SelectedSubItem)
                    {
                        ParameterPoint pp = eparam.GetParameterPoint(i);
                        if (pp.GroupID >= 0)
                        {
                            model.ColorEditor.CanGroup = false;
                            model.ColorEditor.CanUngroup = true;
                        }
                    }
                }
            }

            if (model.OpacityEditor != null)
            {
                model.OpacityEditor.CanGroup = true;
                model.OpacityEditor.CanUngroup = false;

                foreach (TimelineKeyframeControl tlkfc in model.OpacityEditor.SelectKeyframeControls)
                {
                    ExtendedParameterValueProperty eparam = tlkfc.DataContext as ExtendedParameterValueProperty;
                    selectCount += eparam.SelectedSubItem.Count;
                    foreach (int i in eparam.SelectedSubItem)
                    {
                        ParameterPoint pp = eparam.GetParameterPoint(i);
                        if (pp.GroupID >= 0)
                        {
                            model.OpacityEditor.CanGroup = false;
                            model.OpacityEditor.CanUngroup = true;
                        }
                    }
                }
            }

            //選到的Keyframe不超過一個就不可以Group或是UnGroup
            if (selectCount <= 1)
            {
                // With one or no keyframes selected in total, every flag is switched off on
                // whichever editors exist.
                if (model.ColorEditor != null && model.OpacityEditor != null)
                    model.ColorEditor.CanGroup = model.ColorEditor.CanUngroup = model.OpacityEditor.CanGroup = model.OpacityEditor.CanUngroup = false;
                else if (model.ColorEditor != null)
                    model.ColorEditor.CanGroup = model.ColorEditor.CanUngroup = false;
                else if (model.OpacityEditor != null)
                    model.OpacityEditor.CanGroup = model.OpacityEditor.CanUngroup = false;
            }

            // When both editors exist their flags are combined. Grouping stays on only if both
            // allow it, and ungrouping is on if either allows it. For example, two ungrouped
            // colour keys plus one grouped opacity key give a count of 3: colour alone would allow
            // grouping but opacity does not, so both are off for grouping and both are on for
            // ungrouping.
            if (model.ColorEditor != null && model.OpacityEditor != null)
            {
                if (!model.ColorEditor.CanGroup || !model.OpacityEditor.CanGroup)
                    model.ColorEditor.CanGroup = model.OpacityEditor.CanGroup = false;
                if (model.ColorEditor.CanUngroup || model.OpacityEditor.CanUngroup)
                    model.ColorEditor.CanUngroup = model.OpacityEditor.CanUngroup = true;
            }
        }

        /// <summary>
        /// Copies grouping flags sent with the event onto both editors alike. Nothing happens when
        /// the event's original source is not a GroupOrUnGroupEventArgs.
        /// </summary>
        public void OnGroupOrUnGroup(object sender, RoutedEventArgs e)
        {
            GroupOrUnGroupEventArgs gou = e.OriginalSource as GroupOrUnGroupEventArgs;
            if (gou != null)
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (model.ColorEditor != null)
                {
                    model.ColorEditor.CanGroup = gou.CanGroup;
                    model.ColorEditor.CanUngroup = gou.CanUnGroup;
                }

                if (model.OpacityEditor != null)
                {
                    model.OpacityEditor.CanGroup = gou.CanGroup;
                    model.OpacityEditor.CanUngroup = gou.CanUnGroup;
                }
            }
        }
		#endregion IView Members

        //--------------------------------------------------------------------
        /// <summary>
        /// 用來重新設置Select的Keyframe
        /// </summary>
        private void RefreshKeyframeStatus()
        {
            // A fresh, empty group list means only keyframes whose times were recorded, plus their
            // own groups, end up highlighted.
            List<int> selectGroups = new List<int>();
            RefreshKeyframeStatus(ref selectGroups);
        }

        /// <summary>
        /// Rebuilds all selection visuals from SelectKeyframes. The first pass clears each row's
        /// sub-item selection and re-selects keyframes whose time matches a recorded time,
        /// collecting their group IDs. The second pass selects every keyframe in a collected group.
        /// The lists of selected rows and properties are then written back to the active editor,
        /// replacing what it held.
        /// </summary>
        private void RefreshKeyframeStatus(ref List<int> selectGroups)
        {
            // The search is repeated on every call, so rows added or removed since the last
            // refresh are handled.
            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<ExtendedParameterValueProperty> selectedPropertyControls = new List<ExtendedParameterValueProperty>();
            List<TimelineKeyframeControl> selectTimelineKeyframeControlList = new List<TimelineKeyframeControl>();
            foreach (DependencyObject dp in list)
            {
                TimelineKeyframeControl keyframeControl = dp as TimelineKeyframeControl;
                if (keyframeControl != null)
                {
                    SelectKeyframeItem skItem = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == keyframeControl);

                    ExtendedParameterValueProperty eParam = keyframeControl.DataContext as ExtendedParameterValueProperty;
                    // Every row is cleared, including rows with no recorded times, so stale
                    // sub-item selections cannot remain.
                    eParam.UnSelectAll();
                    for (int i = 0; i < keyframeControl.TimelinePanel.Children.Count; i++)
                    {
                        TimelineItem item = keyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton kfBtn = item.Content as TimelineKeyframeButton;
                        if (kfBtn != null && eParam != null && item != null)
                        {
                            double keyframeStartTime = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                            
                            if (skItem != null && eParam != null &&
                                eParam.Keyframes.Count > i)
                            {
                                // Matching allows for the frame length and is not exact. The
                                // keyframe's own time is then passed to ReplaceTime with the same
                                // tolerance.
                                if (skItem.IsSelectTime(eParam.Keyframes[i].key.Time, FrameLength))
                                {
                                    skItem.ReplaceTime(eParam.Keyframes[i].key.Time, FrameLength);

                                    // Groups found here are added to the shared list, so the
                                    // second pass also selects the rest of the group.
                                    if (eParam.Keyframes[i].key.GroupID != -1)
                                    {
                                        if (!selectGroups.Contains(eParam.Keyframes[i].key.GroupID))
                                                                selectGroups.Add(eParam.Keyframes[i].key.GroupID);
                                    }

                                    // The continue below skips the deselect line, so each button
                                    // ends either selected here or cleared just after.
                                    kfBtn.IsSelected = true;
                                    if (!selectedPropertyControls.Contains(eParam))
                                        selectedPropertyControls.Add(eParam);
                                    if (!selectTimelineKeyframeControlList.Contains(keyframeControl))
                                        selectTimelineKeyframeControlList.Add(keyframeControl);
                                    eParam.SelectSubItem(i);
                                    continue;
                                }
                            }

                            // Only reached when the keyframe is not selected by time. The group
                            // pass below may still turn it back on.
                            kfBtn.IsSelected = false;
                        }
                    }
                }
            }

            //Group
            foreach (DependencyObject dp in list)
            {
                // Group pass: it never deselects, so a keyframe chosen by time stays selected even
                // if its group is not in the list.
                TimelineKeyframeControl keyframeControl = dp as TimelineKeyframeControl;
                if (keyframeControl != null)
                {
                    for (int i = 0; i < keyframeControl.TimelinePanel.Children.Count; i++)
                    {
                        TimelineItem item = keyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton kfBtn = item.Content as TimelineKeyframeButton;
                        ExtendedParameterValueProperty eParam = keyframeControl.DataContext as ExtendedParameterValueProperty;
                        if (kfBtn != null && eParam != null && eParam.Keyframes.Count > i)
                        {
                            if (selectGroups.Contains(eParam.Keyframes[i].key.GroupID))
                            {
                                kfBtn.IsSelected = true;
                                if (!selectedPropertyControls.Contains(eParam))
                                    selectedPropertyControls.Add(eParam);
                                if (!selectTimelineKeyframeControlList.Contains(keyframeControl))
                                    selectTimelineKeyframeControlList.Add(keyframeControl);
                                eParam.SelectSubItem(i);
                            }
                        }
                    }
                }
            }
            // These assignments replace the editor's lists. Any row added straight to
            // SelectKeyframeControls before the refresh is kept only if it still has a selected
            // keyframe.
            SelectKeyframeControls = selectTimelineKeyframeControlList;
            SelectedPropertys = selectedPropertyControls;
        }

        /// <summary>
        /// Clears the named editor's selection, whatever type is currently shown.
        /// </summary>
        private void ClearAnotherKeyframeSelect(BackgroundKeyframeType type)
        {
            TitleKeyframeEditorModel effect = null;
            BackgroundAttributesModel model = Model as BackgroundAttributesModel;
            if (type == BackgroundKeyframeType.Opacity)
                effect = model.OpacityEditor;
            else if (type == BackgroundKeyframeType.Color)
                effect = model.ColorEditor;
            else
                return;

            if (effect == null)
                return;

            effect.ClearKeyframeSelect();
        }

        /// <summary>
        /// Refresh the keyframe content
        /// </summary>
        public void SetBackgroundKeyframeType(BackgroundKeyframeType type)
        {
            // Delegates are detached before _type changes, because ResetModelDelegateMethod picks
            // the editor by the current type. Detaching afterwards would miss the editor that is
            // being left.
            ResetModelDelegateMethod(Model);
            _type = type;
            // The binding uses this view as its source, so the path reaches the bag through the
            // view's Model property and follows later Model changes.
            Binding binding = new Binding();
            binding.Source = this;
            string kfContentType = string.Empty;
            // For any type other than Color or Opacity no path is set, so the binding resolves to
            // this view itself and the detail string stays empty.
            switch (_type)
            {
                case BackgroundKeyframeType.Color: 
                    binding.Path = new PropertyPath("Model.ColorBag");
                    kfContentType = "BackgroundColorKeyframe";
                    break;
                case BackgroundKeyframeType.Opacity: 
                    binding.Path = new PropertyPath("Model.OpacityBag");
                    kfContentType = "BackgroundKeyframe";
                    break;
            }

            // syncContent's DataContext is the bag for the chosen attribute, which drives the
            // timeline rows that are shown.
            _keyframeControl.syncContent.SetBinding(FrameworkElement.DataContextProperty, binding);

            // The detail string tells the sync content which kind of keyframe row to show.
            _keyframeControl.syncContent.SetValue(KeyframeSyncService.KeyframeDetailProperty, kfContentType);
            // Attaches the delegates to the editor for the new type, which mirrors the reset at
            // the top.
            SetModelDelegateMethod(Model);
        }

        /// <summary>
        /// Handed to the active editor as a delegate. It lists every keyframe row currently in the
        /// visual tree, returned as plain objects.
        /// </summary>
        public List<object> GetTimelineKeyframeControls()
        {
            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<object> objList = new List<object>();
            
            if (list != null)
            {
                foreach (TimelineKeyframeControl tkc in list)
                {
                    objList.Add(tkc);
                }
            }

            return objList;
        }

        /// <summary>
        /// Handed to the active editor as a delegate to move selected keyframes on screen during a
        /// drag. Calls whose p is not a DragKeyframeParameter are ignored.
        /// </summary>
        private void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            //代表是兩側 move 的 Delta Control
            if (p is DragKeyframeParameter == false)
                return;

            // Only rows whose property is in SelectedPropertys are touched, so
            // RefreshKeyframeStatus must have run since the selection last changed.
            List<DependencyObject> list = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            for (int i = 0; i < list.Count; i++)
            {                
                TimelineKeyframeControl kfc = list[i] as TimelineKeyframeControl;
                if (kfc != null)
                {
                    ExtendedParameterValueProperty eParameterValueProperty = kfc.DataContext as ExtendedParameterValueProperty;

                    //如果這個Keyframe有被選取
                    if (eParameterValueProperty.Keyframes != null && SelectedPropertys.Contains(eParameterValueProperty))
                    {
                        // Only the panel's StartTime of each selected button is moved here; the
                        // keyframe's own time is not written. The panel time is key time plus
                        // lockTime, shift and RecIn. For example, key 2.0, lockTime 0, shift 0.5
                        // and RecIn 10 place the button at 12.5.
                        TimelinePanel panel = kfc.TimelinePanel;

                        for (int j = 0; j < eParameterValueProperty.Keyframes.Count; j++)
                        {
                            // The count check guards against a panel that has fewer children than
                            // the property has keyframes, for example while the rows are being
                            // rebuilt.
                            if (panel.Children.Count > j)
                            {
                                TimelineItem timelineItem = panel.Children[j] as TimelineItem;
                                TimelineKeyframeButton keyframeButton = timelineItem.Content as TimelineKeyframeButton;
                                if (keyframeButton != null && timelineItem != null)
                                {
                                    //當keyframe被選取時，同步取出keyframe的時間，把這個時間在 timeline panel 更新
                                    if (keyframeButton.IsSelected)
                                        timelineItem.SetValue(TimelinePanel.StartTimeProperty, eParameterValueProperty.Keyframes[j].key.Time + lockTime + shift + RecIn);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gives the active editor the two callbacks it uses to reach this view. Nothing is
        /// attached while the type is neither Opacity nor Color.
        /// </summary>
        private void SetModelDelegateMethod(object obj)
        {
            BackgroundAttributesModel model = obj as BackgroundAttributesModel;

            if (model != null)
            {
                IMediaEditorKeyframeControlModel effect = null;
                if (_type == BackgroundKeyframeType.Opacity)
                    effect = model.OpacityEditor;
                else if (_type == BackgroundKeyframeType.Color)
                    effect = model.ColorEditor;
                else
                    return;

                // Each assignment replaces any earlier callbacks, so only the last view attached
                // to an editor is called back.
                effect.GetTimelineKeyframeControls = GetTimelineKeyframeControls;
                effect.SyncDisplayKeyframeEvent = SyncDisplayKeyframe;
            }
        }

        /// <summary>
        /// Clears the callbacks on the editor picked by the current _type, so it must run before
        /// _type or Model changes.
        /// </summary>
        private void ResetModelDelegateMethod(object obj)
        {
            BackgroundAttributesModel model = obj as BackgroundAttributesModel;
            if (model != null)
            {
                IMediaEditorKeyframeControlModel effect = null;
                if (_type == BackgroundKeyframeType.Opacity)
                    effect = model.OpacityEditor;
                else if (_type == BackgroundKeyframeType.Color)
                    effect = model.ColorEditor;
                else
                    return;

                effect.GetTimelineKeyframeControls = null;
                effect.SyncDisplayKeyframeEvent = null;
            }
        }

        /// <summary>
        /// The setter detaches from the old model while base.Model still returns it, attaches to
        /// the new value, and only then stores it.
        /// </summary>
        public override IModel Model
        {
            get { return base.Model; }
            set
            {
                // Model here still reads the old model because base.Model is assigned last.
                if (Model != null)
                {
                    ResetModelDelegateMethod(Model);
                }
                if (value != null)
                {
                    SetModelDelegateMethod(value);
                }
                // The delegates are attached before base.Model is set, so the editor can call back
                // during the base assignment.
                base.Model = value;
            }
        }

        /// <summary>
        /// Offset added to keyframe times when positioning buttons on the timeline panel, read from
        /// the background model on every access.
        /// </summary>
        private double RecIn
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                return model.RecIn;
            }
        }

        /// <summary>
        /// Tolerance used when matching recorded selection times to keyframe times, read from the
        /// background model on every access.
        /// </summary>
        private double FrameLength
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                return model.FrameLength;
            }
        }

        /// <summary>
        /// Gives out the active editor as the content model, or null when the type is neither
        /// Opacity nor Color.
        /// </summary>
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    return model.OpacityEditor;
                else if (_type == BackgroundKeyframeType.Color)
                    return model.ColorEditor;

                return null;
            }
        }

        /// <summary>
        /// The selected properties are held by the active editor, so colour and opacity each keep
        /// their own list. Returns null for any other type, and the setter then does nothing.
        /// </summary>
        private List<ExtendedParameterValueProperty> SelectedPropertys
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    return model.OpacityEditor.SelectedPropertys;
                else if (_type == BackgroundKeyframeType.Color)
                    return model.ColorEditor.SelectedPropertys;

                return null;
            }
            set
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    model.OpacityEditor.SelectedPropertys = value;
                else if (_type == BackgroundKeyframeType.Color)
                    model.ColorEditor.SelectedPropertys = value;
            }
        }

        /// <summary>
        /// The list of selected rows is held by the active editor, with the same routing and null
        /// case as SelectedPropertys.
        /// </summary>
        private List<TimelineKeyframeControl> SelectKeyframeControls
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    return model.OpacityEditor.SelectKeyframeControls;
                else if (_type == BackgroundKeyframeType.Color)
                    return model.ColorEditor.SelectKeyframeControls;

                return null;
            }
            set
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    model.OpacityEditor.SelectKeyframeControls = value;
                else if (_type == BackgroundKeyframeType.Color)
                    model.ColorEditor.SelectKeyframeControls = value;
            }
        }

        /// <summary>
        /// Per-row recorded selection times, owned by the active editor. The collection object
        /// itself is never replaced through this view, only its contents are changed.
        /// </summary>
        private List<SelectKeyframeItem> SelectKeyframes
        {
            get 
            {
                BackgroundAttributesModel model = Model as BackgroundAttributesModel;
                if (_type == BackgroundKeyframeType.Opacity)
                    return model.OpacityEditor.SelectKeyframes;
                else if (_type == BackgroundKeyframeType.Color)
                    return model.ColorEditor.SelectKeyframes;

                return null;
            }
        }
    }
}
