namespace Braveren.TaltaNia
{
    public enum PlaybackDisplayMode : int
    {
        /// <summary>
        /// The stereo view modes start at 16 and the alpha view is 32, above the base modes.
        /// </summary>
        PS_Default,
        PS_Stereo_Force2D,
        PS_Stereo_Hardware,
        /// <summary>
        /// RightEye through Checkerboard follow on as 17 to 24.
        /// </summary>
        PS_Stereo_LeftEye = 16,
        PS_Stereo_RightEye,
        PS_Stereo_SBS100,
        PS_Stereo_SBS50,
        PS_Stereo_TAB100,
        PS_Stereo_TAB50,
        PS_Stereo_Anaglyph,
        PS_Stereo_Difference,
        PS_Stereo_Checkerboard,
        PS_AlphaChannel = 32,
        PS_PreferEffectBusOutput = 64,
        // A small player inside another control: no mouse interaction, no scrubbing.
        PS_Inlay = 128,
        // The template editor's source viewer, for content with neither 3D nor used media: an
        // error in place of the picture.
        Error = 256,

        // Spellings used by several parts.
        Auto = PS_Default,
        LeftView = PS_Stereo_LeftEye,
        HardwareM = PS_Stereo_Hardware
    }
}
