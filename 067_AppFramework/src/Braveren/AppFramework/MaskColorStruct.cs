using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The colour range of a mask: its lower and upper bound and whether the mask is inverted.
    /// </summary>
    [Serializable]
    public struct MaskColorStruct
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public bool Invert { get; set; }
    }
}
