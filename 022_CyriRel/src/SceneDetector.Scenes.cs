using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace CyriRel
{
  public partial class SceneDetector
  {
    /// <summary>
    /// Takes the next scene the driver detected, or null when none is waiting or the detector is
    /// disabled. The raw picture buffer grows to the largest scene seen and is reused.
    /// </summary>
    public unsafe DetectedScene GetNextScene()
    {
      DetectedScene scene = null;
      if (!_isEnabled)
      {
        return null;
      }
      UInt32 needed = 0;
      Int32 width = 0, height = 0, timestamp = 0;
      int result = NativeCyriRelKernel.GetNextScene(_sceneDetector, destBuffer_, currentSize_, &needed, &width, &height, &timestamp);
      if (result < 0 && needed > currentSize_)
      {
        if (destBuffer_ != null) NativeCyriRelKernel.free(destBuffer_);
        destBuffer_ = NativeCyriRelKernel.malloc(needed);
        currentSize_ = needed;
        result = NativeCyriRelKernel.GetNextScene(_sceneDetector, destBuffer_, currentSize_, &needed, &width, &height, &timestamp);
      }
      if (result == 0)
      {
        scene = new DetectedScene(ToBitmap(destBuffer_, width, height), timestamp);
      }
      else if (result < 0)
      {
        Trace(TraceLevelError, "Getting scene failed.\n");
      }
      GC.KeepAlive(this);
      return scene;
    }

    /// <summary>
    /// Builds a 24-bit bitmap from rows of width * 3 bytes, top row first.
    /// </summary>
    internal static unsafe Bitmap ToBitmap(byte* pixels, int width, int height)
    {
      Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
      BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
      try
      {
        for (int y = 0; y < height; y++)
        {
          byte* row = (byte*)data.Scan0 + y * data.Stride;
          for (int x = 0; x < width * 3; x++)
          {
            row[x] = pixels[y * width * 3 + x];
          }
        }
      }
      finally
      {
        bitmap.UnlockBits(data);
      }
      return bitmap;
    }
  }
}
