/*
 * Saves a two-pixel bitmap through the image encoding service, which picks the format from the
 * file extension. It also checks how the video format matcher fills in the pixel aspect for known
 * frame sizes. The TGA output is read back byte by byte to check the header size and the pixel
 * layout.
 */
using System.Drawing;
using System.IO;
using Braveren.ElrenoServices;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The snapshot's encoding by file extension, and the completing of a clip's video format.
    /// </summary>
    public class ImageEncodingServiceTests
    {
        [Fact]
        public void SaveImage_WritesTgaAndRefusesUnknownExtension()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            using (Bitmap bitmap = new Bitmap(2, 1))
            {
                bitmap.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
                IImageEncodingService service = new ImageEncodingService();

                Assert.True(service.SaveImage(bitmap, Path.Combine(dir, "a.tga")));
                byte[] tga = File.ReadAllBytes(Path.Combine(dir, "a.tga"));
                // The file holds 18 header bytes and 4 bytes for each of the 2 pixels, 26 bytes in
                // all.
                Assert.Equal(18 + 2 * 4, tga.Length);
                // The first pixel, set to red 10, green 20, blue 30 and alpha 255, is stored in
                // the order blue, green, red, alpha.
                Assert.Equal(new byte[] { 30, 20, 10, 255 }, new[] { tga[18], tga[19], tga[20], tga[21] });

                Assert.True(service.SaveImage(bitmap, Path.Combine(dir, "a.png")));
                // An extension the service has no encoder for makes SaveImage return false.
                Assert.False(service.SaveImage(bitmap, Path.Combine(dir, "a.xyz")));
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DeduceVideoFormat_FillsPixelAspectOfStandardSize()
        {
            IVideoFormatMatcher matcher = new CVideoFormatMatcher();
            VideoFormat pal = new VideoFormat { PixelX = 720, PixelY = 576 };
            VideoFormat deduced;

            Assert.True(matcher.DeduceVideoFormat(pal, out deduced));
            Assert.Equal(16.0 / 15.0, deduced.PixelAspect.Value, 6);
            Assert.True(matcher.DeduceVideoFormat(new VideoFormat { PixelX = 1920, PixelY = 1080 }, out deduced));
            Assert.Equal(1.0, deduced.PixelAspect.Value);
            // A format that has only a width is not completed, and the call returns false.
            Assert.False(matcher.DeduceVideoFormat(new VideoFormat { PixelX = 720 }, out deduced));
        }
    }
}
