/*
 * Shows a pan-and-zoom preview made of an image on a canvas, a player view taken from the model,
 * transport buttons and a time label. The image is sized and placed from the model's current zoom,
 * X, Y and rotation values. When a new model arrives through OnDataContextChanged, the previous
 * model's handlers and player view are removed first, then new views are obtained and wired. On
 * resize the canvas keeps a fixed aspect ratio within its grid. The image frame is recomputed on
 * resize, on formatter-parameter changes and when a new preview frame arrives. Transport position
 * changes update the time text through TimeStr notifications.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace MediaEditor
{
    /// <summary>
    /// Interaction logic for PanAndZoomPreviewControl.xaml
    /// </summary>
    public partial class PanAndZoomPreviewControl : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {

        #region private vars & propeties

        private PanAndZoomModel _model;

        private double _windowRatio;

        private IView _V_BaseCE1;

        private IView _V_Buttons;

        /// <summary>
        /// Last transport position seen; TimeStr formats it.
        /// </summary>
        MTime pos = (MTime)0;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

        #region ctor

        public PanAndZoomPreviewControl()
        {
            InitializeComponent();
        }

        #endregion


        #region private methodes

        /// <summary>
        /// Unloading only clears the view references through CloseViews; model subscriptions stay
        /// until the next DataContext change.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CloseViews();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old player view is taken out of InlayGrid before CloseViews, because CloseViews
            // clears the reference needed to find it. The three handlers are unsubscribed so the
            // old model no longer updates this control.
            if (null != _model)
            {
                if (null != _V_BaseCE1)
                {
                    InlayGrid.Children.Remove(_V_BaseCE1.UIElement);
                }
                CloseViews();
                _model.PropertyChanged -= OnModelPropertyChanged;                
                _model.M_PreviewBaseCE.PropertyChanged -= OnBasePlayerPropertyChanged;
                _model.PreviewTransportModel.PropertyChanged -= this.OnTransportPropertyChanged;
            }
            _windowRatio = 0;
            // A DataContext that is not a PanAndZoomModel leaves _model null, and the control
            // stays idle.
            _model = e.NewValue as PanAndZoomModel;
            if (null != _model)
            {                
                IBasePlayerModel cemodel = (IBasePlayerModel)_model.M_PreviewBaseCE;
                cemodel.PropertyChanged += OnBasePlayerPropertyChanged;

                _V_BaseCE1 = ModelViewManager.GetView(cemodel);
                if (null != _V_BaseCE1)
                {
                    InlayGrid.Children.Add(_V_BaseCE1.UIElement);
                }

                var transvm = _model.PreviewTransportModel;
                transvm.PropertyChanged += this.OnTransportPropertyChanged;

                // The transport view is requested with an expert-level hint. When it supports
                // ITransportView, it is limited to rewind, forward, single steps, reverse and
                // play.
                _V_Buttons = ModelViewManager.GetView(
                transvm,
                new MvViewHint(MvExpertLevel.Advanced, "TransportControls"));

                if (null != _V_Buttons)
                {
                    if (_V_Buttons is ITransportView)
                    {
                        (_V_Buttons as ITransportView).Elements = TransportElements.Rewind | TransportElements.Forward | TransportElements.StepForward | TransportElements.StepReverse | TransportElements.Reverse | TransportElements.Play;
                    }                   

                    FrameworkElement viewElement = _V_Buttons.UIElement;
                    if (viewElement != null)
                    {
                        ButtonsHolder.Child = viewElement;
                    }
                }

                // SetSource and CalcImageFrame run once here because no model event will arrive
                // for values that are already present.
                SetSource();
                _model.PropertyChanged += OnModelPropertyChanged;
                CalcImageFrame();                
            }
          
        }
        private void OnTransportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Position matters: it is copied into pos, and TimeStr is announced again so a
            // bound label updates.
            if (e.PropertyName == "Position")
            {
                pos = _model.PreviewTransportModel.Position;
                OnPropertyChanged("TimeStr");
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            PanAndZoomModel model = _model;
            if (null == model) return;            
            // do not send way too many invalidation-notifications while resizing            
            MainGrid.Width = ActualWidth;
            MainGrid.Height = ActualHeight;

            // IsUpdate is held true only around UpdateLayout, so CanvasGrid already has its new
            // actual size when the ratios below are read.
            model.IsUpdate = true;
            MainGrid.UpdateLayout();
            model.IsUpdate = false;
            // Standard formats get a 640 by 480 canvas shape and others a 16 by 9 shape, scaled by
            // the smaller ratio to fit. A CanvasGrid of 800 by 450 gives 800 by 450 for 16 by 9,
            // and 600 by 450 for 640 by 480.
            bool BStandard = VideoFormatPresets.IsStandard(_model.SequenceVideoFormat);
            double canvasWidth = BStandard ? 640 : 16;
            double canvasHeight = BStandard ? 480 : 9;
            double ratio1 = CanvasGrid.ActualWidth / canvasWidth;
            double ratio2 = CanvasGrid.ActualHeight / canvasHeight;
            double ratio = Math.Min(ratio1, ratio2);
            TheCanvas.Width = canvasWidth * ratio;
            TheCanvas.Height = canvasHeight * ratio;
            CalcImageFrame();
            
        }
        /// <summary>
        /// Starts at 0.25 and only ever shrinks in SetSource, since nothing resets it.
        /// </summary>
        private double _displayFactor = 0.25;

        private void SetSource()
        {
            if (_model == null) return;
            // When the frame is wider than 230 after scaling by the factor and pixel aspect, the
            // factor is lowered so that width lands on 230. PixelX 1920 with aspect 1 gives 480,
            // so the factor becomes 230 / 1920, about 0.12.
            if (_model.SequenceVideoFormat.PixelY != 0)
            {
                double PixelAspect = (double)_model.SequenceVideoFormat.PixelAspect;
                if (((double)_model.SequenceVideoFormat.PixelX) * _displayFactor * PixelAspect > 230)
                {
                    _displayFactor = 230 / (((double)_model.SequenceVideoFormat.PixelX) * PixelAspect);
                }
                _windowRatio = this.Width / this.Height;
            }            
        }       

        /// <summary>
        /// Maps a zoom value to a scale factor of 1 at zoom 0, growing for positive zoom and
        /// shrinking for negative. Zoom 50 gives 100 / 54.5, about 1.83, and -50 gives 100 / 155,
        /// about 0.65.
        /// </summary>
        private double GetZoomSize(double inZoom)
        {
            if (inZoom >= 0) return 100 / (100 - inZoom * (1 - 0.09) - 0.0);
            else return 100 / (-inZoom * (1 + 0.1) + 100 - 0.0);
        }

        private void CalcImageFrame()
        {
            // Needs a model, a preview frame and a laid-out control; otherwise the image keeps its
            // last placement.
            if (_model == null || _model.PreviewFrame == null || this.ActualWidth==0 ||this.ActualHeight==0 )
                return;            
            double CanvasWidth = TheCanvas.Width;
            double CanvasHeight = TheCanvas.Height;
            double x = _model.CurrentFormatterParameter.x;
            // The Y parameter is negated, so with r at 0 a larger value moves the image up.
            double y = -_model.CurrentFormatterParameter.y;
            double size = GetZoomSize(_model.CurrentFormatterParameter.zoom);
            double r = _model.CurrentFormatterParameter.r;
            // The pan is turned into pixels, rotated by r degrees converted to radians, and turned
            // back into percentages, so it follows the rotated frame. With r at 0, x and y come
            // out unchanged.
            Point p = new Point(-x / 100 * CanvasWidth * size, -y / 100 * CanvasHeight * size);
            p = SequenceHelper.RotationPoint(p, r / 180 * Math.PI);
            x = -p.X * 100 / CanvasWidth / size;
            y = -p.Y * 100 / CanvasHeight / size;
            Size newsize = new Size(CanvasWidth, CanvasHeight);
            Size zoomedsize = new Size(newsize.Width * size , newsize.Height * size);

            // The image is the canvas scaled by size, centered, then shifted by the pan. A 640 by
            // 480 canvas with zoom 0, X 10 and r 0 gives a 640 by 480 image at left 64, top 0.
            Point zoomedCenter = new Point(CanvasWidth / 2, CanvasHeight / 2);
            zoomedCenter.Offset(-zoomedsize.Width / 2, -zoomedsize.Height / 2);
            zoomedCenter.Offset(x / 100 * CanvasWidth * size , y / 100 * CanvasHeight * size);

            TheImage.Width=zoomedsize.Width;
            TheImage.Height = zoomedsize.Height;

            Canvas.SetLeft(TheImage, zoomedCenter.X );
            Canvas.SetTop(TheImage, zoomedCenter.Y );

            // The time label sits at the image's top-left corner.
            Canvas.SetLeft(timeStr, zoomedCenter.X);
            Canvas.SetTop(timeStr, zoomedCenter.Y);
        }

        /// <summary>
        /// Announced again on every FormatterParameter change; reads 0 without a model.
        /// </summary>
        public double RotationAngle
        {

            get
            {
                if (_model != null) return _model.CurrentFormatterParameter.r;
                else return 0;
            }
        }

        public string TimeStr
        {
            get
            {
                return pos.ToString();
            }
        }
     
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Formatter parameter changes move and scale the image and announce RotationAngle
            // again. A new preview frame also runs SetSource first.
            if (e.PropertyName == "FormatterParameter")
            {
                CalcImageFrame();
                OnPropertyChanged("RotationAngle");
            }
            //First Frame
            else if (e.PropertyName == "PreviewFrame")
            {
                SetSource();
                CalcImageFrame();
            }
        }

        private void OnBasePlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Looked up by key in this control's resources on each access; null if that resource is
        /// missing or is not a Grid.
        /// </summary>
        public Grid InlayGrid
        {
            get
            {
                return this.Resources["InlayGrid"] as Grid;
            }
        }

        /// <summary>
        /// Only clears the references. The views are not closed, and the player view stays in
        /// InlayGrid until OnDataContextChanged removes it.
        /// </summary>
        private void CloseViews()
        {
            if (_V_BaseCE1 != null)
            {
                _V_BaseCE1 = null;
            }

            if (_V_Buttons != null)
            {
                _V_Buttons = null;
            }
        }

        #endregion





    }
}
