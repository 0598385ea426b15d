/*
 * Runs a timeline media editor panel. It swaps the editor shown in timelineMediaEditorContent to
 * match the model's CurEditEffect. It turns routed events raised by keyframe controls into
 * keyframe selection and group/ungroup state on the model. It also lets the user drag a rectangle
 * over the keyframe rows to select keyframes by time. State is shared mainly through the
 * TimelineMediaEditorModel in DataContext (CurEditEffect, SelectKeyframeControl,
 * CanGroup/CanUngroup, LastChanged*) and through private fields holding drag anchors and the rows
 * hit by the rectangle. Routed handlers are attached in Loaded and removed in Unloaded, and
 * keyboard commands are built in the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// TimelineMediaEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class TimelineMediaEditorControl : UserControl, INotifyPropertyChanged, IMediaEditorKeyframeParentControl
    {
        /// <summary>
        /// List width captured when a splitter thumb drag starts; the drag handlers add the
        /// pointer's horizontal movement to it.
        /// </summary>
        private double _startWidth;
        /// <summary>
        /// Pointer position relative to this control at drag start; DragDelta measures movement
        /// from here instead of using the event's own change values.
        /// </summary>
        private Point _startPt;
        /// <summary>
        /// Anchor corner of the selection rectangle in selectKeyFrameCanvas coordinates, set on
        /// left button down and used by move and release to normalise the rectangle.
        /// </summary>
        private Point _mouseDownPt;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after a DataContext change so bindings re-read MediaEditorKeyframeContentModel,
        /// which is computed from DataContext and has no backing field.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public TimelineMediaEditorControl()
        {
            // InitCommands runs after InitializeComponent, so the command handlers can reach named
            // elements such as tagList and dragZoomTimeControl. The model's PropertyChanged is not
            // subscribed here; that happens in Loaded, or in OnDataContextChanged once the control
            // is loaded.
            this.InitializeComponent();
            this.InitCommands();

            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// Toggles the model's keyframe area expansion. The DataContext is cast without a check, so
        /// it must be a TimelineMediaEditorModel when this runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
              (this.DataContext as TimelineMediaEditorModel).IsKeyframeExpand = !(this.DataContext as TimelineMediaEditorModel).IsKeyframeExpand;
        }
        /// <summary>
        /// Switches the effect library between video and audio source categories. Both button names
        /// are in the list handled by ChangeTimelineEditToolToNormalWithClickButton, so the
        /// timeline edit tool is reset to Normal first.
        /// </summary>
        private void AssetTypeButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn == null) return;
            ChangeTimelineEditToolToNormalWithClickButton(btn.Name);
            if (btn.Name == "videoButton")
            {
                // Each branch passes a category and a label to the trace call before changing
                // EffectCategories.
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Video");
                (this.DataContext as TimelineMediaEditorModel).EffectCategories = SourceCategories.Video;
            }
            else if (btn.Name == "audioButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Audio");
                (this.DataContext as TimelineMediaEditorModel).EffectCategories = SourceCategories.Audio;
            }
        }
        /// <summary>
        /// Fills the model's effect and transition category lists from this control's first merged
        /// resource dictionary, then hooks the model and the routed events that keyframe controls
        /// raise. The "as ArrayList" casts give null when a key is missing or holds another type.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model != null)
            {

                model.FxCategoriesList = Resources.MergedDictionaries[0]["TimelineMediaEditor_Video_FxCategoriesList"] as ArrayList;
                model.FxCategoriesAddon = Resources.MergedDictionaries[0]["TimelineMediaEditor_FxCategories_Addon"] as ArrayList;
                model.FxCategoriesMyEffectCompositions = Resources.MergedDictionaries[0]["TimelineMediaEditor_FxCategories_MyEffectComposition"] as ArrayList;
                model.FxTransitionsList = Resources.MergedDictionaries[0]["TimelineMediaEditor_Video_FxTransitionsList"] as ArrayList;
                model.FxTransitionsAddon = Resources.MergedDictionaries[0]["TimelineMediaEditor_FxTransitions_Addon"] as ArrayList;
                // Runs only after all five lists above have been assigned.
                model.RebuildFxCategories();
                model.GetSelectKeyframeControls += this.OnGetSelectKeyframeControls;
                model.PropertyChanged += this.OnModelPropertyChanged;
            }
            // Called even when there is no model; it then returns at once and leaves the content
            // unchanged.
            this.RefreshEditorContent();

            // Handlers are registered on this control, so they catch these routed events as they
            // bubble up from any TimelineKeyframeControl inside it.
            this.AddHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(this.OnMediaEditorSeekRequireEvent));
            this.AddHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(this.AddToSelectList));
            this.AddHandler(TimelineKeyframeControl.GroupOrUnGroupEvent, new RoutedEventHandler(this.OnGroupOrUnGroup));
            this.AddHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(this.OnRefreshCanGroupAndCanUnGroup));
            this.AddHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(this.OnResetSelectListByTimeLineItem));
            this.AddHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(this.OnSelectChangedKeyframeEvent));
        }

        /// <summary>
        /// Mirrors UserControl_Loaded for the model's PropertyChanged and the six routed handlers.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model != null)
            {
                model.PropertyChanged -= this.OnModelPropertyChanged;
            }

            // RemoveHandler with new delegate instances still matches the ones added in Loaded,
            // because delegate equality compares the target object and the method.
            this.RemoveHandler(TimelineKeyframeControl.MediaEditorSeekRequireEvent, new RoutedEventHandler(this.OnMediaEditorSeekRequireEvent));
            this.RemoveHandler(TimelineKeyframeControl.TimeLineItemAddToSelectList, new RoutedEventHandler(this.AddToSelectList));
            this.RemoveHandler(TimelineKeyframeControl.GroupOrUnGroupEvent, new RoutedEventHandler(this.OnGroupOrUnGroup));
            this.RemoveHandler(TimelineKeyframeControl.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(this.OnRefreshCanGroupAndCanUnGroup));
            this.RemoveHandler(TimelineKeyframeControl.ResetSelectListByTimeLineItem, new RoutedEventHandler(this.OnResetSelectListByTimeLineItem));
            this.RemoveHandler(TimelineKeyframeControl.SelectChangedKeyframeEvent, new RoutedEventHandler(this.OnSelectChangedKeyframeEvent));
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new one. It subscribes
        /// only when already loaded, because before loading UserControl_Loaded adds the same
        /// handler, and doing both would subscribe twice. It then pushes the new DataContext into
        /// the nine editor controls held as resources.
        /// </summary>
        public void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldM = e.OldValue as TimelineMediaEditorModel;
            if (oldM != null)
            {
                oldM.PropertyChanged -= this.OnModelPropertyChanged;
            }
            var newM = e.NewValue as TimelineMediaEditorModel;
            if (newM != null && this.IsLoaded)
            {
                newM.PropertyChanged += this.OnModelPropertyChanged;
            }
            // These editors are resources, and only one at a time sits in
            // timelineMediaEditorContent, so each receives the DataContext explicitly and stays
            // current even while not displayed.
            SetChildControlDataContext(this.FindResource("propertyControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("correctionsControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("colorControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("panAndZoomControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("transitionControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("timeRemappingControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("audioControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("panoramaControl") as FrameworkElement, e.NewValue);
            SetChildControlDataContext(this.FindResource("effectControl") as FrameworkElement, e.NewValue);

            this.OnPropertyChanged("MediaEditorKeyframeContentModel");
        }

        /// <summary>
        /// A FindResource result that is not a FrameworkElement arrives here as null and is
        /// skipped.
        /// </summary>
        private void SetChildControlDataContext(FrameworkElement child, object dataContext)
        {
            if (child == null) return;
            child.DataContext = dataContext;
        }

        /// <summary>
        /// Reacts to three model properties. Changes to CurEditEffect and CurCorrectionButtons are
        /// deferred through the dispatcher, so the content swap runs after the model has finished
        /// raising the change.
        /// </summary>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurEditEffect")
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => this.RefreshEditorContent()));
            }
            else if (e.PropertyName == "IsShowColorGradingPreview")
            {
                var model = this.DataContext as TimelineMediaEditorModel;

                // Drawing mode is left only when the preview has just been turned off and a
                // handler is attached.
                if (model.ExitDrawingModeEvent != null && !model.IsShowColorGradingPreview)
                {
                    model.ExitDrawingModeEvent();
                }
            }
            else if (e.PropertyName == "CurCorrectionButtons")
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => this.RebuildCorrectionContent()));
            }
        }

        /// <summary>
        /// Shows the correction button set matching the model's correction button type. The sets
        /// are application-level resources, so one element instance can be used by more than one
        /// host. Unknown types leave CorrectionsContentCtrl unchanged.
        /// </summary>
        private void RebuildCorrectionContent()
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;
            FrameworkElement control = null;
            switch (model.GetCorrectionButtonType())
            {
                case CorrectionButtonType.Picture:
                    control = Application.Current.FindResource("correctionButtons_picture") as FrameworkElement;
                    break;
                case CorrectionButtonType.Video:
                    control = Application.Current.FindResource("correctionButtons_video") as FrameworkElement;
                    break;
                case CorrectionButtonType.Audio:
                    control = Application.Current.FindResource("correctionButtons_audio") as FrameworkElement;
                    break;
                default:
                    break;
            }
            if (control != null)
            {
                // A WPF element can have only one logical parent. The shared element is therefore
                // detached from whichever ContentControl currently holds it before it is placed
                // here; otherwise the assignment would fail.
                if (control.Parent is ContentControl)
                {
                    (control.Parent as ContentControl).Content = null;
                }
                CorrectionsContentCtrl.Content = control;
            }
        }

        /// <summary>
        /// Maps CurEditEffect to one of the editor resources and shows it. TransitionIn and
        /// TransitionOut share one editor. An unlisted value keeps the previous content but still
        /// runs the layout step below.
        /// </summary>
        private void RefreshEditorContent()
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;

            switch (model.CurEditEffect)
            {
                case TimelineMediaEditorModel.CurEditEffectType.Property:
                    this.timelineMediaEditorContent.Content = this.FindResource("propertyControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.Corrections:
                    this.timelineMediaEditorContent.Content = this.FindResource("correctionsControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.Color:
                    this.timelineMediaEditorContent.Content = this.FindResource("colorControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.Effect:
                    this.timelineMediaEditorContent.Content = this.FindResource("effectControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.PanAndZoom:
                    this.timelineMediaEditorContent.Content = this.FindResource("panAndZoomControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.TransitionIn:
                case TimelineMediaEditorModel.CurEditEffectType.TransitionOut:
                    this.timelineMediaEditorContent.Content = this.FindResource("transitionControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.TimeRemapping:
                    this.timelineMediaEditorContent.Content = this.FindResource("timeRemappingControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.ChannelMixer:
                    this.timelineMediaEditorContent.Content = this.FindResource("audioControl");
                    break;
                case TimelineMediaEditorModel.CurEditEffectType.Panorama:
                    this.timelineMediaEditorContent.Content = this.FindResource("panoramaControl");
                    break;
                default:
                    break;
            }

            // Time remapping hides the header row (contentGrid row 0), mainGrid row 3, the
            // scrubber and the ruler by collapsing them to zero height. Every other type restores
            // Auto heights and visibility.
            if (model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TimeRemapping)
            {
                contentGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Pixel);
                mainGrid.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Pixel);
                scrubberGrid.Visibility = Visibility.Collapsed;
                rulerGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                contentGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);
                mainGrid.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Auto);
                scrubberGrid.Visibility = Visibility.Visible;
                rulerGrid.Visibility = Visibility.Visible;
            }
            // Focus is moved at ApplicationIdle priority, so it happens after the new content has
            // gone through layout.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => this.videoButton.Focus()));
        }

        /// <summary>
        /// Resets the timeline edit tool to Normal for the listed button names. The transition
        /// in/out and channel mixer buttons are not listed, so choosing those tabs keeps the
        /// current tool.
        /// </summary>
        private void ChangeTimelineEditToolToNormalWithClickButton(string buttonName)
        {
            switch (buttonName)
            {
                case "correctionsButton":
                case "propertiesButton":
                case "colorButton":
                case "effectButton":
                case "panAndZoomButton":
                case "timeRemappingButton":
                case "panoramaButton":
                case "videoButton":
                case "audioButton":
                 // The model is cast without a null check, so a listed name requires a
                 // TimelineMediaEditorModel DataContext.
                 TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                 model.TimelineModel.TimelineEditTool = TimelineEditTools.Normal;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps the clicked tab button's name to a CurEditEffect value. Setting CurEditEffect
        /// raises the model change that OnModelPropertyChanged turns into a deferred
        /// RefreshEditorContent. An unknown name still hides the video scope and may reset the
        /// tool, but leaves the tab unchanged.
        /// </summary>
        private void EffectTabButtonClick(Object sender, RoutedEventArgs e)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            Button btn = sender as Button;
            if (model == null || btn == null) return;
            (this.DataContext as TimelineMediaEditorModel).IsShowVideoScope = false;
            ChangeTimelineEditToolToNormalWithClickButton(btn.Name);
            if (btn.Name == "propertiesButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Properties");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Property;
            }
            else if (btn.Name == "correctionsButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Corrections");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Corrections;
            }
            else if (btn.Name == "colorButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Color");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Color;
            }
            else if (btn.Name == "effectButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Effect");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Effect;
            }
            else if (btn.Name == "panAndZoomButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "PanAndZoom");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.PanAndZoom;
            }
            else if (btn.Name == "transitionInButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "Transition");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.TransitionIn;
            }
            else if (btn.Name == "transitionOutButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "TransitionOut");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.TransitionOut;
            }
            else if (btn.Name == "timeRemappingButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "TimeRemapping");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.TimeRemapping;
            }
            else if (btn.Name == "channelMixerButton")
            {
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "ChannelMixer");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.ChannelMixer;
            }
            else if (btn.Name == "panoramaButton")
            {
                // The trace label here differs from the enum name, unlike most other branches.
                UEIPCS.UEIPAdapter.Trace("TimelineMediaEditor", "360 Video");
                model.CurEditEffect = TimelineMediaEditorModel.CurEditEffectType.Panorama;
            }
        }
        /// <summary>
        /// Moves the playback position to the start time of the keyframe item that raised the
        /// event. Marking the event handled stops ancestors from handling the same seek.
        /// </summary>
        private void OnMediaEditorSeekRequireEvent(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            if (item == null || model == null) return;
            model.Position = (double)item.GetValue(TimelinePanel.StartTimeProperty);
            e.Handled = true;
        }

        /// <summary>
        /// The event's OriginalSource is itself the argument object carrying both flags. Nothing
        /// changes when it is of another type.
        /// </summary>
        private void OnGroupOrUnGroup(object sender, RoutedEventArgs e)
        {

            GroupOrUnGroupEventArgs args = e.OriginalSource as GroupOrUnGroupEventArgs;
            if (args != null)
            {
                TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                model.CanGroup = args.CanGroup;
                model.CanUngroup = args.CanUnGroup;
            }
        }

        /// <summary>
        /// Recomputes group and ungroup availability from the selected points of every control in
        /// SelectKeyframeControl. The defaults are "can group, cannot ungroup". Any selected point
        /// with GroupID &gt;= 0 flips both flags, and fewer than two selected points in total
        /// disables both.
        /// </summary>
        private void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;

            model.CanGroup = true;
            model.CanUngroup = false;

            int selectCount = 0;

            foreach (var keyframeControl in model.SelectKeyframeControl)
            {
                ExtendedParameterValueProperty vp = keyframeControl.DataContext as ExtendedParameterValueProperty;
                selectCount += vp.SelectedSubItem.Count;
                foreach (int index in vp.SelectedSubItem)
                {
                    if (vp.GetParameterPoint(index).GroupID >= 0)
                    {
                        model.CanGroup = false;
                        model.CanUngroup = true;
                    }
                }
            }
            // Example: two selected ungrouped points give CanGroup true, CanUngroup false. One
            // selected point that is in a group gives both false. Three points with one grouped
            // give CanGroup false, CanUngroup true.
            if (selectCount <= 1)
            {
                model.CanGroup = model.CanUngroup = false;
            }
        }

        /// <summary>
        /// Marks the clicked keyframe as selected, then rebuilds the model's selection list from
        /// the visual tree. Every TimelineKeyframeControl below this control that has at least one
        /// selected button is added once.
        /// </summary>
        private void AddToSelectList(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            if (item == null || model == null) return;
            TimelineKeyframeButton button = item.Content as TimelineKeyframeButton;
            button.IsSelected = true;

            List<TimelineKeyframeControl> temp = new List<TimelineKeyframeControl>();
            var objs = VisualTree.FindAllChild<TimelineKeyframeControl>(this);
            foreach (DependencyObject g in objs)
            {
                var controlTemp = g as TimelineKeyframeControl;
                if (controlTemp == null) continue;
                for (int i = 0; i < controlTemp.TimelinePanel.Children.Count; i++)
                {
                    TimelineItem itemTemp = controlTemp.TimelinePanel.Children[i] as TimelineItem;
                    // Panel children are cast to TimelineItem without a check, so every child of
                    // TimelinePanel is expected to be a TimelineItem.
                    TimelineKeyframeButton buttonTemp = itemTemp.Content as TimelineKeyframeButton;
                    if (buttonTemp == null) continue;
                    if (buttonTemp.IsSelected && !temp.Contains(controlTemp))
                    {
                        temp.Add(controlTemp);
                    }
                }
            }

            // Clearing before reassignment empties the previous list object too, so any other
            // holder of that reference sees it empty.
            model.SelectKeyframeControl.Clear();
            model.SelectKeyframeControl = temp;

        }

        /// <summary>
        /// Does work only when the clicked keyframe is not already selected. Clicking a keyframe
        /// that is already selected leaves the whole multi-selection as it is. Otherwise everything
        /// is unselected, the clicked keyframe is selected, and the selection list and group
        /// selection are rebuilt around it.
        /// </summary>
        private void OnResetSelectListByTimeLineItem(object sender, RoutedEventArgs e)
        {
            List<int> groupids = new List<int>();

            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            TimelineItem item = e.OriginalSource as TimelineItem;
            if (item == null || model == null) return;
            TimelineKeyframeButton button = item.Content as TimelineKeyframeButton;

            if (!button.IsSelected)
            {
                model.UnSelectAllKeyframeControl();
                button.IsSelected = true;

                List<TimelineKeyframeControl> temp = new List<TimelineKeyframeControl>();

                var objs = VisualTree.FindAllChild<TimelineKeyframeControl>(this);
                ValuePropertyBag rootBag = null;

                foreach (DependencyObject g in objs)
                {
                    var controlTemp = g as TimelineKeyframeControl;
                    if (controlTemp == null) continue;
                    ExtendedParameterValueProperty vp = controlTemp.DataContext as ExtendedParameterValueProperty;
                    // Each scanned row's value property receives a "ResetIsPasteStage"
                    // notification, whether or not it has selected keyframes.
                    vp.NotifyChanged("ResetIsPasteStage");
                    if (rootBag == null)
                    {
                        // The root bag is taken from the first row found; SelectGroup later walks
                        // from it across all rows.
                        rootBag = ValuePropertyHelper.GetRootPropertyBag(vp);
                    }
                    for (int i = 0; i < controlTemp.TimelinePanel.Children.Count; i++)
                    {
                        TimelineItem itemTemp = controlTemp.TimelinePanel.Children[i] as TimelineItem;
                        TimelineKeyframeButton buttonTemp = itemTemp.Content as TimelineKeyframeButton;
                        if (buttonTemp == null) continue;
                        if (buttonTemp.IsSelected)
                        {
                            // The child index i is used as the parameter point index, which relies
                            // on the panel's children being in the same order as the property's
                            // points.
                            int groupindex = vp.GetParameterPoint(i).GroupID;
                            if (groupindex >= 0 && !groupids.Contains(groupindex))
                            {
                                groupids.Add(groupindex);
                            }
                            if (!temp.Contains(controlTemp))
                            {
                                temp.Add(controlTemp);
                            }
                        }
                    }
                }

                // Extends the selection to every keyframe in the whole property tree that shares a
                // group with a selected one.
                TimelineMediaEditorControl.SelectGroup(rootBag, groupids);

                model.SelectKeyframeControl.Clear();
                model.SelectKeyframeControl = temp;
            }

        }

        /// <summary>
        /// Selects the keyframe at the position of the model's last value change, plus its group
        /// members, when the model asks for it through NeedSelectChangedKeyframe. The pending
        /// request (flag, position, property) is cleared only when a matching keyframe was found,
        /// so a later event can retry.
        /// </summary>
        private void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;

            if (model == null || !model.NeedSelectChangedKeyframe)
            {
                return;
            }

            if (model.TimelineModel != null && model.TimelineModel.TimelinePlayer != null)
            {
                // No selection happens while the player is in the Transport state or in the second
                // state compared here by its raw integer value.
                if (model.TimelineModel.TimelinePlayer.State == PlayerStates.Transport ||
                    (int)model.TimelineModel.TimelinePlayer.State == 0x4000000F)
                {
                    return;
                }
            }




            // The changed property may be a child of a keyframed parameter, so its Parent is tried
            // first and the property itself is used as a fallback.
            ExtendedParameterValueProperty lastChangedVP = model.LastChangedValueProperty.Parent as ExtendedParameterValueProperty;
            if (lastChangedVP == null)
            {
                lastChangedVP = model.LastChangedValueProperty as ExtendedParameterValueProperty;
            }

            double lastPosition = model.LastChangedPosition;

            // A negative LastChangedPosition means there is no pending change; -1 is also the
            // value written back below after a match.
            if (lastPosition < 0 || lastChangedVP == null)
            {
                return;
            }

            List<TimelineKeyframeControl> temp = new List<TimelineKeyframeControl>();
            List<int> groupids = new List<int>();
            var objs = VisualTree.FindAllChild<TimelineKeyframeControl>(this);
            ValuePropertyBag rootBag = null;

            bool oneCorresponding = false;

            for (int m = 0; m < objs.Count; m++)
            {
                var controlTemp = objs[m] as TimelineKeyframeControl;
                if (controlTemp == null) continue;
                ExtendedParameterValueProperty vp = controlTemp.DataContext as ExtendedParameterValueProperty;
                // Only the rows bound to the changed property are searched, so keyframes of other
                // parameters at the same time are not selected directly, only through shared
                // groups.
                if (vp != null && vp == lastChangedVP)  // 只遍历 有改变的 TimelineKeyframeControl
                {
                    if (rootBag == null)
                    {
                        rootBag = ValuePropertyHelper.GetRootPropertyBag(vp);
                    }

                    for (int i = 0; i < controlTemp.TimelinePanel.Children.Count; i++)
                    {
                        TimelineItem itemTemp = controlTemp.TimelinePanel.Children[i] as TimelineItem;
                        double itemStartTime = (double)itemTemp.GetValue(TimelinePanel.StartTimeProperty);

                        // The keyframe's start time is aligned with MTime.Align to the model's
                        // frame length before the exact == comparison, so the comparison is made
                        // on the aligned value rather than the raw start time.
                        MTime time = new MTime(itemStartTime);
                        time = time.Align(model.FrameLength);
                        itemStartTime = (double)time;
                        if (itemStartTime == lastPosition)
                        {
                            TimelineKeyframeButton buttonTemp = itemTemp.Content as TimelineKeyframeButton;
                            if (buttonTemp != null)
                            {
                                buttonTemp.IsSelected = true;
                            }

                            int groupindex = vp.GetParameterPoint(i).GroupID;
                            if (groupindex >= 0 && !groupids.Contains(groupindex))
                            {
                                groupids.Add(groupindex);
                            }
                            if (!temp.Contains(controlTemp))
                            {
                                temp.Add(controlTemp);
                            }

                            oneCorresponding = true;
                        }
                    }
                }
            }
            // The pending request is cleared only after at least one keyframe matched.
            if (oneCorresponding)
            {
                TimelineMediaEditorControl.SelectGroup(rootBag, groupids);
                model.NeedSelectChangedKeyframe = false;
                model.LastChangedPosition = -1;
                model.LastChangedValueProperty = null;
            }

        }

        /// <summary>
        /// Answers the model's request by putting every keyframe control in the tree into
        /// SelectKeyframeControl, selected or not. Unlike the selection handlers, this replaces the
        /// list without clearing the old one first.
        /// </summary>
        private void OnGetSelectKeyframeControls(object sender, RoutedEventArgs e)
        {
            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;

            List<TimelineKeyframeControl> temp = new List<TimelineKeyframeControl>();
            var objs = VisualTree.FindAllChild<TimelineKeyframeControl>(this);

            foreach (var k in objs)
            {
                var controlTemp = k as TimelineKeyframeControl;
                if (controlTemp == null) continue;
                temp.Add(controlTemp);
            }
            model.SelectKeyframeControl = temp;
        }

        /// <summary>
        /// Captures the mouse on the thumb and records the starting width of the list being
        /// resized. The transition list and the effect list keep separate widths, chosen by whether
        /// a transition tab is active.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Mouse.Capture(sender as IInputElement);
            var model = this.DataContext as TimelineMediaEditorModel;
            var isTransition = model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionIn ||
                               model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionOut;
            _startWidth = isTransition ? TimelineEditorDefine.Instance.TransitionEffectListWidth : TimelineEditorDefine.Instance.EffectListWidth;
            _startPt = Mouse.GetPosition(this);
        }

        /// <summary>
        /// Commits the final width using the total horizontal change of the drag, then releases the
        /// capture. Only the upper bound is applied: enough width is left for MinKeyframeListWidth.
        /// Example: ActualWidth 1000, MinKeyframeListWidth 300, start 400, change +500 gives
        /// min(700, 900) = 700.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            var isTransition = model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionIn ||
                               model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionOut;
            if (isTransition)
            {
                TimelineEditorDefine.Instance.TransitionEffectListWidth = Math.Min(this.ActualWidth - TimelineEditorDefine.Instance.MinKeyframeListWidth, _startWidth + e.HorizontalChange);
            }
            else
            {
                TimelineEditorDefine.Instance.EffectListWidth = Math.Min(this.ActualWidth - TimelineEditorDefine.Instance.MinKeyframeListWidth, _startWidth + e.HorizontalChange);
            }

            Mouse.Capture(null);
        }

        /// <summary>
        /// Updates the width live from the pointer's distance to _startPt, with the same upper
        /// bound as DragCompleted.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var pt = Mouse.GetPosition(this);
            var model = this.DataContext as TimelineMediaEditorModel;
            var isTransition = model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionIn ||
                               model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TransitionOut;
            if (isTransition)
            {
                TimelineEditorDefine.Instance.TransitionEffectListWidth = Math.Min(this.ActualWidth - TimelineEditorDefine.Instance.MinKeyframeListWidth, _startWidth + pt.X - _startPt.X);
            }
            else
            {
                TimelineEditorDefine.Instance.EffectListWidth = Math.Min(this.ActualWidth - TimelineEditorDefine.Instance.MinKeyframeListWidth, _startWidth + pt.X - _startPt.X);
            }
        }

        /// <summary>
        /// Forwards the effect library's mouse leave to the model; the DataContext is cast without
        /// a check.
        /// </summary>
        private void EffectLib_MouseLeave(object sender, MouseEventArgs e)
        {
            (this.DataContext as TimelineMediaEditorModel).OnEffectLibMouseLeave();
        }

        /// <summary>
        /// Recursively walks a property bag. In every keyframed parameter it selects each keyframe
        /// whose GroupID is in groupIds, then sends each such parameter a "RefreshSelectStatus"
        /// notification. Null or empty input returns at once. The callers here add only GroupID
        /// values &gt;= 0, so ungrouped keyframes are never selected through this method.
        /// </summary>
        public static void SelectGroup(ValuePropertyBag bag, List<int> groupIds)
        {
            if (bag == null || groupIds == null || groupIds.Count == 0) return;
            for (int i = 0; i < bag.Count; i++)
            {
                ValuePropertyBag b = bag[i] as ValuePropertyBag;
                if (b != null)
                {
                    // Nested bags are handled before the entry's own parameter test, so groups
                    // spanning several nesting levels are all reached.
                    TimelineMediaEditorControl.SelectGroup(b, groupIds);
                }
                ExtendedParameterValueProperty vp = bag[i] as ExtendedParameterValueProperty;
                if (vp != null && vp.KeyframesEnabled && vp.Keyframes != null && vp.Keyframes.Count != 0)
                {
                    // The loop is bounded by KeyframeCount, while the guard above checks the
                    // Keyframes collection.
                    for (int j = 0; j < vp.KeyframeCount; j++)
                    {
                        if (groupIds.Contains(vp.GetParameterPoint(j).GroupID))
                        {
                            vp.SelectSubItem(j);
                        }
                    }
                    vp.Notify("RefreshSelectStatus");
                }
            }
        }

        /// <summary>
        /// Switches hit testing between the scrubber, the selection canvas and the content below,
        /// based on what is under the pointer. Over a TimelineItem, the scrubber layers stop taking
        /// input so the item receives clicks. While a rectangle drag is in progress, the canvas
        /// keeps its hit testing so the drag continues.
        /// </summary>
        private void contentGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            //用于当鼠标经过TimelineItem时隐藏Draggable区域
            if(scrubber.IsDragging)
            {
                return;
            }
            var pt1 = Mouse.GetPosition(timelineMediaEditorContent);
            var hitRes = VisualTreeHelper.HitTest(timelineMediaEditorContent, pt1);
            // When nothing in the content is hit, the scrubber is enabled again but the canvas
            // keeps its current setting.
            if (hitRes == null || hitRes.VisualHit == null)
            {
                scrubber.IsHitTestVisible = true;
                this.scrubberGrid.IsHitTestVisible = true;
                return;
            }
            TimelineItem hitItem = VisualTree.FindParent<TimelineItem>(hitRes.VisualHit);
            if (hitItem != null)
            {
                scrubber.IsHitTestVisible = false;
                this.scrubberGrid.IsHitTestVisible = false;
                if (!isMouseDown)
                {
                    this.selectKeyFrameCanvas.IsHitTestVisible = false;
                }
            }
            else
            {
                scrubber.IsHitTestVisible = true;
                this.scrubberGrid.IsHitTestVisible = true;
                this.selectKeyFrameCanvas.IsHitTestVisible = true;
                var model = this.DataContext as TimelineMediaEditorModel;
                // In time remapping the selection canvas stays off, so no selection rectangle can
                // start over that editor.
                if (model.CurEditEffect == TimelineMediaEditorModel.CurEditEffectType.TimeRemapping)
                {
                    this.selectKeyFrameCanvas.IsHitTestVisible = false;
                }
            }
        }

        #region 选择框

        /// <summary>
        /// Rows of the selection rectangle: proT is the row under the pointer at the start of the
        /// drag, proB the latest other row reached while moving. They are swapped on release when
        /// the drag went upward, so proT ends as the upper row.
        /// </summary>
        private ExtendedParameterValueProperty proT = null;
        private ExtendedParameterValueProperty proB = null;
        /// <summary>
        /// True once proT has been set during the current press; later row hits then go to proB.
        /// </summary>
        private bool hitKeyFrameControl = false;
        /// <summary>
        /// True between left button down and up on the canvas; mouse move updates the model
        /// rectangle and tracks rows only while it is set.
        /// </summary>
        private bool isMouseDown = false;

        /// <summary>
        /// Starts a rectangle selection. The rows from the previous drag are forgotten, and a 1x1
        /// white-outlined transparent rectangle is placed at the press point only if the canvas is
        /// empty, so at most one rectangle exists; release clears it.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)  // 开启选择框功能
        {
            if(proT!=null)
            {
                proT = null;
            }
            if(proB != null)
            {
                proB = null;
            }
            hitKeyFrameControl = false;
            isMouseDown = true;
            Point pt1 = e.GetPosition(selectKeyFrameCanvas);
            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                Rectangle rect = new Rectangle();
                rect.Fill = new SolidColorBrush(Colors.Transparent);
                rect.StrokeThickness = 1;
                rect.Stroke = new SolidColorBrush(Colors.White);
                rect.Width = 1;
                rect.Height = 1;
                selectKeyFrameCanvas.Children.Add(rect);
                Canvas.SetLeft(rect, pt1.X);
                Canvas.SetTop(rect, pt1.Y);
            }

            _mouseDownPt = pt1;

            Point pt2 = e.GetPosition(timelineMediaEditorContent);
            var hitRes = VisualTreeHelper.HitTest(timelineMediaEditorContent, pt2);
            // If the press is over nothing in the content, the handler returns before capturing
            // the mouse and before clearing the current selection.
            if (hitRes == null || hitRes.VisualHit == null)
            {
                return;
            }
            // Capturing on the canvas keeps move and up events coming while the pointer crosses
            // other rows or leaves the panel.
            selectKeyFrameCanvas.CaptureMouse();
            var controlTemp = VisualTree.FindParent<TimelineKeyframeControl>(hitRes.VisualHit);
            if (controlTemp != null)
            {
                proT = controlTemp.DataContext as ExtendedParameterValueProperty;
                hitKeyFrameControl = true;
            }

            var model = this.DataContext as TimelineMediaEditorModel;
            model.UnSelectAllKeyframeControl();
        }

        /// <summary>
        /// Resizes the rectangle between the anchor and the pointer. While the button is down, it
        /// also publishes the rectangle in screen coordinates to the model and records which
        /// keyframe rows the pointer passes over.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)  // 移动选择框位置
        {
            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                return;
            }
            Point pt1 = e.GetPosition(selectKeyFrameCanvas);

            // Min/max normalisation lets the drag go in any direction. Example: anchor (50,40),
            // pointer (20,70) gives left 20, top 40, width 30, height 30.
            Point pP1 = new Point(Math.Min(pt1.X, _mouseDownPt.X), Math.Min(pt1.Y, _mouseDownPt.Y));
            Point pP2 = new Point(Math.Max(pt1.X, _mouseDownPt.X), Math.Max(pt1.Y, _mouseDownPt.Y));

            var rect = selectKeyFrameCanvas.Children[0] as Rectangle;
            Canvas.SetLeft(rect, pP1.X);
            Canvas.SetTop(rect, pP1.Y);
            rect.Width = pP2.X - pP1.X;
            rect.Height = pP2.Y - pP1.Y;

            if (isMouseDown)
            {
                TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
                model.SelectKeyframeRect = new Rect(selectKeyFrameCanvas.PointToScreen(pP1), selectKeyFrameCanvas.PointToScreen(pP2));
                Point pt2 = e.GetPosition(timelineMediaEditorContent);
                var hitRes = VisualTreeHelper.HitTest(timelineMediaEditorContent, pt2);
                if (hitRes == null || hitRes.VisualHit == null)
                {
                    return;
                }

                var controlTemp = VisualTree.FindParent<TimelineKeyframeControl>(hitRes.VisualHit);
                if (controlTemp != null)
                {
                    // The first row hit becomes proT if the press did not land on one; every later
                    // hit overwrites proB.
                    if (!hitKeyFrameControl)
                    {
                        proT = controlTemp.DataContext as ExtendedParameterValueProperty;
                        hitKeyFrameControl = true;
                    }
                    else
                    {
                        proB = controlTemp.DataContext as ExtendedParameterValueProperty;
                    }

                }
            }

        }


        /// <summary>
        /// Ends a rectangle selection. The rows from proT to proB are taken in the order of
        /// model.SelectKeyframeControl, and each of them selects the keyframes whose x position
        /// falls strictly inside the rectangle's horizontal span. Group members are then added, and
        /// the group flags are set from the result. If either row is missing, nothing is selected
        /// and both flags end false.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)  // 当选择结束
        {
            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                return;
            }

            List<int> groups = new List<int>();
            bool hasSelect = false;

            Point pt1 = e.GetPosition(selectKeyFrameCanvas);
            Point pP1 = new Point(Math.Min(pt1.X, _mouseDownPt.X), Math.Min(pt1.Y, _mouseDownPt.Y));
            Point pP2 = new Point(Math.Max(pt1.X, _mouseDownPt.X), Math.Max(pt1.Y, _mouseDownPt.Y));

            var rect = selectKeyFrameCanvas.Children[0] as Rectangle;
            Canvas.SetLeft(rect, pP1.X);
            Canvas.SetTop(rect, pP1.Y);
            rect.Width = pP2.X - pP1.X;
            rect.Height = pP2.Y - pP1.Y;

            // An upward drag started on the lower row, so the two rows are swapped to keep proT
            // above proB.
            if (_mouseDownPt.Y > pt1.Y)
            {
                ExtendedParameterValueProperty temp = proT;
                proT = proB;
                proB = temp;

            }

            TimelineMediaEditorModel model = this.DataContext as TimelineMediaEditorModel;
            IList<TimelineKeyframeControl> temp1 = model.SelectKeyframeControl;
            if (proT != null && proB != null)
            {
                model.SelectKeyframeRect = new Rect(selectKeyFrameCanvas.PointToScreen(pP1), selectKeyFrameCanvas.PointToScreen(pP2));

                IList<TimelineKeyframeControl> temp = new List<TimelineKeyframeControl>();
                bool can = false;

                // The row range is found by ValueProperty.ID, copying rows from the one matching
                // proT up to and including the one matching proB. If proT's ID is never met, the
                // range stays empty.
                for (int i = 0; i < model.SelectKeyframeControl.Count; i++)
                {
                    ExtendedParameterValueProperty vp = temp1[i].DataContext as ExtendedParameterValueProperty;
                    if (vp.ValueProperty.ID == proT.ValueProperty.ID)
                    {
                        can = true;
                    }
                    if (can)
                    {
                        temp.Add(temp1[i]);
                        if (vp.ValueProperty.ID == proB.ValueProperty.ID)
                        {
                            can = false;
                        }
                    }
                }

                ValuePropertyBag rootBag = null;

                for (int i = 0; i < temp.Count; i++)
                {
                    ExtendedParameterValueProperty vp = temp[i].DataContext as ExtendedParameterValueProperty;
                    if (rootBag == null)
                    {
                        rootBag = ValuePropertyHelper.GetRootPropertyBag(vp);
                    }
                    // Each row in range is cleared first, so keyframes outside the rectangle lose
                    // their earlier selection.
                    vp.UnSelectAll();
                    for (int j = 0; j < temp[i].timelinePanel.Children.Count; j++)
                    {
                        TimelineItem itemTemp = temp[i].timelinePanel.Children[j] as TimelineItem;
                        TimelineKeyframeButton button = itemTemp.Content as TimelineKeyframeButton;
                        if (button == null) continue;

                        double itemStartTime = (double)itemTemp.GetValue(TimelinePanel.StartTimeProperty);
                        Point pp = new Point();
                        // Time is mapped to canvas x linearly. Example: VisibleStartTime 10,
                        // VisibleTimespan 20, canvas width 400, keyframe at 15 gives x = 5/20*400
                        // = 100, selected only if pP1.X < 100 < pP2.X. Only the horizontal extent
                        // is tested; rows are chosen above.
                        pp.X = (itemStartTime - model.VisibleStartTime) / model.VisibleTimespan * selectKeyFrameCanvas.ActualWidth;

                        if (pp.X > pP1.X && pp.X < pP2.X)
                        {
                            hasSelect = true;
                            vp.SelectSubItem(j);
                            int groupIndex = vp.GetParameterPoint(j).GroupID;
                            if (groupIndex >= 0 && !groups.Contains(groupIndex))
                            {
                                groups.Add(groupIndex);
                            }

                            button.IsSelected = true;
                            temp[i].Focus();
                        }
                    }
                }

                List<ExtendedParameterValueProperty> vps = new List<ExtendedParameterValueProperty>();

                List<TimelineKeyframeControl> temp2 = new List<TimelineKeyframeControl>();
                var objs = VisualTree.FindAllChild<TimelineKeyframeControl>(this);
                foreach (DependencyObject g in objs)
                {
                    var controlTemp = g as TimelineKeyframeControl;
                    if (controlTemp == null) continue;
                    temp2.Add(controlTemp);
                }

                // After the group extension, SelectKeyframeControl is set to every keyframe
                // control in the tree, not only the rows in range.
                TimelineMediaEditorControl.SelectGroup(rootBag, groups);
                model.SelectKeyframeControl.Clear();
                model.SelectKeyframeControl = temp2;
            }

            // Grouped keyframes in the result enable ungroup and block group; group needs at least
            // one selected keyframe and no groups.
            model.CanUngroup = groups.Count > 0;
            model.CanGroup = hasSelect && groups.Count == 0;
            this.selectKeyFrameCanvas.Children.Clear();
            isMouseDown = false;

            selectKeyFrameCanvas.ReleaseMouseCapture();
        }

        #endregion


        /// <summary>
        /// Collapses the effect category tree when the left button is released outside the grid
        /// while a subcategory is selected. Clicks on an EffectCategory item inside the categories
        /// control are ignored. The test uses the grid's desired size from its own origin.
        /// </summary>
        private void GridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // treeview上点击空白处收起子类树状图
            if (e.Source is FxCategoriesControl)
            {
                ListBoxItem item = VisualTree.FindParent<ListBoxItem>(e.OriginalSource as DependencyObject);
                if (item != null && item.DataContext is EffectCategory)
                {
                    return;
                }
            }
            Point pt1 = e.GetPosition(this.grid);
            var model = this.DataContext as TimelineMediaEditorModel;
            Rect rect = new Rect(0, 0, grid.DesiredSize.Width, grid.DesiredSize.Height);
            if (model.Categories != null &&
                 model.Categories.SelectedSubCategory != null &&
                 !rect.Contains(pt1)
                 )
            {
                model.RebuildFxCategories();
                model.SetFXLibraryFilter(null);
            }
        }

        /// <summary>
        /// Prepares the right-click context menu by reselecting the keyframe under the pointer. A
        /// keyframe row is checked before a time remapping control, and only the time remapping
        /// control has its context menu opened here.
        /// </summary>
        private void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var pt = System.Windows.Input.Mouse.GetPosition(timelineMediaEditorContent);
            var hitRes = VisualTreeHelper.HitTest(timelineMediaEditorContent, pt);
            if (hitRes == null || hitRes.VisualHit == null)
            {
                return;
            }
            TimelineKeyframeControl control = VisualTree.FindParent<TimelineKeyframeControl>(hitRes.VisualHit);
            TimelineTimeRemappingControl remapControl = VisualTree.FindParent<TimelineTimeRemappingControl>(hitRes.VisualHit);
            if (control != null)
            {
                control.ReSelectKeyframe();
            }
            else if (remapControl != null)
            {
                remapControl.ReSelectKeyframe();
                remapControl.SetContextMenuIsOpen(true);
            }
        }

        /// <summary>
        /// Keeps the effect list narrow enough to leave MinKeyframeListWidth when the control
        /// shrinks. A zero width is skipped because the bound would become negative. Only
        /// EffectListWidth is bounded here; the transition list width is not.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualWidth == 0) return;

            TimelineEditorDefine.Instance.EffectListWidth = Math.Min(this.ActualWidth - TimelineEditorDefine.Instance.MinKeyframeListWidth, TimelineEditorDefine.Instance.EffectListWidth);
        }


        #region implicit IMediaEditorKeyframeParentControl
        /// <summary>
        /// Null when the DataContext does not implement IMediaEditorKeyframeContentModel.
        /// </summary>
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get
            {
                return this.DataContext as IMediaEditorKeyframeContentModel;
            }
        }
        #endregion
        #region ctrlcommand

        /// <summary>
        /// Loads the editor command list from a XAML dictionary in another assembly and binds six
        /// ModelCommand instances to it by name. The commands are created even when the list is not
        /// found, but only a found list is registered with CommandRegistry for this control.
        /// </summary>
        private void InitCommands()
        {
            ResourceDictionary dic = new ResourceDictionary();
            dic.Source = new Uri("pack://application:,,,/X_MovieEditorComponents;component/TimelineMediaEditor/TimelineMediaEditorCommands.xaml");

            ViewCommandList commandList = dic["TimelineEditorCommands"] as ViewCommandList;

            this.PreEditor = new ModelCommand(new ModelCommandExecute(this.PreEditorExec), null);
            this.NextEditor = new ModelCommand(new ModelCommandExecute(this.NextEditorExec), null);
            this.NextKeyframe = new ModelCommand(new ModelCommandExecute(this.NextKeyframeExec), null);
            this.PreviousKeyframe = new ModelCommand(new ModelCommandExecute(this.PreviousKeyframeExec), null);
            this.ZoomIn = new ModelCommand(new ModelCommandExecute(this.ZoomInExec), null);
            this.ZoomOut = new ModelCommand(new ModelCommandExecute(this.ZoomOutExec), null);

            if (commandList != null)
            {
                commandList.SetModelCommand("TimelineEditorCommands.PreviousEditor", this.PreEditor);
                commandList.SetModelCommand("TimelineEditorCommands.NextEditor", this.NextEditor);
                commandList.SetModelCommand("TimelineEditorCommands.PreviousKeyframe", this.PreviousKeyframe);
                commandList.SetModelCommand("TimelineEditorCommands.NextKeyframe", this.NextKeyframe);

                commandList.SetModelCommand("TimelineEditorCommands.ZoomIn", this.ZoomIn);
                commandList.SetModelCommand("TimelineEditorCommands.ZoomOut", this.ZoomOut);
                CommandRegistry.SetViewCommands(this, commandList);
            }
        }
        public ModelCommand PreEditor { get; private set; }
        public ModelCommand NextEditor { get; private set; }
        public ModelCommand PreviousKeyframe { get; private set; }
        public ModelCommand NextKeyframe { get; private set; }
        public ModelCommand ZoomIn { get; private set; }
        public ModelCommand ZoomOut { get; private set; }

        /// <summary>
        /// Moves to the previous visible tab. The active tab is the first StateButton in tagList
        /// whose State is 1. Nothing happens if no tab is active or the first one is. Otherwise the
        /// nearest earlier visible StateButton's Tag is parsed into CurEditEffectType. Example:
        /// active at 3, index 2 hidden, index 1 visible selects the tab at 1.
        /// </summary>
        private void PreEditorExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null || model.CurEditID == null) return;

            int tagCount = this.tagList.Children.Count;
            int i = -1;
            for (int index = 0; index < tagCount; index++)
            {
                StateButton sb = this.tagList.Children[index] as StateButton;
                if (sb != null && sb.State == 1)
                {
                    i = index;
                    break;
                }
            }
            if (i <= 0)
            {
                return;
            }

            for (int index = i - 1; index >= 0; index--)
            {
                StateButton sb = this.tagList.Children[index] as StateButton;
                if (sb != null && sb.Visibility == Visibility.Visible)
                {
                    // Tag must hold a CurEditEffectType member name; Enum.Parse throws for any
                    // other string.
                    var curEditEffect = Enum.Parse(model.CurEditEffect.GetType(), (sb as FrameworkElement).Tag as string);
                    model.CurEditEffect = (TimelineMediaEditorModel.CurEditEffectType)curEditEffect;
                    return;
                }
            }
        }
        /// <summary>
        /// Moves to the next visible tab after the active one, using the same State == 1 and Tag
        /// rules as PreEditorExec. Nothing changes when no tab is active or no visible tab follows.
        /// </summary>
        private void NextEditorExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null || model.CurEditID == null) return;

            int tagCount = this.tagList.Children.Count;
            int i = -1;
            for (int index = 0; index < tagCount; index++)
            {
                StateButton sb = this.tagList.Children[index] as StateButton;
                if (sb != null && sb.State == 1)
                {
                    i = index;
                    break;
                }
            }
            if (i < 0)
            {
                return;
            }

            for (int index = i+1; index < tagCount; index++)
            {
                StateButton sb = this.tagList.Children[index] as StateButton;
                if (sb != null && sb.Visibility==Visibility.Visible)
                {
                    var curEditEffect = Enum.Parse(model.CurEditEffect.GetType(), (sb as FrameworkElement).Tag as string);
                    model.CurEditEffect = (TimelineMediaEditorModel.CurEditEffectType)curEditEffect;
                    return;
                }
            }
        }
        /// <summary>
        /// Keyframe stepping is delegated to the model; the handler only checks that a model is
        /// present.
        /// </summary>
        private void PreviousKeyframeExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;
            model.PreviousKeyframe();
        }
        private void NextKeyframeExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;
            model.NextKeyframe();
        }
        /// <summary>
        /// Zoom steps by +1 for in and -1 for out on dragZoomTimeControl; the model is checked only
        /// as a precondition and is not used.
        /// </summary>
        private void ZoomInExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;
            this.dragZoomTimeControl.DoZoom(1);
        }
        private void ZoomOutExec(object param)
        {
            var model = this.DataContext as TimelineMediaEditorModel;
            if (model == null) return;
            this.dragZoomTimeControl.DoZoom(-1);
        }

        #endregion
    }
}
