/*
 * Shows the keyframe timeline for font attribute parameters and keeps keyframe selection in step
 * between the on-screen timeline rows and a FontAttributesModel. Selection requests (a rubber-band
 * rectangle, a click, add-to-selection, or a model-reported change) record chosen keyframe times
 * per TimelineKeyframeControl in the model's SelectKeyframes list. RefreshKeyframeStatus then
 * walks every TimelineKeyframeControl in the visual tree. It turns those recorded times into
 * selected buttons, widens the selection to whole keyframe groups, and writes the selected
 * properties, controls and group/ungroup flags back to the model. When a model is attached, the
 * view hands it two callbacks, one to list the timeline controls and one to move selected
 * keyframes during a drag, and it takes them back when the model is replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using System.ComponentModel;
using System.Windows.Interop;
using Braveren.RenroTia.EditorComponents.TitleEditorComponents;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents {
    public class FontAttributesKeyframeView : View, IPublicInterface, IFontAttributesKeyframeView, IView, INotifyPropertyChanged {
        /// <summary>
        /// The control built in the constructor is this view's UIElement; its DataContext is the
        /// view itself, so bindings inside it resolve against this view's members.
        /// </summary>
        private FontAttributesKeyframe _keyframeControl;
        public FontAttributesKeyframeView() {
            _keyframeControl = new FontAttributesKeyframe();
            _keyframeControl.DataContext = this;
        }

        public string Description {
            get { return "Font Attributes Keyframes"; }
        }

        public override string ViewName {
            get { return "FontAttributesKeyframeView"; }
        }

        public override FrameworkElement UIElement {
            get { return _keyframeControl; }
        }

        public override IModel Model {
            get {
                return base.Model;
            }
            // The getter still returns the old model at this point, so the callbacks are removed
            // from the old model before they are installed on the new one, and base.Model is
            // changed last. Models that are not IMediaEditorKeyframeControlModel get no callbacks.
            set {
                if (Model != null) {
                    ResetModelDelegateMethod(Model as IMediaEditorKeyframeControlModel);
                }
                if (value != null) {
                    SetModelDelegateMethod(value as IMediaEditorKeyframeControlModel);
                }
                base.Model = value;
            }
        }

        /// <summary>
        /// Installs this view's methods as the model's callbacks; a model without the
        /// keyframe-control interface arrives here as null and is ignored.
        /// </summary>
        private void SetModelDelegateMethod(IMediaEditorKeyframeControlModel model) {
            if (model == null) {
                return;
            }
            model.GetTimelineKeyframeControls = GetTimelineKeyframeControls;
            model.SyncDisplayKeyframeEvent = SyncDisplayKeyframe;
        }

        /// <summary>
        /// Clears both callbacks so a replaced model can no longer reach this view; null is a
        /// no-op.
        /// </summary>
        private void ResetModelDelegateMethod(IMediaEditorKeyframeControlModel model) {
            if(model == null)
            {
                return;
            }
            model.GetTimelineKeyframeControls = null;
            model.SyncDisplayKeyframeEvent = null;
        }

        /// <summary>
        /// Drag callback: repositions the selected keyframe buttons of the selected properties.
        /// Each button's new start time is the keyframe's own time plus lockTime, shift and the
        /// model's RecIn, summed as MTime and stored as a double. For example, key time 2.0,
        /// lockTime 0, shift 0.5 and RecIn 10 give a start time of 12.5. The p argument is only
        /// checked for its type.
        /// </summary>
        private void SyncDisplayKeyframe(double shift, object p, double lockTime) {

            FontAttributesModel model = Model as FontAttributesModel;
            if (!(p is DragKeyframeParameter) || model == null) {
                return;
            }

            List<DependencyObject> all = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);

            for (int i = 0; i < all.Count; i++) {
                if (all[i] is TimelineKeyframeControl) {
                    TimelineKeyframeControl timelineKeyframeControl = all[i] as TimelineKeyframeControl;
                    ExtendedParameterValueProperty valueProperty = timelineKeyframeControl.DataContext as ExtendedParameterValueProperty;
                    // Only rows that have keyframes and that the last RefreshKeyframeStatus
                    // published in SelectedPropertys are moved.
                    if (valueProperty.Keyframes != null && model.SelectedPropertys.Contains(valueProperty)) {
                        TimelinePanel tlpanel = timelineKeyframeControl.TimelinePanel;
                        // Panel children are matched to keyframes by index, so child j is taken to
                        // show Keyframes[j]; the Count check skips keyframes that have no child
                        // item.
                        for (int j = 0; j < valueProperty.Keyframes.Count; ++j) {
                            if (tlpanel.Children.Count > j) {
                                TimelineItem tlItem = tlpanel.Children[j] as TimelineItem;
                                TimelineKeyframeButton tlKeyframeButton = tlItem.Content as TimelineKeyframeButton;
                                // Unselected buttons keep their position, so only the selected
                                // part of a row follows the drag.
                                if (tlKeyframeButton != null && tlItem != null && tlKeyframeButton.IsSelected) {
                                    tlItem.SetValue(TimelinePanel.StartTimeProperty, (double)(valueProperty.Keyframes[j].key.Time + (MTime)lockTime + (MTime)shift + (MTime)model.RecIn));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two property names act as commands: "SpacingBag" rebuilds the effect panel items, and
        /// "RefreshKeyframeStatus" re-runs the selection pass. Any other name is only handled by
        /// the base class.
        /// </summary>
        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            base.OnModelPropertyChanged(sender, e);
            if(e.PropertyName == "SpacingBag") {
                _keyframeControl.effectPanel.RefreshItems();
                return;
            }
            if (e.PropertyName == "RefreshKeyframeStatus") {
                RefreshKeyframeStatus();
            }
        }

        /// <summary>
        /// Find-or-create: returns the first SelectKeyframes entry whose KeyframeControl is this
        /// row, adding a new empty entry when none exists. The second lookup therefore returns the
        /// entry just added.
        /// </summary>
        private SelectKeyframeItem GetSelectKeyframeItem(TimelineKeyframeControl tlkfc) {
            var selectItem = SelectKeyframes.FirstOrDefault<SelectKeyframeItem>(tsi=>tsi.KeyframeControl==tlkfc);
            if (null==selectItem) {
                SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl = tlkfc });
                selectItem = SelectKeyframes.FirstOrDefault<SelectKeyframeItem>(tsi => tsi.KeyframeControl == tlkfc);
            }
            return selectItem;
        }

        /// <summary>
        /// Rubber-band selection. The old selection is always dropped first, so an empty rectangle
        /// simply refreshes with nothing selected. Otherwise each row that the rectangle touches
        /// records the times of the keyframes that lie horizontally inside it, and the group IDs of
        /// those keyframes are collected. RefreshKeyframeStatus then applies the result.
        /// </summary>
        public void SelectKeyframe(Rect selectRec) {
            SelectKeyframes.Clear();
            if (Rect.Empty==selectRec) {
                RefreshKeyframeStatus();
                return;
            }

            // Only the X values of start and end are used per keyframe; vertical filtering comes
            // from whether the whole row intersects the rectangle.
            Point start = new Point(selectRec.Left, selectRec.Top);
            Point end = new Point(selectRec.Right, selectRec.Bottom);
            List<int> selectGroup = new List<int>();

            List<DependencyObject> all = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            foreach (DependencyObject dp in all) {
                if (dp is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlkeyframeControl = dp as TimelineKeyframeControl;
                    Point pos = tlkeyframeControl.TranslatePoint(new Point(0, 0), UIElement);
                    // The row's bounds are translated into UIElement coordinates, which is the
                    // space selectRec is tested against.
                    Rect rect = new Rect(pos, new Size(tlkeyframeControl.ActualWidth, tlkeyframeControl.ActualHeight));
                    bool intersect = false;
                    if (rect.IntersectsWith(selectRec)) {
                        intersect = true;
                    }
                    for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                        ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                        TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        if (valuePro!=null && tlItem!=null && tlItem.Content is TimelineKeyframeButton) {
                            Double start_time = (Double)tlItem.GetValue(TimelinePanel.StartTimeProperty);
                            Point ppos = new Point();
                            // The keyframe's X is derived from its panel start time using the full
                            // view width. The bounds test is strict: with Left 100 and Right 200,
                            // a keyframe at X 150 is taken, but one at exactly 100 is not.
                            ppos.X = tlkeyframeControl.TimelinePanel.GetXFromTime(start_time, this.UIElement.ActualWidth);
                            if (intersect && ppos.X > start.X && ppos.X < end.X) {
                                SelectKeyframeItem ski = GetSelectKeyframeItem(tlkeyframeControl);
                                if (ski != null) {
                                    valuePro.SelectSubItem(i);
                                    // The keyframe's own time is recorded, not the panel start
                                    // time; RefreshKeyframeStatus later matches buttons against
                                    // these recorded times.
                                    ski.SelectTimes.Add(valuePro.Keyframes[i].key.Time);
                                    tlkeyframeControl.Focus();
                                    if(valuePro!=null && valuePro.Keyframes.Count > i) {
                                        // GroupID -1 is never collected, so only keyframes that
                                        // carry a real group ID can pull other keyframes into the
                                        // selection.
                                        if(valuePro.Keyframes[i].key.GroupID != -1) {
                                            if(!selectGroup.Contains(valuePro.Keyframes[i].key.GroupID)) {
                                                selectGroup.Add(valuePro.Keyframes[i].key.GroupID);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (DependencyObject dp in all) {
                if (dp is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlkeyframeControl = dp as TimelineKeyframeControl;
                    for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                        ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                        TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        if (tlItem.Content is TimelineKeyframeControl && valuePro!=null && valuePro.Keyframes.Count>i) {
                            if (selectGroup.Contains(valuePro.Keyframes[i].key.GroupID)) {
                                SelectKeyframeItem ski = GetSelectKeyframeItem(tlkeyframeControl);
                                if (ski !=null) {
                                    if (!ski.SelectTimes.Contains(valuePro.Keyframes[i].key.Time)) {
                                        ski.SelectTimes.Add(valuePro.Keyframes[i].key.Time);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Recorded times only become visible selection through this refresh.
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Rebuilds all selection state from SelectKeyframes. The first pass clears each row's
        /// sub-selection and then selects every button whose keyframe time its row's entry accepts,
        /// collecting group IDs, properties and controls. After the flags are set, a second pass
        /// also selects every button in a collected group, and a third pass records those group
        /// times back into SelectKeyframes. Returns without changes when the model is not a
        /// FontAttributesModel.
        /// </summary>
        private void RefreshKeyframeStatus() {
            FontAttributesModel model = Model as FontAttributesModel;
            if (model == null) {
                return;
            }
            bool canGroup = false;
            List<int> selectGroup = new List<int>();

            List<DependencyObject> all = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<ExtendedParameterValueProperty> selectPropertys = new List<ExtendedParameterValueProperty>();
            List<TimelineKeyframeControl> selectKeyframeControls = new List<TimelineKeyframeControl>();
            double minTime = double.MaxValue;
            double maxTime = double.MinValue;
            foreach (DependencyObject dp in all) {
                if (dp is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlkeyframeControl = dp as TimelineKeyframeControl;
                    ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                    // Clearing first means only the keyframes matched in this pass stay selected
                    // in the property; the group pass below sets the button's IsSelected but does
                    // not call SelectSubItem.
                    valuePro.UnSelectAll();
                    // A row with no entry gets a null selectItem, so every one of its buttons
                    // falls to the IsSelected = false branch.
                    SelectKeyframeItem selectItem = SelectKeyframes.FirstOrDefault<SelectKeyframeItem>(tsi => tsi.KeyframeControl == tlkeyframeControl);
                    //Update All SubItem select status and canGroup
                    for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                        TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton tlKeyframeButton = tlItem.Content as TimelineKeyframeButton;
                        if (tlKeyframeButton!=null && valuePro!=null && tlItem!=null) {
                            Double start_time =(Double)tlItem.GetValue(TimelinePanel.StartTimeProperty);
                            if (selectItem != null && valuePro != null && valuePro.Keyframes.Count>i) {
                                // Both the match and the rewrite of the stored time are done by
                                // SelectKeyframeItem, which is given the model's FrameLength along
                                // with the keyframe time.
                                if (selectItem.IsSelectTime((double)valuePro.Keyframes[i].key.Time, model.FrameLength)) {
                                    selectItem.ReplaceTime((double)valuePro.Keyframes[i].key.Time, model.FrameLength);
                                    if (valuePro != null && valuePro.Keyframes.Count > i) {
                                        if (valuePro.Keyframes[i].key.GroupID != -1) {
                                            if (!selectGroup.Contains(valuePro.Keyframes[i].key.GroupID)) {
                                                selectGroup.Add(valuePro.Keyframes[i].key.GroupID);
                                            }
                                        }
                                    }
                                    tlKeyframeButton.IsSelected = true;
                                    valuePro.SelectSubItem(i);
                                    if(!selectPropertys.Contains(valuePro)) {
                                        selectPropertys.Add(valuePro);
                                    }
                                    if(!selectKeyframeControls.Contains(tlkeyframeControl)) {
                                        selectKeyframeControls.Add(tlkeyframeControl);
                                    }
                                    canGroup = true;
                                    if (!selectKeyframeControls.Contains(tlkeyframeControl)) {
                                        selectKeyframeControls.Add(tlkeyframeControl);
                                    }
                                    minTime = Math.Min(minTime, valuePro.Keyframes[i].key.Time);
                                    maxTime = Math.Max(maxTime, valuePro.Keyframes[i].key.Time);
                                }
                                else {
                                    tlKeyframeButton.IsSelected = false;
                                }
                            }
                            else {
                                tlKeyframeButton.IsSelected = false;
                            }
                        }
                        
                    }
                }
            }

            // The flags come from the first pass only. For example, two selected ungrouped
            // keyframes give CanGroup true and CanUngroup false; if one of them is grouped,
            // CanGroup is false and CanUngroup is true.
            model.SelectKeyframeGroups = selectGroup;
            model.CanUngroup = selectGroup.Count > 0;
            model.CanGroup = canGroup && selectGroup.Count == 0;

            // Group expansion: any button whose keyframe GroupID was collected is selected, even
            // in rows where nothing was picked directly. Since -1 is never collected, ungrouped
            // keyframes are not pulled in.
            foreach (DependencyObject dp in all) {
                if (dp is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlkeyframeControl = dp as TimelineKeyframeControl;
                    for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                        ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                        TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton tlKeyframeButton = tlItem.Content as TimelineKeyframeButton;
                        if (tlKeyframeButton!=null && valuePro!=null && valuePro.Keyframes.Count>i) {
                            if (selectGroup.Contains(valuePro.Keyframes[i].key.GroupID)) {
                                tlKeyframeButton.IsSelected = true;
                                if (!selectPropertys.Contains(valuePro)) {
                                    selectPropertys.Add(valuePro);
                                }
                                if (!selectKeyframeControls.Contains(tlkeyframeControl)) {
                                    selectKeyframeControls.Add(tlkeyframeControl);
                                }
                                minTime = Math.Min(minTime, valuePro.Keyframes[i].key.Time);
                                maxTime = Math.Max(maxTime, valuePro.Keyframes[i].key.Time);
                            }
                        }
                    }
                }
            }
            // The group-expanded times are written into SelectKeyframes, creating entries for rows
            // reached only through a group. A later refresh or drag then treats these keyframes
            // like directly chosen ones.
            foreach (DependencyObject dp in all) {
                if (dp is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlkeyframeControl = dp as TimelineKeyframeControl;
                    for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                        ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                        TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                        if (tlItem.Content is TimelineKeyframeButton && valuePro != null && valuePro.Keyframes.Count > i) {
                            if (selectGroup.Contains(valuePro.Keyframes[i].key.GroupID)) {
                                SelectKeyframeItem selectItem = GetSelectKeyframeItem(tlkeyframeControl);
                                if (selectItem != null) {
                                    if (!selectItem.SelectTimes.Contains(valuePro.Keyframes[i].key.Time)) {
                                        selectItem.SelectTimes.Add(valuePro.Keyframes[i].key.Time);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // These fresh lists replace the model's previous ones; nothing is merged.
            model.SelectKeyframeControls = selectKeyframeControls;
            model.SelectedPropertys = selectPropertys;
        }

        /// <summary>
        /// Callback handed to the model: returns a new list of all TimelineKeyframeControls
        /// currently in the view's visual tree, typed as object, and an empty list when none are
        /// found.
        /// </summary>
        public List<object> GetTimelineKeyframeControls() {
            List<DependencyObject> all = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);
            List<Object> list = new List<Object>();
            if (all != null) {
                foreach (TimelineKeyframeControl dp in all) {
                    list.Add(dp);
                }
            }
            return list;
        }
        
        /// <summary>
        /// Adds the clicked keyframe to the current selection without clearing it. The event's
        /// OriginalSource is used as the TimelineItem, and its parent TimelineKeyframeControl is
        /// located. While the row has a DragParameter, the recorded time includes ShiftTime, so it
        /// matches the displayed position: key time 3.0 with a shift of 0.5 records 3.5.
        /// </summary>
        public void AddToSelectKeyFrames(object sender, RoutedEventArgs e) {
            FontAttributesModel model = Model as FontAttributesModel;
            TimelineItem tlTimelineItem = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl tlkeyframeControl = VisualTree.FindParent<TimelineKeyframeControl>(tlTimelineItem);
            if (model == null) {
                return;
            }
            (tlTimelineItem.Content as TimelineKeyframeButton).IsSelected = true;
            // This entry is appended directly; the GetSelectKeyframeItem call below returns the
            // first entry for the row, which can be an earlier one.
            model.SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl=tlkeyframeControl});
            if(model.SelectKeyframeControls == null) {
                model.SelectKeyframeControls = new List<TimelineKeyframeControl>();
            }
            model.SelectKeyframeControls.Add(tlkeyframeControl);
            for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                if (valuePro!=null && tlItem!=null) {
                    // Panel children are compared by reference to find the index of the clicked
                    // item, and that index selects the keyframe whose time is recorded.
                    if (tlItem == tlTimelineItem) {
                        SelectKeyframeItem selectItem = GetSelectKeyframeItem(tlkeyframeControl);
                        if (selectItem != null) {
                            if (valuePro.DragParameter != null) {
                                selectItem.SelectTimes.Add((double)(valuePro.Keyframes[i].key.Time + (MTime)valuePro.DragParameter.ShiftTime));
                            }
                            else {
                                selectItem.SelectTimes.Add(valuePro.Keyframes[i].key.Time);
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Clicking a button that is not selected replaces the whole selection with that single
        /// keyframe, by calling ClearKeyframeSelect first. Clicking one that is already selected
        /// keeps the current selection and only refreshes. No drag shift is added to the recorded
        /// time here.
        /// </summary>
        public void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e) {
            FontAttributesModel model = Model as FontAttributesModel;
            TimelineItem tlTimelineItem = e.OriginalSource as TimelineItem;
            TimelineKeyframeControl tlkeyframeControl = VisualTree.FindParent<TimelineKeyframeControl>(tlTimelineItem);
            if (model == null) {
                return;
            }
            TimelineKeyframeButton tlKeyframeButton = tlTimelineItem.Content as TimelineKeyframeButton;
            if (!tlKeyframeButton.IsSelected) {
                model.ClearKeyframeSelect();
                tlKeyframeButton.IsSelected = true;
                model.SelectKeyframes.Add(new SelectKeyframeItem() { KeyframeControl = tlkeyframeControl });
                if (model.SelectKeyframeControls == null) {
                    model.SelectKeyframeControls = new List<TimelineKeyframeControl>();
                }
                model.SelectKeyframeControls.Add(tlkeyframeControl);
                for (int i = 0; i < tlkeyframeControl.TimelinePanel.Children.Count; i++) {
                    ExtendedParameterValueProperty valuePro = tlkeyframeControl.DataContext as ExtendedParameterValueProperty;
                    TimelineItem tlItem = tlkeyframeControl.TimelinePanel.Children[i] as TimelineItem;
                    if (valuePro!=null && tlItem!=null) {
                        if (tlItem == tlTimelineItem) {
                            SelectKeyframeItem selectItem = GetSelectKeyframeItem(tlkeyframeControl);
                            if (selectItem != null) {
                                selectItem.SelectTimes.Add(valuePro.Keyframes[i].key.Time);
                            }
                        }
                    }
                }
            }
            RefreshKeyframeStatus();
        }

        /// <summary>
        /// Selects the keyframe that the model reports as last changed. It acts only while
        /// NeedSelectChangedKeyframe is set and LastChangedPosition is not negative. The changed
        /// property's parent is used when that parent is an ExtendedParameterValueProperty, so a
        /// change to a sub-property selects its parent's row. Keyframe times are compared by exact
        /// equality with the stored position.
        /// </summary>
        public void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e) {
            FontAttributesModel model = Model as FontAttributesModel;
            if (model == null || !model.NeedSelectChangedKeyframe) {
                return;
            }
            ExtendedParameterValueProperty changeP = model.LastChangedValueProperty.Parent as ExtendedParameterValueProperty;
            if (changeP == null) {
                changeP = model.LastChangedValueProperty as ExtendedParameterValueProperty;
            }
            double time = model.LastChangedPosition;
            if (time <0 || changeP ==null) {
                return;
            }
            List<DependencyObject> all = VisualTree.FindAllChild<TimelineKeyframeControl>(UIElement);

            for (int i = 0; i < all.Count; i++) {
                if (all[i] is TimelineKeyframeControl) {
                    TimelineKeyframeControl tlKeyframeControl = all[i] as TimelineKeyframeControl;
                    ExtendedParameterValueProperty valuePro = tlKeyframeControl.DataContext as ExtendedParameterValueProperty;
                    if (valuePro!=null && valuePro == changeP) {
                        for(int k=0;k<valuePro.Keyframes.Count;k++) {
                            if(valuePro.Keyframes[k].key.Time == time) {
                                SelectKeyframeItem selectItem = GetSelectKeyframeItem(tlKeyframeControl);
                                if (selectItem != null) {
                                    valuePro.SelectSubItem(k);
                                    selectItem.SelectTimes.Add(valuePro.Keyframes[k].key.Time);
                                    // Clearing these three fields consumes the request, so the
                                    // next event does nothing until the model sets them again.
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
        /// Recomputes the two flags from the model's SelectKeyframeControls and each row's
        /// SelectedSubItem. Any selected sub-item with GroupID &gt;= 0 switches to ungroup. If
        /// fewer than two keyframes are selected in total, both flags are switched off: one
        /// selected keyframe gives both false, while three ungrouped ones give CanGroup true.
        /// </summary>
        public void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e) {
            FontAttributesModel model = Model as FontAttributesModel;
            model.CanGroup = true;
            model.CanUngroup = false;
            int selectCount = 0;
            foreach (TimelineKeyframeControl tlKeyframeControl in model.SelectKeyframeControls) {
                ExtendedParameterValueProperty valuePro = tlKeyframeControl.DataContext as ExtendedParameterValueProperty;
                selectCount += valuePro.SelectedSubItem.Count;
                foreach(int i in valuePro.SelectedSubItem) {
                    if(valuePro.GetParameterPoint(i).GroupID >= 0) {
                        model.CanGroup = false;
                        model.CanUngroup = true;
                    }
                }
            }
            if(selectCount <= 1) {
                model.CanGroup = model.CanUngroup = false;
            }
        }

        /// <summary>
        /// Selection entries live in the model, not in the view, so every handler here reads and
        /// writes the model's list.
        /// </summary>
        private List<SelectKeyframeItem> SelectKeyframes {
            get { return (Model as FontAttributesModel).SelectKeyframes; }
        }

    }
}
