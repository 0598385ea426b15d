namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One keyframe of a clip's speed ramp: its timeline position (seconds from the clip start)
    /// and the speed there (1.0 = normal speed).
    /// </summary>
    public class SpeedKeyframe
    {
        private readonly double _tlPos;
        private readonly double _speed;

        public SpeedKeyframe(double tlPos, double speed)
        {
            _tlPos = tlPos;
            _speed = speed;
        }

        public double TLPos
        {
            get { return _tlPos; }
        }

        public double Speed
        {
            get { return _speed; }
        }
    }
}
