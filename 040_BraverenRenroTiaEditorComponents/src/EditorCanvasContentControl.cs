/*
 * Sizes and centers one piece of content on a Canvas, and turns mouse drags and wheel turns into
 * pan and angle values on a shared model. The fit zoom is the ratio of the parent's size, minus
 * FitMargin, to OriginalContentSize, unless FitZoom is positive. Changes to FitZoom,
 * OriginalContentSize and CanvasSize each run Calcprops and then Update, in that order, because
 * Update only applies the stored _ContentRect. Loaded hooks the parent's SizeChanged event and the
 * mouse handlers, and Unloaded removes them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class EditorCanvasContentControl : ContentControl
    {
        /// <summary>
        /// Zero or a negative value means fit automatically to the area left after the margins.
        /// </summary>
        public static readonly DependencyProperty FitZoomProperty =
            DependencyProperty.Register("FitZoom",
            typeof(double),
            typeof(EditorCanvasContentControl),
            new UIPropertyMetadata(OnFitZoomChanged));
        /// <summary>
        /// Unzoomed content size that every zoom ratio is based on; a width or height at or below
        /// zero makes Calcprops return without changes.
        /// </summary>
        public static readonly DependencyProperty OriginalContentSizeProperty =
            DependencyProperty.Register("OriginalContentSize",
            typeof(Size),
            typeof(EditorCanvasContentControl),
            new UIPropertyMetadata(OnOriginalContentSizeChanged));
        public double FitZoom
        {
            get { return (double)GetValue(FitZoomProperty); }
            set { SetValue(FitZoomProperty, value); }
        }

        private static void OnFitZoomChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorCanvasContentControl thisItem = d as EditorCanvasContentControl;
            if (thisItem == null)
                return;

            thisItem.Calcprops();
            thisItem.Update();
        }

        public Size OriginalContentSize
        {
            get { return (Size)GetValue(OriginalContentSizeProperty); }
            set { SetValue(OriginalContentSizeProperty, value); }
        }

        private static void OnOriginalContentSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorCanvasContentControl thisItem = d as EditorCanvasContentControl;
            if (thisItem == null)
                return;

            thisItem.Calcprops();
            thisItem.Update();
        }

        /// <summary>
        /// The defaults give an 864×480 content size, margins of 250 left and right and 96 at the
        /// bottom, and automatic fit. The callbacks fired here do no layout yet: Calcprops returns
        /// until IsInitialized is true, and Update returns while Content is null.
        /// </summary>
        public EditorCanvasContentControl()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            FitMargin = new Thickness(250, 0, 250, 96);
            OriginalContentSize = new Size(864, 480);
            FitZoom = -1;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Seeding CanvasSize from the parent's actual size triggers the first real layout, because
        /// the new value differs from the initial Size.Empty.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (Parent is FrameworkElement && IsUpdateContentControlSize)
            {
                FrameworkElement p = Parent as FrameworkElement;
                p.SizeChanged += new SizeChangedEventHandler(EditorCanvasPanAndZoomItem_SizeChanged);
                CanvasSize = new Size(p.ActualWidth, p.ActualHeight);
            }

            if (IsCanvasInteractionEnabled == true)
            {
                EnableCanvasInteraction();
            }
        }

        /// <summary>
        /// Detaching first keeps each handler attached only once, even when both Loaded and the
        /// IsCanvasInteractionEnabled callback call this.
        /// </summary>
        private void EnableCanvasInteraction()
        {
            DisableCanvasInteration();
            PreviewMouseDown += MouseLeftButtonDowned;
            MouseMove += MouseMoved;
            PreviewMouseUp += MouseLeftButtonUppped;
            MouseWheel += MouseWheeled;
            MouseEnter += MouseEntered;
            MouseLeave += MouseLeaved;
        }

        private void DisableCanvasInteration()
        {
            PreviewMouseDown -= MouseLeftButtonDowned;
            MouseMove -= MouseMoved;
            PreviewMouseUp -= MouseLeftButtonUppped;
            MouseWheel -= MouseWheeled;
            MouseEnter -= MouseEntered;
            MouseLeave -= MouseLeaved;
        }

        public System.Windows.Input.MouseButtonEventHandler LeftBottonMouseUp;

        /// <summary>
        /// Delegates compare equal by target and method, so the new handler instance here removes
        /// the one that Loaded attached.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (Parent is FrameworkElement)
            {
                (Parent as FrameworkElement).SizeChanged -= new SizeChangedEventHandler(EditorCanvasPanAndZoomItem_SizeChanged);
            }

            DisableCanvasInteration();
        }

        /// <summary>
        /// With size updating off, the content keeps its own size. Content that is not yet loaded
        /// gets ContentLoaded, which only detaches itself on the first load; Update still runs now
        /// with the last computed rectangle.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            if (IsUpdateContentControlSize == false)
                return;

            if (newContent is FrameworkElement)
            {
                FrameworkElement c = newContent as FrameworkElement;
                if (c.IsLoaded == false)
                {
                    c.Loaded += new RoutedEventHandler(ContentLoaded);
                }
            }

            Update();
        }

        private void ContentLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is FrameworkElement)
            {
                FrameworkElement fwe = sender as FrameworkElement;
                fwe.Loaded -= ContentLoaded;
            }
        }

        /// <summary>
        /// The Canvas attached properties move this control to the rectangle's top-left when its
        /// parent is a Canvas, and the content is forced to the rectangle's size.
        /// </summary>
        private void Update()
        {
            FrameworkElement c = Content as FrameworkElement;

            if (c == null)
                return;

            Canvas.SetLeft(this, _ContentRect.Left);
            Canvas.SetTop(this, _ContentRect.Top);
            c.Width = _ContentRect.Width;
            c.Height = _ContentRect.Height;
        }

        /// <summary>
        /// Pointer position in the parent's coordinates; each move measures from here and then
        /// replaces it, so each delta covers one move rather than the whole drag.
        /// </summary>
        private Point ptStart;
        private bool bPanning = false;

        /// <summary>
        /// Hooked to PreviewMouseDown, so any button starts a drag, and the event is marked handled
        /// before any check. With the model disabled, it only raises CheckPanoramaViewEffect but
        /// still captures and sets bPanning; MouseMoved ignores movement until the model is
        /// enabled.
        /// </summary>
        private void MouseLeftButtonDowned(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement c = Content as FrameworkElement;
            IInputElement p = Parent as IInputElement;

            e.Handled = true;

            if (c == null || p == null || Model == null)
                return;

            if (Model != null && !Model.IsEnable)
            {
                Model.OnPropertyChanged("CheckPanoramaViewEffect");
            }

            CaptureMouse();
            bPanning = true;

            ptStart = e.GetPosition(p);
        }

        private void MouseMoved(object sender, MouseEventArgs e)
        {
            FrameworkElement c = Content as FrameworkElement;
            IInputElement p = Parent as IInputElement;

            e.Handled = true;

            if (c == null || p == null || Model == null || !Model.IsEnable)
                return;

            // Nothing pans while the middle or right button is held.
            if (e.MiddleButton == MouseButtonState.Pressed ||
                e.RightButton == MouseButtonState.Pressed)
                return;

            // Example: ptStart (100, 50) and a move to (110, 45) give a delta of (10, -5), so
            // Horizontal is -10, Vertical is -5 and Angle is 0.
            if (bPanning)
            {
                Point ptNew = e.GetPosition(p);
                Vector vtDelta = ptNew - ptStart;
                Model.Horizontal = -vtDelta.X;
                Model.Vertical = vtDelta.Y;
                Model.Angle = 0;
                ptStart = ptNew;
                Model.OnPropertyChanged("EditorCanvasContentControlParameter");
            }
        }

        /// <summary>
        /// Capture is released and panning stopped before LeftBottonMouseUp is called, so a
        /// subscriber sees the drag already ended.
        /// </summary>
        private void MouseLeftButtonUppped(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            bPanning = false;
            e.Handled = true;

            if (LeftBottonMouseUp != null)
                LeftBottonMouseUp(sender, e);
        }

        private void MouseEntered(object sender, MouseEventArgs e)
        {
        }

        private void MouseLeaved(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Timestamp, in milliseconds, of the last wheel event that passed the content and model
        /// checks.
        /// </summary>
        private int _LastMouseWheelTimeStamp = 0;

        private void MouseWheeled(object sender, MouseWheelEventArgs e)
        {
            if (Model != null && !Model.IsEnable)
            {
                Model.OnPropertyChanged("CheckPanoramaViewEffect");
            }

            FrameworkElement c = Content as FrameworkElement;

            if (c == null || Model == null || !Model.IsEnable)
                return;

            // Only a wheel event more than 100 ms after the previous one sets the angle, and the
            // stored stamp advances on every event, so a fast continuous spin yields only its
            // first notch. A delta of 120 gives Angle 5 and -240 gives -10, with Horizontal and
            // Vertical zeroed.
            if ((e.Timestamp - _LastMouseWheelTimeStamp) > 100)
            {
                Model.Horizontal = 0;
                Model.Vertical = 0;
                Model.Angle = e.Delta * 5.0 / 120.0;
                Model.OnPropertyChanged("EditorCanvasContentControlParameter");
            }

            _LastMouseWheelTimeStamp = e.Timestamp;
        }

        private void EditorCanvasPanAndZoomItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CanvasSize = e.NewSize;
        }

        #region Model Definition - CompositionCanvasModel, CanvasSize, FitMargin, OriginalContentSize

        /// <summary>
        /// Stays Size.Empty until the parent is known; Calcprops does no layout while it is empty.
        /// </summary>
        private Size _CanvasSize = Size.Empty;
        private double _FitZoomFactor = 1.0;
        private double _ZoomFactor = 1.0;
        /// <summary>
        /// The fit factor, capped at 1.0.
        /// </summary>
        private double _MinZoomFactor = 1.0;

        /// <summary>
        /// Content rectangle in canvas coordinates, built by Calcprops and applied by Update.
        /// </summary>
        private Rect _ContentRect = new Rect(0, 0, 0, 0);
        private Rect _DisplayedContentRect = new Rect(0, 0, 0, 0);


        public Size CanvasSize
        {
            get
            {
                return _CanvasSize;
            }
            set
            {
                if (value != _CanvasSize)
                {
                    _CanvasSize = value;
                    Calcprops();
                    Update();
                }
            }
        }

        public double MaxZoomFactor
        {
            get
            {
                return 5;
            }
        }

        public double MinZoomFactor
        {
            get
            {
                return _MinZoomFactor;
            }
        }

        public static readonly DependencyProperty FitMarginProperty = DependencyProperty.Register("FitMargin", typeof(Thickness), typeof(EditorCanvasContentControl));

        public Thickness FitMargin
        {
            get
            {
                return (Thickness)GetValue(FitMarginProperty);
            }
            set
            {
                SetValue(FitMarginProperty, value);
            }
        }

        private Thickness _FitMargin
        {
            get
            {
                return FitMargin;
            }
        }

        private Size _OriginalContentSize
        {
            get
            {
                return OriginalContentSize;
            }
        }

        /// <summary>
        /// Without margins, or while the canvas size is empty, returns the raw canvas size;
        /// otherwise each side is clamped at zero, so a 1364×796 canvas with the default margins
        /// leaves 864×700.
        /// </summary>
        public Size AvailableCanvasSize(bool bUseFitMargins)
        {
            if (_CanvasSize.IsEmpty || !bUseFitMargins)
            {
                return _CanvasSize;
            }

            double width = Math.Max(0, _CanvasSize.Width - _FitMargin.Left - _FitMargin.Right);
            double height = Math.Max(0, _CanvasSize.Height - _FitMargin.Top - _FitMargin.Bottom);
            return new Size(width, height);
        }

        public Size ZoomedContentSize()
        {
            if (_OriginalContentSize.IsEmpty)
            {
                return Size.Empty;
            }
            return new Size(_OriginalContentSize.Width * _ZoomFactor, _OriginalContentSize.Height * _ZoomFactor);
        }


        /// <summary>
        /// An empty canvas size has negative-infinite dimensions, and the clamp turns them into
        /// 0×0.
        /// </summary>
        public Size AvailableCanvasSize()
        {
            double width = Math.Max(0, _CanvasSize.Width - _FitMargin.Left - _FitMargin.Right);
            double height = Math.Max(0, _CanvasSize.Height - _FitMargin.Top - _FitMargin.Bottom);
            return new Size(width, height);
        }

        /// <summary>
        /// Casting to int truncates toward zero, so 90.9 becomes 90 and -3.7 becomes -3.
        /// </summary>
        private void PixelAlign(ref Rect r)
        {
            r.X = (int)r.X;
            r.Y = (int)r.Y;
            r.Width = (int)r.Width;
            r.Height = (int)r.Height;
        }

        /// <summary>
        /// The position is relative to the top-left of the margin-reduced area, and X or Y goes
        /// negative when the zoomed content is larger than that area.
        /// </summary>
        public Rect CenteredZoomedContentRect()
        {
            if (IsInitialized == false)
                return new Rect(0, 0, 0, 0);

            Rect r = new Rect(ZoomedContentSize());
            Size avail = AvailableCanvasSize();

            r.X = (avail.Width - r.Width) / 2;
            r.Y = (avail.Height - r.Height) / 2;
            PixelAlign(ref r);
            return r;
        }

        /// <summary>
        /// Adds the left and top margins so the centered rectangle is in canvas coordinates.
        /// </summary>
        private Rect CalcContentRect(double zoomfactor)
        {
            Rect r = CenteredZoomedContentRect();
            r.Offset(_FitMargin.Left, _FitMargin.Top);
            PixelAlign(ref r);
            return r;
        }

        /// <summary>
        /// Shifts the available area and the content rectangle so the content's top-left is the
        /// origin, intersects them, and divides by the zoom. A zero zoom or no overlap gives a 0×0
        /// rectangle.
        /// </summary>
        private Rect CalcDisplayedContentRect(double zoomfactor, Rect contentrect)
        {
            Rect availableMediaRect = new Rect(AvailableCanvasSize());
            availableMediaRect.Offset(-_ContentRect.X, -_ContentRect.Y);
            Rect mediaRect = contentrect;
            mediaRect.Offset(-_ContentRect.X, -_ContentRect.Y);

            mediaRect = Rect.Intersect(mediaRect, availableMediaRect);

            if (zoomfactor == 0 || mediaRect.IsEmpty)
            {
                return new Rect(0, 0, 0, 0);
            }

            mediaRect.Scale(1.0 / zoomfactor, 1.0 / zoomfactor);

            return mediaRect;
        }

        /// <summary>
        /// Needs an initialized control, a positive OriginalContentSize and a known canvas size, or
        /// the previous rectangles stay. Example: 864×700 available for 864×480 gives ratios 1.0
        /// and about 1.458, so the zoom is 1.0 (capped at 5) and MinZoomFactor is 1.0. The content
        /// stays 864×480, is centered at Y (700 − 480) / 2 = 110, and is offset by the 250 left
        /// margin to (250, 110, 864, 480).
        /// </summary>
        private void Calcprops()
        {
            if (IsInitialized == false)
                return;

            if (_OriginalContentSize.Width <= 0 || _OriginalContentSize.Height <= 0)
            {
                return;
            }

            Size availableSize = AvailableCanvasSize(true);
            if (availableSize.IsEmpty)
            {
                return;
            }


            double widthzoom = 0;
            double heightzoom = 0;
            if (_OriginalContentSize.Width > 0)
            {
                widthzoom = availableSize.Width / _OriginalContentSize.Width;
            }
            if (_OriginalContentSize.Height > 0)
            {
                heightzoom = availableSize.Height / _OriginalContentSize.Height;
            }


            if (FitZoom <= 0)
            {
                // MinZoomFactor is recomputed only when the computed fit factor differs from the
                // stored one.
                if (_FitZoomFactor != Math.Min(this.MaxZoomFactor, Math.Min(widthzoom, heightzoom)))
                {
                    _FitZoomFactor = Math.Min(this.MaxZoomFactor, Math.Min(widthzoom, heightzoom));  // fit the full image may scale up the image if
                    // the viewport size is larger than the image size
                    _MinZoomFactor = Math.Min(1.0, _FitZoomFactor);
                }
            }
            else
            {
                _FitZoomFactor = Math.Min(this.MaxZoomFactor, FitZoom);  // fit the full image may scale up the image if
                // the viewport size is larger than the image size
                _MinZoomFactor = Math.Min(1.0, _FitZoomFactor);
            }

            _ZoomFactor = _FitZoomFactor;

            _ContentRect = CalcContentRect(_ZoomFactor);

            _DisplayedContentRect = CalcDisplayedContentRect(_ZoomFactor, _ContentRect);
        }

        #endregion
        #region CanvasModel

        /// <summary>
        /// Receives the pan and angle values and the notifications raised by the mouse handlers.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model",
            typeof(EditorCanvasContentControlModel),
            typeof(EditorCanvasContentControl),
            new UIPropertyMetadata(OnModelChanged));
        /// <summary>
        /// Copy of the current model, kept so its PropertyChanged handler can be removed when Model
        /// is replaced.
        /// </summary>
        private EditorCanvasContentControlModel _model;

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditorCanvasContentControl thisItem = d as EditorCanvasContentControl;
            if (thisItem == null)
                return;

            if (thisItem._model != null)
            {
                thisItem._model.PropertyChanged -= thisItem.OnModelPropertyChanged;
            }
            thisItem._model = e.NewValue as EditorCanvasContentControlModel;
            if (thisItem._model != null)
            {
                thisItem._model.PropertyChanged += thisItem.OnModelPropertyChanged;
            }
        }

        public EditorCanvasContentControlModel Model
        {
            get { return (EditorCanvasContentControlModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        private void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

        }

        #endregion

        /// <summary>
        /// Defaults to true; changing it attaches or detaches the mouse handlers at once.
        /// </summary>
        public static readonly DependencyProperty IsCanvasInteractionEnabledProperty = DependencyProperty.Register(
            "IsCanvasInteractionEnabled", typeof(Boolean), typeof(EditorCanvasContentControl),
            new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnIsCanvasInteractionEnabledChanged)));

        public bool IsCanvasInteractionEnabled
        {
            get { return (bool)GetValue(IsCanvasInteractionEnabledProperty); }
            set { SetValue(IsCanvasInteractionEnabledProperty, value); }
        }

        private static void OnIsCanvasInteractionEnabledChanged(DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((EditorCanvasContentControl)d).OnIsCanvasInteractionEnabledChanged(e);
        }

        protected virtual void OnIsCanvasInteractionEnabledChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (IsCanvasInteractionEnabled == true)
            {
                EnableCanvasInteraction();
            }
            else
            {
                DisableCanvasInteration();
            }
        }

        /// <summary>
        /// When false, Loaded does not track the parent's size and content changes skip Update.
        /// </summary>
        public static readonly DependencyProperty IsUpdateContentControlSizeProperty = DependencyProperty.Register(
            "IsUpdateContentControlSize", typeof(Boolean), typeof(EditorCanvasPanAndZoomItem),
            new FrameworkPropertyMetadata(true, null));

        public bool IsUpdateContentControlSize
        {
            get { return (bool)GetValue(IsUpdateContentControlSizeProperty); }
            set { SetValue(IsUpdateContentControlSizeProperty, value); }
        }

    }
}
