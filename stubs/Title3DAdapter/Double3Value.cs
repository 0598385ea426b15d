// Stand-in for the 3D titler adapter: one keyframe (or an interpolated value) of three numbers, such as a red-green-blue colour.
namespace Title3DAdapter
{
    public class Double3Value
    {
        double _x;
        double _y;
        double _z;

        public Double3Value(double time, double x, double y, double z)
        {
            Time = time;
            SetDouble3(x, y, z);
        }

        public double Time { get; private set; }

        public void GetDouble3(ref double x, ref double y, ref double z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public void SetDouble3(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }
    }
}
