using System;
using System.Windows;

using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Gives the frames of PAZPreviewControl their inner grab squares, so frames that overlap
    /// each keep an area by which they can be moved.
    /// </summary>
    internal static class InnerGrabCalculator
    {
        internal static double br = 6;

        /// <summary>
        /// Each square's side is the smallest nonzero distance from its frame's center to the
        /// other frames' centers, clipped to its own frame. Distances under br count as 0, meaning
        /// the centers coincide. When f1's center matches both others, only f1 gets a grab rect.
        /// </summary>
        internal static void CalculateInnerGrabRects(PAZViewFrame f1, PAZViewFrame f2, PAZViewFrame f3)
        {
            Rect screenRect0 = f1.ScreenRect;
            Point c0 = GeometricProcessingHelper.GetCenter(screenRect0.TopLeft, screenRect0.BottomRight);
            Rect screenRect1 = f2.ScreenRect;
            Point c1 = GeometricProcessingHelper.GetCenter(screenRect1.TopLeft, screenRect1.BottomRight);
            Rect screenRect2 = f3.ScreenRect;
            Point c2 = GeometricProcessingHelper.GetCenter(screenRect2.TopLeft, screenRect2.BottomRight);
            double c0d = GeometricProcessingHelper.GetGreaterD1Distance(c0, c1);
            if (c0d < br)
                c0d = 0;
            double c1d = GeometricProcessingHelper.GetGreaterD1Distance(c0, c2);
            if (c1d < br)
                c1d = 0;
            double c2d = GeometricProcessingHelper.GetGreaterD1Distance(c1, c2);
            if (c2d < br)
                c2d = 0;
            if (c0d == 0 && c1d == 0)
            {
                f1.InnerGrabRect = SetMaxInnerRect(f1.ScreenRect);
                return;
            }
            double edgeD = Math.Min(c1d, c2d);
            f3.InnerGrabRect = Rect.Intersect(f3.ScreenRect, new Rect(c2.X - edgeD / 2, c2.Y - edgeD / 2, edgeD, edgeD));
            edgeD = c2d > 0 ? Math.Min(c0d, c2d) : c0d;
            f2.InnerGrabRect = Rect.Intersect(f2.ScreenRect, new Rect(c1.X - edgeD / 2, c1.Y - edgeD / 2, edgeD, edgeD));
            edgeD = c1d > 0 ? (c0d > 0 ? Math.Min(c0d, c1d) : c1d) : c0d;
            f1.InnerGrabRect = Rect.Intersect(f1.ScreenRect, new Rect(c0.X - edgeD / 2, c0.Y - edgeD / 2, edgeD, edgeD));
        }

        /// <summary>
        /// Insets the rect by br/2 on each side; a side no longer than br+1 collapses to a 1 unit
        /// strip at its middle.
        /// </summary>
        private static Rect SetMaxInnerRect(Rect r)
        {
            if (r.IsEmpty)
                return r;
            if (r.Width > br + 1)
            {
                r.X += br / 2;
                r.Width -= br;
            }
            else
            {
                r.X += r.Width / 2;
                r.Width = 1;
            }
            if (r.Height > br + 1)
            {
                r.Y += br / 2;
                r.Height -= br;
            }
            else
            {
                r.Y += r.Height / 2;
                r.Height = 1;
            }
            return r;
        }
    }
}
