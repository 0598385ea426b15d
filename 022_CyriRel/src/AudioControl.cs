using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;


namespace CyriRel
{
/// <summary>
/// Represents audio source on capture device.
/// </summary>
  public partial class AudioControl : IDisposable
  {
    private const uint TraceComponentId = 903;
    private const uint TraceLevelError = 0;
    private const uint TraceLevelEvent = 2;

    private unsafe AudioControlWrp* _audioControl;
    private Int32 _currentAudioSourceIndex = -1;
    private AudioParameter _volumeValue, _balance;
    private AudioParameter _levelLeft, _levelRight;
    #region Dispose methods
    private unsafe void DisposeUnmanaged()
    {
      // The native pointer is cleared after release, so a second Dispose does not pass the same
      // pointer to Release again.
      TraceEvent("disposed.\n");
      unsafe { 
          var pAudioControl = _audioControl;
          if (pAudioControl != null)
          {
             NativeCyriRelKernel.Release(pAudioControl, 1);
             _audioControl = null;
          }
      }
      // Keeps this wrapper reachable until the native call has returned, so a finalizer cannot run
      // while the pointer is still in use.
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
      // The pointer is only released on an explicit Dispose; there is no finalizer, so an
      // undisposed instance never releases it.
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
    #endregion Dispose methods

    /// <summary>
    /// Get or set current audio source.
    /// </summary>
    public unsafe AudioSourceInfo CurrentAudioSource
    {
      get
      {
        return  _currentAudioSourceIndex >= 0 ? GetAudioSource(_currentAudioSourceIndex) : null;
      }
      set
      {
        // The assignment inside the comparison stores the new index before the native call, so the
        // cached index changes even if SetAudioInput then fails. A value not found among the
        // sources gives -1, and the getter then returns null.
        if (_currentAudioSourceIndex != (_currentAudioSourceIndex = GetIndexOfAudioSource(value)) && value != null)
        {
            // The name is passed as a BSTR; it must be freed right after the call on every path,
            // which is why FreeBSTR follows directly.
            char* pName = Util.ToBSTR(value.Name);

            int result = NativeCyriRelKernel.SetAudioInput(_audioControl, pName);

            System.Runtime.InteropServices.Marshal.FreeBSTR((IntPtr)(pName));
            if (result < 0)
             TraceError("Can't set audio source " + value.Name + ".\n");
        }
        GC.KeepAlive(this);
      }
    }

    /// <summary>
    /// Get all possible audio sources.
    /// </summary>
    /// <returns>Audio sources enumerator.</returns>
    public IEnumerable<AudioSourceInfo> GetAudioSources()
    {
      List<AudioSourceInfo> list = null;
      list = new List<AudioSourceInfo>();
      // Builds a fresh list on every call, so callers get a snapshot of AudioSourceCount at that
      // moment.
      for (int I = 0; I < AudioSourceCount; I++)
      {
        list.Add(GetAudioSource(I));
      }
      return list;
    }

    /// <summary>
    /// Set default.
    /// </summary>
    public unsafe void SetDefaultAudioSource()
    {
      NativeCyriRelKernel.SetDefaultAudioInput(_audioControl);
      GC.KeepAlive(this);
    }

    /// <summary>
    /// Gets Audio Level left param.
    /// </summary>
    public unsafe AudioParameter LevelLeftParam
    {
      get
      {
        // Each parameter wrapper is created once per instance and then refreshed on every read, so
        // callers always see current driver values but share one object.
        if (_levelLeft == null)
        {
          Guid audioLevelLeftId = Util.FromGUID(NativeCyriRelKernel.PRMID_AudioLevelLeft);
          _levelLeft = new AudioParameter(audioLevelLeftId, _audioControl);
        }
        _levelLeft.Refresh();
        return _levelLeft;
      }
    }

    /// <summary>
    /// Gets Audio Level right param.
    /// </summary>
    public unsafe AudioParameter LevelRightParam
    {
      get
      {
        if (_levelRight == null)
        {
          Guid audioLevelRightId = Util.FromGUID(NativeCyriRelKernel.PRMID_AudioLevelRight);
          _levelRight = new AudioParameter(audioLevelRightId, _audioControl);
        }
        _levelRight.Refresh();
        return _levelRight;
      }
    }

    /// <summary>
    /// Gets volume.
    /// </summary>
    public unsafe AudioParameter Volume
    {
      get
      {
        if (_volumeValue == null)
        {
          Guid audioVolumeId = Util.FromGUID(NativeCyriRelKernel.PRMID_AudioVolume);
          _volumeValue = new AudioParameter(audioVolumeId, _audioControl);
        }
        _volumeValue.Refresh();
        return _volumeValue;
      }
    }
    /// <summary>
    /// Gets a value indicating whether source has single audio channel or dual.
    /// </summary>
    public bool IsMono  //Boolean
    {
        // Any value other than 1, including a failed read, is reported as stereo.
        get { return 1 == GetParameter(NativeCyriRelKernel.PRMID_AudioMono); }
    }
    /// <summary>
    /// Gets audio stream balance parameter.
    /// </summary>
    public unsafe AudioParameter Balance
    {
      get
      {
        if (_balance == null)
        {
          Guid audioBalanceId = Util.FromGUID(NativeCyriRelKernel.PRMID_AudioBalance);
          _balance = new AudioParameter(audioBalanceId, _audioControl);
        }
        _balance.Refresh();
        return _balance;
      }
    }
    internal unsafe AudioControl(AudioControlWrp* audioControl)
    {
      _audioControl = audioControl;
      _currentAudioSourceIndex = -1;
      TraceEvent("created.\n");
    }

    /// <summary>
    /// Gets the index of audio source.
    /// </summary>
    /// <param name="source">The source.</param>
    /// <returns></returns>
    internal Int32 GetIndexOfAudioSource(AudioSourceInfo source) //Dword
    {
        
      // A null source yields -1, matching the "no current source" state used by the getter.
      if (source != null)
      {
        // Linear search by Equals; with duplicate entries the first match wins.
        for (int I = 0; I < AudioSourceCount; I++)
        {
          if (source.Equals(GetAudioSource(I)))
          {
            return I;
          }
        }
      }
      return -1;
    }

    #region Tracing
    /// <summary>
    /// Performs tracing.
    /// </summary>
    /// <param name="level">Defines the tracing level.</param>
    /// <param name="message">Message to trace.</param>
    internal static void Trace(uint level, string message)
    {
        DebugLog.Trace(TraceComponentId, level, "AudioControl: " + message);
    }
    /// <summary>
    /// Performs the trace error.
    /// </summary>
    /// <param name="message">The message.</param>
    internal static void TraceError(string message)
    {
      Trace(TraceLevelError, "(!) " + message);
    }
    /// <summary>
    /// Performs the trace event.
    /// </summary>
    /// <param name="message">The message.</param>
    internal static void TraceEvent(string message)
    {
      Trace(TraceLevelEvent, message);
    }
    #endregion

    /// <summary>
    /// Failures are only traced, never thrown, so callers cannot tell a rejected value from an
    /// accepted one.
    /// </summary>
    private unsafe void SetParameter(_GUID parameterId, Int32 value)
    {
      int result = NativeCyriRelKernel.SetParameter(_audioControl, parameterId, value);
      if (result < 0)
      {
        TraceError("Setting parameter failed.\n");
      }
      GC.KeepAlive(this);
    }
  }
}
