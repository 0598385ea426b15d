/*
 * Draws one layer's timeline row from a template that holds a TimelinePanel, a body TimelineItem
 * and optional open and close items, and turns drags on those items into layer time changes. The
 * data context is a HierarchicalLayer. Its property changes add or remove the open and close
 * items, refresh the body tooltip, and show or hide a group shadow. Every time change and
 * selection request goes to MyModel, a LayerListModel. Before a drag the panel raises
 * PreChangedEvent, which takes a snapshot of current times. The duration handlers, and the handler
 * for start and duration together, combine that snapshot with the one dragged value. Motions can
 * only be updated once the template is applied, so both the data context handler and
 * OnApplyTemplate refresh them.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Util
{
    using System.Windows.Controls;
    using Braveren.AppFramework.WPF;

	[TemplatePart(Name = PART_Timelinepanel , Type = typeof(TimelinePanel))]
	[TemplatePart(Name = PART_BodyLayout, Type = typeof(TimelineItem))]
    [TemplatePart(Name = PART_OpenLayout, Type = typeof (TimelineItem))]
    [TemplatePart(Name = PART_CloseLayout, Type = typeof (TimelineItem))]
    public partial class TitleMotionTimelineControl : System.Windows.Controls.Control
	{
		#region Fields
		/// <summary>
		/// These names serve as template part names, resource keys and item names. The open, close
		/// and group shadow items are fetched from this control's Resources under these keys, and
		/// the drag handlers tell which item moved by comparing its Name with these constants.
		/// </summary>
		private const string PART_Timelinepanel = "PART_Timelinepanel";
        private const string PART_BodyLayout = "PART_BodyLayout";
        private const string PART_OpenLayout = "PART_OpenLayout";
        private const string PART_CloseLayout = "PART_CloseLayout";
        private const string PART_GroupShadow = "PART_GroupShadow";
        
        private TimelinePanel Timelinepanel;
        /// <summary>
        /// BodyLayout comes from the template. OpenLayout and CloseLayout stay null until the layer
        /// has that motion, and then hold the resource item placed in the panel.
        /// </summary>
        private TimelineItem BodyLayout;
        private TimelineItem OpenLayout;
        private TimelineItem CloseLayout;
        /// <summary>
        /// Translation applied to the button inside the body item. Its X is set to half the
        /// difference between the open and close widths.
        /// </summary>
        private System.Windows.Media.TranslateTransform _bodyButtonTT;
        
        private HierarchicalLayer _layerModel;
        private TimelineItem _groupShadow;
        
        /// <summary>
        /// Snapshot filled by OnPreChangedEvent; _origEndTime is body start plus body duration. The
        /// duration handlers, and the handler for start and duration together, read these values so
        /// that each request keeps the parts not being dragged at their pre-drag values.
        /// </summary>
        private double _origBodyStart;
        private double _origBodyDur;
        private double _origEndTime;
        private double _origCloseStart;
        private double _origCloseDur;
        private double _origOpenDur;
        #endregion
        #region DependencyProperties

        /// <summary>
        /// Owner of the layer list. It receives every time change and selection request, and its
        /// Adapter decides whether the group shadow is shown.
        /// </summary>
        public static readonly DependencyProperty MyModelProperty
            = DependencyProperty.Register("MyModel",
                                          typeof(LayerListModel),
                                          typeof(TitleMotionTimelineControl),
                                          new FrameworkPropertyMetadata(null, OnMyModelChanged));

        public LayerListModel MyModel
        {
            get { return (LayerListModel)GetValue(MyModelProperty); }
            set { SetValue(MyModelProperty, value); }
        }

        static void OnMyModelChanged(DependencyObject d,
                                     DependencyPropertyChangedEventArgs e)
        {
        }


        public static readonly DependencyProperty VisibleStartTimeProperty
            = DependencyProperty.Register("VisibleStartTime",
                                          typeof(double),
                                          typeof(TitleMotionTimelineControl),
                                          new FrameworkPropertyMetadata(0.0, OnVisibleStartTimeChanged));

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        static void OnVisibleStartTimeChanged(DependencyObject d,
                                     DependencyPropertyChangedEventArgs e)
        {
            var title = d as TitleMotionTimelineControl;
            if (title != null)
            {
                var timeline = title.Timelinepanel;
            }
        }


        public static readonly DependencyProperty VisibleTimespanProperty
            = DependencyProperty.Register("VisibleTimespan",
                                          typeof(double),
                                          typeof(TitleMotionTimelineControl),
                                          new FrameworkPropertyMetadata(0.0, OnVisibleTimespanChanged));

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        static void OnVisibleTimespanChanged(DependencyObject d,
                                     DependencyPropertyChangedEventArgs e)
        {
            var title = d as TitleMotionTimelineControl;
            if (title != null)
            {
                var timeline = title.Timelinepanel;
            }
        }
        #endregion
        #region Ctor

        public TitleMotionTimelineControl()
        {
            // The template is not yet applied here, so motions are brought up to date later in
            // OnApplyTemplate.
            InitializeComponent();
            DataContextChanged += TimelineControl_DataContextChanged;
        }
        #endregion
        #region Event Handlers

        private void OnContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // The menu is attached on first opening, and only when no menu is set yet; if the
            // resource is missing, the control stays without a menu.
            object rs = TryFindResource("TimelineControlContextMenu");
            if (rs != null && rs is ContextMenu && this.ContextMenu == null)
            {
                ContextMenu = rs as ContextMenu;
            }
        }

        private void TimelineControl_DataContextChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooks from the previous layer first, so a replaced layer no longer drives this
            // control.
            UnHookToModelPropertyChanged();

            this._layerModel = DataContext as HierarchicalLayer;
            if (this._layerModel == null)
            {
                return;
            }
            this._layerModel.PropertyChanged += OnlayerModelPropertyChanged;
            this._layerModel.ShutDownEvent += OnLayerShutDownEvent;
            // The panel stays null until the template is applied, and OnApplyTemplate then
            // performs this update itself.
            if (this.Timelinepanel != null)
            {
                this.UpdateMotions();
            }
        }

        /// <summary>
        /// Once the layer shuts down, the control stops listening, but _layerModel still refers to
        /// it.
        /// </summary>
        private void OnLayerShutDownEvent()
        {
            this.UnHookToModelPropertyChanged();
        }

        private void UnHookToModelPropertyChanged()
        {
            if (this._layerModel != null)
            {
                this._layerModel.PropertyChanged -= OnlayerModelPropertyChanged;
                this._layerModel.ShutDownEvent -= OnLayerShutDownEvent;
            }
        }

        private void OnlayerModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Before the template is applied there is no panel; OnApplyTemplate refreshes motions
            // and the group shadow itself.
            if (this._layerModel == null || this.Timelinepanel == null)
            {
                return;
            }
            // Only the three motion flags and Parent are acted on; other property names are
            // ignored.
            switch (e.PropertyName)
            {
                case "HasOpenMotion":
                    this.UpdateOpenMotion();
                    break;
                case "HasCloseMotion":
                    this.UpdateCloseMotion();
                    break;
                case "HasBodyMotion":
                    this.UpdateBodyMotion();
                    break;
                case "Parent":
                    this.UpdateGroupShadow();
                    break;
                default: 
                    break;
            }
        }

        private void UpdateMotions()
        {
            this.UpdateOpenMotion();
            this.UpdateCloseMotion();
            this.UpdateBodyMotion();
        }

        /// <summary>
        /// The size handler is detached before the item may be replaced or removed. It is
        /// reattached only while the layer has an open motion, so the current item carries at most
        /// one subscription.
        /// </summary>
        private void UpdateOpenMotion()
        {
            if (this.OpenLayout != null)
            {
                this.OpenLayout.SizeChanged -= this.OnOpenLayout_SizeChanged;
            }

            if (this._layerModel != null)
            {
                AddRemoveMotion(ref this.OpenLayout, PART_OpenLayout, this._layerModel.HasOpenMotion);
            }

            if (this._layerModel != null && _layerModel.HasOpenMotion && this.OpenLayout != null)
            {
                this.OpenLayout.SizeChanged += this.OnOpenLayout_SizeChanged;
            }

            // Runs even when the item did not change, so the body button offset always reflects
            // the current widths.
            this.CalculateBodyButtonOffset();
        }

        /// <summary>
        /// Only width feeds the offset, so height-only changes are ignored.
        /// </summary>
        private void OnOpenLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                this.CalculateBodyButtonOffset();
            }
        }
        
        /// <summary>
        /// Mirrors UpdateOpenMotion for the close item and its width handler.
        /// </summary>
        private void UpdateCloseMotion()
        {
            if (this.CloseLayout != null)
            {
                this.CloseLayout.SizeChanged -= this.OnCloseLayout_SizeChanged;
            }

            if (this._layerModel != null)
            {
                AddRemoveMotion(ref this.CloseLayout, PART_CloseLayout, this._layerModel.HasCloseMotion);
            }

            if (this._layerModel != null && this._layerModel.HasCloseMotion && this.CloseLayout != null)
            {
                this.CloseLayout.SizeChanged += this.OnCloseLayout_SizeChanged;
            }

            this.CalculateBodyButtonOffset();
        }

        private void OnCloseLayout_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                this.CalculateBodyButtonOffset();
            }
        }

        /// <summary>
        /// Shifts the body button by half of the open width minus the close width, counting a
        /// missing part as 0. For example, open 40 and close 20 give X = 10; open 40 with no close
        /// motion gives X = 20; close 30 alone gives X = -15.
        /// </summary>
        private void CalculateBodyButtonOffset()
        {
            if (this._layerModel == null)
            {
                return;
            }

            double openWidth = 0;
            double closeWidth = 0;

            if (this._layerModel.HasOpenMotion && this.OpenLayout != null)
            {
                openWidth = this.OpenLayout.ActualWidth;
            }
            if (this._layerModel.HasCloseMotion && this.CloseLayout != null)
            {
                closeWidth = this.CloseLayout.ActualWidth;
            }

            double difference = (openWidth - closeWidth) / 2.0;

            // The transform stays null until OnApplyTemplate finds a button in the body content.
            if (this._bodyButtonTT != null)
            {
                this._bodyButtonTT.X = difference;
            }
        }

        /// <summary>
        /// Reached only once the panel exists, which OnApplyTemplate sets together with BodyLayout.
        /// </summary>
        private void UpdateBodyMotion()
        {
            if (this._layerModel != null && this._layerModel.HasBodyMotion)
            {
                // The custom tooltip is attached once, and afterwards only its content is replaced
                // with the body motion's name.
                if (!(this.BodyLayout.ToolTip is CustomToolTip))
                {
                    this.BodyLayout.AttachToolTip();
                }
                
                CustomToolTipService.SetContent(this.BodyLayout, this._layerModel.BodyMotionName);
            }
            else
            {
                // Without a body motion, the tooltip is removed entirely.
                this.BodyLayout.ToolTip = null;
            }
        }

        /// <summary>
        /// A layer without a parent leaves the panel untouched. Otherwise the shadow is shown
        /// unless the layer is a leaf directly under the scene reported by the adapter's titler.
        /// </summary>
        private void UpdateGroupShadow()
        {
            if (this._layerModel == null || this._layerModel.Parent == null)
            {
                return;
            }

            // The shadow item is fetched from resources once and then reused.
            if (this._groupShadow == null)
            {
                this._groupShadow = this.Resources[PART_GroupShadow] as TimelineItem;
            }

            if (this.MyModel == null)
            {
                return;
            }

            if (this.MyModel.Adapter == null)
            {
                return;
            }

            // The scene returned by GetScene is compared with the parent's ID. A leaf whose parent
            // is that scene loses the shadow, and every other layer with a parent gets it.
            if (this.MyModel.Adapter.Titler.GetScene() == this._layerModel.Parent.ID && this._layerModel.IsLeafNode)
            {
                if (this.Timelinepanel.Children.Contains(this._groupShadow))
                {
                    this.Timelinepanel.Children.Remove(this._groupShadow);
                }
            }
            else
            {
                if (!this.Timelinepanel.Children.Contains(this._groupShadow))
                {
                    // Inserted at position 0, so the panel draws it before the open, body and
                    // close items.
                    this.Timelinepanel.Children.Insert(0, this._groupShadow);
                }
            }
        }

        /// <summary>
        /// Adds the resource item for a part when its motion appears and removes it when the motion
        /// goes. The result is written back through ref, so the field always matches what is in the
        /// panel. When the state already matches, nothing changes.
        /// </summary>
        private void AddRemoveMotion(ref TimelineItem Item,  string PartName, bool HasMotion)
        {
            if (HasMotion && Item == null)
            {
                Item = this.Resources[PartName] as TimelineItem;
                this.Timelinepanel.Children.Add(Item);
            }
            if (!HasMotion && Item != null)
            {
                this.Timelinepanel.Children.Remove(Item);
                Item = null;
            }
        }
        #endregion
        #region Event Handlers For ChangeItemParameters

        public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Handlers on the previous panel are detached before the new one is looked up, so
			// reapplying a template leaves no duplicate subscriptions.
			if (Timelinepanel != null)
            {
				Timelinepanel.StartChangedEvent -= OnStartChangedEvent;
				Timelinepanel.DurationChangedEvent -= OnDurationChangedEvent;
				Timelinepanel.StartAndDurationChangedEvent -= OnStartAndDurationChangedEvent;
                Timelinepanel.PreChangedEvent -= OnPreChangedEvent;
            }

            // The template must contain this panel and the body item: the handler wiring and the
            // body content check dereference them directly.
            Timelinepanel = Template.FindName(PART_Timelinepanel, this) as TimelinePanel;

			Timelinepanel.StartChangedEvent += OnStartChangedEvent;
			Timelinepanel.DurationChangedEvent += OnDurationChangedEvent;
			Timelinepanel.StartAndDurationChangedEvent += OnStartAndDurationChangedEvent;
            Timelinepanel.PreChangedEvent += OnPreChangedEvent;

            BodyLayout = Template.FindName(PART_BodyLayout, this) as TimelineItem;

            // Removing before adding keeps a single right-click subscription however often the
            // template is applied.
            this.MouseRightButtonDown -= TimelineControl_MouseRightButtonDown;
            this.MouseRightButtonDown += TimelineControl_MouseRightButtonDown;

            if (BodyLayout.Content is FrameworkElement)
            {
                Button ClipNameButton = null;
                // The Button returned by FindChild receives the translate transform that
                // CalculateBodyButtonOffset later moves.
                ClipNameButton = (BodyLayout.Content as FrameworkElement).FindChild<Button>(true);
                if (ClipNameButton != null)
                {
                    // The transform object is created once here and is then updated in place by
                    // CalculateBodyButtonOffset.
                    ClipNameButton.RenderTransformOrigin = new Point(0, 0);
                    this._bodyButtonTT = new System.Windows.Media.TranslateTransform(0, 0);
                    ClipNameButton.RenderTransform = this._bodyButtonTT;
                }
            }

            // With the template in place, the motions and the shadow, which were skipped while the
            // panel was null, are brought up to date.
            this.UpdateMotions();
            this.UpdateGroupShadow();
        }
        
        /// <summary>
        /// Runs before a drag changes any values, so the later handlers compute against the layout
        /// as it was before the drag.
        /// </summary>
        private void OnPreChangedEvent(TimelineItem Element)
		{
            // store current values. Used later when decided how this change will affect the other properties
            if (_layerModel == null)
            {
                return;
            }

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
                _origBodyStart = 0.0;
            }

            // Body start and duration are read in every case. For example, a body at 2.0 lasting
            // 5.0 gives _origEndTime 7.0.
            _origBodyStart = TimelinePanel.GetStartTime(BodyLayout);
            _origBodyDur = TimelinePanel.GetDuration(BodyLayout);

            _origEndTime = _origBodyStart + _origBodyDur;
        }

        /// <summary>
        /// Moves the whole layer. A drag on the open or body item sets the body start directly,
        /// while a drag on the close item sets the end time and derives the body start back from
        /// the body duration. Items with other names are ignored.
        /// </summary>
        private void OnStartChangedEvent(TimelineItem Element, double NewStart, double DeltaTime, bool SimulateOn)
		{
            double OpenDur = 0.0;

            if (_layerModel == null)
            {
                return;
            }
            if (_layerModel.HasOpenMotion)
            {
                OpenDur = TimelinePanel.GetDuration(OpenLayout);
            }
            double CloseDur = 0.0;
            if (_layerModel.HasCloseMotion)
            {
                CloseDur = TimelinePanel.GetDuration(CloseLayout);
            }

            double NewBodyStart = 0.0;
            double NewEndTime = 0.0;
            if (Element.Name == PART_BodyLayout || Element.Name == PART_OpenLayout)
            {
                NewBodyStart = NewStart;
                NewEndTime = NewBodyStart + TimelinePanel.GetDuration(BodyLayout);
            }
            else if (Element.Name == PART_CloseLayout)
            {
                // For example, a close item moved to start at 8.0, with close duration 1.5 and
                // body duration 5.0, gives an end time of 9.5 and a body start of 4.5.
                NewEndTime = NewStart + CloseDur;
                NewBodyStart = NewEndTime - TimelinePanel.GetDuration(BodyLayout);
            }
            else
            {
                return;
            }
            // Open and close durations here are read from the items at drag time, not from the
            // snapshot.
            bool Success = this.MyModel.ChangeLayerTime(DeltaTime, NewBodyStart, NewEndTime, OpenDur, CloseDur, this._layerModel, SimulateOn, TimeChangeTypes.Translation);
        }

        /// <summary>
        /// Resizes one part. The open item changes only the open duration, while the body and close
        /// items change the end time, measured from the snapshot's body start or close start. Every
        /// other value comes from the snapshot.
        /// </summary>
        private void OnDurationChangedEvent(TimelineItem Element, double TimeChange, double NewDuration, bool SimulateOn)
        {
            if (_layerModel == null)
            {
                return;
            }

            if (Element.Name == PART_OpenLayout)
            {
                bool Success = this.MyModel.ChangeLayerTime(TimeChange, _origBodyStart, _origEndTime, NewDuration, _origCloseDur, this._layerModel, SimulateOn, TimeChangeTypes.OpenDuration);
            }
            else if (Element.Name == PART_BodyLayout)
            {
                // For example, a body starting at 2.0 resized to 6.0 gives an end time of 8.0.
                double NewEndTime = _origBodyStart + NewDuration;
                bool Success = this.MyModel.ChangeLayerTime(TimeChange, _origBodyStart, NewEndTime, _origOpenDur, _origCloseDur, this._layerModel, SimulateOn, TimeChangeTypes.EndTime);
            }
            else if (Element.Name == PART_CloseLayout)
            {
                // For example, a close item starting at 7.0 resized to 2.0 gives an end time of
                // 9.0.
                double NewEndTime = _origCloseStart + NewDuration;
                bool Success = this.MyModel.ChangeLayerTime(TimeChange, _origBodyStart, NewEndTime, _origOpenDur, _origCloseDur, this._layerModel, SimulateOn, TimeChangeTypes.EndTime);
            }
        }

        /// <summary>
        /// Edits start and duration together. For the open or body item, the start moves to
        /// NewStart while the snapshot end time stays. For the close item, only the close duration
        /// changes.
        /// </summary>
        private void OnStartAndDurationChangedEvent(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn)
        {
            if (_layerModel == null)
            {
                return;
            }
            if (Element.Name == PART_OpenLayout || Element.Name == PART_BodyLayout)
            {
                bool Success = this.MyModel.ChangeLayerTime(TimeChange, NewStart, _origEndTime, _origOpenDur, _origCloseDur, this._layerModel, SimulateOn, TimeChangeTypes.StartTime);
            }
            else if (Element.Name == PART_CloseLayout)
            {
                bool Success = this.MyModel.ChangeLayerTime(TimeChange, _origBodyStart, _origEndTime, _origOpenDur, NewDuration, this._layerModel, SimulateOn, TimeChangeTypes.CloseDuration);
            }
        }
        #endregion

        /// <summary>
        /// A right click selects this layer through MyModel, unless there is no layer or it is
        /// already selected.
        /// </summary>
        private void TimelineControl_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this._layerModel == null || this._layerModel.IsSelected)
            {
                return;
            }
            MyModel.SelectLayer(this._layerModel);
        }
    }
}
