/*
 * Plain mutable pair of a Time and a Value, both doubles that start at zero.
 */
namespace Braveren.TaltaNia
{
    public class GroupPathPresetAnchor
    {
        public double Time
        {
            get; set;
        }

        public double Value
        {
            get; set;
        }
    }
}
