/*
 * Output format settings. The constructor sets every number to zero and both modes to
 * NotInitialized, so a fresh instance reads as unset until it is assigned.
 */
namespace Braveren.TaltaNia
{
    public class OutputSettings
    {
        public int ResolutionX;
        public int ResolutionY;
        public double AspectRatio;
        public double OutputFrequency;
        public VInterlace eInterlace;
        public VStereoscopic eStereoscopic;

        public OutputSettings()
        {
            ResolutionX = 0;
            ResolutionY = 0;
            AspectRatio = 0;
            OutputFrequency = 0;
            eInterlace = VInterlace.NotInitialized;
            eStereoscopic = VStereoscopic.NotInitialized;
        }
    }
}
