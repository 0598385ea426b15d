/*
 * Keeps keyframe selection in a detail timeline view in step with a LookAttributesModel. The view
 * creates a LookAttributesDetailKeyframe control bound to itself, and whenever Model is assigned
 * it subscribes to that model's keyframe sync event. Selection is stored in the model's
 * SelectKeyframes list as LookSelectKeyframeItem entries, one per TitlerKeyframeControl, each
 * holding selected keyframe times. The rubber-band, click and change handlers fill those times and
 * then call RefreshKeyframeStatus. That method walks the keyframe controls found in the visual
 * tree, sets button IsSelected states and widens the selection to whole keyframe groups. It then
 * writes the selected groups, controls, properties and the CanGroup/CanUnGroup flags back to the
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class LookAttributesDetailKeyframeView : View, ILookAttributesKeyframeView
    {
        /// <summary>
        /// The control exposed as UIElement; its DataContext is this view, so its bindings read
        /// from the view.
        /// </summary>
        LookAttributesDetailKeyframe _keyframeControl = null;
        public LookAttributesDetailKeyframeView()
        {
            _keyframeControl = new LookAttributesDetailKeyframe();
            _keyframeControl.DataContext = this;
        }

        #region IView Implementation

        /// <summary>
        /// Fixed caption text; no model state affects it.
        /// </summary>
        public string Description
        {
            get
            {
                return "Detail Keyframes";
            }
        }

        public override string ViewName
        {
            get { return "LookAttributesDetailKeyframeView"; }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _keyframeControl;
            }
        }

        /// <summary>
        /// Moves the SyncDisplayKeyframe subscription from the previous model to the new one before
        /// storing it, so a replaced model no longer drives this view. Both checks are type tests,
        /// so assigning null or a model of another type only unsubscribes.
        /// </summary>
        public override IModel Model
        {
            set
            {
                if (Model is LookAttributesModel)
                    (Model as LookAttributesModel).SyncDisplayKeyframeEvent -= SyncDisplayKeyframe;
                if (value is LookAttributesModel)
                    (value as LookAttributesModel).SyncDisplayKeyframeEvent += SyncDisplayKeyframe;
                base.Model = value;
            }
            get
            {
                return base.Model;
            }
        }

        /// <summary>
        /// Handles the model's sync event during a keyframe drag. For each keyframe control whose
        /// property is in the model's SelectedPropertys, every selected button's TimelineItem gets
        /// StartTime = keyframe time + lockTime + shift + recIn. For example, a keyframe at 2.0
        /// with shift 0.5, lockTime 1.0 and recIn 0 is drawn at 3.5. Only the displayed position
        /// changes; Keyframes are not written. Returns at once unless p is a
        /// DragTitleKeyframeParameter and the model is a LookAttributesModel.
        /// </summary>
        private void SyncDisplayKeyframe(double shift, object p, double lockTime, double recIn)
        {
            LookAttributesModel lookAttributesModel = Model as LookAttributesModel;
            if (!(p is DragTitleKeyframeParameter) || lookAttributesModel == null)
                return;

            List<DependencyObject> list = VisualTree.FindAllChild<TitlerKeyframeControl>(UIElement);
            for (int i = 0; i < list.Count; i++)
            {
                TitlerKeyframeControl control = list[i] as TitlerKeyframeControl;

                if (control != null)
                {
                    ExtendedTitleParameterValueProperty item = control.DataContext as ExtendedTitleParameterValueProperty;
                    if (item != null)
                    {
                        if (item.Keyframes != null)
                        {
                            // Only properties the model currently lists as selected are moved.
                            if (lookAttributesModel.SelectedPropertys.Contains(item as ExtendedTitleParameterValueProperty))
                            {
                                TimelinePanel tlPanel = control.TimelinePanel;
                                for (int j = 0; j < item.Keyframes.Count; j++)
                                {
                                    // Panel children and keyframes are matched by index j;
                                    // keyframes beyond the panel's child count are skipped.
                                    if (tlPanel.Children.Count > j)
                                    {
                                        TimelineItem childItem = tlPanel.Children[j] as TimelineItem;
                                        Braveren.RenroTia.EditorComponents.Util.TitlerKeyframeButton content = childItem.Content as Braveren.RenroTia.EditorComponents.Util.TitlerKeyframeButton;
                                        if (content != null)
                                        {
                                            if (childItem != null)
                                            {
                                                if (content.IsSelected)
                                                {
                                                    childItem.SetValue(TimelinePanel.StartTimeProperty, item.Keyframes[j].Time + lockTime + shift + recIn);
                                                }
                                            }                                          
                                        }
                                    }
                                }                                
                            }
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// The property name "RefreshKeyframeStatus" is a signal from the model to rebuild button
        /// states; the base handler still runs for every property.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RefreshKeyframeStatus")
            {
                RefreshKeyframeStatus();
            }
            base.OnModelPropertyChanged(sender, e);
        }

        #endregion

        #region ILookAttributesKeyframeView Implementation

        /// <summary>
        /// Rubber-band selection in UIElement coordinates. The previous selection is dropped first,
        /// so Rect.Empty simply clears everything. A keyframe is picked when its control's bounds
        /// intersect selectRec and the x of its start time lies strictly between the rectangle's
        /// left and right edges. Group IDs of the picked keyframes are collected, and a second pass
        /// adds further keyframes that share those IDs before the status refresh.
        /// </summary>
        public void SelectKeyframe(Rect selectRec)
        {
            var lookAttributesModel = Model as LookAttributesModel;
            SelectKeyframes.Clear();
            // Precondition: Model must be a LookAttributesModel here, because the cast result is
            // used without a check.
            lookAttributesModel.ClearKeyframeSelect();

            if (Rect.Empty == selectRec)
            {
                RefreshKeyframeStatus();
                return;
            }

            Point selectRecLeftTop = new Point(selectRec.Left, selectRec.Top);
            Point selectRecRightBottom = new Point(selectRec.Right, selectRec.Bottom);
            List<DependencyObject> list = VisualTree.FindAllChild<TitlerKeyframeControl>(UIElement);
            List<int> l_GroupKeyframes = new List<int>();

            foreach (var item in list)
            {
                TitlerKeyframeControl tlkfc = item as TitlerKeyframeControl;
                if (tlkfc != null)
                {
                    // Each control's top-left corner is translated into UIElement space, so its
                    // bounds compare with selectRec in the same coordinates.
                    var point = tlkfc.TranslatePoint(new Point(0, 0), UIElement);
                    Rect rect = new Rect(point, new Size(tlkfc.ActualWidth, tlkfc.ActualHeight));

                    bool kfControlContainsSelectRect = false;
                    if (rect.IntersectsWith(selectRec))
                    {
                        kfControlContainsSelectRect = true;
                    }

                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        var kfData = tlkfc.DataContext as ExtendedTitleParameterValueProperty;
                        TimelineItem tli = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                        if (kfData != null && tli != null && tli.Content is TitlerKeyframeButton)
                        {
                            double startTime = (double)tli.GetValue(TimelinePanel.StartTimeProperty);
                            Point p = new Point();
                            // Converts the keyframe's start time to an x position using the full
                            // view width, which matches the coordinate space of selectRec.
                            p.X = tlkfc.TimelinePanel.GetXFromTime(startTime, UIElement.ActualWidth);

                            // Strict comparisons: a keyframe exactly on the rectangle's left or
                            // right edge is not selected.
                            if (kfControlContainsSelectRect &&
                            p.X > selectRecLeftTop.X && p.X < selectRecRightBottom.X)
                            {
                                var item_select = GetSelectKeyframeItem(tlkfc);
                                if (item_select != null)
                                {
                                    // Stores the model time from Keyframes[i], not the StartTime
                                    // shown on the panel, which may include a drag offset.
                                    item_select.SelectTimes.Add(kfData.Keyframes[i].Time);
                                    // GroupID -1 marks an ungrouped keyframe; every other group ID
                                    // is recorded once.
                                    if ((kfData as ExtendedTitleParameterValueProperty) != null && (kfData as ExtendedTitleParameterValueProperty).Keyframes.Count > i &&
                                        (kfData as ExtendedTitleParameterValueProperty).Keyframes[i].GroupID != -1 &&
                                        !l_GroupKeyframes.Contains((kfData as ExtendedTitleParameterValueProperty).Keyframes[i].GroupID))
                                    {
                                        l_GroupKeyframes.Add((kfData as ExtendedTitleParameterValueProperty).Keyframes[i].GroupID);
                                    }
                                }
                            }
                        }
                    }
                }
             }
            
            // Second pass: a keyframe whose group ID was collected above has its time added to its
            // control's entry, unless that time is already present.
            foreach (var item in list)
            {
                TitlerKeyframeControl tlkfc = item as TitlerKeyframeControl;
                if (tlkfc != null)
                {
                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        TitlerKeyframeControl childItem = (tlkfc.TimelinePanel.Children[i] as TimelineItem).Content as TitlerKeyframeControl;
                        var kfData = tlkfc.DataContext as ExtendedParameterValueProperty;
                        if (childItem != null && kfData != null && kfData.Keyframes.Count > i)
                        {
                            if (l_GroupKeyframes.Contains(kfData.Keyframes[i].key.GroupID))
                            {
                                var item_select = GetSelectKeyframeItem(tlkfc);
                                if (item_select != null)
                                {
                                    if (!item_select.SelectTimes.Contains(kfData.Keyframes[i].key.Time))
                                    {
                                        item_select.SelectTimes.Add(kfData.Keyframes[i].key.Time);
                                    }
                                }
                            }

                        }
                    }
                }
            }
            // Turns the collected times into button states and model fields.
            RefreshKeyframeStatus();
        }

         /// <summary>
         /// Rebuilds selection state from SelectKeyframes in three passes over the keyframe
         /// controls. Pass one clears each property's sub-item selection, marks buttons whose
         /// keyframe time matches a stored time at frame precision, and gathers their group IDs.
         /// Pass two marks every keyframe that belongs to those groups. Pass three writes the group
         /// members' times back into SelectKeyframes, so the stored selection covers whole groups.
         /// </summary>
         private void RefreshKeyframeStatus()
        {
            var lookAttributesModel = Model as LookAttributesModel;
            if (lookAttributesModel == null)
            {
                return;
            }
            bool foundKeyframe = false;
            List<int> l_SelectKeyframeGroup = new List<int>();
            List<DependencyObject> allKeyframeControls = VisualTree.FindAllChild<TitlerKeyframeControl>(UIElement);
            List<ExtendedTitleParameterValueProperty> l_SelectedPropertys = new List<ExtendedTitleParameterValueProperty>();
            List<TitlerKeyframeControl> SelectKeyframeControls = new List<TitlerKeyframeControl>();
            // Starts at the extremes so that the first selected time sets both bounds.
            double recLeft = double.MaxValue;
            double recRight = double.MinValue;
            
            foreach (var item in allKeyframeControls)
            {
                TitlerKeyframeControl keyframeControl = item as TitlerKeyframeControl;
                if (keyframeControl != null)
                {
                    ExtendedTitleParameterValueProperty valueProperty = keyframeControl.DataContext as ExtendedTitleParameterValueProperty;
                    // Clears the property's own sub-item selection, so that it is rebuilt only
                    // from SelectKeyframes below.
                    if (valueProperty != null) valueProperty.UnSelectAll();

                    // The control's entry in SelectKeyframes, or null when nothing on this control
                    // has been picked.
                    LookSelectKeyframeItem item_select = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == keyframeControl);

                    for (int j = 0; j < keyframeControl.TimelinePanel.Children.Count; j++)
                    {
                        var tli = keyframeControl.TimelinePanel.Children[j] as TimelineItem;
                        var kfButton = tli.Content as TitlerKeyframeButton;

                        if (kfButton != null && valueProperty != null && tli != null)
                        {
                            if (item_select != null && valueProperty != null && valueProperty.Keyframes.Count > j
                                && item_select.IsSelectTime(valueProperty.Keyframes[j].Time, lookAttributesModel.FrameLength)) //检查是否在选择列表中
                            {
                                // Replaces the stored time with the keyframe's exact time, so that
                                // the exact Contains checks in pass three find it.
                                item_select.ReplaceTime(valueProperty.Keyframes[j].Time, lookAttributesModel.FrameLength);
                                if (valueProperty != null && valueProperty.Keyframes.Count > j && valueProperty.Keyframes[j].GroupID != -1 && !l_SelectKeyframeGroup.Contains(valueProperty.Keyframes[j].GroupID))
                                {
                                    l_SelectKeyframeGroup.Add(valueProperty.Keyframes[j].GroupID);
                                }
                                kfButton.IsSelected = true;
                                if (!l_SelectedPropertys.Contains(valueProperty)) l_SelectedPropertys.Add(valueProperty);
                                if (!SelectKeyframeControls.Contains(keyframeControl)) SelectKeyframeControls.Add(keyframeControl);
                                foundKeyframe = true;
                                // Marks keyframe j as selected on the property itself.
                                valueProperty.SelectSubItem(j);
                                if (!SelectKeyframeControls.Contains(keyframeControl)) SelectKeyframeControls.Add(keyframeControl);
                                recLeft = Math.Min(recLeft, valueProperty.Keyframes[j].Time);
                                recRight = Math.Max(recRight, valueProperty.Keyframes[j].Time);
                            }
                            else
                            {
                                kfButton.IsSelected = false;
                            }
                        }
                    }
                 
                }
            }

            // CanUnGroup is true when any selected keyframe belongs to a group. CanGroup is true
            // only when something is selected and none of it is grouped. For example, two
            // ungrouped keyframes selected gives CanGroup true and CanUnGroup false.
            lookAttributesModel.SelectKeyframeGroups = l_SelectKeyframeGroup;
            lookAttributesModel.CanUnGroup = (l_SelectKeyframeGroup.Count > 0);
            lookAttributesModel.CanGroup = foundKeyframe && (l_SelectKeyframeGroup.Count == 0);
            // Pass two: every keyframe whose group ID is among the selected groups is shown as
            // selected, even if its own time was not picked.
            foreach (var item in allKeyframeControls)
            {
                TitlerKeyframeControl keyframeControl = item as TitlerKeyframeControl;
                if (keyframeControl != null)
                {
                    for (int j = 0; j < keyframeControl.TimelinePanel.Children.Count; j++)
                    {
                        ExtendedTitleParameterValueProperty valueProperty = keyframeControl.DataContext as ExtendedTitleParameterValueProperty;
                        var kfButton = (keyframeControl.TimelinePanel.Children[j] as TimelineItem).Content as TitlerKeyframeButton;

                        if (kfButton != null && valueProperty != null &&  valueProperty.Keyframes.Count > j)
                        {
                            // GroupID -1 is never added to l_SelectKeyframeGroup, so ungrouped
                            // keyframes do not match here.
                            if (l_SelectKeyframeGroup.Contains(valueProperty.Keyframes[j].GroupID))
                            {
                                kfButton.IsSelected = true;
                                if (!l_SelectedPropertys.Contains(valueProperty)) l_SelectedPropertys.Add(valueProperty);
                                if (!SelectKeyframeControls.Contains(keyframeControl)) SelectKeyframeControls.Add(keyframeControl);
                                recLeft = Math.Min(recLeft, valueProperty.Keyframes[j].Time);
                                recRight = Math.Max(recRight, valueProperty.Keyframes[j].Time);
                            }
                        }
                    }

                }
            }

            // Pass three: adds group members' times to SelectKeyframes, creating an entry for a
            // control when needed, so the stored selection matches what is shown.
            foreach (var item in allKeyframeControls)
            {
                TitlerKeyframeControl keyframeControl = item as TitlerKeyframeControl;
                if (keyframeControl != null)
                {
                    for (int j = 0; j < keyframeControl.TimelinePanel.Children.Count; j++)
                    {
                        // The DataContext is tried as both property types. The
                        // ExtendedParameterValueProperty branch reads key.GroupID and key.Time,
                        // and the other branch reads GroupID and Time directly.
                        var kfData = keyframeControl.DataContext as ExtendedParameterValueProperty;
                        var kfData1 = keyframeControl.DataContext as ExtendedTitleParameterValueProperty;
                        if ((keyframeControl.TimelinePanel.Children[j] as TimelineItem).Content is TitlerKeyframeButton)
                        {
                            if (kfData != null && kfData.Keyframes.Count > j &&
                                l_SelectKeyframeGroup.Contains(kfData.Keyframes[j].key.GroupID))
                            {
                                var item_select = GetSelectKeyframeItem(keyframeControl);
                                if (item_select != null)
                                {
                                    if (item_select.SelectTimes.Contains(kfData.Keyframes[j].key.Time))
                                    {
                                        continue; 
                                    }

                                    item_select.SelectTimes.Add(kfData.Keyframes[j].key.Time);
                                }
                            }
                            else if (kfData1 != null && kfData1.Keyframes.Count > j && 
                                l_SelectKeyframeGroup.Contains(kfData1.Keyframes[j].GroupID))
                            {
                                var item_select = GetSelectKeyframeItem(keyframeControl);
                                if (item_select != null)
                                {
                                    if (!item_select.SelectTimes.Contains(kfData1.Keyframes[j].Time))
                                    {
                                        item_select.SelectTimes.Add(kfData1.Keyframes[j].Time);
                                    }
                                }                            
                            }
                        }
                    }

                }
            }
            
            // Assigned after all passes, so the model receives the final sets of selected controls
            // and properties.
            lookAttributesModel.SelectKeyframeControls = SelectKeyframeControls;
            lookAttributesModel.SelectedPropertys = l_SelectedPropertys;
        }

        /// <summary>
        /// Additive click: keeps the existing selection and marks the clicked item's button. For
        /// the clicked item's control, it stores the time of the clicked keyframe and of every
        /// button already selected on it. Each stored time includes the property's drag ShiftTime,
        /// or 0 when there is no drag parameter.
        /// </summary>
        public void AddToSelectKeyFrames(object sender, RoutedEventArgs e)
        {
            LookAttributesModel lv = Model as LookAttributesModel;
            TimelineItem ti = e.OriginalSource as TimelineItem;
            TitlerKeyframeControl tlkfc = VisualTree.FindParent<TitlerKeyframeControl>(ti);
            if (lv == null)
            {
                return;
            }
            
            (ti.Content as TitlerKeyframeButton).IsSelected = true;
            // Appends a new entry for the control; GetSelectKeyframeItem returns the first
            // matching entry, which is an earlier one if the control already had an entry.
            lv.SelectKeyframes.Add(new LookSelectKeyframeItem() { KeyframeControl = tlkfc });
            LookSelectKeyframeItem item_select = GetSelectKeyframeItem(tlkfc);
            for (int j = 0; j < tlkfc.TimelinePanel.Children.Count; j++)
            {
                var kfData = tlkfc.DataContext as ExtendedTitleParameterValueProperty;
                if (kfData != null)
                {
                    TimelineItem tli = tlkfc.TimelinePanel.Children[j] as TimelineItem;
                    if (tli != null)
                    {
                        var kfButton = tli.Content as TitlerKeyframeButton;
                        if (kfButton != null)
                        {
                            // Collects the clicked keyframe plus any keyframe already shown as
                            // selected on this control.
                            if (tli == ti || kfButton.IsSelected)
                            {
                                double shift = kfData.DragParameter == null ? 0 : kfData.DragParameter.ShiftTime;
                                item_select.SelectTimes.Add(kfData.Keyframes[j].Time + shift);
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Recomputes the grouping flags from each property's SelectedSubItem indexes. It starts
        /// with CanGroup true, and any selected keyframe with GroupID &gt;= 0 switches to
        /// CanUnGroup. When at most one keyframe is selected in total, both flags are false; for
        /// example, a single selected grouped keyframe still gives CanUnGroup false.
        /// </summary>
        public void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            LookAttributesModel lv = Model as LookAttributesModel;
            lv.CanGroup = true;
            lv.CanUnGroup = false;

            List<DependencyObject> l = VisualTree.FindAllChild<TitlerKeyframeControl>(UIElement);
            int cnt = 0;
            foreach (TitlerKeyframeControl tlkey in l)
            {
                ExtendedTitleParameterValueProperty EPVP = tlkey.DataContext as ExtendedTitleParameterValueProperty;
                // cnt totals the selected keyframes across all controls, for the check at the end.
                cnt += EPVP.SelectedSubItem.Count;
                foreach (int id in EPVP.SelectedSubItem)
                {
                    if (EPVP.Keyframes[id].GroupID >= 0)
                    {
                        lv.CanGroup = false;
                        lv.CanUnGroup = true;
                    }
                }
            }

            if (cnt <= 1)
                lv.CanGroup = lv.CanUnGroup = false;
        }

        /// <summary>
        /// Plain click on a keyframe. If its button was not yet selected, the whole selection is
        /// cleared and replaced with just this keyframe. If it was already selected, the selection
        /// is left unchanged and only the status is refreshed.
        /// </summary>
        public void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            LookAttributesModel lv = Model as LookAttributesModel;
            TimelineItem ti = e.OriginalSource as TimelineItem;
            if (lv == null)
            {
                return;
            }
            
            TitlerKeyframeControl tlkfc = VisualTree.FindParent<TitlerKeyframeControl>(ti);
            TitlerKeyframeButton tlkfbtn = ti.Content as TitlerKeyframeButton;
            if (tlkfbtn.IsSelected == false)
            {
                lv.ClearKeyframeSelect();
                tlkfbtn.IsSelected = true;
                lv.SelectKeyframes.Add(new LookSelectKeyframeItem() { KeyframeControl = tlkfc });
                for (int j = 0; j < tlkfc.TimelinePanel.Children.Count; j++)
                {
                    var kfData = tlkfc.DataContext as ExtendedTitleParameterValueProperty;
                    if (kfData != null)
                    {
                        TimelineItem tli = tlkfc.TimelinePanel.Children[j] as TimelineItem;
                        if (tli != null && tli == ti)
                        {
                            LookSelectKeyframeItem item_select = GetSelectKeyframeItem(tlkfc);
                            if (item_select != null)
                            {
                                item_select.SelectTimes.Add(kfData.Keyframes[j].Time);
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Selects the keyframe the model last reported as changed, but only while
        /// NeedSelectChangedKeyframe is set. The property is LastChangedValueProperty's Parent when
        /// that is an ExtendedTitleParameterValueProperty, otherwise the property itself. A
        /// negative LastChangedPosition means there is nothing pending. Each keyframe whose Time
        /// equals the position has its time added, and the pending fields are reset.
        /// </summary>
        public void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            LookAttributesModel lv = Model as LookAttributesModel;
            if (lv == null || !lv.NeedSelectChangedKeyframe)
                return;

            ExtendedTitleParameterValueProperty EPVP = lv.LastChangedValueProperty.Parent as ExtendedTitleParameterValueProperty;
            double pos = lv.LastChangedPosition;
            if (EPVP == null)
            {
                EPVP = lv.LastChangedValueProperty as ExtendedTitleParameterValueProperty;
            }
            if (pos < 0 || EPVP == null)
                return;

            List<DependencyObject> l = VisualTree.FindAllChild<TitlerKeyframeControl>(UIElement);
            for (int i = 0; i < l.Count; i++)
            {
                TitlerKeyframeControl tlkfc = l[i] as TitlerKeyframeControl;
                if (tlkfc != null)
                {
                    ExtendedTitleParameterValueProperty EPVP_tlkfc = tlkfc.DataContext as ExtendedTitleParameterValueProperty;
                    if (EPVP_tlkfc != null)
                    {
                        if (EPVP_tlkfc == EPVP)
                        {
                            for (int j = 0; j < EPVP_tlkfc.Keyframes.Count; j++)
                            {
                                // Exact double equality: a keyframe time that differs from the
                                // position by rounding is not matched.
                                if (EPVP_tlkfc.Keyframes[j].Time == pos)
                                {
                                    LookSelectKeyframeItem item_select = GetSelectKeyframeItem(tlkfc);
                                    if (item_select != null)
                                    {
                                        item_select.SelectTimes.Add(EPVP_tlkfc.Keyframes[j].Time);
                                        lv.NeedSelectChangedKeyframe = false;
                                        lv.LastChangedPosition = -1;
                                        lv.LastChangedValueProperty = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Returns the control's entry, first adding an empty one if none exists, so callers can
        /// append times without checking. With no LookAttributesModel, SelectKeyframes returns a
        /// new list on each access, so the added entry is not kept and null comes back.
        /// </summary>
        private LookSelectKeyframeItem GetSelectKeyframeItem(TitlerKeyframeControl tlkfc)
        {
            LookSelectKeyframeItem item = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);
            if (item == null)
            {
                SelectKeyframes.Add(new LookSelectKeyframeItem() { KeyframeControl = tlkfc });
                item = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);
            }
            return item;
        }

        /// <summary>
        /// Selection store shared with the model, or an empty throwaway list when no
        /// LookAttributesModel is set.
        /// </summary>
        List<LookSelectKeyframeItem> SelectKeyframes
        {
            get
            {
                LookAttributesModel lookAttributes = Model as LookAttributesModel;
                if (lookAttributes == null)
                {
                    return new List<LookSelectKeyframeItem>();
                }

                return lookAttributes.SelectKeyframes;
            }
        }
        #endregion
    }

}
