/*
 * Equality tests for doubles that ignore rounding noise of a few units in the last bit.
 */
using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Compares doubles with a tolerance relative to their size.
    /// </summary>
    public static class DoubleUtil
    {
        /// <summary>
        /// This is the gap between 1.0 and the next larger double.
        /// </summary>
        private const double Epsilon = 2.2204460492503131e-016;

        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }
            // The tolerance grows with the size of the values. For 1 and 1+1e-15 it is 12 ×
            // 2.22e-16 ≈ 2.7e-15, so the two count as close.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return -eps < delta && eps > delta;
        }

        public static bool IsOne(double value)
        {
            return Math.Abs(value - 1.0) < 10.0 * Epsilon;
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < 10.0 * Epsilon;
        }
    }
}
