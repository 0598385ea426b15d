/*
 * Interactive overlay for 360-video framing. Each Video360FrameControl draws one eye's circle over
 * the content rectangle reported by the parent model's pan-and-zoom calculator. The circle is
 * given by a normalized centre and radius in a shared FrameControlDescribe_360. Two invisible
 * thumbs let the user move the centre and resize the radius; each drag edits the description in
 * place and passes it to Video360FrameModel.SetParameters. The frame model raises Update, which
 * makes bound controls redraw, and Parameters on drag start, drag end and control edits.
 * Video360Control is the host user control that exposes the settings panel and the inlay grid.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;



using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for Video360Control.xaml
    /// </summary>
    public partial class Video360Control : UserControl, INotifyPropertyChanged
    {
        public Video360Control()
        {
            InitializeComponent();
        }

        public System.Windows.UIElement SettingsPanel
        {
            get { return this.FindName("SettingsPanel") as System.Windows.UIElement; }
        }

        public Grid InlayGrid
        {
            // Looked up in resources, not in the visual tree. The result is null when no Grid
            // resource has that key.
            get { return this.Resources["InlayGrid"] as Grid; }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }

    /// <summary>
    /// The centre coordinates and the radius are fractions of the content rectangle: X of its
    /// width, Y and Radius of its height. There is room for two eyes, and EyeCount says how many
    /// are in use.
    /// </summary>
    public class FrameControlDescribe_360
    {
        public double Radius;
        public Point[] CenterPoint = new Point[2];
        public int EyeCount;
    }

    public class Video360FrameModel : INotifyPropertyChanged
    {
        private FrameControlDescribe_360 _values = new FrameControlDescribe_360();
        private bool _Dragging = false;
        /// <summary>
        /// Parameters is raised on every change of this flag, so listeners see both the start and
        /// the end of a drag.
        /// </summary>
        public bool Dragging
        {
            get { return _Dragging; }
            set
            {
                if (_Dragging != value)
                {
                    _Dragging = value;
                    OnPropertyChanged("Parameters");
                }
            }
        }

        private Video360Model _parentModel;
        public Video360Model ParentModel
        {
            get { return _parentModel; }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String propname)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
        }

        public void Init(Video360Model parentModel)
        {
            _parentModel = parentModel;
        }
        public FrameControlDescribe_360 Describe
        {
            get { return _values; }
        }
        /// <summary>
        /// Replaces the description and always raises Update. Parameters is raised only when
        /// isControlChange is true, so callers passing false trigger only a redraw.
        /// </summary>
        public void SetParameters(FrameControlDescribe_360 value, bool isControlChange = false)
        {
            _values = value;
            Update();
            if (isControlChange)
                OnPropertyChanged("Parameters");
        }
        public void Update()
        {
            OnPropertyChanged("Update");
        }
    }

    #region PanAndZoomFrameControl
    public class Video360FrameControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Selects which CenterPoint entry this control edits. A control whose index is not below
        /// EyeCount draws nothing and ignores drags.
        /// </summary>
        public static readonly DependencyProperty EyeIndexProperty = DependencyProperty.Register("EyeIndex", typeof(int), typeof(Video360FrameControl), new PropertyMetadata(0));
        public int EyeIndex
        {
            get { return (int)GetValue(EyeIndexProperty); }
            set { SetValue(EyeIndexProperty, value); }
        }

        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model",
            typeof(Video360FrameModel),
            typeof(Video360FrameControl),
            new UIPropertyMetadata(new PropertyChangedCallback(OnModelChanged)));


        /// <summary>
        /// Moves the PropertyChanged subscription from the previously cached model to the new one.
        /// This way only the current model's events reach OnModelPropertyChanged.
        /// </summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Video360FrameControl _control = d as Video360FrameControl;
            if (_control == null)
                return;

            if (_control._model != null)
                _control._model.PropertyChanged -= new PropertyChangedEventHandler(_control.OnModelPropertyChanged);

            _control._model = e.NewValue as Video360FrameModel;

            if (_control._model != null)
                _control._model.PropertyChanged += new PropertyChangedEventHandler(_control.OnModelPropertyChanged);
        }
        public Video360FrameModel Model
        {
            get { return (Video360FrameModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        private Video360FrameModel _model;
        /// <summary>
        /// Only Update triggers a redraw; Parameters is ignored here.
        /// </summary>
        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Update")
            {
                this.InvalidateVisual();
            }
        }
        #region PanAndZoomFrameControl
        VisualCollection vc;
        System.Windows.Controls.Primitives.Thumb dragT;
        System.Windows.Controls.Primitives.Thumb sizeT;
        /// <summary>
        /// Half the side of each square thumb in pixels, so each thumb is 8 by 8.
        /// </summary>
        double halfSizeWidth = 4;

        public Video360FrameControl()
        {
            // The thumbs are held in a VisualCollection and exposed through VisualChildrenCount
            // and GetVisualChild rather than Content. With Opacity 0 they act as hit areas over
            // the markers drawn in OnRender.
            vc = new VisualCollection(this);

            #region sizeT
            // sizeT resizes the radius and sits on the circle's right edge, while dragT moves the
            // centre.
            sizeT = new System.Windows.Controls.Primitives.Thumb();
            sizeT.Cursor = System.Windows.Input.Cursors.SizeWE;
            sizeT.Opacity = 0;
            sizeT.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(DragStarted);
            sizeT.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(SizeThubnailDrag);
            sizeT.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(DragCompleted);
            sizeT.Style = FindResource("Skin_02_360Thumb_Style") as System.Windows.Style;

            vc.Add(sizeT);
            #endregion
            #region dragT
            dragT = new System.Windows.Controls.Primitives.Thumb();
            dragT.Cursor = System.Windows.Input.Cursors.SizeAll;
            dragT.Opacity = 0;
            dragT.DragStarted += new System.Windows.Controls.Primitives.DragStartedEventHandler(DragStarted);
            dragT.DragDelta += new System.Windows.Controls.Primitives.DragDeltaEventHandler(DragThubnailDrag);
            dragT.DragCompleted += new System.Windows.Controls.Primitives.DragCompletedEventHandler(DragCompleted);
            dragT.Style = FindResource("Skin_02_360Thumb_Style") as System.Windows.Style;

            vc.Add(dragT);
            #endregion

            this.Unloaded += OnUnloaded;
        }

        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        protected override int VisualChildrenCount
        {
            get
            {
                return vc.Count;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return vc[index];
        }

        /// <summary>
        /// DragStarted sets both PStart and PLast. PLast then advances after each move, so
        /// DragThubnailDrag applies only the step since the previous event.
        /// </summary>
        Point PStart;
        Point PLast;
        void DragThubnailDrag(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return;

            PanAndZoomCalculator pzCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;

            if (pzCal == null)
                return;

            Double vWidth = pzCal.ContentRect.Width;
            Double vHeight = pzCal.ContentRect.Height;

            // Pixel step divided by content size gives the normalized step. With content 800 by
            // 400, moving 80 px right and 40 px down adds 0.1 to both X and Y.
            Point p = Mouse.GetPosition(this);
            double distX = p.X - PLast.X;
            double distY = p.Y - PLast.Y;
            FrameControlDescribe_360 _des = Model.Describe;

            // _des is the same object as Describe, so this line edits the model's description
            // before SetParameters is called.
            _des.CenterPoint[EyeIndex] = new Point(_des.CenterPoint[EyeIndex].X + distX / vWidth, _des.CenterPoint[EyeIndex].Y + distY / vHeight);

            // Array elements are variables, so the Point struct's X and Y can be assigned in
            // place. The centre is clamped to the content rectangle, 0 to 1 on each axis.
            if (_des.CenterPoint[EyeIndex].X < 0)
                _des.CenterPoint[EyeIndex].X = 0;
            else if (_des.CenterPoint[EyeIndex].X > 1)
                _des.CenterPoint[EyeIndex].X = 1;

            if (_des.CenterPoint[EyeIndex].Y < 0)
                _des.CenterPoint[EyeIndex].Y = 0;
            else if (_des.CenterPoint[EyeIndex].Y > 1)
                _des.CenterPoint[EyeIndex].Y = 1;

            Model.SetParameters(_des, true);
            PLast = p;
        }
        void SizeThubnailDrag(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return;

            PanAndZoomCalculator pzCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;

            if (pzCal == null)
                return;

            Point p = Mouse.GetPosition(this);
            FrameControlDescribe_360 _des = Model.Describe;
            double srcY = pzCal.ContentRect.Top;  //!!!Converted to the origin of the picture.
            double srcX = pzCal.ContentRect.Left;
            double srcW = pzCal.ContentRect.Width;
            double srcH = pzCal.ContentRect.Height;

            // Unlike the move thumb, this uses the absolute mouse position. The radius is the
            // mouse's pixel distance from the centre divided by content height, with a minimum of
            // one pixel. Example: height 400 and mouse 100 px from the centre give Radius 0.25;
            // beyond 400 px the radius caps at 1.
            Point c = new Point(srcX + srcW * Model.Describe.CenterPoint[EyeIndex].X, srcY + srcH * Model.Describe.CenterPoint[EyeIndex].Y);
            double radius = Math.Sqrt(Math.Pow((p.X - c.X), 2) + Math.Pow((p.Y - c.Y), 2));
            _des.Radius = Math.Max(radius / srcH, 1.0 / srcH);


            if (_des.Radius > 1)
                _des.Radius = 1;
            else if (_des.Radius < 0)
                _des.Radius = 0;

            Model.SetParameters(_des, true);
        }

        private void DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            PStart = Mouse.GetPosition(this);
            PLast = PStart;
            if (_model != null)
                _model.Dragging = true;
        }
        private void DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (_model != null)
                _model.Dragging = false;
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return finalSize;

            PanAndZoomCalculator pzCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;

            if (pzCal == null)
                return finalSize;

            double srcY = pzCal.ContentRect.Top;  //!!!Converted to the origin of the picture.
            double srcX = pzCal.ContentRect.Left;
            double srcW = pzCal.ContentRect.Width;
            double srcH = pzCal.ContentRect.Height;

            // The thumbs are left unarranged when the content rectangle is under 8 px in either
            // direction.
            if (srcW < halfSizeWidth * 2 || srcH < halfSizeWidth * 2)
                return finalSize;

            Point center = new Point(srcX + srcW * Model.Describe.CenterPoint[EyeIndex].X, srcY + srcH * Model.Describe.CenterPoint[EyeIndex].Y);
            double rroor = srcH * Model.Describe.Radius;

            // Arranging is also skipped when the drawn radius is below halfSizeWidth, that is,
            // under 4 px.
            if ((rroor - halfSizeWidth) * 2 < 0 || (rroor + halfSizeWidth) * 2 < 0)
                return finalSize;

            // dragT is centred on the centre point and sizeT on the point one radius to the right.
            // For example, centre (300,200) and radius 100 put sizeT's 8 px square at (396,196).
            dragT.Arrange(new Rect(center.X - halfSizeWidth, center.Y - halfSizeWidth, halfSizeWidth * 2, halfSizeWidth * 2));
            sizeT.Arrange(new Rect(center.X + rroor - halfSizeWidth, center.Y - halfSizeWidth, halfSizeWidth * 2, halfSizeWidth * 2));
            return finalSize;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return;

            PanAndZoomCalculator pzCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;

            if (pzCal == null)
                return;

            double srcY = pzCal.ContentRect.Top;  //!!!Converted to the origin of the picture.
            double srcX = pzCal.ContentRect.Left;
            double srcW = pzCal.ContentRect.Width;
            double srcH = pzCal.ContentRect.Height;

            // Uses the same mapping as ArrangeOverride, so the drawn markers line up with the
            // thumbs.
            Point center = new Point(srcX + srcW * Model.Describe.CenterPoint[EyeIndex].X, srcY + srcH * Model.Describe.CenterPoint[EyeIndex].Y);
            double rroor = srcH * Model.Describe.Radius;

            Brush br = Foreground;
            Pen p = new Pen(br, 1);
            Pen p2 = new Pen(br, 1);
            p.DashStyle = DashStyles.Dash;
            p2.DashStyle = DashStyles.Dot;
            Point others = new Point(center.X + rroor, center.Y);
            // Filled dots mark the centre and the right edge, and a dotted line joins them as the
            // radius. A dashed circle shows the frame, all drawn in Foreground.
            drawingContext.DrawEllipse(br, null, center, 2, 2);
            drawingContext.DrawEllipse(br, null, others, 2, 2);
            drawingContext.DrawLine(p2, center, others);
            drawingContext.DrawEllipse(null, p, center, rroor, rroor);
        }
        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }
        #endregion
    }
    #endregion
}
