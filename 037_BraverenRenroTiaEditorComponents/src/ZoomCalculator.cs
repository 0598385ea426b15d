using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Works out a new visible range of the timeline or the navigator for a zoom. PrepareZoom takes
    /// the view at the start of a zoom; each ZoomBy call starts again from that view, so a drag can
    /// pass the whole distance moved so far. A result is kept inside the boundaries and is never
    /// shorter than the smallest span.
    /// </summary>
    public class ZoomCalculator
    {
        private double _min;
        private double _max;
        private double _minSpan;

        private double _start;
        private double _span;
        private double _anchor;
        private bool _keepAnchor;

        public ZoomCalculator(double min, double max, double minSpan)
        {
            SetBoundaries(min, max, minSpan);
            StartAspectRate = double.NaN;
            EndAspectRate = double.NaN;
        }

        /// <summary>
        /// The part of the view before the anchor against the part after it; NaN until a zoom is
        /// prepared.
        /// </summary>
        public double StartAspectRate { get; private set; }

        /// <summary>
        /// The part of the view after the anchor against the part before it; NaN until a zoom is
        /// prepared.
        /// </summary>
        public double EndAspectRate { get; private set; }

        public void SetBoundaries(double min, double max, double minSpan)
        {
            _min = min;
            _max = max;
            _minSpan = minSpan;
        }

        public void PrepareZoom(double visibleStart, double visibleSpan, double anchor, bool forceKeepAnchor)
        {
            _start = visibleStart;
            _span = visibleSpan;
            _anchor = anchor;
            _keepAnchor = forceKeepAnchor;
            double before = anchor - visibleStart;
            double after = visibleStart + visibleSpan - anchor;
            StartAspectRate = before / after;
            EndAspectRate = after / before;
        }

        /// <summary>
        /// Scales the prepared span by factor around the anchor, which stays at the same place in
        /// the view. Unless the anchor must be kept, a range that leaves the boundaries is moved
        /// back inside them; otherwise it is refused.
        /// </summary>
        public bool ZoomByFactor(double factor, out double newStart, out double newSpan)
        {
            newSpan = Clamp(_span * factor, _minSpan, _max - _min);
            newStart = _anchor - (_anchor - _start) * (newSpan / _span);
            if (newStart < _min || newStart + newSpan > _max)
            {
                if (_keepAnchor)
                {
                    return false;
                }
                newStart = Clamp(newStart, _min, _max - newSpan);
            }
            return IsNumber(newStart) && IsNumber(newSpan);
        }

        /// <summary>
        /// Moves the start of the prepared view by diff while its end stays.
        /// </summary>
        public bool ZoomByViewStartDiff(double diff, out double newStart, out double newSpan)
        {
            double end = _start + _span;
            newStart = Clamp(_start + diff, _min, end - _minSpan);
            newSpan = end - newStart;
            return IsNumber(newStart) && newSpan >= _minSpan;
        }

        /// <summary>
        /// Moves the end of the prepared view by diff while its start stays.
        /// </summary>
        public bool ZoomByViewEndDiff(double diff, out double newStart, out double newSpan)
        {
            newStart = _start;
            double end = Clamp(_start + _span + diff, _start + _minSpan, _max);
            newSpan = end - _start;
            return IsNumber(newSpan) && newSpan >= _minSpan;
        }

        /// <summary>
        /// The change of a viewport's size for a zoom step, limited so that the new size stays
        /// between the largest zoom in and the largest zoom out. The timeline's length does not
        /// bound a zoom out below the largest one.
        /// </summary>
        public static double CalcLogViewportSizeDiff(double viewportSize, double viewportSizeDiff, double timelineLength,
                                                     double timelineZoomInMax, double timelineZoomOutMax)
        {
            double newSize = Clamp(viewportSize + viewportSizeDiff, timelineZoomInMax, timelineZoomOutMax);
            return newSize - viewportSize;
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        private static bool IsNumber(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }
    }
}
