/*
 * Checks that VideoFormat values which compare equal with == also act as the same hash key. A
 * pixel aspect of 16/15, one of 1.066667 and one left unset all count as one format, so their hash
 * codes must agree.
 */
using System.Collections.Generic;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    public class VideoFormatTests
    {
        [Fact]
        public void FormatsThatCompareEqualFindEachOtherAsKeys()
        {
            VideoFormat rounded = new VideoFormat { FrameLength = 0.04, PixelX = 720, PixelY = 576, PixelAspect = 16.0 / 15 };
            VideoFormat exact = new VideoFormat { FrameLength = 0.04, PixelX = 720, PixelY = 576, PixelAspect = 1.066667 };
            VideoFormat noAspect = new VideoFormat { FrameLength = 0.04, PixelX = 720, PixelY = 576 };
            Assert.True(rounded == exact && rounded == noAspect);

            HashSet<VideoFormat> formats = new HashSet<VideoFormat> { rounded };
            Assert.Contains(exact, formats);
            Assert.Contains(noAspect, formats);
            // Add returns false because an equal format is already in the set.
            Assert.False(formats.Add(exact));
        }
    }
}
