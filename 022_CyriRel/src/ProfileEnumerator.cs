using System;
using System.Collections.Generic;

namespace CyriRel
{
  public partial class ProfileEnumerator
  {
    /// <summary>
    /// Reads the device's profiles once; GetProfiles returns that list.
    /// </summary>
    internal unsafe ProfileEnumerator(CaptureControlWrp* captureControl)
    {
      _captureControl = captureControl;
      _profileEnumerator = NativeMethods.CaptureControlWrp_GetProfileEnumerator_Adapter(captureControl);
      _profiles = new List<Profile>();
      int count = NativeCyriRelKernel.GetProfileCount(_profileEnumerator);
      for (int i = 0; i < count; i++)
      {
        _GUID id;
        int videoStandard, captureFormat;
        char* className, name, data;
        if (NativeCyriRelKernel.GetProfile(_profileEnumerator, i, &id, &videoStandard, &className, &name, &captureFormat, &data) >= 0)
        {
          Profile profile = new Profile(Util.FromGUID(id), videoStandard, Util.FromBSTR(className), Util.FromBSTR(name));
          profile.CaptureFormat = captureFormat;
          profile.Data = Util.FromBSTR(data);
          _profiles.Add(profile);
        }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Selects the profile on the device: its capture format and video standard become the
    /// device's. False when the device has no such profile.
    /// </summary>
    public unsafe bool SetProfile(Guid profileId)
    {
      bool success = NativeCyriRelKernel.SetProfile(_profileEnumerator, Util.ToGUID(profileId)) >= 0;
      GC.KeepAlive(this);
      return success;
    }
  }
}
