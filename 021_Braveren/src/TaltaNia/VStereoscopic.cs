/*
 * Stereoscopic layouts 0 to 4, with NotInitialized set apart at 0x40000000.
 */
namespace Braveren.TaltaNia
{
    public enum VStereoscopic
    {
        NotInitialized = 1073741824,
        StereoNone = 0,
        StereoSBS100 = 1,
        StereoSBS50 = 2,
        StereoTAB100 = 3,
        StereoTAB50 = 4
    }
}
