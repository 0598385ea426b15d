using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Locks value properties together, e.g. the width and height of a size, so that changing one
    /// changes the others in proportion. lockRatio is the ratio of the second property's value to
    /// the first's.
    /// </summary>
    public class ValuePropertyLocking
    {
        private readonly ValuePropertyBase[] _lockedProperties;

        public double lockRatio;

        public ValuePropertyLocking(ValuePropertyBase[] lockedProperties, bool isLocked)
        {
            _lockedProperties = lockedProperties;
            IsLocked = isLocked;
            UpdateRatio();
        }

        public bool IsLocked { get; set; }

        public ValuePropertyBase[] LockedProperties
        {
            get { return _lockedProperties; }
        }

        /// <summary>
        /// Takes the ratio from the current values; a first value of 0 gives the ratio 1.
        /// </summary>
        public void UpdateRatio()
        {
            double first = ValueOf(_lockedProperties[0]);
            double second = _lockedProperties.Length > 1 ? ValueOf(_lockedProperties[1]) : first;
            lockRatio = first == 0.0 ? 1.0 : second / first;
        }

        private static double ValueOf(ValuePropertyBase property)
        {
            ValueProperty<double> d = property as ValueProperty<double>;
            if (d != null)
            {
                return d.Value;
            }
            ValueProperty<int> i = property as ValueProperty<int>;
            return i != null ? i.Value : 0.0;
        }
    }
}
