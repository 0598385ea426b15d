using System;
using System.Globalization;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A time value of the engine in seconds. Besides ordinary times it holds three marks:
    /// Unassigned (no time given), PInfinity and MInfinity (open ends of a range).
    /// An unassigned time equals only another unassigned time and is neither smaller nor greater
    /// than any time; arithmetic with it gives Unassigned again.
    /// </summary>
    [Serializable]
    public struct MTime
    {
        private double _value;

        public static readonly MTime Zero = new MTime(0.0);
        public static readonly MTime Unassigned = new MTime(double.NaN);
        public static readonly MTime PInfinity = new MTime(double.PositiveInfinity);
        public static readonly MTime MInfinity = new MTime(double.NegativeInfinity);

        /// <summary>
        /// The length of one frame at 25 frames a second, the time base that frame counts are given in.
        /// </summary>
        public const double Resolution = 1.0 / 25.0;

        public MTime(double seconds)
        {
            _value = seconds;
        }

        public static MTime FromSeconds(double seconds)
        {
            return new MTime(seconds);
        }

        public double Seconds
        {
            get { return _value; }
        }

        public bool IsAssigned
        {
            get { return !double.IsNaN(_value); }
        }

        public bool IsUnassigned
        {
            get { return double.IsNaN(_value); }
        }

        public bool IsInfinity
        {
            get { return double.IsInfinity(_value); }
        }

        public bool IsPInfinity
        {
            get { return double.IsPositiveInfinity(_value); }
        }

        public bool IsMInfinity
        {
            get { return double.IsNegativeInfinity(_value); }
        }

        /// <summary>
        /// Moves this time to the nearest frame boundary and returns it. Marks and a frame length
        /// that is not positive leave the time as it is.
        /// </summary>
        public MTime Align(double frameLength)
        {
            if (IsFinite && frameLength > 0.0)
            {
                _value = Math.Round(_value / frameLength, MidpointRounding.AwayFromZero) * frameLength;
            }
            return this;
        }

        /// <summary>
        /// The time moved to the nearest frame boundary; this time stays as it is.
        /// </summary>
        public MTime Aligned(double frameLength)
        {
            MTime aligned = this;
            return aligned.Align(frameLength);
        }

        /// <summary>
        /// Cuts this time down (towards zero) to a whole number of frames and returns it.
        /// </summary>
        public MTime Trunc(double frameLength)
        {
            if (IsFinite && frameLength > 0.0)
            {
                _value = Math.Truncate(_value / frameLength) * frameLength;
            }
            return this;
        }

        /// <summary>
        /// The smallest time above this one, for a range that holds just this time.
        /// </summary>
        public MTime VariedUp()
        {
            return IsFinite ? new MTime(NextValue(_value, 1)) : this;
        }

        /// <summary>
        /// The greatest time below this one.
        /// </summary>
        public MTime VariedDown()
        {
            return IsFinite ? new MTime(NextValue(_value, -1)) : this;
        }

        /// <summary>
        /// The time as hours, minutes, seconds and milliseconds, or the name of its mark.
        /// </summary>
        public string TimeString
        {
            get
            {
                if (IsUnassigned)
                    return "Unassigned";
                if (IsPInfinity)
                    return "+Infinity";
                if (IsMInfinity)
                    return "-Infinity";
                TimeSpan span = TimeSpan.FromTicks((long)Math.Round(Math.Abs(_value) * TimeSpan.TicksPerSecond));
                return (_value < 0 ? "-" : "") + string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:000}",
                    (int)span.TotalHours, span.Minutes, span.Seconds, span.Milliseconds);
            }
        }

        private bool IsFinite
        {
            get { return !double.IsNaN(_value) && !double.IsInfinity(_value); }
        }

        private static double NextValue(double value, int direction)
        {
            if (value == 0.0)
                return direction > 0 ? double.Epsilon : -double.Epsilon;
            long bits = BitConverter.DoubleToInt64Bits(value);
            bits += (value > 0.0) == (direction > 0) ? 1 : -1;
            return BitConverter.Int64BitsToDouble(bits);
        }

        #region Conversions

        public static implicit operator MTime(double seconds)
        {
            return new MTime(seconds);
        }

        public static implicit operator double(MTime time)
        {
            return time._value;
        }

        #endregion

        #region Arithmetic

        public static MTime operator +(MTime a, MTime b)
        {
            return new MTime(a._value + b._value);
        }

        public static MTime operator -(MTime a, MTime b)
        {
            return new MTime(a._value - b._value);
        }

        public static MTime operator -(MTime a)
        {
            return new MTime(-a._value);
        }

        /// <summary>
        /// Scales a time; the second operand is taken as a plain factor.
        /// </summary>
        public static MTime operator *(MTime a, MTime b)
        {
            return new MTime(a._value * b._value);
        }

        /// <summary>
        /// Divides a time; the second operand is taken as a plain divisor, so a time divided by a
        /// time gives their ratio.
        /// </summary>
        public static MTime operator /(MTime a, MTime b)
        {
            return new MTime(a._value / b._value);
        }

        #endregion

        #region Comparison

        public static bool operator ==(MTime a, MTime b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(MTime a, MTime b)
        {
            return !a.Equals(b);
        }

        public static bool operator <(MTime a, MTime b)
        {
            return a._value < b._value;
        }

        public static bool operator >(MTime a, MTime b)
        {
            return a._value > b._value;
        }

        public static bool operator <=(MTime a, MTime b)
        {
            return a._value <= b._value;
        }

        public static bool operator >=(MTime a, MTime b)
        {
            return a._value >= b._value;
        }

        public bool Equals(MTime other)
        {
            // Unlike plain doubles, two unassigned times are the same time.
            return _value == other._value || (double.IsNaN(_value) && double.IsNaN(other._value));
        }

        public override bool Equals(object obj)
        {
            return obj is MTime && Equals((MTime)obj);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        #endregion

        /// <summary>
        /// The seconds in a form that double.Parse reads back.
        /// </summary>
        public override string ToString()
        {
            return _value.ToString("R");
        }
    }
}
