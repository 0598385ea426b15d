using System;

namespace CyriRel
{
  public partial class AudioControl
  {
    /// <summary>
    /// Gets the number of audio inputs of the device.
    /// </summary>
    public unsafe Int32 AudioSourceCount
    {
      get
      {
        Int32 count = NativeCyriRelKernel.GetAudioInputCount(_audioControl);
        GC.KeepAlive(this);
        return count;
      }
    }

    /// <summary>
    /// Gets the audio input at the index, or null when there is none.
    /// </summary>
    public unsafe AudioSourceInfo GetAudioSource(Int32 index)
    {
      string name = Util.FromBSTR(NativeCyriRelKernel.GetAudioInputName(_audioControl, index));
      GC.KeepAlive(this);
      return name == null ? null : new AudioSourceInfo(name);
    }

    /// <summary>
    /// Mixer names are cut to 31 characters by the system; the friendly name is the mixer's name
    /// as the system gives it, since no longer name is known here.
    /// </summary>
    public static string GetAudioSourceFriendlyName(string mixerName)
    {
      return mixerName;
    }

    /// <summary>
    /// Reads a parameter; a failed read gives -1.
    /// </summary>
    private unsafe Int32 GetParameter(_GUID parameterId)
    {
      Int32 value = 0;
      if (NativeCyriRelKernel.GetParameter(_audioControl, parameterId, &value) < 0)
      {
        TraceError("Getting parameter failed.\n");
        value = -1;
      }
      GC.KeepAlive(this);
      return value;
    }
  }
}
