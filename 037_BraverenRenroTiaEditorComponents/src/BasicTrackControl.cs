using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using Braveren.TaltaNia;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using System.Windows.Shapes;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using EditActions = Braveren.RenroTia.Api.EditActions;
using System.Windows.Input;
using System.Linq;
using ICommand = System.Windows.Input.ICommand;
using FontFamily = System.Windows.Media.FontFamily;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// WPF version of the TrackControl control.
    /// </summary>
    /// <remarks>This control is a tightly packaged bundle of behavior and rendering logic meant to
    /// draw a track of the MasterComposition.</remarks>
    public partial class BasicTrackControl : BasicSelectionControl, IBasicControlInfo
    {
        /// <summary>
        /// Static, so every track control shares one value: it holds the timeline time under the
        /// mouse when a context menu last opened on any track, and ExecuteCloseGap and
        /// IsBetweenClip read it afterwards.
        /// </summary>
        static MTime mouseDownTime = 0;

        private ModelCommand _pasteCommand;
        /// <summary>
        /// Start/end pairs for the clips on a virtual track, rebuilt by GetVirtualTrackInfo and
        /// consumed by DrawVirtualTrackRectangle, which also appends one extra segment to it.
        /// </summary>
        private List<Segment> Rectangles;
        /// <summary>
        /// Striped fill shared by every rectangle this control draws; it is built once in the
        /// constructor.
        /// </summary>
        private LinearGradientBrush SkinBrush;
        /// <summary>
        /// Backing values for the 34-point overlay; Refresh34PointDragRect sets them from
        /// Sequence.DragRect34Point, and the setters raise change notifications only when the value
        /// actually differs.
        /// </summary>
        private double _Drag34PointDuration;
        private double _Drag34PointStart;
        /// <summary>
        /// Last drag type read from the sequence; it decides both which resource Drag34PointContent
        /// returns and which DurationTypeEnum Drag34PointDurationType reports.
        /// </summary>
        private DragRect_34Point.DragRect_34Point_Type _dragType;
        /// <summary>
        /// Mouse Y relative to the enclosing timeline and the row height, both captured in
        /// Thumb_DragStarted; Thumb_DragDelta computes the new height from the mouse offset against
        /// these.
        /// </summary>
        private double dragStartY;
        private double dragStartHeight;
        private Visibility _Is34DragEnable = Visibility.Collapsed;
        private Visibility _isDragMaskEnable = Visibility.Collapsed;
        private Visibility _isDragMaskFirstEnable = Visibility.Collapsed;
        private Visibility _isDragMaskSecondEnable = Visibility.Collapsed;
        /// <summary>
        /// The same -100 that RefreshMaskDragRect assigns when a handle is collapsed, so both
        /// handle positions start out as they would after a refresh with no mask times set.
        /// </summary>
        private double _dragMaskLeftStart = -100;
        private double _dragMaskRightStart = -100;

        /// <summary>
        /// Defaults to Visible, so the resizer shows unless a host collapses it.
        /// </summary>
        public static readonly DependencyProperty ResizerVisibitityProperty =
            DependencyProperty.Register("ResizerVisibitity", typeof(Visibility), typeof(BasicTrackControl),
                                        new UIPropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Defaults to Collapsed, and while it is not Visible Refresh34PointDragRect returns
        /// without touching the overlay, so a host must set it to Visible to get the 34-point
        /// overlay at all.
        /// </summary>
        public static readonly DependencyProperty Is34DragVisProperty =
               DependencyProperty.Register("Is34DragVis", typeof(Visibility), typeof(BasicTrackControl),
                               new UIPropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Defaults to Collapsed; while it is not Visible, RefreshMaskDragRect collapses all three
        /// mask handles and leaves their positions as they are.
        /// </summary>
        public static readonly DependencyProperty IsDragMaskVisProperty =
            DependencyProperty.Register("IsDragMaskVis", typeof(Visibility), typeof(BasicTrackControl),
                            new UIPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty IsListenToSimulationProperty =
            DependencyProperty.Register("IsListenToSimulation", typeof(bool), typeof(BasicTrackControl),
                            new UIPropertyMetadata(true));
        /// <summary>
        /// Defaults to GenericPanelRenderLogic.RenderBlockingAndFullControl when no value is set.
        /// </summary>
        public static readonly DependencyProperty RenderLogicProperty =
            DependencyProperty.Register("RenderLogic", typeof(GenericPanelRenderLogic), typeof(BasicTrackControl),
                                        new UIPropertyMetadata(GenericPanelRenderLogic.RenderBlockingAndFullControl));
        public static readonly DependencyProperty ContextMenuDisableProperty =
            DependencyProperty.Register("ContextMenuDisable", typeof(bool), typeof(BasicTrackControl),
                                        new UIPropertyMetadata(false));

        public static readonly DependencyProperty CreateChildrenInBackgroundProperty =
            DependencyProperty.Register("CreateChildrenInBackground", typeof(bool), typeof(BasicTrackControl),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// IsShowMaskTrackOperationInstruction reads this flag and returns false while it is true.
        /// </summary>
        public static readonly DependencyProperty IsNavigatorProperty =
            DependencyProperty.Register("IsNavigator", typeof(bool), typeof(BasicTrackControl),
                                        new UIPropertyMetadata(false));

        public BasicTrackControl()
        {
            // The commands exist before InitializeComponent loads the markup, so PasteCommand and
            // CloseGapCommand already return objects while that markup is being set up.
            _pasteCommand = new ModelCommand(ExecutePaste, CanExecutePaste);
            _closeGapCommand = new ModelCommand(ExecuteCloseGap, CanExecuteCloseGap);
            this.IsWantRefreshHandler = true;
            InitializeComponent();

            Rectangles = new List<Segment>();
            SkinBrush = new LinearGradientBrush();
            // With Absolute mapping the gradient axis runs from (0,0) to (5,5) in
            // device-independent units, and Repeat tiles it, which gives diagonal bands across any
            // rectangle this brush fills.
            SkinBrush.StartPoint = new System.Windows.Point(0, 0);
            SkinBrush.EndPoint = new System.Windows.Point(5, 5);
            SkinBrush.SpreadMethod = System.Windows.Media.GradientSpreadMethod.Repeat;
            SkinBrush.MappingMode = System.Windows.Media.BrushMappingMode.Absolute;

            GradientStopCollection gradientStopCollection = new GradientStopCollection();

            GradientStop gradientStop1 = new GradientStop();
            GradientStop gradientStop2 = new GradientStop();
            GradientStop gradientStop3 = new GradientStop();
            GradientStop gradientStop4 = new GradientStop();

            // Two stops share offset 0.5, so the colour switches abruptly at the middle of each
            // period instead of blending, which makes hard-edged stripes.
            gradientStop1.Offset = 0.0;
            gradientStop1.Color = ReturnColorFromString("#52000000");
            gradientStop2.Offset = 0.5;
            gradientStop2.Color = ReturnColorFromString("#52000000");

            gradientStop3.Offset = 0.5;
            gradientStop3.Color = ReturnColorFromString("#52797979");
            gradientStop4.Offset = 1.0;
            gradientStop4.Color = ReturnColorFromString("#52797979");

            SkinBrush.GradientStops.Add(gradientStop1);
            SkinBrush.GradientStops.Add(gradientStop2);
            SkinBrush.GradientStops.Add(gradientStop3);
            SkinBrush.GradientStops.Add(gradientStop4);
        }

        /// <summary>
        /// The TrackControlVisibility.
        /// </summary>
        public Visibility ResizerVisibitity
        {
            get { return (Visibility)GetValue(ResizerVisibitityProperty); }
            set { SetValue(ResizerVisibitityProperty, value); }
        }

        public Visibility Is34DragVis
        {
            get { return (Visibility)GetValue(Is34DragVisProperty); }
            set { SetValue(Is34DragVisProperty, value); }
        }

        public Visibility IsDragMaskVis
        {
            get { return (Visibility)GetValue(IsDragMaskVisProperty); }
            set { SetValue(IsDragMaskVisProperty, value); }
        }

        public bool IsListenToSimulation
        {
            get { return (bool)GetValue(IsListenToSimulationProperty); }
            set { SetValue(IsListenToSimulationProperty, value); }
        }
        /// <summary>
        /// The render logic to be used when rendering tracks.
        /// </summary>
        public GenericPanelRenderLogic RenderLogic
        {
            get { return (GenericPanelRenderLogic)GetValue(RenderLogicProperty); }
            set { SetValue(RenderLogicProperty, value); }
        }

        /// <summary>
        /// False while the track structure or sequence is missing; otherwise the sequence decides
        /// by track index.
        /// </summary>
        public bool IsTrackProtected
        {
            get { return TrackStructure != null && Sequence != null && Sequence.IsTrackProtected(TrackStructure.TrackIndex); }
        }

        public bool IsTrackVisible
        {
            // Visible means the sequence does not report the track as collapsed; with no sequence
            // or track structure the row counts as not visible.
            get { return TrackStructure != null && Sequence != null && !Sequence.IsTrackCollapsed(TrackStructure.TrackIndex); }
        }

        public bool ContextMenuDisable
        {
            get { return (bool)GetValue(ContextMenuDisableProperty); }
            set { SetValue(ContextMenuDisableProperty, value); }
        }

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public bool CreateChildrenInBackground
        {
            get { return (bool)GetValue(CreateChildrenInBackgroundProperty); }
            set { SetValue(CreateChildrenInBackgroundProperty, value); }
        }

        public bool IsMainTrack
        {
            get { return TrackStructure != null && Sequence != null && TrackStructure.TrackIndex == Sequence.GetMainTrackIndex(); }
        }

        public bool IsMaskTrack
        {
            get
            {
                if (TrackStructure == null || Sequence == null)
                {
                    return false;
                }
                ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
                return track.GetTrackType() == TrackType.Mask;
            }
        }

        public bool IsMaskTrackAboveMainTrack
        {
            get
            {
                // Only a track with a lower index than the main track qualifies, and only if it is
                // a mask track.
                if (TrackStructure != null && Sequence != null && TrackStructure.TrackIndex < Sequence.GetMainTrackIndex())
                {
                    ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
                    if (track.GetTrackType() == TrackType.Mask)
                    {
                        bool hasUpperMainTrack = false;
                        // Walks from the track just before the main track back to this track; a
                        // single Normal track in that range makes the result false. Example: main
                        // index 5, this mask track at 2, tracks 2–4 with no Normal type returns
                        // true; if track 4 is Normal it returns false.
                        for (int i = (int)Sequence.GetMainTrackIndex() - 1; i >= TrackStructure.TrackIndex; i--)
                        {
                            track = Sequence.GetTrack((uint)i);
                            if (track.GetTrackType() == TrackType.Normal)
                            {
                                hasUpperMainTrack = true;
                                break;
                            }
                        }
                        if (!hasUpperMainTrack)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool IsNavigator
        {
            get { return (bool)GetValue(IsNavigatorProperty); }
            set { SetValue(IsNavigatorProperty, value); }
        }

        public bool IsShowMaskTrackOperationInstruction
        {
            get
            {
                if (Sequence != null && TrackStructure != null && Sequence.GetTrack(TrackStructure.TrackIndex) != null)
                {
                    ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
                    // The hint shows only for an empty mask track that has no mask drag handle
                    // showing and is not in a navigator.
                    return this.IsMaskTrack && (track.GetClipCount() == 0) && this.IsDragMaskEnable != Visibility.Visible && !this.IsNavigator;
                }
                return false;
            }
        }

        public bool IsNextTrackSubTrack
        {
            get
            {
                // The index is checked against the track count first, so GetTrackSubLevel is never
                // asked about a track past the last one.
                return this.Sequence != null && this.TrackStructure != null && (this.TrackStructure.TrackIndex + 1 < this.Sequence.GetTrackCount()) && Sequence.GetTrackSubLevel(TrackStructure.TrackIndex + 1) != 0;
            }
        }

        public bool IsSubTrack
        {
            get
            {
                return this.Sequence != null && this.TrackStructure != null &&  Sequence.GetTrackSubLevel(TrackStructure.TrackIndex) != 0;
            }
        }

        public bool IsMaskClipSelected
        {
            get
            {
                // True when the bound Track is a mask track with at least one selected clip; a
                // null Track gives false.
                if (Track != null && Track.GetTrackType() == TrackType.Mask && Track.GetSelectClipCount() > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// A new track structure changes every track-derived flag, so all bindings and both
        /// overlays are refreshed after the base class has stored it.
        /// </summary>
        protected override void OnTrackStructureChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnTrackStructureChanged(e);
            RefreshProperties();
            Refresh34PointDragRect();
            RefreshMaskDragRect();
        }

        /// <summary>
        /// Raises only the flags that depend on sequence-wide state, such as which track is main;
        /// Refresh calls it when the sequence itself appears in the change list.
        /// </summary>
        private void RefreshSequenceProperties()
        {
            OnPropertyChanged("IsMainTrack");
            OnPropertyChanged("IsMaskTrack");
            OnPropertyChanged("IsMaskTrackAboveMainTrack");
            OnPropertyChanged("IsShowMaskTrackOperationInstruction");
            OnPropertyChanged("IsAllowDrop");
        }

        #region 34 Point Drag
        public double Drag34PointDuration
        {
            get { return _Drag34PointDuration; }
            set
            {
                // The equality check keeps a repeated assignment from raising PropertyChanged,
                // which matters because refreshes assign these values on every pass.
                if (_Drag34PointDuration != value)
                {
                    _Drag34PointDuration = value;
                    OnPropertyChanged("Drag34PointDuration");
                }
            }
        }

        public double Drag34PointStart
        {
            get { return _Drag34PointStart; }
            set
            {
                if (_Drag34PointStart != value)
                {
                    _Drag34PointStart = value;
                    OnPropertyChanged("Drag34PointStart");
                }
            }
        }

        public Visibility Is34DragEnable
        {
            get { return _Is34DragEnable; }
            set
            {
                if (_Is34DragEnable != value)
                {
                    _Is34DragEnable = value;
                    OnPropertyChanged("Is34DragEnable");
                    // Redraws the control as well as notifying, since the overlay visibility
                    // affects what is rendered.
                    this.InvalidateVisual();
                }
            }
        }

        public Visibility IsDragMaskEnable
        {
            get { return _isDragMaskEnable; }
            set
            {
                if (_isDragMaskEnable != value)
                {
                    _isDragMaskEnable = value;
                    OnPropertyChanged("IsDragMaskEnable");
                    this.InvalidateVisual();
                }
            }
        }

        public Visibility IsDragMaskFirstEnable
        {
            get { return _isDragMaskFirstEnable; }
            set
            {
                if (_isDragMaskFirstEnable != value)
                {
                    _isDragMaskFirstEnable = value;
                    OnPropertyChanged("IsDragMaskFirstEnable");
                    this.InvalidateVisual();
                }
            }
        }

        public Visibility IsDragMaskSecondEnable
        {
            get { return _isDragMaskSecondEnable; }
            set
            {
                if (_isDragMaskSecondEnable != value)
                {
                    _isDragMaskSecondEnable = value;
                    OnPropertyChanged("IsDragMaskSecondEnable");
                    this.InvalidateVisual();
                }
            }
        }

        public double DragMaskLeftStart
        {
            get { return _dragMaskLeftStart; }
            set
            {
                if (_dragMaskLeftStart != value)
                {
                    _dragMaskLeftStart = value;
                    OnPropertyChanged("DragMaskLeftStart");
                    // DragMaskDuration is computed from both edges, so a change to either edge
                    // also reports it as changed.
                    OnPropertyChanged("DragMaskDuration");
                }
            }
        }

        public double DragMaskRightStart
        {
            get { return _dragMaskRightStart; }
            set
            {
                if (_dragMaskRightStart != value)
                {
                    _dragMaskRightStart = value;
                    OnPropertyChanged("DragMaskRightStart");
                    OnPropertyChanged("DragMaskDuration");
                }
            }
        }
        public double DragMaskDuration
        {
            // Right edge minus left edge: edges at 3 and 7 give 4; when both handles are collapsed
            // both sit at -100 and the width is 0.
            get { return DragMaskRightStart - DragMaskLeftStart; }
        }

        public bool IsTimelineEnabled
        {
            get
            {
                TimelineModel tm = this.SequenceModel as TimelineModel;
                // A model that is not a TimelineModel has no enabled state, so it counts as
                // enabled.
                return tm == null ? true : tm.IsTimelineEnabled;
            }
        }

        private string _editorHintText = string.Empty;
        public string EditorHintText
        {
            get { return _editorHintText; }
            set
            {
                if (_editorHintText != value)
                {
                    _editorHintText = value;
                    OnPropertyChanged("EditorHintText");
                }
            }
        }

        public DurationTypeEnum Drag34PointDurationType
        {
            get
            {
                // Rolling reports an absolute duration; it is also the type for which
                // Refresh34PointDragRect stores a fixed width instead of an end-minus-start span.
                if (_dragType != DragRect_34Point.DragRect_34Point_Type.Rolling)
                    return DurationTypeEnum.RelativeDuration;
                else
                    return DurationTypeEnum.AbsoluteDuration;
            }
        }

        public object Drag34PointContent
        {
            get
            {
                if (Is34DragEnable != Visibility.Visible)
                    return null;

                // FindResource throws when the key is not found in the resource lookup chain, so
                // "slip", "slide" and "rolling" must be defined where this control can reach them;
                // any other drag type yields null.
                switch (_dragType)
                {
                    case Braveren.TaltaNia.DragRect_34Point.DragRect_34Point_Type.Slip:
                        return FindResource("slip");
                    case Braveren.TaltaNia.DragRect_34Point.DragRect_34Point_Type.Slide:
                        return FindResource("slide");
                    case Braveren.TaltaNia.DragRect_34Point.DragRect_34Point_Type.Rolling:
                        return FindResource("rolling");
                }
                return null;
            }
        }

        private void Refresh34PointDragRect()
        {
            // Nothing is refreshed until both Sequence and TrackStructure are set.
            if (Is34DragVis != Visibility.Visible || Sequence == null || TrackStructure == null)
                return;

            var drag34PointInfo = Sequence.DragRect34Point;
            // The overlay appears only on the row whose index matches the track the sequence
            // reports for the drag, so at most one matching track shows it.
            Is34DragEnable = drag34PointInfo.Enable && drag34PointInfo.TrackIndex == TrackStructure.TrackIndex ? Visibility.Visible : Visibility.Collapsed;

            if (Is34DragEnable != Visibility.Visible)
            {
                // Content is re-announced even when the overlay turns off, so bound content clears
                // because the getter now returns null.
                OnPropertyChanged("Drag34PointContent");
                return;
            }
            _dragType = drag34PointInfo.DragType;
            Drag34PointStart = drag34PointInfo.StartTime;

            if (_dragType == Braveren.TaltaNia.DragRect_34Point.DragRect_34Point_Type.Rolling)//滚动
            {
                // Rolling gets the fixed width 32 rather than the span between the reported start
                // and end times.
                Drag34PointDuration = 32;
            }
            else
            {
                Drag34PointDuration = (drag34PointInfo.EndTime - drag34PointInfo.StartTime);
            }

            // Both computed properties depend on _dragType, which has no setter of its own, so
            // they are announced by hand after it changes.
            OnPropertyChanged("Drag34PointContent");

            OnPropertyChanged("Drag34PointDurationType");

        }
        #endregion
        public void RefreshMaskDragRect()
        {
            // With the host gate off, all three handles are collapsed and the stored edge
            // positions are left as they are.
            if (IsDragMaskVis != Visibility.Visible)
            {
                IsDragMaskEnable = Visibility.Collapsed;
                IsDragMaskFirstEnable = Visibility.Collapsed;
                IsDragMaskSecondEnable = Visibility.Collapsed;

                return;
            }

            if (TrackStructure == null || Sequence == null)
            {
                IsDragMaskFirstEnable = Visibility.Collapsed;
                IsDragMaskSecondEnable = Visibility.Collapsed;
                IsDragMaskEnable = Visibility.Collapsed;

                return;
            }

            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);
            MTime createStarttime = TrackStructure.MaskCreateStartTime;
            MTime createEndtime = TrackStructure.MaskCreateEndTime;

            // The main handle shows only on a mask track while either Ctrl key is held and at
            // least one creation time is assigned; Keyboard.IsKeyDown reads the key state at the
            // moment this runs.
            if (track.GetTrackType() == TrackType.Mask && ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && (!createStarttime.IsUnassigned || !createEndtime.IsUnassigned)))
            {
                IsDragMaskEnable = Visibility.Visible;
            }
            else
            {
                IsDragMaskEnable = Visibility.Collapsed;
            }

            // Each edge handle shows independently once its time is assigned and not negative; a
            // negative or unassigned time hides it.
            IsDragMaskFirstEnable = createStarttime.IsAssigned && createStarttime >= 0 ? Visibility.Visible : Visibility.Collapsed;
            IsDragMaskSecondEnable = createEndtime.IsAssigned && createEndtime >= 0 ? Visibility.Visible : Visibility.Collapsed;

            // A hidden edge is parked at -100, so DragMaskDuration stays consistent with whichever
            // edges are visible.
            if (IsDragMaskFirstEnable == Visibility.Visible)
            {
                DragMaskLeftStart = createStarttime;
            }
            else
            {
                DragMaskLeftStart = -100;
            }

            if (IsDragMaskSecondEnable == Visibility.Visible)
            {
                DragMaskRightStart = createEndtime;
            }
            else
            {
                DragMaskRightStart = -100;
            }

            // The instruction text depends on IsDragMaskEnable, which may just have changed.
            OnPropertyChanged("IsShowMaskTrackOperationInstruction");
        }

        // 刷新从后台获取的轨道属性
        private void RefreshProperties()
        {
            OnPropertyChanged("IsTrackProtected");
            OnPropertyChanged("IsNextTrackSubTrack");
            OnPropertyChanged("IsSubTrack");
            OnPropertyChanged("IsMainTrack");
            OnPropertyChanged("IsMaskTrack");
            OnPropertyChanged("IsMaskTrackAboveMainTrack");
            OnPropertyChanged("IsShowMaskTrackOperationInstruction");
            OnPropertyChanged("IsTrackVisible");
            OnPropertyChanged("IsMaskClipSelected");
            OnPropertyChanged("IsAllowDrop");
        }

        /// <summary>
        /// Assumes Sequence and TrackStructure are set; its only caller here, Refresh, returns
        /// early when either is null.
        /// </summary>
        private void RefreshPreInsertTrackPanel()
        {
            ITrack track = Sequence.GetTrack(TrackStructure.TrackIndex);

            MTime replaceHolderLocStart = default(MTime), replaceHolderLocEnd = default(MTime);
            // GetReplaceHolder reports through its out values whether the track has a placeholder
            // and where it starts and ends; a null track counts as having none.
            bool isExitReplaceHolder = track != null && track.GetReplaceHolder(out replaceHolderLocStart, out replaceHolderLocEnd);// 判断是否为pre-insert状态
            if (!isExitReplaceHolder)
            {
                reInserRect.Visibility = Visibility.Hidden;
            }
            else
            {
                // Maps placeholder times to pixels: with VisibleStartTime 10, VisibleTimespan 20
                // and a width of 400, a placeholder from 15 to 20 spans x = 100 to 200, so the
                // rectangle is 100 wide at left 100.
                double replaceHolderCompStart = (replaceHolderLocStart - VisibleStartTime) / VisibleTimespan * this.ActualWidth;
                double replaceHolderCompEnd = (replaceHolderLocEnd - VisibleStartTime) / VisibleTimespan * this.ActualWidth;
                reInserRect.Width = replaceHolderCompEnd - replaceHolderCompStart;
                reInserRect.Height = this.ActualHeight;
                Canvas.SetLeft(reInserRect, replaceHolderCompStart);
                Canvas.SetTop(reInserRect, 0);

                reInserRect.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// @see OnSequenceModelChanged in basetrackcontrol.cs
        /// </summary>
        protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnSequenceModelChanged(e);

            // A null new model means the control was detached, so nothing is refreshed.
            if (e.NewValue != null)
            {
                RefreshProperties();
                RefreshSequenceProperties();
                SetVirtualTrackClipInfo();
                GetVirtualTrackInfo();
                RefreshTrackRectangle();
                Refresh34PointDragRect();
            }
        }

        /// <summary>
        /// @see Refresh in timelinetrackcontrol.cs
        /// </summary>
        public override void Refresh(IList<ObjectChangedInfo> changeInfos, ViewChangeStates viewChangeState, bool bForceRefresh)
        {
            // Refresh is skipped entirely for rows without data or whose track structure is not
            // active.
            if (Sequence == null || TrackStructure == null)
                return;

            if (!TrackStructure.IsActive)
                return;

            // Property notifications are raised only for changes that touch this track or the
            // sequence, but the drawing steps below run on every refresh.
            if (RefreshDetection.IsTrackInChangedInfos(Sequence, changeInfos, TrackStructure.TrackIndex, false))
            {
                RefreshProperties();
            }

            if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
            {
                RefreshSequenceProperties();
            }
            // Order matters: clip times are written to the Sequence before they are read back, and
            // read back before the rectangles are drawn.
            SetVirtualTrackClipInfo();
            GetVirtualTrackInfo();
            RefreshTrackRectangle();
            RefreshPreInsertTrackPanel();
            Refresh34PointDragRect();
            RefreshMaskDragRect();
        }

        /// <summary>
        /// 判断CoreTrack的SourceCategories是否为Virtual
        /// </summary>
        /// <param name="trackIndex">轨道索引</param>
        /// <returns></returns>
        private bool IsTrackSourceCategoriesVirtual(uint trackIndex)
        {
            return Sequence == null ? false : Sequence.GetTrackSourceCategories(trackIndex) == SourceCategories.Virtual;
        }

        /// <summary>
        /// 根据虚拟轨道索引取得实际轨道索引
        /// </summary>
        /// <param name="trackIndex">轨道索引</param>
        /// <returns></returns>
        private uint GetRealTrackIndex(uint trackIndex)
        {
            // Returns the position of trackIndex in VirtualTrackNum, or uint.MaxValue when absent.
            // Example: with VirtualTrackNum [3, 7, 9], index 7 gives 1 and index 4 gives
            // uint.MaxValue.
            for(int i=0;i< JalreVia.VirtualTrackNum.Count;i++)
            {
                if(trackIndex == JalreVia.VirtualTrackNum[i])
                {
                    return (uint)i;
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// 设置虚拟轨道上素材的In和Out点
        /// </summary>
        private void SetVirtualTrackClipInfo()
        {
            IAssetDbQuery objectQuery = PublicInterface.Get<IAssetDbQuery>();

            // Only runs in multi-camera view and with both Sequence and TrackStructure present.
            if (Sequence == null || TrackStructure == null || !JalreVia.IsMultiCameraView)
                return;

            // The writer side works only on a track that is itself not virtual but is reported as
            // a sub-virtual track; a virtual track is handled by GetVirtualTrackInfo instead.
            if (IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex) || !Sequence.IsSubVirtualTrack(TrackStructure.TrackIndex))
            {
                return;
            }

            ITrack thisTrack = Sequence.GetTrack(TrackStructure.TrackIndex);
            if (thisTrack == null)
                return;

            // First clears the clip info of every target track that VirtualTrackList maps to, so
            // tracks with no matching clip in the loop below end up with no stale times.
            foreach (var item in JalreVia.VirtualTrackList)
            {
                Guid guid = item.fileGuid;
                var dbObject = objectQuery.GetDbObject(guid);
                if (dbObject != null && dbObject.Record is DbFileRecord)
                {
                    DbFileRecord dbFileRecord = dbObject.Record as DbFileRecord;
                    uint trackHashIndex = GetRealTrackIndex(item.trackIndex);// 取得虚拟轨道上素材所在轨道的批量轨道索引
                    if (trackHashIndex != uint.MaxValue)
                    {
                        // Target index is this track's index plus the mapped position plus one;
                        // for this track at 4 and a mapped position of 1, the target is track 6.
                        // It is used only when it exists and is virtual.
                        uint singleTrackIndex = TrackStructure.TrackIndex + trackHashIndex + 1;// 取得批量轨道上方的单轨道的实际轨道索引
                        if (singleTrackIndex < Sequence.GetTrackCount() && IsTrackSourceCategoriesVirtual(singleTrackIndex))
                        {
                            Sequence.ClearClipInfo((int)singleTrackIndex);
                        }
                    }
                }
            }

            // Second pass: each clip that exposes IMediaExtern with a track index other than
            // uint.MaxValue copies its in (GetClipTime 0) and out (GetClipTime 1) times to its
            // mapped virtual track.
            uint trackClipCount = thisTrack.GetClipCount();
            for (uint clipIndex = 0; clipIndex < trackClipCount; clipIndex++)
            {
                var clip = thisTrack.GetClip(clipIndex);
                Cyrofen.TaltaNia.MultiCam.IMediaExtern virtualClip = ((IQueryInterface)clip).As<Cyrofen.TaltaNia.MultiCam.IMediaExtern>();
                if (virtualClip != null)
                {
                    if (virtualClip.TrackIndex != uint.MaxValue)
                    {
                        var dbObject = SequenceHelper.GetClipDbObject(clip);
                        double cliplocIn = thisTrack.GetClipTime(clipIndex, 0);
                        double cliplocOut = thisTrack.GetClipTime(clipIndex, 1);
                        if (dbObject != null && dbObject.Record is DbFileRecord)
                        {
                            DbFileRecord dbFileRecord = dbObject.Record as DbFileRecord;
                            //取得虚拟轨道对应的虚拟轨道批量轨道索引
                            uint trackHashIndex = GetMediaVirtualTrackIndex(dbObject.Record.Guid, virtualClip.TrackIndex);
                            // uint.MaxValue from the lookup means no entry matches both the clip's
                            // file and its track index, so that clip is skipped.
                            if (trackHashIndex != uint.MaxValue)
                            {
                                uint singleTrackIndex = TrackStructure.TrackIndex + trackHashIndex + 1; // 取得批量轨道上方的单轨道的实际轨道索引
                                if (singleTrackIndex < Sequence.GetTrackCount() && IsTrackSourceCategoriesVirtual(singleTrackIndex))
                                {
                                    Sequence.SetClipInfo((int)singleTrackIndex, cliplocIn, cliplocOut);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 根据素材ID和轨道索引获取素材虚拟轨道索引
        /// </summary>
        /// <param name="fGuid">素材ID</param>
        /// <param name="trackIndex">轨道索引</param>
        /// <returns></returns>
        private uint GetMediaVirtualTrackIndex(Guid fGuid, uint trackIndex)
        {
            // Returns the mapped position of the first entry whose file id and track index both
            // match and whose track index appears in VirtualTrackNum, or uint.MaxValue when none
            // does.
            foreach (var item in JalreVia.VirtualTrackList)
            {
                if (item.fileGuid == fGuid && item.trackIndex == trackIndex)
                {
                    uint trackHashIndex = GetRealTrackIndex(item.trackIndex);// 取得虚拟轨道对应的虚拟轨道批量轨道索引
                    if (trackHashIndex != uint.MaxValue)
                    {
                        return trackHashIndex;
                    }
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// 取得虚拟轨道上素材的In和Out点
        /// </summary>
        private void GetVirtualTrackInfo()
        {
            if (Sequence == null || TrackStructure == null ||!JalreVia.IsMultiCameraView)
                return;

            if (!IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex))
            {
                return;
            }
            
            // Reader side, run only on a virtual track: Rectangles is emptied and refilled in clip
            // order from the in and out times stored in the Sequence.
            uint clipCount = Sequence.GetClipCount((int)TrackStructure.TrackIndex);          
            Rectangles.Clear();
            for (int i = 0; i < clipCount; i++)
            {
                double locIn = Sequence.GetClipIn((int)TrackStructure.TrackIndex, i);
                double locOut = Sequence.GetClipOut((int)TrackStructure.TrackIndex, i);
               
                Segment seg = new Segment((MTime)locIn, (MTime)locOut);              
                Rectangles.Add(seg);
            }
        }

        /// <summary>
        /// Pixel positions depend on ActualWidth and ActualHeight, so a size change rebuilds the
        /// clip data and redraws the rectangles.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            SetVirtualTrackClipInfo();
            GetVirtualTrackInfo();
            RefreshTrackRectangle();
        }

        protected override void OnStartTimeChanged()
        {
            if (Sequence == null || TrackStructure == null)
                return;

            if (!TrackStructure.IsActive)
                return;

            // The time-to-pixel mapping depends on the visible start time, so the rectangles are
            // recomputed; inactive rows are skipped as in Refresh.
            SetVirtualTrackClipInfo();
            GetVirtualTrackInfo();
            RefreshTrackRectangle();
        }

        protected override void OnTimeSpanChanged()
        {
            if (Sequence == null || TrackStructure == null)
                return;

            if (!TrackStructure.IsActive)
                return;

            // A new visible span rescales every rectangle, so the same three steps run again.
            SetVirtualTrackClipInfo();
            GetVirtualTrackInfo();
            RefreshTrackRectangle();
        }

        #region Delayed Update
        /// <summary>
        /// Handles the DragStarted event of the ResizerThumb control.
        /// </summary>
        /// <remarks>Don't try and use [e.OriginalSource as FrameworkElement] - it will not work. The reason is that
        /// the visual parent of the thumb is chosen as much because of who grabbed the mouse as
        /// any logical reasoning.</remarks>
        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // The start Y is taken relative to the enclosing timeline, the same reference
            // Thumb_DragDelta uses; without a timeline the old dragStartY stays and DragDelta uses
            // the thumb's own change instead.
            var timeline = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);
            if (timeline != null)
            {
                dragStartY = Mouse.GetPosition(timeline).Y;
            }
            dragStartHeight = ActualHeight;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the DragCompleted event of the ResizerThumb control.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Sends the End step of the height edit with the track index and its property bag XML,
            // after a series of Adjust steps from Thumb_DragDelta.
            SequenceModel.DoEditAction(EditActions.TrackHeightChange, EditActionType.End,
                                       new EditActionParameterTrackMetadataStore(TrackStructure.TrackIndex,
                                                                        TrackStructure.PropertyBag.XMLValueTree));
            e.Handled = true;
        }

        /// <summary>
        /// Handles the DragDelta event of the ResizerThumb control.
        /// </summary>
        /// <remarks>Don't try and use [e.OriginalSource as FrameworkElement] - it will not work. The reason is that
        /// the visual parent of the thumb is chosen as much because of who grabbed the mouse as
        /// any logical reasoning.</remarks>
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            var timeline = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);
            if (timeline != null)
            {
                // For some reason, drag deltas along the Y axis are wrong. I first try to find the popup parent and if it is
                // successful, I compute from the mouse point, rather than the drag delta.
                double dragDeltaY = Mouse.GetPosition(timeline).Y;
                // Height comes from the total mouse travel since DragStarted, not from summing
                // per-event deltas. Example: start height 40 at Y 100, mouse at Y 130 gives 70;
                // mouse at Y 50 gives -10, clamped to 1.
                double trackDeltaY = dragDeltaY - dragStartY;
                Height = Math.Max((dragStartHeight + trackDeltaY), 1);
            }
            else
            {
                // Without a timeline ancestor the thumb's VerticalChange is used, with the same
                // 1-pixel minimum.
                Height = Math.Max(Height + e.VerticalChange, 1);
            }
            // Every delta reports an Adjust edit step carrying the current track metadata, so the
            // model can follow the height while the drag is still in progress.
            SequenceModel.DoEditAction(EditActions.TrackHeightChange, EditActionType.Adjust,
                                      new EditActionParameterTrackMetadataStore(TrackStructure.TrackIndex,
                                                                       TrackStructure.PropertyBag.XMLValueTree));
        }
        #endregion

        /// <summary>
        /// @see OnContextMenuOpening in basetrackcontrol.cs
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // The menu is suppressed when disabled, in static trim mode, on a protected track or
            // with the timeline disabled; marking the event handled stops it from opening.
            if (ContextMenuDisable || (SequenceModel as ITimelineModel).IsStaticTrimMode
                || IsTrackProtected || !IsTimelineEnabled)
            {
                // The lock message appears only when protection is the reason, not when the menu
                // is simply disabled.
                if (!ContextMenuDisable && IsTrackProtected)
                {
                    SequenceModel.ShowTrackLockErrorMessage();
                }
                e.Handled = true;
                return;
            }
            var timeline = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);
            var tcs = VisualTree.FindAssignableParent<BasicTimelineControl>(e.OriginalSource as DependencyObject);

            // Converts the mouse X inside the timeline to a time and stores it in the shared
            // mouseDownTime for the gap commands.
            double pos = Mouse.GetPosition(tcs).X;
            mouseDownTime = new MTime(timeline.GetTimeFromX(pos));

            // Both gap items start hidden and at most one is shown, and only on a non-mask track
            // outside multi-camera view.
            closeAllGapMenuItem.Visibility = Visibility.Hidden;
            closeGapMenuItem.Visibility = Visibility.Hidden;

            if (!JalreVia.IsMultiCameraView && !IsMaskTrack)
            {
                // A click past the last clip's out point shows the close-all-gaps item; anywhere
                // else on the track shows the single close-gap item.
                if (!IsBetweenClip())
                {
                    closeAllGapMenuItem.Visibility = Visibility.Visible;
                }
                else
                {
                    closeGapMenuItem.Visibility = Visibility.Visible;
                }
            }

            base.OnContextMenuOpening(e);
        }

        public ICommand PasteCommand
        {
            get { return _pasteCommand; }
        }
        private void ExecutePaste(object parameter)
        {
            SequenceModel.DoEditAction(EditActions.HardPaste, EditActionType.End,
                                       new EditActionParameterTrackIndex(TrackStructure.TrackIndex));
        }

        /// <summary>
        /// Asks the model whether a hard paste into this track is allowed, using the same
        /// parameters ExecutePaste sends.
        /// </summary>
        private bool CanExecutePaste(object parameter)
        {
            return SequenceModel.CanDoEditAction(EditActions.HardPaste, EditActionType.End,
                                                 new EditActionParameterTrackIndex(TrackStructure.TrackIndex)).CanDo;
        }

        private ModelCommand _closeGapCommand;

        public ICommand CloseGapCommand
        {
            get { return _closeGapCommand; }
        }

        private void ExecuteCloseGap(object parameter)
        {
            // Closes the gap at the time captured when the context menu opened, using that single
            // time as both start and end of a selection on this track only.
            SequenceModel.DoEditAction(EditActions.CloseGap,
                                       new EditActionParameterSelect(TrackStructure.TrackIndex, TrackStructure.TrackIndex, mouseDownTime, mouseDownTime, KeyboardSelectionType, true));
        }

        private bool CanExecuteCloseGap(object parameter)
        {
            return SequenceModel.CanDoEditAction(EditActions.CloseGap).CanDo;
        }

        private bool IsBetweenClip()
        {
            // An out-of-range index or missing track counts as not between clips.
            if (TrackStructure.TrackIndex >= Sequence.GetTrackCount())
            {
                return false;
            }
            uint trackIndex = (uint)TrackStructure.TrackIndex;
            ITrack track = Sequence.GetTrack(trackIndex);
            double mouseTime = (double)mouseDownTime;

            if (track == null)
            {
                return false;
            }
            else
            {
                // The count is taken from GetTrackLength and the last clip is read at count minus
                // one; a track with no clips skips this test and returns true.
                uint clipCount = track.GetTrackLength();
                if (clipCount > 0 && mouseTime > track.GetClipTime(clipCount - 1, 1))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Parses a "#AARRGGBB" string into a colour: "#80FF0000" becomes alpha 0x80, red 0xFF,
        /// green 0, blue 0. The string must contain at least eight hex digits after the first
        /// character, or Substring or Convert.ToByte throws.
        /// </summary>
        private System.Windows.Media.Color ReturnColorFromString(string color)
        {

            // http://www.codeproject.com/KB/WPF/wpfcolorpicker.aspx
            color = color.Substring(1, color.Length - 1);
            // The leading character has already been removed, so each channel is taken as two hex
            // digits at offsets 0, 2, 4 and 6.
            string a = color.Substring(0, 2);
            string r = color.Substring(2, 2);
            string g = color.Substring(4, 2);
            string b = color.Substring(6, 2);
            byte aa = Convert.ToByte(a, 16);
            byte rr = Convert.ToByte(r, 16);
            byte gg = Convert.ToByte(g, 16);
            byte bb = Convert.ToByte(b, 16);
            return System.Windows.Media.Color.FromArgb(aa, rr, gg, bb);
        }

        double MTimeToTrackPosition(MTime pos)
        {
            //不会除0
            if (VisibleTimespan < 0.001)
            {
                // A visible span below 0.001 returns 0 instead of dividing by a near-zero span.
                return 0;
            }

            // Times before the visible start clamp to x = 0. Example: width 200, visible start 5,
            // span 10 and a time of 8 give 200 × 3 / 10 = 60.
            return this.ActualWidth * (Math.Max(0, pos - VisibleStartTime) / VisibleTimespan);
        }

        void RefreshTrackRectangle()
        {
            // Rectangles are drawn only in multi-camera view; outside it the existing children are
            // left untouched.
            if (!JalreVia.IsMultiCameraView)
            {
                return;
            }

            // 移除多轨道素材显示片断            
            bool rectangleRemoved = true;
            // Removes every Rectangle child of LayoutRoot one at a time, restarting the scan after
            // each removal because changing the collection during foreach would break the
            // enumeration.
            while (rectangleRemoved)
            {
                rectangleRemoved = false;
                foreach (var child in LayoutRoot.Children)
                {
                    if (child is Rectangle)
                    {
                        (child as Rectangle).Visibility = Visibility.Collapsed;
                        LayoutRoot.Children.Remove(child as Rectangle);

                        rectangleRemoved = true;
                        break;
                    }
                }
            }

            // Old rectangles are already removed before this check, so a row without a track
            // structure ends up with none.
            if (TrackStructure == null)
            {
                return;
            }

            // Virtual tracks get one rectangle per region not covered by a clip; other tracks get
            // one full-size rectangle only when protected.
            if (IsTrackSourceCategoriesVirtual(TrackStructure.TrackIndex))       // 轨道绘制
            {
                DrawVirtualTrackRectangle();
            }
            else
            {
                DrawTrackRectangle();
            }
        }

        /// <summary>
        /// 绘制虚拟轨道上的矩形（有素材）
        /// </summary>
        private void DrawVirtualTrackRectangle()
        {
            // lastOut is the pixel where the previous clip ended, starting at the left edge.
            double lastOut = 0;
            // An extra segment that starts at the right edge of the visible range is appended, so
            // the stretch after the last clip is filled too. Example: width 200, visible 0–10,
            // clips 2–4 and 6–8 give fills at x 0–40, 80–120 and 160–200.
            Segment last = new Segment(VisibleStartTime + VisibleTimespan, 0);
            Rectangles.Add(last);

            for (int i = 0; i < Rectangles.Count; i++)
            {
                var Ractangle = new Rectangle();
                double xIn = MTimeToTrackPosition(Rectangles[i].start);
                double xOut = MTimeToTrackPosition(Rectangles[i].end);
                Ractangle.Fill = SkinBrush;
                Ractangle.Stroke = null;
                Ractangle.StrokeThickness = 0;
                // Each rectangle covers the gap from the previous clip's end to this segment's
                // start; gaps of 0.001 pixels or less get width 0 and are not added.
                if (xIn - lastOut > 0.001)    // 确保宽度不小于0，防止转为mtime时因为过小被丢失精度判断宽度为0，导致绘制出1像素的素材
                {
                    Ractangle.Width = xIn - lastOut;
                }
                else
                {
                    Ractangle.Width = 0;
                }
                Ractangle.Height = this.ActualHeight;
                Ractangle.HorizontalAlignment = HorizontalAlignment.Left;
                Ractangle.Margin = new Thickness(lastOut, 0, 0, 0);

                if (Ractangle.Width > 0.001)
                {
                    LayoutRoot.Children.Add(Ractangle);
                }
                // Once a clip ends at or past the right edge, nothing further is visible, so the
                // loop stops.
                lastOut = xOut;
                if (lastOut >= this.ActualWidth)
                    break;
            }
        }

        /// <summary>
        /// 绘制轨道上的矩形（无素材）
        /// </summary>
        private void DrawTrackRectangle()
        {
            // A protected track is covered by one rectangle the size of the whole row; an
            // unprotected one gets nothing.
            if (IsTrackProtected)
            {
                var protectedRectangle = new Rectangle();
                protectedRectangle.Fill = SkinBrush;
                protectedRectangle.Stroke = null;
                protectedRectangle.StrokeThickness = 0;
                protectedRectangle.Width = this.ActualWidth;
                protectedRectangle.Height = this.ActualHeight;
                protectedRectangle.HorizontalAlignment = HorizontalAlignment.Left;
                protectedRectangle.Margin = new Thickness(0, 0, 0, 0);
                LayoutRoot.Children.Add(protectedRectangle);
            }
        }

        protected override void OnTrackStructurePropertyChanged(ITrackViewStructure sender, string propertyName)
        {
            base.OnTrackStructurePropertyChanged(sender, propertyName);

            // Only changes to the two mask creation times move the mask handles; other track
            // structure changes leave them alone.
            if (propertyName == "MaskCreateEndTime" || propertyName == "MaskCreateStartTime")
            {
                RefreshMaskDragRect();
            }
        }

        protected override void OnSequenceModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnSequenceModelPropertyChanged(sender, e);
            // IsTimelineEnabled is re-raised under this control's own name so bindings on this
            // control see the model's change.
            if (e.PropertyName == "IsTimelineEnabled")
            {
                OnPropertyChanged("IsTimelineEnabled");
            }
            else if (e.PropertyName == "EditorHintText" && !IsTimelineEnabled)
            {
                // While the timeline is disabled, the hint is picked from the clip at ClipIndex:
                // title clips get the title editor text, others the clip corrections text; with no
                // clip the hint keeps its old value.
                var clip = Track == null ? null : Track.GetClip(ClipIndex);
                if (clip != null)
                {
                    if (clip.ObjectType == Braveren.TaltaNia.ObjectType.Title)
                    {
                        EditorHintText = StringTranslator.GetString("TimelineView.BasicTrackControl.EditingInTitleEditor");
                    }
                    else
                    {
                        EditorHintText = StringTranslator.GetString("TimelineView.BasicTrackControl.EditingInClipCorrections");
                    }
                }
            }
        }

        /// <summary>
        /// Time range of one clip on a virtual track; DrawVirtualTrackRectangle maps start and end
        /// to pixels and also adds a segment whose end is 0.
        /// </summary>
        private struct Segment
        {
            public MTime start;
            public MTime end;

            public Segment(MTime s, MTime e)
            {
                start = s;
                end = e;
            }
        }

    }    

}
