using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// A titler color value: eight-bit channels and how a fill with it spreads.
    /// </summary>
    [Serializable]
    public class TitlerColor
    {
        public byte ColorA { get; set; }
        public byte ColorR { get; set; }
        public byte ColorG { get; set; }
        public byte ColorB { get; set; }
        public FillSpreadTypes FillSpreadType { get; set; }
    }
}
