using System;

namespace CyriRel
{
  public partial class VideoControl
  {
    /// <summary>
    /// Gets the number of video inputs of the device.
    /// </summary>
    public unsafe Int32 VideoSourceCount
    {
      get
      {
        Int32 count = NativeCyriRelKernel.GetVideoInputCount(_videoControl);
        GC.KeepAlive(this);
        return count;
      }
    }

    /// <summary>
    /// Gets the video input at the index, or null when there is none.
    /// </summary>
    public unsafe VideoSourceInfo GetVideoSource(Int32 index)
    {
      char* name = null;
      Int32 type = 0, typeIndex = 0;
      VideoSourceInfo info = null;
      if (NativeCyriRelKernel.GetVideoInput(_videoControl, index, &name, &type, &typeIndex) >= 0)
      {
        info = new VideoSourceInfo(Util.FromBSTR(name), type, typeIndex);
      }
      GC.KeepAlive(this);
      return info;
    }

    /// <summary>
    /// Gets the input the driver has selected, or null when none is.
    /// </summary>
    internal unsafe VideoSourceInfo GetCurrentVideoSource()
    {
      Int32 index = -1;
      VideoSourceInfo info = null;
      if (NativeCyriRelKernel.GetCurrentVideoInput(_videoControl, &index) >= 0)
      {
        info = GetVideoSource(index);
      }
      GC.KeepAlive(this);
      return info;
    }
  }
}
