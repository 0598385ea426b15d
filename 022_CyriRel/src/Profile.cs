using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace CyriRel
{
  #region Profile
  /// <summary>
  /// Represents profile.
  /// </summary>
  public class Profile : IDisposable
  {
    #region Private fields
    private Guid _id;
    private Int32 _videoStandard; // dword
    private String _className;
    private String _name;
    private Int32 _captureFormat;
    // Unmanaged profile data saved in string:
    private String _profileData;
    #endregion
    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="Profile"/> class.
    /// </summary>
    /// <param name="profileId">The profile id.</param>
    /// <param name="videoStandard">The video standard.</param>
    /// <param name="className">Name of the class.</param>
    /// <param name="name">The name.</param>
    public Profile(Guid profileId, Int32 videoStandard, String className, String name)
    {
      _id = profileId;
      _videoStandard = videoStandard;
      _className = className;
      _name = name;
    }
    #endregion
    #region IDisposable Members

    void DisposeUnmanaged()
    {
      // Currently there is nothing to do.
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeUnmanaged();
      }
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion IDisposable Members

    /// <summary>
    /// Gets guid of profile.
    /// </summary>
    /// <value>The id.</value>
    public Guid Id
    {
      get { return _id; }
    }
    /// <summary>
    /// Gets the video standard.
    /// </summary>
    /// <value>The video standard.</value>
    public Int32 VideoStandard //dword
    {
      get { return _videoStandard; }
    }

    /// <summary>
    /// Gets the name of the class.
    /// </summary>
    /// <value>The name of the class.</value>
    public String ClassName
    {
      get { return _className; }
    }

    /// <summary>
    /// Gets the profile name.
    /// </summary>
    public String Name
    {
      get { return _name; }
    }

    /// <summary>
    /// Gets or sets the profile data.
    /// </summary>
    public String Data
    {
      get { return _profileData; }
      set { _profileData = value; }
    }

    /// <summary>
    /// Gets or sets the capture format of profile.
    /// </summary>
    public Int32 CaptureFormat
    {
      get
      {
        return _captureFormat;
      }
      set
      {
        _captureFormat = value;
      }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns></returns>
    public Profile Clone()
    {
      Profile profile = null;
      // Id, standard, class name and name go through the constructor; the other two fields are
      // copied after it.
      profile = new Profile(_id, _videoStandard, _className, _name);

      profile._captureFormat = _captureFormat;
      // Strings are immutable, so Clone here returns the same reference; the copy is still
      // independent because the string cannot change.
      profile._profileData = _profileData == null ? null : (String)_profileData.Clone();
      return profile;
    }
  }
  #endregion

  #region ProfileEnumerator
  /// <summary>
  /// Enumerates profiles.
  /// </summary>
  public partial class ProfileEnumerator : IDisposable
  {
    private unsafe CaptureControlWrp* _captureControl;
    private unsafe ProfileEnumeratorWrp* _profileEnumerator;
    private List<Profile> _profiles;
    private void DisposeUnmanaged()
    {
      unsafe { 
          var pProfileEnumerator = _profileEnumerator;
          if (pProfileEnumerator != null)
          {
              // Only the enumerator is released; _captureControl is not released by this class.
              _profileEnumerator = null;
              NativeCyriRelKernel.Release(pProfileEnumerator, 1);
          }
      }
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeUnmanaged();
      }
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets the profiles.
    /// </summary>
    public IEnumerable<Profile> GetProfiles()
    {
      // Returns the internal list itself, so callers can cast and modify it; it may also be null.
      return _profiles;
    }
  }
  #endregion
}
