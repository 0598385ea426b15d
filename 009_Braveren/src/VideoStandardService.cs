using Braveren.TaltaNia;
using Microsoft.Win32;

/// <summary>
/// Reads the default video standard from a registry value, trying the current user first and then
/// the default user profile. It falls back to PAL when neither value exists, and derives the
/// default frame rate from that standard.
/// </summary>
public class VideoStandardService : IVideoStandardService
{
    public VideoStandard GetDefaultVideoStandard()
    {
        object standard = Registry.GetValue("HKEY_CURRENT_USER\\Software\\Pinnacle Systems\\CyriRel3\\Install", "Video standard", null);
        if (standard == null)
        {
            standard = Registry.GetValue("HKEY_USERS\\.DEFAULT\\Software\\Pinnacle Systems\\CyriRel3", "Video standard", null);
        }

        if (standard != null)
        {
            // The stored value is unboxed as an int and cast to the enum, so the registry value
            // has to be a number.
            return (VideoStandard)((int)standard);
        }
        else
        {
            return VideoStandard.PAL;
        }
    }

    public double GetDefaultFramerate()
    {
      VideoStandard standard = GetDefaultVideoStandard();

      // NTSC gives 30000/1001, about 29.97 frames per second. Every other standard, PAL included,
      // gives 25.
      if (standard == VideoStandard.NTSC)
      {
        return 30000.0 / 1001;
      }
      else
      {
        return 25.0;
      }
    }

    public string Description { get { return "Video Standard Service"; } }
}
