/*
 * Draws a row of filled triangles, one for each entry in MarkersPositions, each with its apex on
 * the top edge at the entry's X and its base along the bottom edge. Changes to Fill, Stroke or the
 * marker list, and any resize, invalidate the visual so OnRender redraws from the current values.
 * A Stroke change first rebuilds a cached frozen pen. The control ignores hit testing and clips to
 * its bounds, so triangles near the edges are cut off.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Two items are equal only when both X and Color match exactly.
    /// </summary>
    public struct ClipMarkerItem : IEquatable<ClipMarkerItem>
    {
        /// <summary>
        /// Horizontal position in this control's own coordinates; OnRender uses it as the apex X.
        /// </summary>
        public double X;
        public int Color;

        public bool Equals(ClipMarkerItem other)
        {
            return X == other.X && Color == other.Color;
        }
    }

    public class ClipMarkerControl : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(ClipMarkerControl), new UIPropertyMetadata(Brushes.Yellow, OnChanged));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(ClipMarkerControl), new UIPropertyMetadata(Brushes.Black, OnStrokeChanged));

        public static readonly DependencyProperty MarkersPositionsProperty =
            DependencyProperty.Register("MarkersPositions", typeof(IList<ClipMarkerItem>), 
            typeof(ClipMarkerControl), 
            new UIPropertyMetadata(null, OnChanged));

        public ClipMarkerControl()
        {
            IsHitTestVisible = false;
            ClipToBounds = true;
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set
            {
                SetValue(StrokeProperty, value);
            }
        }

        private Pen _StrokePen;
        /// <summary>
        /// Builds a frozen 0.6-wide pen once per Stroke change so OnRender can reuse it for every
        /// triangle, then redraws.
        /// </summary>
        private static void OnStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClipMarkerControl control = d as ClipMarkerControl;
            if (control != null)
            {
                Pen pen = new Pen(control.Stroke, 0.6);
                pen.Freeze();
                control._StrokePen = pen;
            }
            OnChanged(d, e);
        } 

        public IList<ClipMarkerItem> MarkersPositions
        {
            get { return (IList<ClipMarkerItem>)GetValue(MarkersPositionsProperty); }
            set { SetValue(MarkersPositionsProperty, value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ClipMarkerControl).InvalidateVisual();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The triangle size depends on ActualHeight, so a resize needs a full redraw.
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            if (MarkersPositions == null) return;

            var h = this.ActualHeight;
            // Half the base width is derived from the height: with h = 30, half = 20, so the base
            // runs from X-20 to X+20 at y = 30 and the apex sits at (X, 0).
            double half = h / 1.5;
            foreach (var pos in MarkersPositions)
            {
                var geometry = new StreamGeometry();
                using (var context = geometry.Open())
                {
                    // The figure is filled and closed, so the third edge runs from the apex back
                    // to this start point.
                    context.BeginFigure(new Point(pos.X - half, h), true, true);
                    context.LineTo(new Point(pos.X + half, h), true, false);
                    context.LineTo(new Point(pos.X, 0), true, true);
                }
                geometry.Freeze();
                dc.DrawGeometry(Fill, _StrokePen, geometry);
            }
        }
    }
}
