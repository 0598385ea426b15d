/*
 * Hosts one DrawingVisual as its only visual child and has a SnippingItem draw into it. It also
 * works out ContentRect: the area, centred in the parent element, where content of
 * OriginalContentSize appears, scaled either to fit or by a fixed FitZoom. A change to the canvas
 * size, FitZoom or OriginalContentSize runs the same sequence: the item converts its points, the
 * rectangle is recomputed, the item is notified, and the drawing is refreshed. Init computes the
 * rectangle, sets the item's initial points and draws. Mouse input is filtered and passed to the
 * item, and movement redraws only when the item reports a change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SnippingCanvas : DrawingCanvasBase, System.ComponentModel.INotifyPropertyChanged
    {

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        
        public double FitZoom
        {
            get { return (double)GetValue(FitZoomProperty); }
            set { SetValue(FitZoomProperty, value); }
        }


        /// <summary>
        /// Registered with no default value, so it starts at 0; zero or less means fit to the
        /// parent, and a positive value is used directly as the scale factor.
        /// </summary>
        public static readonly DependencyProperty FitZoomProperty =
            DependencyProperty.Register("FitZoom", typeof(double), typeof(SnippingCanvas),
                new UIPropertyMetadata(new PropertyChangedCallback(OnFitZoomChanged)));


        /// <summary>
        /// Calls the size handler with null sender and args, which that handler never reads.
        /// </summary>
        private static void OnFitZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sc = d as SnippingCanvas;
            if (sc == null)
                return;
            sc.SnippingCanvas_SizeChanged(null, null);
        }


        public System.Windows.Size OriginalContentSize
        {
            get { return (System.Windows.Size)GetValue(OriginalContentSizeProperty); }
            set { SetValue(OriginalContentSizeProperty, value); }
        }


        /// <summary>
        /// Defaults to a 0x0 Size, so CalcContentRect does nothing until a positive width is set.
        /// </summary>
        public static readonly DependencyProperty OriginalContentSizeProperty =
            DependencyProperty.Register("OriginalContentSize", typeof(System.Windows.Size), typeof(SnippingCanvas),
                new UIPropertyMetadata(new PropertyChangedCallback(OnOriginalContentSizeChanged)));


        private static void OnOriginalContentSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sc = d as SnippingCanvas;
            if (sc == null)
                return;
            sc.SnippingCanvas_SizeChanged(null, null);
        }

        private Rect _contentRect;
        public Rect ContentRect
        {
            get { return _contentRect; }
        }

        DrawingVisual _drawingVisaul = new DrawingVisual();
        private SnippingItem _snippingItem;

        public SnippingCanvas()
        {
            // Created before the SizeChanged subscription because that handler uses the item at
            // once.
            _snippingItem = new SnippingItem(this);
            AddVisualChild(_drawingVisaul);
            AddLogicalChild(_drawingVisaul);
            FocusVisualStyle = null;
            this.SizeChanged += SnippingCanvas_SizeChanged;
        }

        /// <summary>
        /// ConvertPoints runs while _contentRect still holds the previous rectangle;
        /// CanvasSizeChanged runs after the new one is computed.
        /// </summary>
        void SnippingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _snippingItem.ConvertPoints();
            CalcContentRect();
            _snippingItem.CanvasSizeChanged();
            RefreshDrawing();
        }

        public void Init()
        {
            CalcContentRect();
            _snippingItem.InitPoint();
            RefreshDrawing();
        }

        /// <summary>
        /// Example: a parent of 800x600, content of 1920x1080 and FitZoom 0 give ratioW≈0.4167 and
        /// ratioH≈0.5556; the smaller ratio yields 800x450 at (0,75). With FitZoom 0.5 the content
        /// becomes 960x540 at (-80,30), so it extends past the parent.
        /// </summary>
        private void CalcContentRect()
        {
            var owner = this.Parent as FrameworkElement;
            // On early return _contentRect keeps its previous value, which starts as an empty
            // Rect.
            if (owner == null || OriginalContentSize.Width <= 0)
                return;
            System.Windows.Size canvasSize = new Size(owner.ActualWidth, owner.ActualHeight);
            if (canvasSize.IsEmpty)
                return;
            double ratioW = 0;
            double ratioH = 0;
            if (OriginalContentSize.Width > 0)
                ratioW = canvasSize.Width / OriginalContentSize.Width;
            // A zero height leaves ratioH at 0, so fit mode yields a zero-sized rectangle.
            if (OriginalContentSize.Height > 0)
                ratioH = canvasSize.Height / OriginalContentSize.Height;
            double ratio = 0;
            if (FitZoom <= 0)
                ratio = Math.Min(ratioW, ratioH);
            else
                ratio = FitZoom;
            System.Windows.Size contentSize = new Size(OriginalContentSize.Width * ratio, OriginalContentSize.Height * ratio);
            Rect r = new Rect(contentSize);
            r.X = (canvasSize.Width - r.Width) / 2;
            r.Y = (canvasSize.Height - r.Height) / 2;
          
            // The int casts truncate toward zero to whole pixels, so -80.5 becomes -80.
            r.X = (int)r.X;
            r.Y = (int)r.Y;
            r.Width = (int)r.Width;
            r.Height = (int)r.Height;
            _contentRect = r;
        }

        /// <summary>
        /// Returns an empty Rect when there is no item; otherwise the item's own rectangle.
        /// </summary>
        public Rect GetRect()
        {
            if (_snippingItem == null)
                return new Rect();
            return _snippingItem.GetRect();
        }

        /// <summary>
        /// Sets the item's Aspect and redraws immediately.
        /// </summary>
        public void SetcAspect(double aspect)
        {
            if (_snippingItem != null)
            {
                _snippingItem.Aspect = aspect;
                RefreshDrawing();
            }
        }


        #region event
        /// <summary>
        /// Takes focus before filtering, so a rejected click still focuses the canvas; only a left
        /// press with middle and right released reaches the item.
        /// </summary>
        protected override void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Focus();

            if (e.LeftButton != MouseButtonState.Pressed || e.MiddleButton != MouseButtonState.Released || e.RightButton != MouseButtonState.Released)
                return;
            if (_snippingItem == null)
                return;
            _snippingItem.OnMouseDown(e);
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            bool result = false;
            if (_snippingItem != null)
                result = _snippingItem.OnMouseMove(e);

            if (result)
                RefreshDrawing();  
        }

        /// <summary>
        /// 鼠标左键松开
        /// </summary>
        protected override void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release of any button other than middle or right, including the left button, is
            // passed to the item.
            if (e.ChangedButton == MouseButton.Middle || e.ChangedButton == MouseButton.Right)
                return;

            if (_snippingItem == null)
                return;
            _snippingItem.OnMouseUp(e);
        }



        #endregion event

        #region Method


        /// <summary>
        /// Exactly one child; GetVisualChild returns the same DrawingVisual for any index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _drawingVisaul;
        }


        /// <summary>
        /// RenderOpen replaces the visual's previous content, so each refresh redraws the whole
        /// item, and Close commits it.
        /// </summary>
        private void RefreshDrawing()
        {
            if (_drawingVisaul == null)
                return;
            DrawingContext dc = _drawingVisaul.RenderOpen();
            Draw(dc);
            dc.Close();
        }



        private void Draw(DrawingContext dc)
        {
            if (dc == null)
                return;
            _snippingItem.Draw(dc);
        }

        #endregion Method
    }
}
