/*
 * Scaling flags in a ushort: Fit is FitX | FitY, 0x03, and Fit | KeepAspect is 0x07.
 */
namespace Braveren.TaltaNia
{
    using System;

    [Flags]
    public enum ScaleOptions : ushort
    {
        None = 0
        , FitX = 0x01
        , FitY = 0x02
        , Fit = FitX | FitY
        , KeepAspect = 0x04 // Flag
    }
}
