/*
 * A WPF control that draws mark-in and mark-out calipers over a visible time window and lets the
 * user drag either one with the mouse. Times become pixels by scaling (time − VisibleStartTime) /
 * VisibleTimespan onto the width left between the two icon paths, and mouse positions are mapped
 * back the same way. A left press near a mark sets _IsMoving and captures the mouse. Each move
 * clamps the new time into the window and either passes it to SetMarkInOut subscribers or writes
 * MarkIn/MarkOut directly, and release reports both marks with the drag flag false. The data
 * context is resolved to a movie editor model, whose timeline is watched so the mark icons rebind
 * when its point mode changes.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public partial class MarkInOut : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Which mark is being dragged: 0 none, 1 mark-in, 2 mark-out. It is set on left press and
        /// cleared on mouse up, and the move and up handlers return at once while it is 0.
        /// </summary>
        int _IsMoving = 0;
        /// <summary>
        /// Mark-in time stored when a drag starts and again on every SetMarkIn call; the mark-out
        /// field below follows the same pattern.
        /// </summary>
        double _dLastMarkIn = 0;
        double _dLastMarkOut = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises change notices for the computed MarkInIcon and MarkOutIcon, which are plain
        /// properties and cannot notify bindings the way dependency properties do.
        /// </summary>
        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null) { PropertyChanged(this, new PropertyChangedEventArgs(name)); }
        }

        public MarkInOut()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
            this.Unloaded += new RoutedEventHandler(OnUnloaded);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
            // Applies the default ShowCalipers value here, because the change callback only runs
            // when the value later differs from the default true.
            grid.Visibility = this.ShowCalipers ? Visibility.Visible : Visibility.Hidden;
        }

        #region DataContext/Datamodel related stuff
        /// <summary>
        /// Moves the timeline subscription from the old data context's movie editor to the new one,
        /// then asks bindings to re-read both icons because their source model may have changed.
        /// </summary>
        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            IMovieEditorModel oModel = GetMovieEditorModel(e.OldValue);
            if (oModel != null && oModel.TimelineModel != null)
            {
                oModel.TimelineModel.PropertyChanged -= TimelineModel_PropertyChanged;
            }

            oModel = GetMovieEditorModel(e.NewValue);
            if (oModel != null && oModel.TimelineModel != null)
            {
                oModel.TimelineModel.PropertyChanged += TimelineModel_PropertyChanged;
            }

            OnPropertyChanged("MarkInIcon");
            OnPropertyChanged("MarkOutIcon");
        }

        /// <summary>
        /// Drops the timeline subscription on unload so the timeline model's event no longer
        /// reaches this control.
        /// </summary>
        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Model != null && Model.TimelineModel != null)
            {
                Model.TimelineModel.PropertyChanged -= TimelineModel_PropertyChanged;
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Copies this control's exporter-visibility attached value onto both caliper paths so
            // their tooltips follow the same setting.
            bool showInExporter = LinkedToolTipArea.GetIsShowableInExporter(this);
            LinkedToolTipArea.SetIsShowableInExporter(MarkOutPath, showInExporter);
            LinkedToolTipArea.SetIsShowableInExporter(MarkInPath, showInExporter);

            if (Model != null && Model.TimelineModel != null)
            {
                // Removing before adding keeps exactly one subscription, whether or not the data
                // context change already subscribed and whether or not this is a reload after an
                // unload.
                Model.TimelineModel.PropertyChanged -= TimelineModel_PropertyChanged;
                Model.TimelineModel.PropertyChanged += TimelineModel_PropertyChanged;
            }
        }

        void TimelineModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only this timeline property triggers an icon refresh; all other timeline changes are
            // ignored.
            if (e.PropertyName == "IsThreeOrFourPointsMode")
            {
                OnPropertyChanged("MarkInIcon");
                OnPropertyChanged("MarkOutIcon");
            }
        }
        #endregion

        #region mouse input
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // When the data context is a feature service with the trim caliper feature off, the
            // press is ignored; with no feature service, dragging is allowed.
            if (this.FeatureService != null)
            {
                if (!FeatureService.IsFeatureEnabled[PixieFeatureenum.TrimCaliper.ToString()])
                {
                    return;
                }
            }
            // Mark positions in pixels measured from the left margin, e.g. MarkIn 12,
            // VisibleStartTime 10, VisibleTimespan 10 and a 400-pixel range give (12−10)/10×400 =
            // 80.
            double dMarkInUnit = (MarkIn - VisibleStartTime) / VisibleTimespan * ActualRangeWidth;
            double dMarkOutUnit = (MarkOut - VisibleStartTime) / VisibleTimespan * ActualRangeWidth;
            double dDisplayX = e.GetPosition(this).X - dLeftMargin;

            // The mark-in grab zone is the 15 pixels left of the mark and the mark-out zone the 15
            // pixels right of its mark. With mark-in at 80, x from 65 to 80 starts a mark-in drag,
            // and mark-in is tested first, so it wins where the zones overlap.
            if (dDisplayX <= dMarkInUnit && dDisplayX >= dMarkInUnit - 15.0)
            {
                _IsMoving = 1;
            }
            else if (dDisplayX <= dMarkOutUnit + 15.0 && dDisplayX >= dMarkOutUnit)
            {
                _IsMoving = 2;
            }
            else
            {
                _IsMoving = 0;
            }

            if (_IsMoving != 0)
            {
                // Capturing keeps move and up events coming to this control even when the pointer
                // leaves its bounds during the drag.
                this.CaptureMouse();
                e.Handled = true;
                _dLastMarkIn = MarkIn;
                _dLastMarkOut = MarkOut;
            }
        }

        /// <summary>
        /// Returns the model's root when that root is a movie editor. Otherwise it returns the
        /// first open editor listed by the desktop service that is a movie editor, and null when
        /// obj is not a Model or no such editor is found.
        /// </summary>
        IMovieEditorModel GetMovieEditorModel(object obj)
        {
            Model model = obj as Model;
            if (model != null)
            {
                if (model.FindRootModel() is IMovieEditorModel)
                {
                    return model.FindRootModel() as IMovieEditorModel;
                }
                else  // find an open movie editor
                {
                    IDesktop desktop = PublicInterface.Get<IDesktop>();
                    if (desktop != null)
                    {
                        foreach (IEditorModel editor in desktop.GetOpenEditors())
                        {
                            if (editor is IMovieEditorModel)
                            {
                                IMovieEditorModel sourceEditorModel = editor as IMovieEditorModel;
                                return sourceEditorModel;
                            }
                        }
                    }
                }
            }
            return null;
        }
        #endregion

        #region helper methods
        /// <summary>
        /// Pixel width mapped onto VisibleTimespan: the control width minus the mark-in icon width
        /// on the left and the mark-out icon width on the right, e.g. 440 − (20 + 20) = 400.
        /// </summary>
        private double ActualRangeWidth
        {
            get
            {
                return ActualWidth - ( dLeftMargin + dRightMargin );
            }
        }
        private double dLeftMargin
        {
            get
            {
                //it is width of path and/or margin.
                return MarkInIconPath.Width;
            }
        }
        private double dRightMargin
        {
            get
            {
                //it is width of path and/or margin.
                return MarkOutIconPath.Width;
            }
        }

        /// <summary>
        /// Same idea as ActualRangeWidth, but using the soft mark icon widths as margins.
        /// </summary>
        private double SoftMarkActualRangeWidth
        {
            get
            {
                return ActualWidth - (dLeftMarginOfSoftMark + dRightMarginOfSoftMark);
            }
        }
        private double dLeftMarginOfSoftMark
        {
            get
            {
                //it is width of path and/or margin.
                return SoftMarkInIconPath.Width;
            }
        }
        private double dRightMarginOfSoftMark
        {
            get
            {
                //it is width of path and/or margin.
                return SoftMarkOutIconPath.Width;
            }
        }
        #endregion

        #region data
        public IMovieEditorModel Model
        {
            // Resolved again on every read, so each access may repeat the desktop search in
            // GetMovieEditorModel.
            get { return GetMovieEditorModel(DataContext); }
        }

        public Geometry MarkInIcon
        {
            // Null until the data context resolves to a movie editor with a timeline; bindings
            // learn of changes through the OnPropertyChanged calls made on context or point-mode
            // changes.
            get { return Model != null && Model.TimelineModel != null ? Model.TimelineModel.MarkInIcon : null; }
        }
        public Geometry MarkOutIcon
        {
            get { return Model != null && Model.TimelineModel != null ? Model.TimelineModel.MarkOutIcon : null; }
        }
        #endregion

        #region dependency property
        public bool ShowCalipers
        {
            get { return (bool)GetValue(ShowCalipersProperty); }
            set { SetValue(ShowCalipersProperty, value); }
        }
        /// <summary>
        /// Defaults to true; the callback switches the grid between Visible and Hidden, so the
        /// hidden grid still takes up layout space.
        /// </summary>
        public static readonly DependencyProperty ShowCalipersProperty =
            DependencyProperty.Register("ShowCalipers", typeof(bool), typeof(MarkInOut),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(ShowCalipersChangedCallback)));
        public static void ShowCalipersChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MarkInOut).grid.Visibility = (d as MarkInOut).ShowCalipers ? Visibility.Visible : Visibility.Hidden;
        }
        public Brush MarkBackground
        {
            get { return (Brush)GetValue(MarkBackgroundProperty); }
            set { SetValue(MarkBackgroundProperty, value); }
        }
        public static readonly DependencyProperty MarkBackgroundProperty =
            DependencyProperty.Register("MarkBackground", typeof(Brush), typeof(MarkInOut), new FrameworkPropertyMetadata(null));

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }
        /// <summary>
        /// AffectsRender on the time properties makes any change rerun OnRender, which is where the
        /// caliper paths are repositioned.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }
        /// <summary>
        /// Default span of 10 time units; OnRender draws nothing while this is 0.
        /// </summary>
        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double MarkIn
        {
            get { return (double)GetValue(MarkInProperty); }
            set { SetValue(MarkInProperty, value); }
        }
        public static readonly DependencyProperty MarkInProperty =
            DependencyProperty.Register("MarkIn", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double MarkOut
        {
            get { return (double)GetValue(MarkOutProperty); }
            set { SetValue(MarkOutProperty, value); }
        }
        public static readonly DependencyProperty MarkOutProperty =
            DependencyProperty.Register("MarkOut", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double SoftMarkIn
        {
            get { return (double)GetValue(SoftMarkInProperty); }
            set { SetValue(SoftMarkInProperty, value); }
        }
        public static readonly DependencyProperty SoftMarkInProperty =
            DependencyProperty.Register("SoftMarkIn", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double SoftMarkOut
        {
            get { return (double)GetValue(SoftMarkOutProperty); }
            set { SetValue(SoftMarkOutProperty, value); }
        }
        public static readonly DependencyProperty SoftMarkOutProperty =
            DependencyProperty.Register("SoftMarkOut", typeof(double), typeof(MarkInOut), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public string MarkInToolTipCaption
        {
            get { return (string)GetValue(MarkInToolTipCaptionProperty); }
            set { SetValue(MarkInToolTipCaptionProperty, value); }
        }
        public static readonly DependencyProperty MarkInToolTipCaptionProperty =
            DependencyProperty.Register("MarkInToolTipCaption", typeof(string), typeof(MarkInOut), new FrameworkPropertyMetadata(string.Empty));

        public string MarkInToolTipContent
        {
            get { return (string)GetValue(MarkInToolTipContentProperty); }
            set { SetValue(MarkInToolTipContentProperty, value); }
        }
        public static readonly DependencyProperty MarkInToolTipContentProperty =
            DependencyProperty.Register("MarkInToolTipContent", typeof(string), typeof(MarkInOut), new FrameworkPropertyMetadata(string.Empty));

        public string MarkOutToolTipCaption
        {
            get { return (string)GetValue(MarkOutToolTipCaptionProperty); }
            set { SetValue(MarkOutToolTipCaptionProperty, value); }
        }
        public static readonly DependencyProperty MarkOutToolTipCaptionProperty =
            DependencyProperty.Register("MarkOutToolTipCaption", typeof(string), typeof(MarkInOut), new FrameworkPropertyMetadata(string.Empty));

        public string MarkOutToolTipContent
        {
            get { return (string)GetValue(MarkOutToolTipContentProperty); }
            set { SetValue(MarkOutToolTipContentProperty, value); }
        }
        public static readonly DependencyProperty MarkOutToolTipContentProperty =
            DependencyProperty.Register("MarkOutToolTipContent", typeof(string), typeof(MarkInOut), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// MarkInVis only gates the shaded area left of mark-in, while MarkOutVis also gates
        /// placing the mark-out path. These visibility flags lack AffectsRender, so changing one
        /// alone does not trigger a new render.
        /// </summary>
        public bool MarkInVis
        {
            get { return (bool)GetValue(MarkInVisProperty); }
            set { SetValue(MarkInVisProperty, value); }
        }
        public static readonly DependencyProperty MarkInVisProperty =
            DependencyProperty.Register("MarkInVis", typeof(bool), typeof(MarkInOut), new FrameworkPropertyMetadata(true));

        public bool MarkOutVis
        {
            get { return (bool)GetValue(MarkOutVisProperty); }
            set { SetValue(MarkOutVisProperty, value); }
        }
        public static readonly DependencyProperty MarkOutVisProperty =
            DependencyProperty.Register("MarkOutVis", typeof(bool), typeof(MarkInOut), new FrameworkPropertyMetadata(true));

        public bool SoftMarkInVis
        {
            get { return (bool)GetValue(SoftMarkInVisProperty); }
            set { SetValue(SoftMarkInVisProperty, value); }
        }
        /// <summary>
        /// Soft marks are hidden by default; SoftMarkOutVis gates placing the soft mark-out path.
        /// </summary>
        public static readonly DependencyProperty SoftMarkInVisProperty =
            DependencyProperty.Register("SoftMarkInVis", typeof(bool), typeof(MarkInOut), new FrameworkPropertyMetadata(false));

        public bool SoftMarkOutVis
        {
            get { return (bool)GetValue(SoftMarkOutVisProperty); }
            set { SetValue(SoftMarkOutVisProperty, value); }
        }
        public static readonly DependencyProperty SoftMarkOutVisProperty =
            DependencyProperty.Register("SoftMarkOutVis", typeof(bool), typeof(MarkInOut), new FrameworkPropertyMetadata(false));
        #endregion

        #region interface
        IFeatureService FeatureService
        {
            // Null whenever the data context is not a feature service, which turns off the feature
            // check on mouse press.
            get { return this.DataContext as IFeatureService; }
        }

        /// <summary>
        /// Arguments are mark-in, mark-out, and whether a drag is still in progress, with NaN for
        /// the side that did not change. When a handler is attached, it owns the update: MarkIn and
        /// MarkOut are not written here, so they change only if the handler sets them.
        /// </summary>
        public event Action<double, double, bool> SetMarkInOut;
        void SetMarkIn(double dValue)
        {
            _dLastMarkIn = dValue;
            if (SetMarkInOut != null)
            {
                SetMarkInOut(dValue, double.NaN, _IsMoving != 0);
            }
            else
            {
                MarkIn = dValue;
            }
        }
        void SetMarkOut(double dValue)
        {
            _dLastMarkOut = dValue;
            if (SetMarkInOut != null)
            {
                SetMarkInOut(double.NaN, dValue, _IsMoving != 0);
            }
            else
            {
                MarkOut = dValue;
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (_IsMoving == 0)
            {
                return;
            }

            double dDisplayX = Mouse.GetPosition(this).X - dLeftMargin;
            // Inverse of the pixel mapping: with start 10, span 10 and a 400-pixel range, x 80
            // gives 10 + 80×10/400 = 12.
            double dUnit = VisibleStartTime + dDisplayX * VisibleTimespan / ActualRangeWidth;

            if (_IsMoving == 1)
            {
                // Clamped into [VisibleStartTime, VisibleStartTime + VisibleTimespan], so dragging
                // past either edge pins the mark there; mark-in is not bounded by mark-out, nor
                // the reverse.
                SetMarkIn(Math.Min(Math.Max(dUnit, VisibleStartTime), VisibleStartTime + VisibleTimespan));
            }
            else
            {
                SetMarkOut(Math.Max(Math.Min(dUnit, VisibleStartTime + VisibleTimespan), VisibleStartTime));
            }
            e.Handled = true;
        }
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (_IsMoving == 0)
            {
                return;
            }

            ReleaseMouseCapture();
            _IsMoving = 0;
            if (SetMarkInOut != null)
            {
                // Final notice with the drag flag false, carrying both current marks as last left
                // by the handler or by direct assignment.
                SetMarkInOut(MarkIn, MarkOut, false);
            }
            e.Handled = true;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // A zero span would divide by zero in every conversion below.
            if (VisibleTimespan == 0)
            {
                return;
            }
            // Adds the left margin to get control coordinates, e.g. 80 + 20 = 100.
            double dMarkInUnit = (MarkIn - VisibleStartTime) / VisibleTimespan * ActualRangeWidth + dLeftMargin;
            // A NaN or infinite position, e.g. from a NaN MarkIn, stops rendering before any path
            // is moved.
            if (Double.IsNaN(dMarkInUnit) || Double.IsInfinity(dMarkInUnit))
            {
                return;
            }

            double dMarkOutUnit = MarkOutVis ? (MarkOut - VisibleStartTime) / VisibleTimespan * ActualRangeWidth + dLeftMargin : 0;

            // Places the mark-in path so its right edge sits on the mark, matching the grab zone
            // to its left.
            MarkInPath.Margin = new Thickness(dMarkInUnit - MarkInPath.Width, 0, 0, 0);
            if (MarkOutVis)
            {
                // The mark-out path's left edge sits on the mark, matching the grab zone to its
                // right.
                MarkOutPath.Margin = new Thickness(dMarkOutUnit, 0, 0, 0);
            }

            if (MarkBackground != null)
            {
                if (MarkInVis)
                {
                    // Shades from the left margin up to mark-in; Math.Max keeps the width
                    // non-negative when the mark lies left of the range.
                    dc.DrawRectangle(MarkBackground, null, new Rect(dLeftMargin, 0, Math.Max(0, dMarkInUnit - dLeftMargin), this.ActualHeight));
                }
                if (MarkOutVis)
                {
                    // Shades from mark-out to the control's right edge.
                    dc.DrawRectangle(MarkBackground, null, new Rect(dMarkOutUnit, 0, Math.Max(0, this.ActualWidth - dMarkOutUnit), this.ActualHeight));
                }
            }

            // Soft mark-in is scaled with the soft range width and is not offset by a left margin.
            double dMarkUnitOfSoftMarkIn = (SoftMarkIn - VisibleStartTime) / VisibleTimespan * SoftMarkActualRangeWidth;
            if (Double.IsNaN(dMarkUnitOfSoftMarkIn) || Double.IsInfinity(dMarkUnitOfSoftMarkIn))
            {
                // Returning here leaves the soft paths at the margins set by the previous render.
                return;
            }

            double dMarkUnitOfSoftMarkOut = SoftMarkOutVis ? (SoftMarkOut - VisibleStartTime) / VisibleTimespan * SoftMarkActualRangeWidth + dLeftMarginOfSoftMark : 0;

            // Fixed shift applied to the soft mark-in path's left margin.
            double SoftMarkIconOffset = 8.5;
            SoftMarkInPath.Margin = new Thickness(dMarkUnitOfSoftMarkIn - SoftMarkIconOffset, 0, 0, 0);
            if (SoftMarkOutVis)
            {
                SoftMarkOutPath.Margin = new Thickness(dMarkUnitOfSoftMarkOut, 0, 0, 0);
            }
        }

        #endregion
    }
}
