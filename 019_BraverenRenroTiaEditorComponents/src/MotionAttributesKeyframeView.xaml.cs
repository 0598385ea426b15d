/*
 * Manages keyframe selection for a motion timeline by walking the visual tree of its
 * MotionAttributesKeyframe control to find every TimelineKeyframeControl. Selection state lives in
 * the model's SelectKeyframes list, which holds one SelectKeyframeItem per control along with the
 * times selected in it. Each entry point records times in that list and then calls
 * RefreshKeyframeStatus: rectangle select, click-to-add, click-to-reset and the changed-keyframe
 * event. RefreshKeyframeStatus turns the times into button highlights, widens the selection to
 * whole groups, and writes the selected controls, properties, groups, grouping flags and time
 * range back to the model. When a model is assigned, two delegates are installed on it so it can
 * fetch the keyframe controls and push drag shifts into the displayed keyframe positions.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.TitleEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class MotionAttributesKeyframeView : Braveren.AppFramework.WPF.View, IMotionAttributesKeyframeView, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the model's own list, so clearing or adding here changes model.SelectKeyframes
        /// too. The current Model must be a MotionAttributesModel, or this access throws.
        /// </summary>
        private List<SelectKeyframeItem> SelectKeyframes { get { return (Model as MotionAttributesModel).SelectKeyframes; } }

        /// <summary>
        /// Created once per view and returned by UIElement, so every visual-tree search below
        /// starts from this control.
        /// </summary>
        MotionAttributesKeyframe _keyframeControl;

        public MotionAttributesKeyframeView()
        {
            _keyframeControl = new MotionAttributesKeyframe();
            // Setting the DataContext to the view makes the control's bindings resolve against
            // this view's members.
            _keyframeControl.DataContext = this;           
        }

        public string Description
        {
            get { return "Motion Keyframes"; }
        }

        public override string ViewName
        {
            get
            {
                return "MotionAttributesKeyframeView";
            }
        }

        public override FrameworkElement UIElement
        {
            get
            {
                return _keyframeControl;
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }
            // The old model is still what Model returns here, because base.Model is assigned last;
            // its delegates are cleared first so it no longer calls into this view.
            set
            {
                if (Model != null)
                {
                    ResetModelDelegateMethod(Model as IMediaEditorKeyframeControlModel);
                }
                if (value != null)
                {
                    SetModelDelegateMethod(value as IMediaEditorKeyframeControlModel);
                }                
                base.Model = value;
            }
        }

        /// <summary>
        /// The model may not implement IMediaEditorKeyframeControlModel, in which case the cast
        /// gives null and nothing is installed.
        /// </summary>
        private void SetModelDelegateMethod(IMediaEditorKeyframeControlModel model)
        {
            if (model == null)
            {
                return;
            }
            model.GetTimelineKeyframeControls = GetTimelineKeyframeControls;
            model.SyncDisplayKeyframeEvent = SyncDisplayKeyframe;
        }

        private void ResetModelDelegateMethod(IMediaEditorKeyframeControlModel model)
        {
            if (model == null)
            {
                return;
            }
            model.GetTimelineKeyframeControls = null;
            model.SyncDisplayKeyframeEvent = null;
        }

        /// <summary>
        /// Returns every TimelineKeyframeControl under the view as plain objects; if the tree
        /// search returns null, the list is empty rather than null.
        /// </summary>
        public List<object> GetTimelineKeyframeControls()
        {
            List<DependencyObject> tlkfclist = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<object> kfcList = new List<object>();
            if (tlkfclist != null)
            {
                foreach (TimelineKeyframeControl tlkfc in tlkfclist)
                {                    
                    kfcList.Add(tlkfc);
                }              
            }
            return kfcList;
        }

        /// <summary>
        /// Finds the SelectKeyframeItem for a control, creating and appending one if none exists.
        /// If duplicates exist, the first match wins.
        /// </summary>
        private SelectKeyframeItem GetSelectKeyframeItem(TimelineKeyframeControl tlkfc)
        {
            SelectKeyframeItem result = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);
            if (result == null)
            {
                SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl = tlkfc });
                result = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);
            }
            return result;
        }

        /// <summary>
        /// Rectangle selection, with selectRec in UIElement coordinates. The previous selection is
        /// dropped, and then a keyframe is picked when its control's bounds intersect the rectangle
        /// and its X lies strictly between the left and right edges. For a rectangle from X=100 to
        /// X=200, a keyframe at X=150 is picked but one at exactly X=100 is not.
        /// </summary>
        public void SelectKeyframe(Rect selectRec)
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            SelectKeyframes.Clear();
            model.ClearKeyframeSelect();
            // An empty rectangle just clears. The refresh still runs so that buttons lose their
            // highlight and the model receives the emptied state.
            if (Rect.Empty == selectRec)
            {
                RefreshKeyframeStatus();
                return;
            }           
            Point p1 = new Point(selectRec.Left, selectRec.Top);
            Point p2 = new Point(selectRec.Right, selectRec.Bottom);

            List<DependencyObject> tlkfclist = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<int> groupIdList = new List<int>();

            foreach (DependencyObject dp in tlkfclist)
            {
                TimelineKeyframeControl tlkfc = dp as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    // The control's bounds are converted into UIElement coordinates so they can be
                    // compared with selectRec.
                    Point p = tlkfc.TranslatePoint(new Point(0, 0), UIElement);
                    Rect rec = new Rect(p, new Size(tlkfc.ActualWidth, tlkfc.ActualHeight));
                    bool isRecInRange = false;
                    if (rec.IntersectsWith(selectRec))
                    {
                        isRecInRange = true;
                    }
                    ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                    // Clears the sub-item selection on every control, including those outside the
                    // rectangle.
                    para.UnSelectAll();

                    // Panel child i and para.Keyframes[i] are treated as the same keyframe. The
                    // Count check below only guards against the keyframe list being shorter.
                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        TimelineItem item = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                        if (item.Content is TimelineKeyframeButton)
                        {
                            double stime = (double)item.GetValue(TimelinePanel.StartTimeProperty);
                            Point kfPoint = new Point();
                            // Keyframe X is computed from its start time across the view's full
                            // width and then compared with the rectangle's edges.
                            kfPoint.X = tlkfc.TimelinePanel.GetXFromTime(stime, UIElement.ActualWidth);
                            if (isRecInRange && kfPoint.X > p1.X && kfPoint.X < p2.X)
                            {
                                SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                                if (sel_item != null)
                                {                                                                     
                                    para.SelectSubItem(i);                                    

                                    if (para != null && para.Keyframes.Count > i)
                                    {
                                        sel_item.SelectTimes.Add((double)para.Keyframes[i].key.Time);
                                        // GroupID -1 marks an ungrouped keyframe. Only real group
                                        // ids are collected, so ungrouped keyframes never pull
                                        // others into the selection.
                                        if (para.Keyframes[i].key.GroupID != -1)
                                        {
                                            if (!groupIdList.Contains(para.Keyframes[i].key.GroupID))
                                            {
                                                groupIdList.Add(para.Keyframes[i].key.GroupID);
                                            }
                                        }                                        
                                    }
                                    tlkfc.Focus();
                                }
                            }
                        }
                    }
                }
            }
            // Second pass: every keyframe whose group was hit by the rectangle is added, in any
            // control, even outside the rectangle. For example, if control A's key at 2.0 in group
            // 5 was picked, control B's key at 3.0 in group 5 is added too. The Contains check
            // keeps duplicate times out.
            foreach (DependencyObject dp in tlkfclist)
            {
                TimelineKeyframeControl tlkfc = dp as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                        if ((tlkfc.TimelinePanel.Children[i] as TimelineItem).Content is TimelineKeyframeButton)
                        {
                            if (para != null && para.Keyframes.Count > i)
                            {
                                if (groupIdList.Contains(para.Keyframes[i].key.GroupID))
                                {
                                    SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                                    if (sel_item != null)
                                    {
                                        if (!sel_item.SelectTimes.Contains((double)para.Keyframes[i].key.Time))
                                        {
                                            sel_item.SelectTimes.Add((double)para.Keyframes[i].key.Time);
                                        }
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
        /// The model sends commands as property names. "ClearKeyframeSelect" empties the selection
        /// and returns without passing the event to the base class, while "RefreshKeyframeStatus"
        /// redraws and then falls through to the base handler.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {               
            if (e.PropertyName == "ClearKeyframeSelect")
            {
                SelectKeyframes.Clear();
                RefreshKeyframeStatus();
                return;
            }
            else if (e.PropertyName == "RefreshKeyframeStatus")
            {
                RefreshKeyframeStatus();
            }          
            base.OnModelPropertyChanged(sender, e);
        }

        /// <summary>
        /// Rebuilds all selection output from SelectKeyframes. The first pass highlights keyframes
        /// whose time IsSelectTime accepts for the model's FrameLength. The second pass highlights
        /// every member of a selected group. The results then go to the model.
        /// </summary>
        private void RefreshKeyframeStatus()
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            int selectCount = 0;
            List<int> groupIdList = new List<int>();

            List<DependencyObject> tlkfclist = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<ExtendedParameterValueProperty> paraList = new List<ExtendedParameterValueProperty>();
            bool hasNoGropKf = false;
            List<TimelineKeyframeControl> tlkfcList = new List<TimelineKeyframeControl>();
            // Sentinels: if nothing gets selected, min stays at double.MaxValue and max at
            // double.MinValue when they are passed to SetSelectKeyframeTime.
            double min = double.MaxValue, max = double.MinValue;
            foreach (DependencyObject dp in tlkfclist)
            {
                TimelineKeyframeControl tlkfc = dp as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    // A control with no entry in SelectKeyframes has all its buttons unhighlighted
                    // in this pass.
                    SelectKeyframeItem sel_item = SelectKeyframes.FirstOrDefault(tsi => tsi.KeyframeControl == tlkfc);

                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                        TimelineItem item = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton tlkfb = item.Content as TimelineKeyframeButton;
                        if (tlkfb != null)
                        {
                            double stime = (double)item.GetValue(TimelinePanel.StartTimeProperty);

                            if (sel_item != null && para != null && para.Keyframes.Count > i)
                            {
                                if (sel_item.IsSelectTime((double)para.Keyframes[i].key.Time, model.FrameLength))
                                {
                                    sel_item.ReplaceTime((double)para.Keyframes[i].key.Time, model.FrameLength);
                                    if (para != null && para.Keyframes.Count > i)
                                    {
                                        if (para.Keyframes[i].key.GroupID != -1)
                                        {
                                            if (!groupIdList.Contains(para.Keyframes[i].key.GroupID))
                                            {
                                                groupIdList.Add(para.Keyframes[i].key.GroupID);
                                            }
                                        }
                                    }
                                    if (para != null && para.Keyframes.Count > i)
                                    {
                                        // Records whether any selected keyframe is ungrouped; the
                                        // single-group flag passed to SetSelectKeyframeTime
                                        // depends on it.
                                        if (para.Keyframes[i].key.GroupID == -1)
                                        {
                                            hasNoGropKf = true;
                                        }
                                    }
                                    selectCount++;
                                    tlkfb.IsSelected = true;
                                    // SelectSubItem is called only for the first selected keyframe
                                    // found in each property, because paraList then already holds
                                    // it.
                                    if (!paraList.Contains(para))
                                    {
                                        para.SelectSubItem(i);
                                        paraList.Add(para);
                                    }
                                    if (!tlkfcList.Contains(tlkfc))
                                    {
                                        tlkfcList.Add(tlkfc);
                                    }
                                    min = Math.Min(min, (double)para.Keyframes[i].key.Time);
                                    max = Math.Max(max, (double)para.Keyframes[i].key.Time);
                                }
                                else
                                {
                                    tlkfb.IsSelected = false;
                                }
                            }
                            else
                            {
                                tlkfb.IsSelected = false;
                            }                            
                        }                           
                    }
                }
            }
            model.SelectKeyframeGroups = groupIdList;
            // Ungrouping needs at least one selected group. Grouping needs two or more selected
            // keyframes with none already grouped. Three ungrouped keys give CanGroup true and
            // CanUngroup false; one grouped key plus one ungrouped key gives CanUngroup true and
            // CanGroup false.
            model.CanUngroup = (groupIdList.Count > 0);
            model.CanGroup = (selectCount > 1 && groupIdList.Count == 0);

            // Second pass: group ids come from the first pass, so every keyframe of a selected
            // group is highlighted and its time recorded, even if the user picked only one member.
            foreach (DependencyObject dp in tlkfclist)
            {
                TimelineKeyframeControl tlkfc = dp as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                    {
                        ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                        TimelineItem item = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton tlkfb = item.Content as TimelineKeyframeButton;
                        if(tlkfb != null && para != null && para.Keyframes.Count > i)
                        {
                            if (groupIdList.Contains(para.Keyframes[i].key.GroupID))
                            {
                                tlkfb.IsSelected = true;
                                if (!paraList.Contains(para))
                                {                                    
                                    paraList.Add(para);
                                }
                                if (!tlkfcList.Contains(tlkfc))
                                {
                                    tlkfcList.Add(tlkfc);
                                }
                                min = Math.Min(min, (double)para.Keyframes[i].key.Time);
                                max = Math.Max(max, (double)para.Keyframes[i].key.Time);
                                SelectKeyframeItem selectItem = new SelectKeyframeItem() { KeyframeControl = tlkfc };
                                if (!model.SelectKeyframes.Contains(selectItem))
                                {
                                    model.SelectKeyframes.Add(selectItem);
                                }
                                SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                                if (sel_item != null)
                                {
                                    // The time is appended without a Contains check, unlike the
                                    // group expansion in SelectKeyframe.
                                    sel_item.SelectTimes.Add((double)para.Keyframes[i].key.Time);
                                }
                            }
                        }
                    }
                } 
            }
            
            // These lists replace the model's previous ones. They are later read by
            // AddToSelectKeyFrames, OnResetSelectListByTimeLineItem and SyncDisplayKeyframe.
            model.SelectKeyframeControls = tlkfcList;
            model.SelectedPropertys = paraList;            
            // The third argument is true only when exactly one group is selected and no selected
            // keyframe is ungrouped. One group plus any loose key gives false, and so do two
            // groups.
            model.SetSelectKeyframeTime(min, max, (groupIdList.Count == 1 && !hasNoGropKf));            
        }

        /// <summary>
        /// Routed-event handler that adds the clicked keyframe to the current selection without
        /// clearing it. The clicked TimelineItem comes from OriginalSource, and its control is
        /// found by walking up the tree.
        /// </summary>
        public void AddToSelectKeyFrames(object sender, System.Windows.RoutedEventArgs e)
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl tlkfc = VisualTree.FindParent<TimelineKeyframeControl>(item);
            if (model == null)
                return;
            TimelineKeyframeButton tlkfb = item.Content as TimelineKeyframeButton;            
            tlkfb.IsSelected = true;

            // A new SelectKeyframeItem is appended even if the control already has one.
            // GetSelectKeyframeItem below returns the first match, so the time goes into the first
            // item for the control.
            model.SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl = tlkfc });
            model.SelectKeyframeControls.Add(tlkfc);

            for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
            {                
                ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                TimelineItem child = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                if (para !=null && child != null && child == item)
                {
                    SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                    if (sel_item != null)
                    {
                        // The pending drag shift is added to the stored time. A key at 2.0 with a
                        // ShiftTime of 0.5 is recorded as 2.5; with no DragParameter it stays 2.0.
                        double shift1 = para.DragParameter == null ? 0d : para.DragParameter.ShiftTime;
                        sel_item.SelectTimes.Add((double)(para.Keyframes[i].key.Time + (MTime)shift1));
                    }
                }
            }
            RefreshKeyframeStatus();             
        }

        /// <summary>
        /// Clicking a keyframe that is not highlighted replaces the whole selection with that
        /// keyframe alone. Clicking one already highlighted keeps the current selection and only
        /// refreshes.
        /// </summary>
        public void OnResetSelectListByTimeLineItem(object sender, System.Windows.RoutedEventArgs e)
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl tlkfc = VisualTree.FindParent<TimelineKeyframeControl>(item);
            if (model == null)            
                return;            
            TimelineKeyframeButton tlkfb = item.Content as TimelineKeyframeButton;
            if (!tlkfb.IsSelected)
            {               
                // The model's clear runs before the new item is added, so the added entry starts a
                // fresh selection.
                model.ClearKeyframeSelect();
                tlkfb.IsSelected = true;
                model.SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl = tlkfc });
                model.SelectKeyframeControls.Add(tlkfc);
                for (int i = 0; i < tlkfc.TimelinePanel.Children.Count; i++)
                {
                    ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                    TimelineItem child = tlkfc.TimelinePanel.Children[i] as TimelineItem;
                    if (para != null && child != null && child == item)
                    {
                        SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                        if (sel_item != null)
                        {                            
                            sel_item.SelectTimes.Add((double)para.Keyframes[i].key.Time);
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// One-shot handler: it acts only while the model's NeedSelectChangedKeyframe is set, and
        /// selects the keyframe at LastChangedPosition in the property that was last changed.
        /// </summary>
        public void OnSelectChangedKeyframeEvent(object sender, System.Windows.RoutedEventArgs e)
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            if (model == null || !model.NeedSelectChangedKeyframe)
                return;
            // The changed value may belong to a parent property; if the parent is not an
            // ExtendedParameterValueProperty, the changed property itself is used.
            ExtendedParameterValueProperty para = model.LastChangedValueProperty.Parent as ExtendedParameterValueProperty;
            double time = model.LastChangedPosition;
            if (para == null)
            {
                para = model.LastChangedValueProperty as ExtendedParameterValueProperty;
            }
            // A negative time is the reset value written below, so an already handled change is
            // ignored here.
            if (time < 0 || para == null)
            {
                return;
            }
            List<DependencyObject> tlkfclist = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            for (int i = 0; i < tlkfclist.Count; i++)
            {
                TimelineKeyframeControl tlkfc = tlkfclist[i] as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    ExtendedParameterValueProperty tempPara = tlkfc.DataContext as ExtendedParameterValueProperty;
                    if (tempPara != null && tempPara == para)
                    {
                        for (int j = 0; j < tempPara.Keyframes.Count; j++)
                        {
                            // Keyframe times are matched by exact double equality, so the changed
                            // position must equal the stored key time exactly.
                            if ((double)tempPara.Keyframes[j].key.Time == time)
                            {                                
                                SelectKeyframeItem sel_item = GetSelectKeyframeItem(tlkfc);
                                if (sel_item != null)
                                {
                                    tempPara.SelectSubItem(j);
                                    sel_item.SelectTimes.Add((double)tempPara.Keyframes[j].key.Time);
                                    // Clearing the flag and resetting the position and property
                                    // makes later events no-ops until the model requests another
                                    // selection.
                                    model.NeedSelectChangedKeyframe = false;
                                    model.LastChangedPosition = -1;
                                    model.LastChangedValueProperty = null;
                                }
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Installed on the model as SyncDisplayKeyframeEvent and does nothing unless p is a
        /// DragKeyframeParameter. Only the displayed positions of highlighted buttons in the
        /// model's SelectedPropertys are moved; the keyframe data is not changed here.
        /// </summary>
        private void SyncDisplayKeyframe(double shift, object p, double lockTime)
        {
            MotionAttributesModel model = Model as MotionAttributesModel;
            if (!(p is DragKeyframeParameter) || model == null)
                return;

            List<DependencyObject> tlkfclist = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            for (int i = 0; i < tlkfclist.Count; i++)
            {
                TimelineKeyframeControl tlkfc = tlkfclist[i] as TimelineKeyframeControl;
                if (tlkfc != null)
                {
                    ExtendedParameterValueProperty para = tlkfc.DataContext as ExtendedParameterValueProperty;
                    if (para.Keyframes != null)
                    {
                        if (model.SelectedPropertys.Contains(para))
                        {
                            TimelinePanel panel = tlkfc.TimelinePanel;
                            for (int j = 0; j < para.Keyframes.Count; j++)
                            {
                                // Keyframes beyond the panel's child count are skipped, so a panel
                                // with fewer children than keyframes does not index out of range.
                                if (panel.Children.Count > j)
                                {
                                    TimelineItem item = panel.Children[j] as TimelineItem;
                                    TimelineKeyframeButton tlkfb = item.Content as TimelineKeyframeButton;
                                    if (tlkfb != null)
                                    {
                                        if (tlkfb.IsSelected)
                                        {
                                            // The display time is key time + lockTime + shift +
                                            // RecIn, summed as MTime. For example, key 2.0,
                                            // lockTime 0, shift 0.5 and RecIn 1.0 place the button
                                            // at 3.5.
                                            item.SetValue(TimelinePanel.StartTimeProperty, (double)(para.Keyframes[j].key.Time + (MTime)lockTime + (MTime)shift + (MTime)model.RecIn));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The last applied shift is stored on the model after all panels are updated.
            model.SelectGroupShift = shift;
        }
    }
}
