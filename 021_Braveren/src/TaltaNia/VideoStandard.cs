namespace Braveren.TaltaNia
{
    public enum VideoStandard
    {
        /// <summary>
        /// Default, zero, is NTSC.
        /// </summary>
        NTSC,
        PAL,
        SECAM,

        // Spellings used by several parts.
        Default = NTSC
    }
}
