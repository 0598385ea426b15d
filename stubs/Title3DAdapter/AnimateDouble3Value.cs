// Stand-in for the 3D titler adapter: a keyframed triple (a colour); between keyframes each part is linear, outside them it holds the nearest one.
using System.Collections.Generic;

namespace Title3DAdapter
{
    public class AnimateDouble3Value
    {
        readonly List<Double3Value> _keyframes = new List<Double3Value>();

        public uint GetKeyframeCount()
        {
            return (uint)_keyframes.Count;
        }

        public Double3Value GetKeyframe(uint index)
        {
            return _keyframes[(int)index];
        }

        public void RemoveKeyframe(Double3Value keyframe)
        {
            _keyframes.Remove(keyframe);
        }

        /// <summary>
        /// The new keyframe starts with the value the curve has at that time, and keeps the list in time order.
        /// </summary>
        public Double3Value CreateKeyframe(double time)
        {
            double x = 0, y = 0, z = 0;
            Double3Value current = Interpolate(time);
            if (current != null)
            {
                current.GetDouble3(ref x, ref y, ref z);
            }
            Double3Value keyframe = new Double3Value(time, x, y, z);
            int index = 0;
            while (index < _keyframes.Count && _keyframes[index].Time <= time)
            {
                index++;
            }
            _keyframes.Insert(index, keyframe);
            return keyframe;
        }

        /// <summary>
        /// Null when there is no keyframe.
        /// </summary>
        public Double3Value Interpolate(double time)
        {
            if (_keyframes.Count == 0)
            {
                return null;
            }
            double x0 = 0, y0 = 0, z0 = 0, x1 = 0, y1 = 0, z1 = 0;
            Double3Value before = _keyframes[0];
            before.GetDouble3(ref x0, ref y0, ref z0);
            if (time <= before.Time)
            {
                return new Double3Value(time, x0, y0, z0);
            }
            foreach (Double3Value after in _keyframes)
            {
                after.GetDouble3(ref x1, ref y1, ref z1);
                if (after.Time >= time)
                {
                    double part = (time - before.Time) / (after.Time - before.Time);
                    return new Double3Value(time, x0 + (x1 - x0) * part, y0 + (y1 - y0) * part, z0 + (z1 - z0) * part);
                }
                before = after;
                x0 = x1;
                y0 = y1;
                z0 = z1;
            }
            return new Double3Value(time, x0, y0, z0);
        }
    }
}
