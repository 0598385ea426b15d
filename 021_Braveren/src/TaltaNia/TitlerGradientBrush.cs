using System;
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A titler gradient value; Colors and ColorPositionPercents are paired by index.
    /// </summary>
    [Serializable]
    public class TitlerGradientBrush
    {
        public double Angle { get; set; }
        public IList<TitlerColor> Colors { get; set; }
        public IList<double> ColorPositionPercents { get; set; }
        public FillSpreadTypes FillSpreadType { get; set; }
    }
}
