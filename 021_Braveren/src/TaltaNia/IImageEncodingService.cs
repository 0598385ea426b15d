/*
 * Service that writes a Bitmap to a destination file, returning a bool.
 */
using System.Drawing;
using Braveren.AppFramework;
namespace Braveren.TaltaNia
{
    public interface IImageEncodingService : IPublicInterface
    {
        bool SaveImage(Bitmap srcBitmap, string dstFileName);
    }
}
