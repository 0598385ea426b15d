using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Media;
using System.Windows.Input;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using System.Windows.Controls.Primitives;
using Braveren.RenroTia.Api.MovieEditor;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class FrameControlDescribe_360
	{
        public double Radius;
        public int EyeCount;
        public Point[] CenterPoint = new Point[2];
    }
    public struct ActionParameter
    {
        public int   paramID;
        public double value;
        public ActionParameter(int p, double v)
        {
            paramID = p;
            value = v;
        }
    }

    public class Video360FrameModel : INotifyPropertyChanged
    {
        #region Properties
        FrameControlDescribe_360 _values = new FrameControlDescribe_360();
        public FrameControlDescribe_360  Describe{
            get { return _values; }
        }
        public void SetParameters(FrameControlDescribe_360 value, bool isControlChange = false)
        {
            _values = value;
            Update();
            if( isControlChange )
                OnPropertyChanged("Parameters");
        }
        bool _Dragging = false;
        
        public bool Dragging {
            get { return _Dragging; }
            set{ 
                if(_Dragging != value)
                {
                    _Dragging = value;
                    OnPropertyChanged("Parameters");
                }
            }
        }

        IVideo360Model _parentModel;
        public IVideo360Model ParentModel {
            get { return this._parentModel; }
        }
        #endregion
 
        #region Methods
        public void Init(IVideo360Model parentModel)
        {
            this._parentModel = parentModel;
        }

        public void Update()
        {
            OnPropertyChanged("Update");
        }
        #endregion

        #region INotifyPropertyChanged implemintation

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propname)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }

        #endregion
    }
    public class Video360FrameControl : UserControl
    {
        public static readonly DependencyProperty EyeIndexProperty =
        DependencyProperty.Register(
            "EyeIndex"
            , typeof(int)
            , typeof(Video360FrameControl)
            , new PropertyMetadata(0)
            );
        #region properties
        public int EyeIndex {
            get { return (int)GetValue(EyeIndexProperty); }
            set { SetValue(EyeIndexProperty, value); }
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Video360FrameControl owner = d as Video360FrameControl;
            if (owner == null) return;

            if (owner._model != null)
                owner._model.PropertyChanged -= owner.OnModelPropertyChanged;

            owner._model = e.NewValue as Video360FrameModel;

            if (owner._model != null)
                owner._model.PropertyChanged += owner.OnModelPropertyChanged;
        }

        public static readonly DependencyProperty ModelProperty =
        DependencyProperty.Register(
            "Model"
            , typeof(Video360FrameModel)
            , typeof(Video360FrameControl)
            , new UIPropertyMetadata(OnModelChanged)
            );

        public Video360FrameModel Model {
            get { return (Video360FrameModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        #endregion

        void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Update")
                InvalidateVisual();
        }

        private Video360FrameModel _model;

        private VisualCollection vc;
        Thumb dragT, sizeT;
        double halfSizeWidth = 4;

        Point PStart;
        Point PLast;
        public Video360FrameControl()
		{
            vc = new VisualCollection(this);

            sizeT = new Thumb();
            sizeT.Cursor = Cursors.SizeWE;
            sizeT.Opacity = 0;
            sizeT.DragStarted += new DragStartedEventHandler(DragStarted);
            sizeT.DragDelta += new DragDeltaEventHandler(SizeThubnailDrag);
            sizeT.DragCompleted += new DragCompletedEventHandler(DragCompleted);
            sizeT.Style = this.FindResource("Skin_02_360Thumb_Style") as Style;
            vc.Add(sizeT);

            dragT = new Thumb();
            dragT.Cursor = Cursors.SizeAll;
            dragT.Opacity = 0;
            dragT.DragStarted += new DragStartedEventHandler(DragStarted);
            dragT.DragDelta += new DragDeltaEventHandler(DragThubnailDrag);
            dragT.DragCompleted += new DragCompletedEventHandler(DragCompleted);
            dragT.Style = this.FindResource("Skin_02_360Thumb_Style") as Style;
            vc.Add(dragT);

            this.Unloaded += OnUnloaded;
        }

        public void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        protected override int VisualChildrenCount
        {
            get { return vc.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            Visual visChild = vc[index];
            return visChild;
        }

        void DragThubnailDrag(object sender, DragDeltaEventArgs e)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex )
                return;

            PanAndZoomCalculator pnZCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            if (pnZCal == null)
                return;
            double width = pnZCal.ContentRect.Width;
            double height = pnZCal.ContentRect.Height;
            Point P = Mouse.GetPosition(this);
            double deltaX = P.X - PLast.X;
            double deltaY = P.Y - PLast.Y;

            FrameControlDescribe_360 cd = Model.Describe;
            cd.CenterPoint[EyeIndex] = new Point(
                    cd.CenterPoint[EyeIndex].X + deltaX / width,
                    cd.CenterPoint[EyeIndex].Y + deltaY / height
                );
            if (cd.CenterPoint[EyeIndex].X < 0)
                cd.CenterPoint[EyeIndex].X = 0;
            else if (cd.CenterPoint[EyeIndex].X > 1)
                cd.CenterPoint[EyeIndex].X = 1;
            if (cd.CenterPoint[EyeIndex].Y < 0)
                cd.CenterPoint[EyeIndex].Y = 0;
            else if (cd.CenterPoint[EyeIndex].Y > 1)
                cd.CenterPoint[EyeIndex].Y = 1;
            // update the item's new size & location
            Model.SetParameters(cd, true);
            PLast = P;    //预存储，Point为结构体，值类型，故直接赋值

        }

        void SizeThubnailDrag(object sender, DragDeltaEventArgs e)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return;
            PanAndZoomCalculator pnZCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            if (pnZCal == null)
                return;

            Point P = Mouse.GetPosition(this);
            FrameControlDescribe_360 cd = Model.Describe;
            double Top =pnZCal.ContentRect.Top;
            double Left = pnZCal.ContentRect.Left;
            double width = pnZCal.ContentRect.Width;
            double height = pnZCal.ContentRect.Height;
            Point PC = new Point(
                Left + width * Model.Describe.CenterPoint[EyeIndex].X,
                Top  + height * Model.Describe.CenterPoint[EyeIndex].Y
                );
            // Scale Mode need no replacement
            double deltaSquare = Math.Pow(P.X - PC.X, 2) + Math.Pow(P.Y - PC.Y, 2);
            double delta = Math.Sqrt(deltaSquare);
            cd.Radius = Math.Max(delta / height,1 / height);
            if (cd.Radius > 1)
                cd.Radius = 1;
            else if (cd.Radius < 0)
                cd.Radius = 0;
            Model.SetParameters(cd, true);
        }


        void DragStarted(object sender, DragStartedEventArgs e)
        {
            // if drag is started, store the initial location.
            // 保存起始位置
            PStart = Mouse.GetPosition(this);
            PLast = PStart;
            
            if (_model != null)
                _model.Dragging = true;
        }

        void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // when drag is completed, clear the dragging state
            if (_model != null)
                _model.Dragging = false;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // top-left location
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return finalSize;
            PanAndZoomCalculator pnZCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            if (pnZCal == null)
                return finalSize;

            double Top = pnZCal.ContentRect.Top;
            double Left = pnZCal.ContentRect.Left;
            double width = pnZCal.ContentRect.Width;
            double height = pnZCal.ContentRect.Height;
            if(width < 2*halfSizeWidth || height < 2*halfSizeWidth )
                return finalSize;
            Point P = new Point(
                Left + width * Model.Describe.CenterPoint[EyeIndex].X,
                Top  + height * Model.Describe.CenterPoint[EyeIndex].Y
                );
            double r = height * Model.Describe.Radius;
            if ((r - halfSizeWidth)*2 < 0 || (r+ halfSizeWidth)*2 < 0)
                return finalSize;
            dragT.Arrange(new Rect(P.X - halfSizeWidth,P.Y - halfSizeWidth, 2 * halfSizeWidth, 2 * halfSizeWidth));
            sizeT.Arrange(new Rect(P.X + r - halfSizeWidth, P.Y - halfSizeWidth, 2 * halfSizeWidth, 2 * halfSizeWidth));
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Model == null || Model.Describe.EyeCount <= EyeIndex)
                return;
            PanAndZoomCalculator pnZCal = Model.ParentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator;
            if (pnZCal == null)
                return;

            double Top = pnZCal.ContentRect.Top;
            double Left = pnZCal.ContentRect.Left;
            double width = pnZCal.ContentRect.Width;
            double height = pnZCal.ContentRect.Height;
            
            Point P = new Point(
                Left + width  * Model.Describe.CenterPoint[EyeIndex].X,
                Top  + height * Model.Describe.CenterPoint[EyeIndex].Y
                );
            double r = height * Model.Describe.Radius;
            Brush brush = Foreground;
            Pen penSolid = new Pen(brush, 1);
            Pen penH = new Pen(brush, 1);
            penSolid.DashStyle = DashStyles.Dash;
            penH.DashStyle = DashStyles.Dot;
            Point PC = new Point(P.X + r, P.Y);
            drawingContext.DrawEllipse(brush
                                      , null
                                      , P
                                      , 2, 2
                                     );
            drawingContext.DrawEllipse(brush
                                      , null
                                      , PC
                                      , 2, 2
                                     );
            drawingContext.DrawLine(penH, P, PC);
            drawingContext.DrawEllipse(null
                                      , penSolid
                                      , P
                                      , r, r
                                     );
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }
    }
}
