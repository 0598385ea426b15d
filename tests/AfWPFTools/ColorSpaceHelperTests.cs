/*
 * Converts RGB(200, 100, 50) to YUV and back and expects the same colour, and expects a mid grey
 * to have no colour difference.
 */
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ColorSpaceHelperTests
    {
        [Fact]
        public void ColoursSurviveTheRoundTripAndGreysHaveNoColourDifference()
        {
            RGB back = ColorSpaceHelper.YUVtoRGB(ColorSpaceHelper.RGBtoYUV(new RGB(200, 100, 50)));
            YUV grey = ColorSpaceHelper.RGBtoYUV(new RGB(128, 128, 128));

            // 200, 100 and 50 are C8, 64 and 32 in hex, so comparing the printed text checks all
            // three channels at once.
            Assert.Equal("#C86432", back.ToString());
            Assert.Equal(0, grey.U, 6);
            Assert.Equal(0, grey.V, 6);
        }
    }
}
