/*
 * Code-behind for a mask editing user control bound to a MaskEditorModel. It swaps the editing
 * panel shown for the current mask tab, resizes the effect list against the keyframe area, and
 * turns mouse input over keyframe rows into keyframe selections on the model. Routed events
 * bubbling up from keyframe rows, effect name editors and face tracking keyframes are caught here
 * and mostly turned into model calls. Selection is shared through model.SelectKeyframeControl and
 * the CanGroup and CanUngroup flags, which the marquee, right-click and selection-change handlers
 * rebuild, spreading keyframe indexes across rows whose properties resolve to the same group bag
 * through GetBag. Most routed handlers and the model subscription are attached on Loaded and
 * detached on Unloaded.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using System.Diagnostics;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Collections;
using System.ServiceModel;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorControl : UserControl, INotifyPropertyChanged, IMediaEditorKeyframeParentControl
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; nothing happens when no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// EffectNameChanged is handled from construction on and is never removed, while the face
        /// tracking handler added here is removed on Unloaded and re-added on each Loaded.
        /// </summary>
        public MaskEditorControl()
        {
            
            InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            this.AddHandler(EffectNameControl.EffectNameChangedEvent, new RoutedEventHandler(OnEffectNameChanged));
            this.AddHandler(FaceTrackingKeyframe.FaceTrackingPathDeleteEvent, new RoutedEventHandler(OnDeleteFaceTrackingPath));
        }
        /// <summary>
        /// Keeps the OnModelPropertyChanged subscription on the current model. The old model is
        /// always unsubscribed, but the new one is subscribed and its panel refreshed only when the
        /// control is already loaded; before loading, UserControl_Loaded does both.
        /// </summary>
        public void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // MediaEditorKeyframeContentModel is computed from DataContext, so bindings to it are
            // told to re-read it.
            OnPropertyChanged("MediaEditorKeyframeContentModel");

            MaskEditorModel oldModel = e.OldValue as MaskEditorModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }

            MaskEditorModel newModel = e.NewValue as MaskEditorModel;
            if (newModel != null && this.IsLoaded)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
                this.RefreshEditorContent();
            }
        }

        /// <summary>
        /// Null when the DataContext does not implement IMediaEditorKeyframeContentModel.
        /// </summary>
        public IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel
        {
            get { return this.DataContext as IMediaEditorKeyframeContentModel; }
        }

        /// <summary>
        /// Subscribes to the model and builds the panel for its current tab, then registers the
        /// routed handlers that Unloaded removes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model != null)
            {
                model.PropertyChanged += OnModelPropertyChanged;
            }

            this.RefreshEditorContent();

            // These handlers are added on every load and removed in Unloaded. The face tracking
            // handler is also added in the constructor, so it is removed first to avoid a duplicate.
            this.RemoveHandler(FaceTrackingKeyframe.FaceTrackingPathDeleteEvent, new RoutedEventHandler(OnDeleteFaceTrackingPath));
            this.AddHandler(FaceTrackingKeyframe.FaceTrackingPathDeleteEvent, new RoutedEventHandler(OnDeleteFaceTrackingPath));
            // Seek, add-to-list, group, refresh-group and selection-change events from keyframe
            // rows bubble to this control and are handled by the methods below.
            this.AddHandler(EditorComponents.Util.KeyframeControlBase.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));            
            this.AddHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.KeyframeControlAddToList, new RoutedEventHandler(OnKeyframeControlAddToList));
            this.AddHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.GroupOrUnGroupEvent, new RoutedEventHandler(OnGroupOrUnGroup));
            this.AddHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
            this.AddHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
        }

        /// <summary>
        /// Mirror of UserControl_Loaded. RemoveHandler is passed new delegate instances, which
        /// still match the registered ones because delegates compare equal by target and method.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model != null)
            {
                model.PropertyChanged -= OnModelPropertyChanged;
            }

            this.RemoveHandler(EditorComponents.Util.KeyframeControlBase.MediaEditorSeekRequireEvent, new RoutedEventHandler(OnMediaEditorSeekRequireEvent));
            this.RemoveHandler(FaceTrackingKeyframe.FaceTrackingPathDeleteEvent, new RoutedEventHandler(OnDeleteFaceTrackingPath));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.KeyframeControlAddToList, new RoutedEventHandler(OnKeyframeControlAddToList));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.GroupOrUnGroupEvent, new RoutedEventHandler(OnGroupOrUnGroup));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.RefreshCanGroupAndCanUnGroupEvent, new RoutedEventHandler(OnRefreshCanGroupAndCanUnGroup));
            this.RemoveHandler(Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.SelectChangedKeyframeEvent, new RoutedEventHandler(OnSelectChangedKeyframeEvent));
        }

        /// <summary>
        /// A keyframe item asking for a seek moves the model playhead to the item's time and passes
        /// along whether it is being dragged; marking the event handled stops it bubbling further
        /// up.
        /// </summary>
        private void OnMediaEditorSeekRequireEvent(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            KeyframeControlItem item = e.OriginalSource as KeyframeControlItem;

            if (item == null || model == null)
            {
                return;
            }

            model.IsDraggingKeyframe = item.IsDragging;
            model.Position = item.Time;

            e.Handled = true;
        }

        /// <summary>
        /// Rebuilds the model selection from scratch: every keyframe row in the visual tree whose
        /// ExtendedParameterValueProperty has at least one selected sub item goes into the list,
        /// once.
        /// </summary>
        private void OnKeyframeControlAddToList(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;

            if (model == null)
            {
                return;
            }

            List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil> list = new List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>();

            List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);

            foreach (Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil item in keyframeControls)
            {
                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (item as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;

                if (property != null && property.SelectedSubItem.Count > 0 && !list.Contains(item))
                {
                    list.Add(item);
                }
            }

            // Empties the list the model currently holds, then hands it the newly built one.
            model.SelectKeyframeControl.Clear();
            model.SelectKeyframeControl = list;
        }

        /// <summary>
        /// Reselects keyframes after a value change recorded on the model. It runs only while
        /// NeedSelectChangedKeyframe is set and a change time of zero or more is stored; the target
        /// property is the parent of LastChangedValueProperty when that parent is an
        /// ExtendedParameterValueProperty, and otherwise the property itself.
        /// </summary>
        private void OnSelectChangedKeyframeEvent(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;

            if (model == null || !model.NeedSelectChangedKeyframe)
            {
                return;
            }

            Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty dataContext = model.LastChangedValueProperty.Parent as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
            double time = model.LastChangedPosition;
            if (dataContext == null)
            {
                dataContext = model.LastChangedValueProperty as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
            }

            if (time < 0 || dataContext == null)
            {
                return;
            }

            // isfind is passed by ref through every matching row, so once any row finds a keyframe
            // at the time it stays true.
            List<int> selectedIndexes = new List<int>();

            // A null group bag means the indexes are not spread to other rows below.
            ValuePropertyBag groupBag = GetBag(dataContext);

            List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);
            bool isfind = false;
            List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil> list = new List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>();
            foreach (Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil item in keyframeControls)
            {
                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (item as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;

                if (property != null && property == dataContext)
                {
                    selectedIndexes.AddRange(item.SelectKeyframeByTime(time, ref isfind));
                    if (isfind && !list.Contains(item))
                    {
                        list.Add(item);
                    }
                }
            }

            //如果当前属性已经选关键帧了，那么就选关键帧
            if (isfind)
            {
                // The indexes found on the changed row are applied to every row sharing its group
                // bag, so keyframes at the same positions are selected together; rows that end up
                // holding a selection join the list.
                if (selectedIndexes.Count > 0)
                {
                    foreach (Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil item in keyframeControls)
                    {
                        Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (item as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;

                        if (groupBag == GetBag(property) && groupBag != null)
                        {
                            item.SelectKeyframe(selectedIndexes);
                            if (property.SelectedSubItem.Count > 0 && !list.Contains(item))
                            {
                                list.Add(item);
                            }
                        }
                    }
                }

                // Resetting the flag, the time to -1 and the property to null makes this a
                // one-shot; when no keyframe was found nothing is reset, so the next
                // SelectChangedKeyframe event tries again.
                model.SelectKeyframeControl.Clear();
                model.SelectKeyframeControl = list;
                model.NeedSelectChangedKeyframe = false;
                model.LastChangedPosition = -1;
                model.LastChangedValueProperty = null;
            }
        }

        /// <summary>
        /// 当对象属性发生改变时调用
        /// </summary>
        public void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a CurMaskTab change rebuilds the panel; other property names are ignored here.
            if (e.PropertyName == "CurMaskTab")
            {
                RefreshEditorContent();
            }
        }
        /// <summary>
        /// 当下拉框中的instance发生改变时调用
        /// </summary>
        public void OnModelActiveChanged()
        {
         
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            model.RefreshMaskEnable();
        }

        /// <summary>
        /// Keeps the effect list narrow enough to leave MinKeyframeListWidth for the keyframe area
        /// when the control shrinks. A zero width, as before first layout, is skipped so the list
        /// is not given a negative width. Example: ActualWidth 600, MinKeyframeListWidth 300 and
        /// EffectListWidth 400 give min(300, 400) = 300.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (ActualWidth == 0)
            {
                return;
            }

            MaskEditorDefine.Instance.EffectListWidth = Math.Min(ActualWidth - MaskEditorDefine.Instance.MinKeyframeListWidth, MaskEditorDefine.Instance.EffectListWidth);
        }

        /// <summary>
        /// 根据Mask Tab按钮刷新编辑界面
        /// </summary>
        private void RefreshEditorContent()
        {
            MaskEditorModel model = DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            // Each tab's panel comes from a resource looked up by key and takes this control's
            // DataContext. The Create, Effect and MaskType panels are looked up as
            // FrameworkElement, and the content is set even when that lookup gives null.
            FrameworkElement uc = null;

            // A tab value outside these five leaves the current content in place.
            switch (model.CurMaskTab)
            {
                case CurMaskTabType.Create:
                    {
                        uc = FindResource("maskCreateControl") as FrameworkElement;
                        if (uc != null)
                        {
                            uc.DataContext = DataContext;
                        }

                        maskEditorContent.Content = uc;
                    }
                    break;
                case CurMaskTabType.Shape:
                    {
                        // The Shape panel hosts MaskObjectSourceElement in its sourceContent slot,
                        // filled only while that slot is empty.
                        MaskShapeControl content = FindResource("maskShapeControl") as MaskShapeControl;
                        if (content.sourceContent.Content == null)
                        {
                            content.sourceContent.Content = this.MaskObjectSourceElement;//防止属性编辑面板只能加载一次，导致function不能切换的问题
                        }
                        content.DataContext = DataContext;

                        maskEditorContent.Content = content;
                    }
                    break;
                case CurMaskTabType.Effect:
                    {
                        uc = FindResource("maskEffectControl") as FrameworkElement;
                        if (uc != null)
                        {
                            uc.DataContext = DataContext;
                        }

                        maskEditorContent.Content = uc;
                    }
                    break;
                case CurMaskTabType.Content:
                    {
                        // The Content panel does the same with SourceElement.
                        MaskPanelContent content = FindResource("maskPanelContentControl") as MaskPanelContent;
                        if (content.sourceContent.Content == null)
                        {
                            content.sourceContent.Content = this.SourceElement;//防止属性编辑面板只能加载一次，导致function不能切换的问题
                        }
                        content.DataContext = DataContext;

                        maskEditorContent.Content = content;
                    }
                    break;
                case CurMaskTabType.MaskType:
                    {
                        uc = FindResource("maskTypeSetControl") as FrameworkElement;
                        if (uc != null)
                        {
                            uc.DataContext = DataContext;
                        }

                        maskEditorContent.Content = uc;
                    }
                    break;
            }
            // After any tab switch the first content row returns to auto height and the scrubber
            // and ruler grids are shown.
            contentGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Auto);

            scrubberGrid.Visibility = Visibility.Visible;
            rulerGrid.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// When the library is not yet showing project bins, the level popup opens so an entry can
        /// be chosen, and Ct_MouseUp then closes it and passes the chosen name; when it already is,
        /// the command runs with an empty name.
        /// </summary>
        private void OnProjectBinsClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;

            if (model.CurPanelSourceType != PanelSourceLibraryState.ProjectBins)
            {
                this.PART_LevelPopup.IsOpen = true;
                return;
            }

            model.PanelSourceCommand_ProjectBins(string.Empty);
        }

        
        /// <summary>
        /// Maps the clicked button's Name to a mask tab, logging a trace entry through
        /// UEIPCS.UEIPAdapter first. The new tab reaches RefreshEditorContent through
        /// OnModelPropertyChanged when the model reports the CurMaskTab change; an unknown button
        /// name does nothing.
        /// </summary>
        private void MaskTabButtonClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = DataContext as MaskEditorModel;

            Button button = sender as Button;

            if (model == null || button == null)
            {
                return;
            }

            if (button.Name == "maskCreateButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "Create");
                model.CurMaskTab = CurMaskTabType.Create;
            }
            else if (button.Name == "maskShapeButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "Shape");
                model.CurMaskTab = CurMaskTabType.Shape;
            }
            else if (button.Name == "maskEffectButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "Effect");
                model.CurMaskTab = CurMaskTabType.Effect;
            }
            else if (button.Name == "maskContentButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "Content");
                model.CurMaskTab = CurMaskTabType.Content;
            }
            else if (button.Name == "maskTypeButton")
            {
                UEIPCS.UEIPAdapter.Trace("MaskEditor", "MaskType");
                model.CurMaskTab = CurMaskTabType.MaskType;
            }
        }

        /// <summary>
        /// EffectListWidth and pointer position when a splitter drag begins; DragDelta and
        /// DragCompleted measure from these.
        /// </summary>
        private double _startWidth;
        private Point _startPt;
        /// <summary>
        /// Captures the mouse to the thumb so the drag keeps receiving input while the pointer is
        /// outside it.
        /// </summary>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            Mouse.Capture(sender as IInputElement);
            _startWidth = MaskEditorDefine.Instance.EffectListWidth;
            _startPt = Mouse.GetPosition(this);
        }

        /// <summary>
        /// The final width uses the thumb's total HorizontalChange with the same upper bound as
        /// DragDelta, then capture is released. Example: start 400, change +150, ActualWidth 800
        /// and MinKeyframeListWidth 300 give min(500, 550) = 500.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            MaskEditorDefine.Instance.EffectListWidth = Math.Min(ActualWidth - MaskEditorDefine.Instance.MinKeyframeListWidth, _startWidth + e.HorizontalChange);
            
            Mouse.Capture(null);
        }

        /// <summary>
        /// Live resizing measures the pointer's offset from the drag start within this control
        /// rather than the event's change; only an upper bound is applied, keeping
        /// MinKeyframeListWidth for the keyframe area.
        /// </summary>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Point loc = Mouse.GetPosition(this);

            MaskEditorDefine.Instance.EffectListWidth = Math.Min(ActualWidth - MaskEditorDefine.Instance.MinKeyframeListWidth, _startWidth + loc.X - _startPt.X);
        }

        /// <summary>
        /// Forwards leaving the effect library to the model.
        /// </summary>
        private void EffectLib_MouseLeave(object sender, MouseEventArgs e)
        {
            (DataContext as MaskEditorModel).OnEffectLibMouseLeave();
        }

        /// <summary>
        /// Decides on each move whether clicks go to keyframes or to the scrubber. Mouse-over marks
        /// are first cleared on every keyframe row. Unless the scrubber is being dragged, the point
        /// is hit-tested against the editor content: over a hovered keyframe item the scrubber and
        /// its grid stop taking hits, and so does the marquee canvas unless a press is in progress;
        /// over anything else all three take hits again.
        /// </summary>
        private void contentGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);

            for (int i = 0; i < keyframeControls.Count; i++)
            {
                Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil control = keyframeControls[i] as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil;
                control.ClearMouseOver();
            }

            if (scrubber.IsDragging)
            {
                return;
            }

            Point p = Mouse.GetPosition(maskEditorContent);
            HitTestResult result = VisualTreeHelper.HitTest(maskEditorContent, p);
            // Nothing under the pointer makes the scrubber hit-testable again but leaves the
            // canvas as it was.
            if (result == null || result.VisualHit == null)
            {
                scrubber.IsHitTestVisible = true;
                scrubberGrid.IsHitTestVisible = true;
                return;
            }

            Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil keyframeControl = VisualTree.FindParent<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(result.VisualHit);
            KeyframeControlItem hoveredItem = keyframeControl == null ? null : keyframeControl.GetHoveredItem();
            if (hoveredItem != null)
            {
                scrubber.IsHitTestVisible = false;
                scrubberGrid.IsHitTestVisible = false;

                if (!_isMouseDown)
                {
                    selectKeyFrameCanvas.IsHitTestVisible = false;
                }
            }
            else
            {
                scrubber.IsHitTestVisible = true;
                scrubberGrid.IsHitTestVisible = true;
                selectKeyFrameCanvas.IsHitTestVisible = true;
            }
        }

        /// <summary>
        /// The group flags are read from the event's original source, which carries CanGroup and
        /// CanUnGroup; any other source is ignored.
        /// </summary>
        private void OnGroupOrUnGroup(object sender, RoutedEventArgs e)
        {
            Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.GroupOrUnGroupEventArgs args = e.OriginalSource as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil.GroupOrUnGroupEventArgs;

            if (args != null)
            {
                MaskEditorModel model = this.DataContext as MaskEditorModel;
                model.CanGroup = args.CanGroup;
                model.CanUngroup = args.CanUnGroup;
            }
        }

        /// <summary>
        /// Recomputes group flags from the current selection: grouping is offered until a selected
        /// keyframe has a GroupID of zero or more, which switches to offering ungroup, and with one
        /// or no selected keyframes both are off. Example: three selected keyframes all with
        /// GroupID -1 give CanGroup true and CanUngroup false; if one has GroupID 2 the result
        /// flips.
        /// </summary>
        private void OnRefreshCanGroupAndCanUnGroup(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            model.CanGroup = true;
            model.CanUngroup = false;

            int selectedKeyframeCount = 0;
            foreach (var item in model.SelectKeyframeControl)
            {
                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (item as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
                selectedKeyframeCount += property.SelectedSubItem.Count;
                foreach (int selIndex in property.SelectedSubItem)
                {
                    if (property.GetParameterPoint(selIndex).GroupID >= 0)
                    {
                        model.CanGroup = false;
                        model.CanUngroup = true;
                    }
                }
            }

            if (selectedKeyframeCount <= 1)
            {
                model.CanGroup = model.CanUngroup = false;
            }
        }

        /// <summary>
        /// Element hosted by the Content tab panel, placed there the first time that panel's host
        /// slot is empty.
        /// </summary>
        public FrameworkElement SourceElement
        {
            get { return _sourceElement; }
            set { _sourceElement = value; }
        }

        private FrameworkElement _sourceElement;

        /// <summary>
        /// 取整个树形结构最顶层的bag
        /// </summary>
        private ValuePropertyBag GetRootPropertyBag(ValuePropertyBase bag)
        {
            while (bag.Parent != null)
            {
                bag = bag.Parent;
            }
            // Follows Parent links to the topmost node; the result is null if that node is not a
            // ValuePropertyBag.
            return bag as ValuePropertyBag;
        }

        /// <summary>
        /// Walks the bag tree depth first, clearing selection on every
        /// ExtendedParameterValueProperty at any depth; a null bag does nothing.
        /// </summary>
        private void UnSelectAll_mask(ValuePropertyBag bag)
        {
            if (bag == null)
            {
                return;
            }

            for (int i = 0; i < bag.Count; ++i)
            {
                ValuePropertyBag bag1 = bag[i] as ValuePropertyBag;
                if (bag1 != null)
                {
                    UnSelectAll_mask(bag1);
                }

                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = bag[i] as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;

                if (property != null)
                {
                    property.UnSelectAll(); 
                }
            }
        }

        /// <summary>
        /// True between a marquee press on the canvas and its release; contentGrid_PreviewMouseMove
        /// reads it to keep the canvas hit-testable during a drag.
        /// </summary>
        bool _isMouseDown = false;
        /// <summary>
        /// Starts a marquee selection. All keyframe rows lose their selection, and a 1x1
        /// white-outlined rectangle is placed at the press point unless one is already on the
        /// canvas; the press point is kept for MouseMove and MouseLeftButtonUp.
        /// </summary>
        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;

            List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);
            foreach (var item in keyframeControls)
            {
                Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil ctrl = item as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil;
                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (ctrl as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
                property.UnSelectAll();
            }

            Point loc = e.GetPosition(selectKeyFrameCanvas);

            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                Rectangle rect = new Rectangle();
                rect.Fill = new SolidColorBrush(Colors.Transparent);
                rect.StrokeThickness = 1;
                rect.Stroke = new SolidColorBrush(Colors.White);
                rect.Width = 1;
                rect.Height = 1;

                selectKeyFrameCanvas.Children.Add(rect);
                Canvas.SetLeft(rect, loc.X);
                Canvas.SetTop(rect, loc.Y);
            }
            _mouseDownPt = loc;

            // The mouse is captured, and the model's selection and SelectKeyframeRect cleared,
            // only when the press lands on something in the editor content; otherwise the
            // rectangle stays without capture.
            Point p = e.GetPosition(maskEditorContent);
            HitTestResult result = VisualTreeHelper.HitTest(maskEditorContent, p);
            if (result == null || result.VisualHit == null)
            {
                return;
            }

            selectKeyFrameCanvas.CaptureMouse();

            MaskEditorModel model = this.DataContext as MaskEditorModel;

            // Each row in the old selection list is unselected before the list is emptied.
            for (int i = 0; i < model.SelectKeyframeControl.Count; ++i)
            {
                model.SelectKeyframeControl[i].UnSelectAll();
            }
            model.SelectKeyframeControl.Clear();
            model.SelectKeyframeRect = new Rect();
        }

        /// <summary>
        /// Canvas position of the marquee press.
        /// </summary>
        Point _mouseDownPt;
        /// <summary>
        /// Resizes the marquee while a rectangle exists, normalising the two corners so dragging
        /// left or up still gives a positive size. Example: press at (100, 50) and pointer at (40,
        /// 80) give left 40, top 50, width 60, height 30.
        /// </summary>
        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                return;
            }

            Point loc = e.GetPosition(selectKeyFrameCanvas);

            Point ptS = new Point(Math.Min(loc.X, _mouseDownPt.X), Math.Min(loc.Y, _mouseDownPt.Y));
            Point ptE = new Point(Math.Max(loc.X, _mouseDownPt.X), Math.Max(loc.Y, _mouseDownPt.Y));

            Rectangle rect = selectKeyFrameCanvas.Children[0] as Rectangle;
            Canvas.SetLeft(rect, ptS.X);
            Canvas.SetTop(rect, ptS.Y);
            rect.Width = ptE.X - ptS.X;
            rect.Height = ptE.Y - ptS.Y;
        }

        /// <summary>
        /// Resolves the group bag of a property; rows with the same non-null result have keyframes
        /// selected together. Nodes whose CustomizedControlType is MaskSubProp, and nodes with no
        /// parent, have no group. Otherwise the walk climbs while the parent has one of the listed
        /// IDs or the grandparent exists and is not a MaskSubProp, so it stops below the root or
        /// below a MaskSubProp node. Example: property P in bag B in root R climbs once to B and
        /// stops there, since R has no parent, unless R has a listed ID.
        /// </summary>
        private ValuePropertyBag GetBag(ValuePropertyBase bag)
        {
            if (bag.CustomizedControlType == "MaskSubProp" || bag.Parent == null)
            {
                return null;
            }
            //在父类中找到最高级的ID
            while (bag.Parent != null && (bag.Parent.ID == "MaskShape_MultiPolygon"
                || bag.Parent.ID == "Mask Filter"
                || bag.Parent.ID == "MaskFunction"
                || bag.Parent.ID == "Mask Filter 2D"
                || (bag.Parent.Parent != null && bag.Parent.Parent.CustomizedControlType != "MaskSubProp")))
            {
                bag = bag.Parent;
            }
            return bag as ValuePropertyBag;
        }

        /// <summary>
        /// 自己找到subparameter的最外层ValuePropertyBag
        /// </summary>
        public ValuePropertyBag FindRootSubProp(ValuePropertyBase bag)
        {
            // Returns the nearest ancestor, starting from the parent, that is a ValuePropertyBag
            // with IsSubProp set, or null when no ancestor qualifies.
            ValuePropertyBase parent = bag.Parent;
            while (parent != null)
            {
                if (parent is ValuePropertyBag && (parent as ValuePropertyBag).IsSubProp)
                {
                    return parent as ValuePropertyBag;
                }

                parent = parent.Parent;
            }

            return null;
        }

        /// <summary>
        /// Finishes a marquee: every row whose on-canvas bounds meet the rectangle selects its
        /// keyframes within the rectangle's horizontal span, rows outside it are cleared, and the
        /// model's selection and group flags are set from the result. Nothing happens if no marquee
        /// rectangle exists.
        /// </summary>
        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (selectKeyFrameCanvas.Children.Count == 0)
            {
                return;
            }

            List<int> selectedIndexes = new List<int>();

            bool hitTest = false;
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            // The model's selection is dropped before the hit rows are gathered again.
            model.UnSelectAllKeyframeControl();

            Point loc = e.GetPosition(selectKeyFrameCanvas);

            Point ptS = new Point(Math.Min(loc.X, _mouseDownPt.X), Math.Min(loc.Y, _mouseDownPt.Y));
            Point ptE = new Point(Math.Max(loc.X, _mouseDownPt.X), Math.Max(loc.Y, _mouseDownPt.Y));

            Rectangle rect = selectKeyFrameCanvas.Children[0] as Rectangle;
            Canvas.SetLeft(rect, ptS.X);
            Canvas.SetTop(rect, ptS.Y);
            rect.Width = ptE.X - ptS.X;
            rect.Height = ptE.Y - ptS.Y;

            ValuePropertyBag groupBag = null;
            Rect rctangle = new Rect(ptS, ptE);
            if (Rect.Empty == rctangle)
            {
                return;
            }

            List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);
            IList<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil> selectedKeyframeControl = new List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>();
            int nCanGroup = 0;

            foreach (var ctrl in keyframeControls)
            {
                Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil control = ctrl as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil;
                if (control != null)
                {
                    // The row's origin is mapped into canvas coordinates so the marquee's x range
                    // can be made row-local. Example: a row origin at x 120 and a marquee from 150
                    // to 210 ask the row for keyframes between 30 and 90.
                    Point p = control.TranslatePoint(new Point(0, 0), selectKeyFrameCanvas);
                    Rect rectKeyframeContainer = new Rect(p, new Size((control as FrameworkElement).ActualWidth, (control as FrameworkElement).ActualHeight));
                    if (rectKeyframeContainer.IntersectsWith(rctangle))
                    {
                        hitTest = true;
                        selectedIndexes.AddRange(control.SelectKeyframes(rctangle.Left - p.X, rctangle.Right - p.X));
                        selectedKeyframeControl.Add(control);

                        Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty extendedProperty = (control as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;

                        // nCanGroup follows the hit rows in order: an Active row sets -1, a
                        // non-Active row after that sets 1, a row in a different group bag from
                        // earlier rows sets 1, and a row whose parent is MaskFunction or Mask
                        // Filter resets it to 0. A final value of 1 blocks the group spread below
                        // and turns both group flags off.
                        if (nCanGroup == -1 && extendedProperty.ID != "Active")
                        {
                            nCanGroup = 1;
                        }
                        if (extendedProperty.ID == "Active")
                        {
                            nCanGroup = -1;
                        }
                        if (null != groupBag && groupBag != GetBag(extendedProperty))
                        {
                            nCanGroup = 1;
                        }
                        if (extendedProperty.Parent != null)
                        {
                            if (extendedProperty.Parent.ID == "MaskFunction" || extendedProperty.Parent.ID == "Mask Filter")
                            {
                                nCanGroup = 0;
                            }
                        }
                        // groupBag keeps the last non-null bag among the hit rows.
                        groupBag = GetBag(extendedProperty) == null ? groupBag : GetBag(extendedProperty);
                    }
                    else
                    {
                        control.ClearSelect();
                    }
                }
            }

            // Indexes gathered from all hit rows are applied to every row in groupBag, so a
            // keyframe selected on one row selects the same positions on the other rows of its
            // group; this is skipped when nCanGroup is 1.
            foreach (var ctrl in keyframeControls)
            {
                Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil control = ctrl as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil;
                Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty extendedProperty = (control as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
                if (control != null && groupBag != null && groupBag == GetBag(extendedProperty) && nCanGroup != 1)
                {
                    control.SelectKeyframe(selectedIndexes);
                }
            }

            // The marquee is removed, the press state ends and mouse capture is released.
            selectKeyFrameCanvas.Children.Clear();
            _isMouseDown = false;
            selectKeyFrameCanvas.ReleaseMouseCapture();

            model.SelectKeyframeControl = selectedKeyframeControl;
            // When nCanGroup is not 1, grouping is offered only if some row was hit but no indexes
            // were gathered, and ungrouping only if indexes were gathered; at 1 both are off and
            // the selection is dropped again.
            model.CanGroup = nCanGroup == 1 ? false : true;
            model.CanUngroup = nCanGroup == 1 ? false : true;

            if (model.CanGroup)
            {
                model.CanGroup = hitTest && selectedIndexes.Count == 0;
            }
            if (model.CanUngroup)
            {
                model.CanUngroup = selectedIndexes.Count > 0;
            }

            if (nCanGroup == 1)
            {
                model.UnSelectAllKeyframeControl();
            }

        }

        /// <summary>
        /// Right-click on a keyframe: if the hovered item is not yet selected, the selection is
        /// replaced by it and, through GetBag, by the same indexes on the rows of its group bag,
        /// and the model list is rebuilt from rows holding a selection. An already selected item
        /// keeps the current selection. The row's context menu opens in both cases.
        /// </summary>
        private void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            Point p = Mouse.GetPosition(maskEditorContent);
            HitTestResult result = VisualTreeHelper.HitTest(maskEditorContent, p);
            if (result == null || result.VisualHit == null)
            {
                return;
            }

            Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil keyframeControl = VisualTree.FindParent<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(result.VisualHit);
            if (keyframeControl != null)
            {
                KeyframeControlItem hoveredItem = keyframeControl.GetHoveredItem();

                if (hoveredItem != null && !hoveredItem.IsSelected)
                {
                    MaskEditorModel model = this.DataContext as MaskEditorModel;
                    if (model != null)
                    {
                        model.UnSelectAllKeyframeControl();
                    }
                    List<int> selectedIndexes = keyframeControl.SelectMouseOverKeyframe();

                    //选上该点后，向上找到ValuePropertyBag
                    Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty extendedProperty = (keyframeControl as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
                    ValuePropertyBag groupBag = GetBag(extendedProperty);

                    List<DependencyObject> keyframeControls = VisualTree.FindAllChild<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>(this);
                    List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil> selectedKeyframeControl = new List<Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil>();
                    foreach (var ctrl in keyframeControls)
                    {
                        Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil control = ctrl as Braveren.RenroTia.EditorComponents.Util.KeyframeControlUtil;
                        Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty property = (control as FrameworkElement).DataContext as Braveren.RenroTia.EditorComponents.Util.ExtendedParameterValueProperty;
                        if (control != null && property != null)
                        {
                            if (selectedIndexes.Count > 0 && groupBag == GetBag(property) && groupBag != null)
                            {
                                control.SelectKeyframe(selectedIndexes);
                            }

                            // Any row already holding a selection joins the list, whether or not
                            // it was just changed.
                            if (property.SelectedSubItem.Count > 0 && !selectedKeyframeControl.Contains(control))
                            {
                                selectedKeyframeControl.Add(control);
                            }
                        }
                    }

                    if (model != null)
                    {
                        model.SelectKeyframeControl = selectedKeyframeControl;
                    }
                }

                (keyframeControl as FrameworkElement).ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// An effect name edit bubbling up from an EffectNameControl passes that control's
        /// ValuePropertyBag and its EditText to the model.
        /// </summary>
        private void OnEffectNameChanged(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            EffectNameControl ctl = e.OriginalSource as EffectNameControl;

            if (model == null || ctl == null)
            {
                return;
            }

            ValuePropertyBag bag = (ctl as FrameworkElement).DataContext as ValuePropertyBag;
            model.OnEffectNameChanged(bag, ctl.EditText);          
        }


        /// <summary>
        /// Element hosted by the Shape tab panel, placed there the first time that panel's host
        /// slot is empty.
        /// </summary>
        public FrameworkElement MaskObjectSourceElement
        {
            get { return _maskObjectSourceElement; }
            set { _maskObjectSourceElement = value; }
        }

        private FrameworkElement _maskObjectSourceElement;

        /// <summary>
        /// Apply hands off to ApplySelectedDbObjectIntoMaskObject on the model; nothing happens
        /// without a model.
        /// </summary>
        private void OnApplyBtnClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (model == null)
            {
                return;
            }

            model.ApplySelectedDbObjectIntoMaskObject();
        }

        /// <summary>
        /// Cancel sets the library source back to None and reapplies the filter for that state.
        /// </summary>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            MaskEditorModel model = this.DataContext as MaskEditorModel;

            if (model == null)
            {
                return;
            }

            model.CurPanelSourceType = PanelSourceLibraryState.None;
            model.SetPanelSourceLibraryFilter(model.CurPanelSourceType);
        }

        /// <summary>
        /// 删除脸部追踪轨迹
        /// </summary>
        private void OnDeleteFaceTrackingPath(object sender, RoutedEventArgs e)
        {
            // The range to delete is read from the FaceTrackingKeyframe that raised the event, as
            // DeleteStart and DeleteDuration.
            FaceTrackingKeyframe keyframeControl = e.OriginalSource as FaceTrackingKeyframe;
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            if (keyframeControl != null && model != null)
            {
                model.DeleteFaceKeyframes(keyframeControl.DeleteStart, keyframeControl.DeleteDuration);
            }
        }

        /// <summary>
        /// Picking an entry in the level popup closes it first, then runs the project bins command
        /// with the name from the clicked item's MaskEffectStruct; a click on an item without one
        /// only closes the popup.
        /// </summary>
        private void Ct_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.PART_LevelPopup.IsOpen = false;
            FrameworkElement sourceele = sender as FrameworkElement;
            if (sourceele == null)
            {
                return;
            }

            MaskEffectStruct fx = sourceele.DataContext as MaskEffectStruct;
            if (fx == null)
            {
                return;
            }

            MaskEditorModel model = this.DataContext as MaskEditorModel;
            model.PanelSourceCommand_ProjectBins(fx.Name);
        }

        /// <summary>
        /// Closes the library panel on a click outside the asset detail area while a subcategory is
        /// selected. A release on a category item inside an FxCategoriesControl is ignored, so
        /// choosing a category keeps the panel open.
        /// </summary>
        private void GridPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Source is FxCategoriesControl)
            {
                ListBoxItem listBoxItem = VisualTree.FindParent<ListBoxItem>(e.OriginalSource as DependencyObject);

                if (listBoxItem != null && listBoxItem.DataContext is EffectCategory)
                {
                    return;
                }
            }

            // The bounds test uses the grid's DesiredSize from its own origin, so the click point
            // is taken relative to assetListDetailGrid.
            Point pt = e.GetPosition(assetListDetailGrid);
            MaskEditorModel model = this.DataContext as MaskEditorModel;
            Rect rect = new Rect(0, 0, assetListDetailGrid.DesiredSize.Width, assetListDetailGrid.DesiredSize.Height);
            if (model.Categories != null && model.Categories.SelectedSubCategory != null && !rect.Contains(pt))
            {
                model.CurPanelSourceType = PanelSourceLibraryState.None;
                model.SetPanelSourceLibraryFilter(model.CurPanelSourceType);
            }
        }
    }
}
