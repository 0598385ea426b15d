/*
 * Flags a media player reports for what it can do and what content it plays. Test a capability
 * with &, for example (caps & CanSeek) != 0.
 */
namespace Braveren.RenroTia.Api
{
    using System;


    [Flags]
    public enum MediaPlayerCapabilities
    {
        None =              0x0000,

        CanPlay =           0x0001,
        CanPause =          0x0002,
        CanSeek =           0x0004,

        CanGotoStart =      0x0010,
        CanGotoEnd =        0x0020,

        CanStepForward =    0x0040,
        CanStepBack =       0x0080,

        CanPlaySpeedFw =    0x0100,
        CanPlaySpeedBw =    0x0200,

        HasVolume =         0x1000,
        IsInterActive =     0x10000,
        HasDisplayDuration =  0x100000,

        Music =             0x200000,
        SlideShow =         0x400000,
        Transition =        0x800000,
        SetPrevious =       0x1000000,
        SetNext =           0x2000000,

        // Names the media player uses for the values above.
        StepForward =       CanStepForward,
        /// <summary>
        /// StepForward and StepBack equal CanStepForward and CanStepBack, so they add no new bits.
        /// </summary>
        StepBack =          CanStepBack,

        /// <summary>
        /// All ORs every distinct bit above. The bits add up as 0x7 + 0xF0 + 0x300 + 0x1000 +
        /// 0x110000 + 0xE00000 + 0x3000000, giving 0x3F113F7.
        /// </summary>
        All = CanPlay | CanPause | CanSeek | CanGotoStart | CanGotoEnd | CanStepForward | CanStepBack |
              CanPlaySpeedFw | CanPlaySpeedBw | HasVolume | IsInterActive | HasDisplayDuration |
              Music | SlideShow | Transition | SetPrevious | SetNext
    }
}
