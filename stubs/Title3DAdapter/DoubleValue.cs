// Stand-in for the 3D titler adapter: one keyframe (or an interpolated value) of a number.
namespace Title3DAdapter
{
    public class DoubleValue
    {
        double _value;

        public DoubleValue(double time, double value)
        {
            Time = time;
            _value = value;
        }

        public double Time { get; private set; }

        public double GetDouble()
        {
            return _value;
        }

        public void SetDouble(double value)
        {
            _value = value;
        }
    }
}
