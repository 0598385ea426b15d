/*
 * Paints a player's slice render state as coloured strips across the visible time range, with
 * clipping on and mouse hits off. A change of Player moves the property-changed subscription to
 * the new player. The player's SliceInfo notifications, visible time changes and resizes all
 * invalidate the visual. OnRender then asks the player for every slice from time zero to the end
 * of the visible span. It draws failed slices in one brush, and splits in-progress or pending
 * slices at their progress point.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Braveren.TaltaNia;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Draws the render state of a player's slices: failed slices, and the rendered
    /// and unrendered parts of slices that are still being rendered.
    /// </summary>
    public class SliceInfoControl : BasicScrollControl
    {
        public SliceInfoControl()
        {
            this.IsHitTestVisible = false;
            this.ClipToBounds = true;
            // Fetched once; if this is null, OnRender draws nothing.
            _rt = Braveren.AppFramework.PublicInterface.Get<IRuntime>();
        }

        // DependencyProperty as the backing store for Brush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RenderedBrushProperty = DependencyProperty.Register("RenderedBrush",
            typeof(System.Windows.Media.Brush), typeof(SliceInfoControl), new UIPropertyMetadata(Brushes.LightGreen));

        public System.Windows.Media.Brush RenderedBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(RenderedBrushProperty); }
            set { SetValue(RenderedBrushProperty, value); }
        }

        // DependencyProperty as the backing store for Brush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty UnrenderedBrushProperty = DependencyProperty.Register("UnrenderedBrush",
            typeof(System.Windows.Media.Brush), typeof(SliceInfoControl), new UIPropertyMetadata(Brushes.Green));

        public System.Windows.Media.Brush UnrenderedBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(UnrenderedBrushProperty); }
            set { SetValue(UnrenderedBrushProperty, value); }
        }

        // DependencyProperty as the backing store for Brush.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty RenderFailBrushProperty = DependencyProperty.Register("RenderFailBrush",
            typeof(System.Windows.Media.Brush), typeof(SliceInfoControl), new UIPropertyMetadata(Brushes.Red));

        public System.Windows.Media.Brush RenderFailBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(RenderFailBrushProperty); }
            set { SetValue(RenderFailBrushProperty, value); }
        }


        /// <summary>
        /// DependencyProperty for Player property
        /// </summary>
        public static readonly DependencyProperty PlayerProperty =
             DependencyProperty.Register("Player", typeof(IPlayer), typeof(SliceInfoControl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnPlayerChanged));

        /// <summary>
        /// The player that provides the slice info.
        /// </summary>
        public IPlayer Player
        {
            get { return (IPlayer)GetValue(PlayerProperty); }
            set { SetValue(PlayerProperty, value); }
        }


        private static void OnPlayerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
             (d as SliceInfoControl).OnPlayerChanged(e);
        }

        /// <summary>
        /// Unsubscribing from the old player keeps a replaced player from driving redraws of this
        /// control.
        /// </summary>
        private void OnPlayerChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                (e.OldValue as IPlayer).PropertyChanged -= OnPlayerPropertyChanged;
            if (e.NewValue != null)
                (e.NewValue as IPlayer).PropertyChanged += OnPlayerPropertyChanged;

            UpdateVisual();
        }

        private void OnPlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // SliceInfo changes are ignored while the control is unloaded, hidden or collapsed;
            // the next redraw fetches the current slices anyway.
            if (e.PropertyName == "SliceInfo" && this.IsLoaded && this.Visibility == Visibility.Visible)
                UpdateVisual();
        }

        /// <summary>
        /// Visible start and span set the time-to-x mapping, so a change to either moves every
        /// strip.
        /// </summary>
        protected override void OnTimeSpanChanged()
        {
            UpdateVisual();
        }

        protected override void OnStartTimeChanged()
        {
            UpdateVisual();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateVisual();
        }

        private void UpdateVisual()
        {
            this.InvalidateVisual();
        }

        private IRuntime _rt;

        /// <summary>
        /// Clamps x into 0..ActualWidth; with a width of 200, -15 becomes 0 and 250 becomes 200.
        /// </summary>
        private double MinMaxRange(double x)
        {
            return Math.Min(Math.Max(x, 0), this.ActualWidth);
        }

        #region Rendering

        /// <summary>
        /// Update rendering (not visual tree)
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            // A control that is not laid out, or has zero size, skips drawing.
            if (this.ActualHeight <= 0 || this.ActualWidth <= 0)
                return;

            if (_rt == null)
                return;

            // A positive RenderYellow setting also paints slices flagged Yellow or RedRendered
            // until YellowRendered is set.
            bool showYellow = _rt.RenderYellow > 0;

            // Draw rendered / unrendered
            if (Player == null)
                return;

            // Starting at zero also returns slices left of the view; their x is negative and
            // clipping trims them.
            SliceInfo[] sliceInfos = Player.GetSliceInfo(0, (VisibleStartTime + VisibleTimespan));

            foreach (SliceInfo sliceInfo in sliceInfos)
            {
                // An end at positive infinity has no finite x, so that slice is skipped.
                if (sliceInfo.End.IsPInfinity)
                    continue;

                double endX = GetXFromTime(sliceInfo.End);
                double startX = GetXFromTime(sliceInfo.Start);

                // Failed or missing-media slices fill their whole span unclamped and are trimmed
                // by clipping; slices matching neither branch draw nothing.
                if (sliceInfo.RenderFailed || sliceInfo.MissingMedia)
                {
                    // Math.Max keeps the width non-negative because Rect rejects negative sizes.
                    dc.DrawRectangle(RenderFailBrush, null, new Rect(startX, 0, Math.Max(0, endX - startX), this.ActualHeight));
                }
                else if ((sliceInfo.InProcess && sliceInfo.Progress < 100) || (showYellow && (sliceInfo.Yellow || sliceInfo.RedRendered) && sliceInfo.YellowRendered == false))
                {
                    // Example: startX 50, endX 150 and Progress 40 give 50 + 0.4 * 100 = 90, so
                    // the rendered brush covers 50 to 90 and the unrendered brush 90 to 150.
                    double progressX = (startX + ((sliceInfo.Progress / 100.0) * (endX - startX)));

                    // [MC3-17886] - Render slices even if they are before X=0
                    progressX = MinMaxRange(progressX);
                    // Clamping all three after computing progressX keeps the split point right for
                    // slices that begin left of the view.
                    endX = MinMaxRange(endX);
                    startX = MinMaxRange(startX);

                    // A slice wholly left of the view clamps to zero width on both rectangles.
                    dc.DrawRectangle(RenderedBrush, null, new Rect(startX, 0, Math.Max(0, progressX - startX), this.ActualHeight));
                    dc.DrawRectangle(UnrenderedBrush, null, new Rect(progressX, 0, Math.Max(0, endX - progressX), this.ActualHeight));
                }
            }
        }
		#endregion
    }
}
