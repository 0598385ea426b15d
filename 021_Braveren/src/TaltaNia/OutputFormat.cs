/*
 * Output video standards from NTSC and PAL to HDV and HD; FORMAT_COUNT is 15, the number of
 * members before it, None included.
 */
namespace Braveren.TaltaNia
{
    public enum OutputFormat : int
    {
        None,
        NTSC_STANDARD,
        NTSC_WIDESCREEN,
        NTSC_PROGRESSIVE,
        NTSC_PROGRESS_WIDE,
        PAL_STANDARD,
        PAL_WIDESCREEN,
        PAL_PROGRESSIVE,
        PAL_PROGRESS_WIDE,
        HDV_720_25P,
        HDV_720_30P,
        HDV_1080_50I,
        HDV_1080_60I,
        HD_1080_50I,
        HD_1080_60I,
        FORMAT_COUNT
    }
}
