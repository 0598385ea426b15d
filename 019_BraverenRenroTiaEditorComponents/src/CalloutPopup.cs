/*
 * Shows a content element in a transparent popup, with a small filled triangle that points at a
 * placement target like a speech-bubble callout. The canvas hosts both the content and the
 * triangle, and it is also the popup's root. The first time IsOpen becomes true while Content is
 * set, it adds Content to its children, creates a Popup with Popup.CreateRootPopup and binds its
 * own IsOpen two-way to the popup's. The popup is then placed through placePopup, below the target
 * or else above it. Content_SizeChanged keeps a band one triangle high above and below Content,
 * and DrawTriangle rebuilds the pointer in one of those bands each time IsOpen turns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class CalloutPopup : Canvas
    {
        #region Static Fields

        /// <summary>
        /// Element the triangle points at; DrawTriangle draws nothing unless this is a
        /// FrameworkElement.
        /// </summary>
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register("PlacementTarget", typeof(UIElement),
            typeof(CalloutPopup), new UIPropertyMetadata(null));
        public static readonly DependencyProperty StaysOpenProperty =
            DependencyProperty.Register("StaysOpen", typeof(bool),
            typeof(CalloutPopup), new UIPropertyMetadata(false));
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool),
            typeof(CalloutPopup), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,OnIsOpenChanged));
        public static readonly DependencyProperty TriangleBrushProperty =
            DependencyProperty.Register("TriangleBrush", typeof(Brush),
            typeof(CalloutPopup), new UIPropertyMetadata(new SolidColorBrush(Colors.Black)));
        /// <summary>
        /// Element shown inside the callout; while it is null, IsOpen changes are ignored and no
        /// popup is created.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(FrameworkElement),
            typeof(CalloutPopup), new UIPropertyMetadata(null));
        #endregion

        #region Data
        /// <summary>
        /// Created on the first opening and reused for every later opening.
        /// </summary>
        private Popup _popup;
        /// <summary>
        /// The triangle currently drawn; DrawTriangle removes it from Children before adding a new
        /// one, so only one is ever present.
        /// </summary>
        private Polygon _pg;
        /// <summary>
        /// Width is the triangle's base; Height is both the triangle's height and the height of the
        /// bands kept above and below Content.
        /// </summary>
        private Size _triangleSize = new Size(10, 10);
        private double _minEdgeOffset = 5d;
        #endregion

        // ********************************************************************

        public CalloutPopup()
		{
			// Placement defaults to Custom, so once the popup takes its placement from this canvas
			// it asks placePopup for candidate positions.
			CustomPopupPlacementCallback = placePopup;
        }

        #region Events

        public event EventHandler Closed;
        public event EventHandler Opened;
        #endregion


        #region Properties

        /// <summary>
        /// Used for internal placement calculation
        /// </summary>
        private double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }
        /// <summary>
        /// Popup.CreateRootPopup binds the popup's VerticalOffset, HorizontalOffset,
        /// PlacementRectangle, Placement and CustomPopupPlacementCallback to the same-named
        /// properties of its child, so these private registrations are what drive the popup's
        /// placement; nothing here changes the offsets, so they stay at 0.
        /// </summary>
        static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.Register("VerticalOffset", typeof(double),
            typeof(CalloutPopup), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Used for internal placement calculation
        /// </summary>
        private double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }
        static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register("HorizontalOffset", typeof(double),
            typeof(CalloutPopup), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Used for internal placement calculation
        /// </summary>
        private Rect PlacementRectangle
        {
            get { return (Rect)GetValue(PlacementRectangleProperty); }
            set { SetValue(PlacementRectangleProperty, value); }
        }

        static readonly DependencyProperty PlacementRectangleProperty =
            DependencyProperty.Register("PlacementRectangle", typeof(Rect),
            typeof(CalloutPopup), new UIPropertyMetadata(Rect.Empty));

        /// <summary>
        /// Used for internal placement calculation
        /// </summary>
        private PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }
        static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register("Placement", typeof(PlacementMode),
            typeof(CalloutPopup), new UIPropertyMetadata(PlacementMode.Custom));

        /// <summary>
        /// Used for internal placement calculation
        /// </summary>
        private CustomPopupPlacementCallback CustomPopupPlacementCallback
        {
            get { return (CustomPopupPlacementCallback)GetValue(CustomPopupPlacementCallbackProperty); }
            set { SetValue(CustomPopupPlacementCallbackProperty, value); }
        }
        public static readonly DependencyProperty CustomPopupPlacementCallbackProperty =
            DependencyProperty.Register("CustomPopupPlacementCallback", typeof(CustomPopupPlacementCallback),
            typeof(CalloutPopup), new UIPropertyMetadata(null));

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }
        public bool StaysOpen
        {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }
        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public Brush TriangleBrush
        {
            get { return (Brush)GetValue(TriangleBrushProperty); }
            set { SetValue(TriangleBrushProperty, value); }
        }

        /// <summary>
        /// A size with a zero or negative side is ignored. This is a plain field, not a dependency
        /// property, so a new size shows only at the next Content size change or opening.
        /// </summary>
        public Size TriangleSize
        {
            get { return _triangleSize; }
            set
            {
                if ((value.Height > 0) && (value.Width > 0))
                    _triangleSize = value;
            }
        }

        public FrameworkElement Content
        {
            get { return (FrameworkElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Negative values are ignored and the previous value is kept.
        /// </summary>
        public double MinEdgeOffset
        {
            get { return _minEdgeOffset; }
            set
            {
                if (value >= 0)
                    _minEdgeOffset = value;
            }
        }
        #endregion
        // ********************************************************************

        #region IsOpen DependencyProperty Changed Event Handler

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CalloutPopup)d).DoIsOpen();
        }

        /// <summary>
        /// Runs on every IsOpen change; the popup setup happens only once, the first time IsOpen is
        /// true.
        /// </summary>
        private void DoIsOpen()
        {
            if (Content == null)
            {
                return; // nothing to do here, nothing to show or hide
            }

            if (IsOpen && this._popup == null)
            {
                // initialize for specified placement target...
                Content.SizeChanged -= Content_SizeChanged;
                Content.SizeChanged += Content_SizeChanged;

                // Content goes into this canvas rather than into the popup; the canvas as a whole
                // becomes the popup's child.
                this.Children.Add(Content);
                this._popup = new Popup();
                this._popup.Opened += On_Popup_Opened;
                this._popup.Closed += On_Popup_Closed;
                this._popup.AllowsTransparency = true;
                // Makes this canvas the popup's child and ties the popup's placement properties to
                // this canvas.
                Popup.CreateRootPopup(this._popup, this);

                {
                    // From here on IsOpen follows the popup's IsOpen in both directions, so when
                    // the popup closes by itself, for example after a click outside it while
                    // StaysOpen is false, this IsOpen turns false as well; SetBinding replaces any
                    // local value.
                    Binding isOpenBinding = new Binding("IsOpen");
                    isOpenBinding.Mode = BindingMode.TwoWay;
                    isOpenBinding.Source = this._popup;
                    this.SetBinding(IsOpenProperty, isOpenBinding);
                }
            }

            // Runs on every change to true, not only the first, so the pointer matches the
            // target's position at each opening.
            if (IsOpen)
                DrawTriangle();
        }

        /// <summary>
        /// Both handlers pass the popup's events on with this canvas as the sender.
        /// </summary>
        private void On_Popup_Closed(object sender, EventArgs e)
        {
            if (Closed != null)
                Closed(this, e);
        }

        private void On_Popup_Opened(object sender, EventArgs e)
        {
            if (Opened != null)
                Opened(this, e);
        }


        private void Content_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Content == null)
                return;


            // Content starts one triangle height below the canvas top. For a 200x100 Content and a
            // 10x10 triangle the canvas becomes 200x120, with a 10-high band above and below for
            // the pointer.
            Canvas.SetTop(Content, TriangleSize.Height);
            Canvas.SetBottom(Content, TriangleSize.Height);
            this.Width = Content.ActualWidth;
            this.Height = Content.ActualHeight + (2 * TriangleSize.Height);
        }


        #endregion

        // ********************************************************************

        #region Placement

        private CustomPopupPlacement[] placePopup(Size popupSize, Size targetSize, Point offset)
        {
            // Offsets are relative to the target's top-left corner: below starts at the target's
            // bottom edge, and above ends at its top edge. WPF tries the candidates in order and
            // takes one that fits on screen, so below is preferred and above is the fallback.
            var below = new CustomPopupPlacement(new Point(0, targetSize.Height), PopupPrimaryAxis.Vertical);
            var above = new CustomPopupPlacement(new Point(0, -popupSize.Height), PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { below, above };
        }

        #endregion

        // ********************************************************************

        #region DrawTriangle
        private void DrawTriangle()
        {
            // Before the first opening there is no popup to draw against.
            if (_popup == null)
            {
                return;
            }

            var target = this.PlacementTarget as FrameworkElement;
            // _popup.Child is this canvas, set by CreateRootPopup, so every point below is in this
            // canvas's coordinates.
            var content = this._popup.Child as FrameworkElement;

            if (target == null || content == null)
                return;

            // A negative Y means the target starts above the canvas, so the popup went below it
            // and the pointer goes in the top band; otherwise the pointer goes in the bottom band.
            var targetPos = this.PlacementTarget.TranslatePoint(new Point(0, 0), this._popup.Child);

            if (_pg != null)
                this.Children.Remove(_pg);

            this._pg = new Polygon();
            this._pg.Fill = TriangleBrush;
            var points = new PointCollection();
            double minOffset = MinEdgeOffset;
            // The triangle's base must stay between MinEdgeOffset and the content width minus
            // MinEdgeOffset.
            double maxOffset = content.ActualWidth - MinEdgeOffset;

            if (targetPos.Y < 0)
            {
                // The apex is the middle of the target's bottom edge, and the base lies on the top
                // edge of Content at y equal to TriangleSize.Height.
                var targetCenter = PlacementTarget.TranslatePoint(new Point(target.ActualWidth / 2, target.ActualHeight), content);

                double left = targetCenter.X;
                // With width 200, MinEdgeOffset 5 and a 10-wide triangle, a target center at x=2
                // gives max(5,-3)=5 and then min(185,5)=5, so the base runs 5..15. A center at
                // x=198 gives 193 and then 185, so the base runs 185..195. In both cases the apex
                // stays on the target's center.
                left = Math.Max(minOffset, left - TriangleSize.Width / 2);
                left = Math.Min(maxOffset - TriangleSize.Width, left);
                points.Add(new Point(left, TriangleSize.Height));
                points.Add(new Point(left + TriangleSize.Width, TriangleSize.Height));
                points.Add(targetCenter);
            }
            else
            {
                // The apex is the middle of the target's top edge, and the base lies on the bottom
                // edge of Content.
                var targetCenter = PlacementTarget.TranslatePoint(new Point(target.ActualWidth / 2, 0), content);
                double left = targetCenter.X;
                left = Math.Max(minOffset, left - TriangleSize.Width / 2);
                left = Math.Min(maxOffset - TriangleSize.Width, left);
                points.Add(new Point(left, Content.ActualHeight + TriangleSize.Height));
                points.Add(new Point(left + TriangleSize.Width, Content.ActualHeight + TriangleSize.Height));
                points.Add(targetCenter);
            }

            this._pg.Points = points;
            // Added last, so it is drawn above Content wherever the two overlap.
            this.Children.Add(_pg);
        }

        #endregion

    }
}
