/*
 * Draws a sequence of keyframes as a polyline of small white squares and finds the keyframe under
 * a point. Both OnRender and GetKeyFrameFromMousePosition place each keyframe through GetPoint, so
 * hit tests always match what is drawn. GetPoint maps time linearly onto the width and value onto
 * the height, using the visible start time, timespan and value range. Every dependency property is
 * registered with AffectsRender, so changing any of them redraws the panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Draws a list of keyframes (for example a clip's speed keyframes) over the visible time range
    /// as a line through the points, each keyframe a small square: time runs left to right from
    /// VisibleStartTime over VisibleTimespan, value bottom to top from MinValue to MaxValue.
    /// GetKeyFrameFromMousePosition finds the keyframe under a point.
    /// </summary>
    public class KeyframePanel : FrameworkElement
    {
        /// <summary>
        /// Side length of a keyframe square in device-independent pixels; hit testing accepts
        /// points within half of it (3) on each axis.
        /// </summary>
        private const double PointSize = 6;

        /// <summary>
        /// A null collection draws nothing and hits nothing. Swapping in a new collection redraws,
        /// but changes made inside the same collection do not.
        /// </summary>
        public static readonly DependencyProperty KeyframesProperty = DependencyProperty.Register("Keyframes",
            typeof(IEnumerable<ViewKeyFrame>), typeof(KeyframePanel), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime",
            typeof(double), typeof(KeyframePanel), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan",
            typeof(double), typeof(KeyframePanel), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue",
            typeof(double), typeof(KeyframePanel), new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue",
            typeof(double), typeof(KeyframePanel), new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender));

        public IEnumerable<ViewKeyFrame> Keyframes
        {
            get { return (IEnumerable<ViewKeyFrame>)GetValue(KeyframesProperty); }
            set { SetValue(KeyframesProperty, value); }
        }

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        /// <summary>
        /// The keyframe whose square holds the point, the nearest one if several do; null for none.
        /// </summary>
        public ViewKeyFrame GetKeyFrameFromMousePosition(Point point)
        {
            ViewKeyFrame found = null;
            // Smallest Manhattan distance found so far; the strict comparison below keeps the
            // earlier keyframe when two are equally close.
            double best = double.MaxValue;
            if (Keyframes == null)
                return null;
            foreach (ViewKeyFrame keyframe in Keyframes)
            {
                Point p = GetPoint(keyframe);
                double dx = Math.Abs(p.X - point.X), dy = Math.Abs(p.Y - point.Y);
                // Box test, not a circle: a point 3 px right and 3 px up still hits, with distance
                // 6.
                if (dx <= PointSize / 2 && dy <= PointSize / 2 && dx + dy < best)
                {
                    best = dx + dy;
                    found = keyframe;
                }
            }
            return found;
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (Keyframes == null)
                return;
            // Lines join consecutive keyframes in enumeration order, so the collection is expected
            // to be in time order.
            Pen pen = new Pen(Brushes.White, 1);
            Point? last = null;
            foreach (ViewKeyFrame keyframe in Keyframes)
            {
                Point p = GetPoint(keyframe);
                // The first keyframe has no predecessor and gets only its square.
                if (last.HasValue)
                    dc.DrawLine(pen, last.Value, p);
                dc.DrawRectangle(Brushes.White, null, new Rect(p.X - PointSize / 2, p.Y - PointSize / 2, PointSize, PointSize));
                last = p;
            }
        }

        private Point GetPoint(ViewKeyFrame keyframe)
        {
            // A non-positive timespan or an empty value range falls back to 1, which keeps the
            // divisions finite.
            double span = VisibleTimespan > 0 ? VisibleTimespan : 1;
            double range = MaxValue > MinValue ? MaxValue - MinValue : 1;
            // Example: VisibleStartTime 2, span 4, ActualWidth 400 and time 3 give x = (3 - 2) / 4
            // * 400 = 100. Times outside the visible range map outside the panel.
            double x = ((double)keyframe.Time - VisibleStartTime) / span * ActualWidth;
            // Inverted so larger values sit higher: MinValue 0, MaxValue 1, value 0.25 and
            // ActualHeight 200 give y = (1 - 0.25) * 200 = 150.
            double y = (1 - (keyframe.Value - MinValue) / range) * ActualHeight;
            return new Point(x, y);
        }
    }
}
