// Stand-in for the 3D titler adapter: a keyframed number; between keyframes the value is linear, outside them it holds the nearest one.
using System.Collections.Generic;

namespace Title3DAdapter
{
    public class AnimateDoubleValue
    {
        readonly List<DoubleValue> _keyframes = new List<DoubleValue>();

        public uint GetKeyframeCount()
        {
            return (uint)_keyframes.Count;
        }

        public DoubleValue GetKeyframe(uint index)
        {
            return _keyframes[(int)index];
        }

        public void RemoveKeyframe(DoubleValue keyframe)
        {
            _keyframes.Remove(keyframe);
        }

        /// <summary>
        /// The new keyframe starts with the value the curve has at that time, and keeps the list in time order.
        /// </summary>
        public DoubleValue CreateKeyframe(double time)
        {
            DoubleValue current = Interpolate(time);
            DoubleValue keyframe = new DoubleValue(time, current == null ? 0 : current.GetDouble());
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
        public DoubleValue Interpolate(double time)
        {
            if (_keyframes.Count == 0)
            {
                return null;
            }
            DoubleValue before = _keyframes[0];
            if (time <= before.Time)
            {
                return new DoubleValue(time, before.GetDouble());
            }
            foreach (DoubleValue after in _keyframes)
            {
                if (after.Time >= time)
                {
                    double part = (time - before.Time) / (after.Time - before.Time);
                    return new DoubleValue(time, before.GetDouble() + (after.GetDouble() - before.GetDouble()) * part);
                }
                before = after;
            }
            return new DoubleValue(time, before.GetDouble());
        }
    }
}
