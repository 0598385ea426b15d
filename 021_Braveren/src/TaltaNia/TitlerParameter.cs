/*
 * An empty base type and one subclass holding a Name and public Min, Max, Step and Value doubles.
 */
namespace Braveren.TaltaNia
{
    public class TitlerParameter
    {
        public TitlerParameter() {
            
        }
    }

    public class TitlerDoulbeRangeParameter : TitlerParameter
    {
        public string Name;
        public double Min;
        public double Max;
        public double Step;
        /// <summary>
        /// Nothing keeps Value between Min and Max; all four numbers start at zero.
        /// </summary>
        public double Value;
    }
}
