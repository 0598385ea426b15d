/*
 * Gradient brush with a list of solid colors and a list of color position percents.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public interface IGradientBrushParameterValue : IBrushParameterValue
    {
        IList<ISolidColorBrushParameterValue> Colors { get; set; }

        IList<double> ColorPositionPercents { get; set; }
    }
}
