/*
 * Checks the preset table: filling it for PAL puts a PAL preset first and still includes NTSC
 * presets, each preset's format leads back to its own name, and the aspect ratio is worked out
 * from the frame size and the pixel aspect.
 */
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Xunit;
using VideoStandard = Braveren.RenroTia.ElromexTools.VideoStandard;

namespace Tests.Api
{
    public class VideoFormatPresetsTests
    {
        [Fact]
        public void TheGivenStandardComesFirstAndEveryPresetIsFoundByItsFormat()
        {
            VideoFormatPresets.FillVideoFormatPresetList(VideoStandard.PAL);
            try
            {
                Assert.Equal(VideoStandard.PAL, VideoFormatPresets.Presets[0].Standard);
                Assert.Contains(VideoFormatPresets.Presets, p => VideoStandard.NTSC.Equals(p.Standard));
                foreach (VideoFormatPresets.Preset preset in VideoFormatPresets.Presets)
                {
                    VideoFormat format = preset.VideoSourceInfo.VideoFormat;
                    // Each preset's format, with its bitrate set to 8000, must lead back to that
                    // preset's name.
                    format.Bitrate = 8000;
                    Assert.Equal(preset.Name, VideoFormatPresets.GetPresetName(format));
                }
            }
            finally
            {
                // The table is static, so it is filled again for the default standard to leave the
                // next tests unaffected.
                VideoFormatPresets.FillVideoFormatPresetList(VideoStandard.Default);
            }
        }

        /// <summary>
        /// With square pixels the frame shape alone decides the ratio: 1920x1080 is widescreen,
        /// 2160x1080 is wider, 1080x1080 is square and 1080x1920 is upright; 720x576 uses the PAL
        /// pixel aspect and gives the standard ratio.
        /// </summary>
        [Theory]
        [InlineData(720u, 576u, VideoFormatPresets.PR_PAL, VideoFormatPresets.STANDARD_ASPECT_RATIO)]
        [InlineData(1920u, 1080u, VideoFormatPresets.PR_1_1, VideoFormatPresets.WIDESCREEN_ASPECT_RATIO)]
        [InlineData(2160u, 1080u, VideoFormatPresets.PR_1_1, VideoFormatPresets.WIDESCREEN21_ASPECT_RATIO)]
        [InlineData(1080u, 1080u, VideoFormatPresets.PR_1_1, VideoFormatPresets.SQUARE_ASPECT_RATIO)]
        [InlineData(1080u, 1920u, VideoFormatPresets.PR_1_1, VideoFormatPresets.MOBILE_ASPECT_RATIO)]
        public void AspectRatioFollowsTheFrameShape(uint x, uint y, double pixelAspect, double expected)
        {
            VideoFormat format = new VideoFormat { PixelX = x, PixelY = y, PixelAspect = pixelAspect };

            Assert.Equal(expected, VideoFormatPresets.GetAspectRatio(format));
        }
    }
}
