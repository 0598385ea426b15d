using Braveren.TaltaNia;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

/// <summary>
/// Writes a bitmap to a file in the format its extension names (jpg, jps, bmp, tif, tga, png, gif).
/// </summary>
public class ImageEncodingService : IImageEncodingService {

    public virtual string Description => "Image Encoding Service";

    public ImageEncodingService() {
    }

    /// <summary>
    /// False when the extension names no known format or the file cannot be written.
    /// </summary>
    public virtual bool SaveImage(Bitmap srcBitmap, string dstFileName) {
        string extension = Path.GetExtension(dstFileName).TrimStart('.').ToLowerInvariant();
        try {
            switch (extension) {
                case "jpg":
                case "jpeg":
                // A stereo snapshot: both views side by side in one JPEG image.
                case "jps":
                    srcBitmap.Save(dstFileName, ImageFormat.Jpeg);
                    return true;
                case "bmp":
                    srcBitmap.Save(dstFileName, ImageFormat.Bmp);
                    return true;
                case "tif":
                case "tiff":
                    srcBitmap.Save(dstFileName, ImageFormat.Tiff);
                    return true;
                case "png":
                    srcBitmap.Save(dstFileName, ImageFormat.Png);
                    return true;
                case "gif":
                    srcBitmap.Save(dstFileName, ImageFormat.Gif);
                    return true;
                case "tga":
                    SaveTga(srcBitmap, dstFileName);
                    return true;
                default:
                    return false;
            }
        } catch (Exception) {
            return false;
        }
    }

    // GDI+ has no TGA encoder: an uncompressed 32-bit true-colour TGA, rows from the top down.
    private static void SaveTga(Bitmap srcBitmap, string dstFileName) {
        int width = srcBitmap.Width;
        int height = srcBitmap.Height;
        using (BinaryWriter writer = new BinaryWriter(File.Create(dstFileName))) {
            writer.Write((byte)0);              // no image id
            writer.Write((byte)0);              // no colour map
            writer.Write((byte)2);              // uncompressed true colour
            writer.Write(new byte[5]);          // colour map spec
            writer.Write((short)0);             // x origin
            writer.Write((short)0);             // y origin
            writer.Write((short)width);
            writer.Write((short)height);
            writer.Write((byte)32);             // bits per pixel
            writer.Write((byte)0x28);           // 8 alpha bits, top-left origin
            for (int y = 0; y < height; ++y) {
                for (int x = 0; x < width; ++x) {
                    Color c = srcBitmap.GetPixel(x, y);
                    writer.Write(c.B);
                    writer.Write(c.G);
                    writer.Write(c.R);
                    writer.Write(c.A);
                }
            }
        }
    }
}
