/*
 * Holds a start and end pair fixed at construction, exposed read-only as MinShiftTime and
 * MaxShiftTime.
 */
namespace Braveren.RenroTia.EditorComponents.Util
{
    public class DragRange
    {
        private readonly double _start;
        private readonly double _end;

        public DragRange(double start, double end)
        {
            _start = start;
            _end = end;
        }

        public double MinShiftTime => _start;
        public double MaxShiftTime => _end;
    }
}
