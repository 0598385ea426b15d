/*
 * Carries the state of one keyframe drag between ExtendedParameterValueProperty's drag methods,
 * which overwrite ShiftTime on each step: the dragged and selected properties, a selected time
 * span, a visible start, and min and max drag times. The two limits start as NaN; every other time
 * starts at 0.
 */
namespace Braveren.RenroTia.EditorComponents.Util
{
    using System.Collections.Generic;

    public class DragKeyframeParameter
    {
        private double _minDragTime;
        private double _maxDragTime;

        public DragKeyframeParameter()
        {
            _minDragTime = double.NaN;
            _maxDragTime = double.NaN;
        }

        public double DragTime { get; set; }
        public double DragVisibleStartTime { get; set; }

        public ExtendedParameterValueProperty DragProperty { get; set; }
        public List<ExtendedParameterValueProperty> SelectProperty { get; set; }

        public double SelectFromTime { get; set; }

        public double SelectToTime { get; set; }

        public double ShiftTime { get; set; }
        public double MaxDragTime
        {
            get => this._maxDragTime;
            set => this._maxDragTime = value;
        }

        public double MinDragTime
        {
            get => this._minDragTime;
            set => this._minDragTime = value;
        }
    }
}
