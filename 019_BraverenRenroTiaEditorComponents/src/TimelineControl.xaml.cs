using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;  /* for Property Notify changed */
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for TimelineControl.xaml
    /// </summary>
    [TemplatePart(Name = "PART_Timelinepanel", Type = typeof(TimelinePanel))]
    [TemplatePart(Name = "PART_BodyLayout", Type = typeof(TimelineItem))]
    [TemplatePart(Name = "PART_CloseLayout", Type = typeof(TimelineItem))]
    [TemplatePart(Name = "PART_OpenLayout", Type = typeof(TimelineItem))]
    public partial class TimelineControl : Control
    {

        #region Template definitions

        private const string PART_Timelinepanel = "PART_Timelinepanel";
        private const string PART_BodyLayout = "PART_BodyLayout";
        private const string PART_OpenLayout = "PART_OpenLayout";
        private const string PART_CloseLayout = "PART_CloseLayout";
        private const string PART_GroupShadow = "PART_GroupShadow";

        private TimelinePanel Timelinepanel;
        private TimelineItem BodyLayout;
        private TimelineItem OpenLayout;
        private TimelineItem CloseLayout;
        private TranslateTransform _bodyButtonTT;   // TranslateTransform for moving body's button
        private HierarchicalLayer _layerModel;
        private TimelineItem _groupShadow;

        #endregion
        #region Local Persistant Variables

        private double _origBodyStart;
        private double _origBodyDur;
        private double _origEndTime;
        private double _origCloseStart;
        private double _origCloseDur;
        private double _origOpenDur;

        #endregion

        #region Dependency Attributes

        public static readonly DependencyProperty MyModelProperty =
                DependencyProperty.Register("MyModel", typeof(LayerListModel), typeof(TimelineControl),
                                            new FrameworkPropertyMetadata(null, OnMyModelChanged));
        public LayerListModel MyModel
        {
            get { return (LayerListModel)GetValue(MyModelProperty); }
            set { SetValue(MyModelProperty, value); }
        }

        private static void OnMyModelChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            // don't need OnMyModelChanged
        }
        #region VisibleStartTime

        public static readonly DependencyProperty VisibleStartTimeProperty =
                DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(TimelineControl),
                                            new FrameworkPropertyMetadata(0.0, OnVisibleStartTimeChanged));
        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        private static void OnVisibleStartTimeChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
        #region VisibleTimespan

        public static readonly DependencyProperty VisibleTimespanProperty =
                DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(TimelineControl),
                                            new FrameworkPropertyMetadata(0.0, OnVisibleTimespanChanged));

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        private static void OnVisibleTimespanChanged(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion

        #endregion

        public TimelineControl()
        {
            InitializeComponent();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(TimelineControl_DataContextChanged);
        }

        /// <summary>
        /// Find the Context menu defined in resources, and apply it at this point in the visual tree
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The menu is assigned only the first time; later openings keep the already assigned
            // menu.
            object r = this.TryFindResource("TimelineControlContextMenu");
            if (r != null && r is ContextMenu && this.ContextMenu == null)
            {
                this.ContextMenu = r as ContextMenu;
            }
        }

        /// <summary>
        /// When this control is given a new Data context then
        /// Hook up to the model changes
        /// </summary>
        void TimelineControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach from the previous layer first so an old layer cannot keep driving this
            // control.
            UnHookToModelPropertyChanged();
            // A data context that is not a HierarchicalLayer leaves the control with no layer
            // model, and the change handlers then do nothing.
            _layerModel = this.DataContext as HierarchicalLayer;
            if (_layerModel == null)
                return;
            _layerModel.PropertyChanged += new PropertyChangedEventHandler(OnlayerModelPropertyChanged);
            _layerModel.ShutDownEvent += new HierarchicalLayerShutdown(OnLayerShutDownEvent);
            if (Timelinepanel != null)
            {
                UpdateMotions();
                UpdateGroupShadow();
            }
        }
        /// <summary>
        /// When the Layer gets shut down, we won't need any more data
        /// </summary>
        void OnLayerShutDownEvent()
        {
            // After shutdown the layer's bindings reset, raising property changes that would
            // otherwise rebuild the motion parts again.
            UnHookToModelPropertyChanged(); // to avoid double calls for Open/Close/Body motion updates
        }
        /// <summary>
        /// Keeps us from the numerous re-evaluations involved in having
        /// a shut down layer reset bindings to a null parent
        /// </summary>
        private void UnHookToModelPropertyChanged()
        {
            if (_layerModel != null)
            {
                // Removal works with a new delegate instance because delegates compare by target
                // and method.
                _layerModel.PropertyChanged -= new PropertyChangedEventHandler(OnlayerModelPropertyChanged);
                _layerModel.ShutDownEvent -= new HierarchicalLayerShutdown(OnLayerShutDownEvent);
            }
        }

        void OnlayerModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_layerModel == null)
                return;

            switch (e.PropertyName)
            {
                case "HasOpenMotion":
                    {
                        UpdateOpenMotion();
                        break;
                    }
                case "HasCloseMotion":
                    {
                        UpdateCloseMotion();
                        break;
                    }
                case "HasBodyMotion":
                    {
                        UpdateBodyMotion();
                        break;
                    }
                // Scene membership decides whether the group shadow is shown, so it is recomputed
                // on a parent change.
                case "Parent":
                    {
                        // Only occurs when a layer changes Scenes, like user picking a new Parent scene
                        // Or possibly when a layer gets shut down
                        UpdateGroupShadow();
                        break;
                    }
            }
        }

        private void UpdateMotions()
        {
            UpdateOpenMotion();
            UpdateCloseMotion();
            UpdateBodyMotion();
        }

        private void UpdateOpenMotion()
        {
            // Remove SizeChanged handler if it is attached
            if (OpenLayout != null)
            {
                // Detached before AddRemoveMotion may replace or null the part, so no stale
                // handler stays attached.
                OpenLayout.SizeChanged -= new SizeChangedEventHandler(OnOpenLayout_SizeChanged);
            }

            // If we have a motion then add it to the timeline
            AddRemoveMotion(ref OpenLayout, PART_OpenLayout, _layerModel.HasOpenMotion);

            // If we have a motion then add an event handler for size changed
            // This will happen when the duration is changed by the user and updated in the title
            if (_layerModel.HasOpenMotion && OpenLayout != null)
            {
                OpenLayout.SizeChanged += new SizeChangedEventHandler(OnOpenLayout_SizeChanged);
            }

            // Runs even when the open motion was removed, moving the body button back by the
            // now-zero open width.
            CalculateBodyButtonOffset();
        }

        // If the Open Motion layout changes then we need to update the body motion button
        // susch that the button always appears centered on the "body" in timeline view
        private void OnOpenLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width shifts the body button, so height-only changes are ignored.
            if (e.WidthChanged)
            {
                CalculateBodyButtonOffset();
            }
        }

        private void UpdateCloseMotion()
        {
            if (CloseLayout != null)
            {
                CloseLayout.SizeChanged -= new SizeChangedEventHandler(OnCloseLayout_SizeChanged);
            }

            AddRemoveMotion(ref CloseLayout, PART_CloseLayout, _layerModel.HasCloseMotion);

            if (_layerModel.HasCloseMotion && CloseLayout != null)
            {
                CloseLayout.SizeChanged += new SizeChangedEventHandler(OnCloseLayout_SizeChanged);
            }

            CalculateBodyButtonOffset();
        }

        // If the Close Motion layout changes then we need to update the body motion button
        // susch that the button always appears centered on the "body" in timeline view
        private void OnCloseLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                CalculateBodyButtonOffset();
            }
        }

        // In order to make the body motion button appear in the center of the body layout
        // we must move the button by half the (durations of the open and close motions)
        private void CalculateBodyButtonOffset()
        {
            double openDur = 0.0;
            double closeDur = 0.0;

            if (_layerModel.HasOpenMotion && OpenLayout != null)
            {
                openDur = OpenLayout.ActualWidth;
            }
            if (_layerModel.HasCloseMotion && CloseLayout != null)
            {
                closeDur = CloseLayout.ActualWidth;
            }

            // Shifts the button by half the width difference; open 40 and close 20 pixels give a
            // shift of 10 to the right.
            double shift = (openDur - closeDur) / 2;
            if (_bodyButtonTT != null)
            {
                _bodyButtonTT.X = shift;
            }
        }


        private void UpdateBodyMotion()
        {
            if (_layerModel.HasBodyMotion)
            {
                // The custom tooltip is attached once; later updates only change its text to the
                // current motion name.
                if (!(BodyLayout.ToolTip is CustomToolTip))
                {
                    BodyLayout.AttachToolTip();
                }
                CustomToolTipService.SetContent(BodyLayout, _layerModel.BodyMotionName);
            }
            else
            {
                BodyLayout.ToolTip = null;
            }
        }

        /// <summary>
        /// This is the green line retangle
        /// </summary>
        private void UpdateGroupShadow()
        {
            // A layer without a parent, for example after shutdown, leaves the shadow as it is.
            if (_layerModel.Parent == null)
                return;

            if (_groupShadow == null)
            {
                _groupShadow = this.Resources[TimelineControl.PART_GroupShadow] as TimelineItem;
            }
            if (MyModel == null)
                return;

            if (MyModel.Adapter == null)
                return;

            // The shadow is hidden only for a leaf layer directly in the current scene; any other
            // layer shows it.
            if (MyModel.Adapter.Titler.GetScene() == _layerModel.Parent.ID && _layerModel.IsLeafNode)
            {
                if (Timelinepanel.Children.Contains(_groupShadow))
                {
                    Timelinepanel.Children.Remove(_groupShadow);
                }
            }
            else
            {
                if (!Timelinepanel.Children.Contains(_groupShadow))
                {
                    // Inserted at index 0 so it sits under the motion parts in the panel's
                    // z-order.
                    Timelinepanel.Children.Insert(0, _groupShadow);
                }
            }
        }

        /// <summary>
        /// The parts are shared items from the control's resources; only one instance of each can
        /// be in the panel at a time.
        /// </summary>
        private void AddRemoveMotion(ref TimelineItem Item, string PartName, bool HasMotion)
        {
            if (HasMotion && Item == null)
            {
                Item = Resources[PartName] as TimelineItem;
                Timelinepanel.Children.Add(Item);
            }
            if (HasMotion == false && Item != null)
            {
                Timelinepanel.Children.Remove(Item);
                Item = null;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Detach from the previous panel when the template is reapplied so a drag does not
            // raise events on two panels.
            if (Timelinepanel != null)
            {
                Timelinepanel.StartChangedEvent -= OnStartChangedEvent;
                Timelinepanel.DurationChangedEvent -= OnDurationChangedEvent;
                Timelinepanel.StartAndDurationChangedEvent -= OnStartAndDurationChangedEvent;
                Timelinepanel.PreChangedEvent -= OnPreChangedEvent;
            }
            Timelinepanel = Template.FindName(PART_Timelinepanel, this) as TimelinePanel;
            Timelinepanel.StartChangedEvent += new StartChangedHandler(OnStartChangedEvent);
            Timelinepanel.DurationChangedEvent += new DurationChangedHandler(OnDurationChangedEvent);
            Timelinepanel.StartAndDurationChangedEvent += OnStartAndDurationChangedEvent;
            Timelinepanel.PreChangedEvent += new PreChangedHandler(OnPreChangedEvent);

            BodyLayout = Template.FindName(PART_BodyLayout, this) as TimelineItem;

            // Removing before adding keeps repeated template applications from stacking the
            // handler.
            this.MouseRightButtonDown -= TimelineControl_MouseRightButtonDown;
            this.MouseRightButtonDown += TimelineControl_MouseRightButtonDown;

            // Find The body's button ~ so we can move it as needed
            if (BodyLayout.Content is FrameworkElement)
            {
                Button btn = VisualTree.FindChild<Button>((BodyLayout.Content as FrameworkElement), true);

                if (btn != null)
                {
                    // The origin is the top left and the transform starts at zero, so only
                    // CalculateBodyButtonOffset moves the button.
                    btn.RenderTransformOrigin = new Point(0.0, 0.0);
                    _bodyButtonTT = new TranslateTransform(0, 0);
                    btn.RenderTransform = _bodyButtonTT;
                }
            }

            // Runs after the panel and body part are found because the motion updates add to and
            // read from them.
            if (_layerModel == null)
                return;
            UpdateMotions();
            UpdateGroupShadow();
        }

        /// <summary>
        /// Need to know original times and durations
        /// </summary>
        /// <param name="Element"></param>
        void OnPreChangedEvent(TimelineItem Element)
        {
            // Snapshots the layout before a drag so the duration handlers can rebuild times from
            // the original values, not from partly updated ones.
            if (_layerModel.HasOpenMotion)
            {
                _origOpenDur = TimelinePanel.GetDuration(OpenLayout);
            }
            else
            {
                _origOpenDur = 0.0;
            }

            if (_layerModel.HasCloseMotion)
            {

                _origCloseDur = TimelinePanel.GetDuration(CloseLayout);
                _origCloseStart = TimelinePanel.GetStartTime(CloseLayout);
            }
            else
            {
                _origCloseDur = 0.0;
                _origBodyStart = 0;
            }
            _origBodyStart = TimelinePanel.GetStartTime(BodyLayout);
            _origBodyDur = TimelinePanel.GetDuration(BodyLayout);

            // End of the body as it was before the drag; for a start of 2 and a duration of 5 this
            // is 7.
            _origEndTime = _origBodyStart + _origBodyDur;
        }

        /// <summary>
        /// When our motion elements start changed, then signal our
        /// parents to redo our times
        /// </summary>
        private void OnStartChangedEvent(TimelineItem Element, double NewStart, double DeltaTime, bool SimulateOn)
        {
            double openDur = 0.0;
            if (_layerModel == null)
                return;
            if (_layerModel.HasOpenMotion)
            {
                openDur = TimelinePanel.GetDuration(OpenLayout);
            }

            double closeDur = 0.0;
            if (_layerModel.HasCloseMotion)
            {
                closeDur = TimelinePanel.GetDuration(CloseLayout);
            }

            double startTime;
            double endTime;

            // Dragging the open motion or the body moves the whole layer from the new start,
            // keeping the body duration.
            if (Element.Name == TimelineControl.PART_BodyLayout || (Element.Name == TimelineControl.PART_OpenLayout))
            {
                startTime = NewStart;
                endTime = startTime + TimelinePanel.GetDuration(BodyLayout);
            }
            else if (Element.Name == TimelineControl.PART_CloseLayout)
            {
                // Dragging the close motion places the end at its new start plus its length and
                // derives the start back from the body length.
                endTime = NewStart + closeDur;
                startTime = endTime - TimelinePanel.GetDuration(BodyLayout);
            }
            else
                return;

            MyModel.ChangeLayerTime(DeltaTime, startTime, endTime, openDur, closeDur, _layerModel, SimulateOn, TimeChangeTypes.Translation);
        }

        private void OnDurationChangedEvent(TimelineItem Element, double TimeChange, double NewDuration, bool SimulateOn)
        {
            if (_layerModel == null)
                return;

            if (Element.Name == TimelineControl.PART_OpenLayout)
            {
                // body start and duration stays the same. Just need to change the open motion duration
                MyModel.ChangeLayerTime(TimeChange, _origBodyStart, _origEndTime, NewDuration, _origCloseDur, _layerModel, SimulateOn, TimeChangeTypes.OpenDuration);
            }
            else if (Element.Name == TimelineControl.PART_BodyLayout)
            {
                // Resizing the body keeps its original start; start 2 and new duration 6 give an
                // end time of 8.
                double newEndTime = _origBodyStart + NewDuration;
                MyModel.ChangeLayerTime(TimeChange, _origBodyStart, newEndTime, _origOpenDur, _origCloseDur, _layerModel, SimulateOn, TimeChangeTypes.EndTime);
            }
            else if (Element.Name == TimelineControl.PART_CloseLayout)
            {
                // Resizing the close motion moves the end to the original close start plus the new
                // duration.
                double newEndTime = _origCloseStart + NewDuration;
                MyModel.ChangeLayerTime(TimeChange, _origBodyStart, newEndTime, _origOpenDur, _origCloseDur, _layerModel, SimulateOn, TimeChangeTypes.EndTime);
            }
        }

        private void OnStartAndDurationChangedEvent(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn)
        {
            if (_layerModel == null)
                return;

            if (Element.Name == TimelineControl.PART_OpenLayout || (Element.Name == TimelineControl.PART_BodyLayout))
            {
                // Resizing from the left edge moves the start and keeps the original end time.
                MyModel.ChangeLayerTime(TimeChange, NewStart, _origEndTime, _origOpenDur, _origCloseDur, _layerModel, SimulateOn, TimeChangeTypes.StartTime);
            }
            else if (Element.Name == TimelineControl.PART_CloseLayout)
            {
                MyModel.ChangeLayerTime(TimeChange, _origBodyStart, _origEndTime, _origOpenDur, NewDuration, _layerModel, SimulateOn, TimeChangeTypes.CloseDuration);
            }
        }

        /// <summary>
        /// Select this layer if it isn't already Selected
        /// </summary>
        private void TimelineControl_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (_layerModel == null)
                return;

            // Right-clicking an already selected layer leaves the selection untouched.
            if (_layerModel.IsSelected)
                return;
            // Don't want to increment simulation counter here, so the
            // last command sent will still get undone later, we are just selecting the right layer.
            MyModel.SelectLayer(_layerModel);
        }
    }
}
