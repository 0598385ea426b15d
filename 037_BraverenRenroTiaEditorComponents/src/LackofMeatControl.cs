/*
 * Draws bars in one brush at the left and right edges of its area from four widths, and ignores
 * the mouse so overlapping controls get clicks. Each side draws a bar across the lower half up to
 * the smaller of its two widths. Where the lack width exceeds the transition width, it also draws
 * a full-height bar for the excess. Any width change or size change invalidates the visual, so
 * OnRender redraws from the current values.
 */
using System;
using System.Windows;
using System.Windows.Media;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class LackofMeatControl : FrameworkElement
    {
        public LackofMeatControl()
        {
            // So mouse events get passed through to controls that overlap this one.
            this.IsHitTestVisible = false;
        }

        #region Dependency Properties
        /// <summary>
        /// Dependency Properties
        /// </summary>
        public static readonly DependencyProperty LackofMeetBrushProperty = DependencyProperty.Register(
            "LackofMeatBrush", typeof(System.Windows.Media.Brush), typeof(LackofMeatControl), new UIPropertyMetadata(Brushes.Red));

        /// <summary>
        /// Fills every bar on both sides; defaults to red.
        /// </summary>
        public System.Windows.Media.Brush LackofMeatBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(LackofMeetBrushProperty); }
            set { SetValue(LackofMeetBrushProperty, value); }
        }

        /// <summary>
        /// Dependency Properties
        /// </summary>
        public static readonly DependencyProperty LeftTransitionWidthProperty = DependencyProperty.Register(
            "LeftTransitionWidth", typeof(double), typeof(LackofMeatControl), new UIPropertyMetadata(0.0, OnChanged));

        /// <summary>
        /// Measured from the left edge; it bounds the lower-half bar on the left and marks where
        /// the full-height bar starts.
        /// </summary>
        public double LeftTransitionWidth
        {
            get { return (double)GetValue(LeftTransitionWidthProperty); }
            set { SetValue(LeftTransitionWidthProperty, value); }
        }

        /// <summary>
        /// Dependency Properties
        /// </summary>
        public static readonly DependencyProperty LeftLackofMeatWidthProperty = DependencyProperty.Register(
            "LeftLackofMeatWidth", typeof(double), typeof(LackofMeatControl), new UIPropertyMetadata(0.0, OnChanged));

        /// <summary>
        /// Total width drawn on the left; the part past LeftTransitionWidth is drawn at full
        /// height.
        /// </summary>
        public double LeftLackofMeatWidth
        {
            get { return (double)GetValue(LeftLackofMeatWidthProperty); }
            set { SetValue(LeftLackofMeatWidthProperty, value); }
        }

            /// <summary>
            /// Dependency Properties
            /// </summary>
        public static readonly DependencyProperty RightTransitionWidthProperty = DependencyProperty.Register(
            "RightTransitionWidth", typeof(double), typeof(LackofMeatControl), new UIPropertyMetadata(0.0, OnChanged));

        /// <summary>
        /// Mirror of the left transition width, measured inward from the right edge.
        /// </summary>
        public double RightTransitionWidth
        {
            get { return (double)GetValue(RightTransitionWidthProperty); }
            set { SetValue(RightTransitionWidthProperty, value); }
        }

        /// <summary>
        /// Dependency Properties
        /// </summary>
        public static readonly DependencyProperty RightLackofMeatWidthProperty = DependencyProperty.Register(
            "RightLackofMeatWidth", typeof(double), typeof(LackofMeatControl), new UIPropertyMetadata(0.0, OnChanged));

        /// <summary>
        /// Total width drawn inward from the right edge, split the same way as on the left.
        /// </summary>
        public double RightLackofMeatWidth
        {
            get { return (double)GetValue(RightLackofMeatWidthProperty); }
            set { SetValue(RightLackofMeatWidthProperty, value); }
        }


        /// <summary>
        /// Shared by all four width properties, so a change to any of them schedules a redraw.
        /// </summary>
        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as LackofMeatControl).UpdateVisual();
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Right-side bars are placed from ActualWidth, so a resize must redraw them.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateVisual();
        }

        #endregion
        #region Private methods

        /// <summary>
        /// Queues a new OnRender call instead of drawing now.
        /// </summary>
        private void UpdateVisual()
        {
            this.InvalidateVisual();
        }

        #endregion
        #region Rendering

        /// <summary>
        /// Update rendering (not visual tree)
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // Lower-half bars start at halfHeight and are halfHeight tall. Example on the left:
            // lack 30 and transition 10 give a lower-half bar from 0 to 10 and a full-height bar
            // from 10 to 30; lack 5 gives only a lower-half bar from 0 to 5.
            double halfHeight = this.ActualHeight / 2;

            // Draw lackofmeet bars        
            double lackofmeetBarWidth = Math.Min(LeftLackofMeatWidth, LeftTransitionWidth);                    

            // Small lack of meat, determined by transition width
            if (lackofmeetBarWidth > 0)
                dc.DrawRectangle(LackofMeatBrush, null, new Rect(0, halfHeight, lackofmeetBarWidth, halfHeight));

            // Lack of meat caused by transition
            if (LeftLackofMeatWidth > LeftTransitionWidth)
                dc.DrawRectangle(LackofMeatBrush, null, new Rect(LeftTransitionWidth, 0, LeftLackofMeatWidth - LeftTransitionWidth, ActualHeight));

            // On the right
            lackofmeetBarWidth = Math.Min(RightLackofMeatWidth, RightTransitionWidth);

            // Right side with ActualWidth 200, lack 30, transition 10: the lower-half bar covers
            // 190 to 200, and the full-height bar's x is 200 - 10 - 20 = 170, so it covers 170 to
            // 190, just inside the lower bar.
            if (lackofmeetBarWidth > 0)
                dc.DrawRectangle(LackofMeatBrush, null, new Rect(ActualWidth - lackofmeetBarWidth, halfHeight, lackofmeetBarWidth, halfHeight));

            // Lack of meat caused by transition
            if (RightLackofMeatWidth > RightTransitionWidth)
                dc.DrawRectangle(LackofMeatBrush, null, new Rect(ActualWidth - RightTransitionWidth - (RightLackofMeatWidth - RightTransitionWidth), 0, RightLackofMeatWidth - RightTransitionWidth, ActualHeight));
        }
        #endregion
    }
}
