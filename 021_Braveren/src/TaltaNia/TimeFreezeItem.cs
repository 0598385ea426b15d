/*
 * Mutable value type pairing a Start and a Duration, both doubles that default to zero.
 */
namespace Braveren.TaltaNia
{
    public struct TimeFreezeItem
    {
        public double Start
        {
            get; set;
        }

        public double Duration
        {
            get; set;
        }
    }
}
